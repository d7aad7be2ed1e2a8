// Engine stand-in (UnityEngine): plain physics (velocity, impulses, trigger boxes, raycasts), a
// navigation agent without a mesh, the camera's projection, and plain holders for art and sound.
// Written from the callers in src/; it draws nothing and plays nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// The force is added to the velocity as it is, as if the mass were 1; Unity's Impulse mode
        /// divides by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
    }

    // An axis-aligned box at the object's position, sized by its scale.
    public class Collider : Component
    {
        public bool isTrigger;
        internal void Box(out Vector3 min, out Vector3 max)
        {
            Vector3 p = transform.position, s = transform.lossyScale * 0.5f;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            min = p - s; max = p + s;
        }
    }
    public class BoxCollider : Collider { }
    /// <summary>
    /// It is tested as the same scaled box as any collider, not as a sphere.
    /// </summary>
    public class SphereCollider : Collider { }

    public struct RaycastHit
    {
        public Transform transform;
        public Vector3 point;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // One step: bodies move, then pairs that start to overlap (a trigger, a body) get OnTriggerEnter.
        internal static void Step()
        {
            // Bodies only move by their velocity, with no gravity, drag or collision response,
            // which a default Unity rigidbody has.
            foreach (var r in Host.All<Rigidbody>()) r.transform.position += r.velocity * Time.fixedDeltaTime;
            var cols = Host.All<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            var started = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
            {
                var a = cols[i];
                if (a.GetComponent<Rigidbody>() == null) continue;
                a.Box(out var amin, out var amax);
                for (int j = 0; j < cols.Count; j++)
                {
                    var b = cols[j];
                    if (a.go == b.go || !a.isTrigger && !b.isTrigger) continue;
                    if (j < i && b.GetComponent<Rigidbody>() != null) continue;
                    b.Box(out var bmin, out var bmax);
                    if (amin.x > bmax.x || bmin.x > amax.x || amin.y > bmax.y || bmin.y > amax.y || amin.z > bmax.z || bmin.z > amax.z) continue;
                    var pair = (a, b);
                    now.Add(pair);
                    if (!touching.Contains(pair)) started.Add(pair);
                }
            }
            touching = now;
            // Only OnTriggerEnter is sent; Unity also sends OnTriggerStay, OnTriggerExit and
            // collision messages.
            foreach (var (a, b) in started)
            {
                if (a && b) Host.Send(a.gameObject, "OnTriggerEnter", b);
                if (a && b) Host.Send(b.gameObject, "OnTriggerEnter", a);
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        // The nearest collider box the ray enters; a box around the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default(RaycastHit);
            var d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Host.All<Collider>())
            {
                c.Box(out var min, out var max);
                float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
                if (!Slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) || !Slab(origin.y, d.y, min.y, max.y, ref t0, ref t1)
                    || !Slab(origin.z, d.z, min.z, max.z, ref t0, ref t1) || t0 < 0 || t0 > t1 || t0 > best) continue;
                best = t0;
                found = true;
                hitInfo = new RaycastHit { transform = c.transform, point = origin + d * t0 };
            }
            return found;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (d == 0) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) { var x = a; a = b; b = x; }
            t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
            return true;
        }
    }

    // No mesh: desiredVelocity points at the destination on the x-z plane at speed.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        Vector3? destination;
        public bool SetDestination(Vector3 target) { destination = target; return true; }
        public Vector3 desiredVelocity
        {
            get
            {
                if (!enabled || destination == null) return Vector3.zero;
                var d = destination.Value - transform.position;
                d.y = 0;
                return d.magnitude <= stoppingDistance ? Vector3.zero : d.normalized * speed;
            }
        }
        // Once a frame, after Update: the agent faces the way it wants to go.
        internal void Turn() { var v = desiredVelocity; if (v.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(v); }
    }

    // A perspective camera at its transform, field of view 60, aspect from Screen.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // With no camera tagged MainCamera, this falls back to the first enabled camera,
                // where Unity returns null.
                Camera first = null;
                foreach (var c in Host.All<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        float Tan { get { return (float)Math.Tan(Math.PI / 6); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(0.5f + p.x / (p.z * Tan * Aspect) * 0.5f, 0.5f + p.y / (p.z * Tan) * 0.5f, p.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float vx = position.x / Screen.width * 2 - 1, vy = position.y / Screen.height * 2 - 1;
            return new Ray(transform.position, transform.rotation * new Vector3(vx * Tan * Aspect, vy * Tan, 1));
        }
    }

    public class Terrain : Behaviour { }
    public class Material : Object { }
    public class AudioClip : Object { }
    public class MeshRenderer : Component { public Material material; }
    public class ParticleSystem : Component { public bool enableEmission = true; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
    }

    public class GUIText : Behaviour { public string text = ""; }
}
