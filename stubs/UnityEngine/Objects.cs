// Engine stand-in (UnityEngine): objects, the hierarchy, components and Instantiate's cloning.
// Written from the callers in src/; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool dead;
        public virtual string name { get { return _name; } set { _name = value; } }

        // A destroyed object equals null and converts to false.
        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.dead, bn = (object)b == null || b.dead;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && dead; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

        public static void Destroy(Object obj) { if (obj) Host.doomed.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) obj.Kill(); }
        /// <summary>
        /// Only a GameObject may be passed here, so a component fails the cast; Unity accepts a
        /// component and keeps its whole object.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { ((GameObject)obj).keep = true; }

        internal virtual void Kill() { dead = true; }

        // Clones the whole hierarchy of original; before runs ahead of Awake (Network.Instantiate's ids).
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Action<GameObject> before = null)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var go = CopyTree(src, map);
            go.transform.localPosition = position ?? src.transform.position;
            go.transform.localRotation = rotation ?? src.transform.rotation;
            foreach (var p in map)
                if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);
            before?.Invoke(go);
            go.Register();
            if (go.self) go.Activate();
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<object, object> map)
        {
            // The clone keeps the original's name, unlike Unity, which appends (Clone).
            var g = new GameObject(s.name, false) { tag = s.tag, self = s.self };
            Transform st = s.transform, gt = g.transform;
            map[s] = g; map[st] = gt;
            gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
            ((RectTransform)gt).sizeDelta = ((RectTransform)st).sizeDelta;
            foreach (var c in s.comps)
                if (!(c is Transform))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = g; g.comps.Add(n); map[c] = n;
                    if (c is Behaviour b) ((Behaviour)n).en = b.en;
                }
            foreach (var ch in st.children)
            {
                var ct = CopyTree(ch.gameObject, map).transform;
                ct.par = gt; gt.children.Add(ct);
            }
            return g;
        }

        // Serialized fields (public or [SerializeField]) are copied, references mapped into the clone.
        static void CopyFields(Component s, Component d, Dictionary<object, object> map)
        {
            for (var t = s.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        f.SetValue(d, Map(f.GetValue(s), map));
        }

        static object Map(object v, Dictionary<object, object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            // Each UnityEvent field becomes a new empty event, so the clone loses the original's
            // listeners; Unity copies the persistent listeners.
            if (v is UnityEvent) return Activator.CreateInstance(v.GetType());
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) n.Add(Map(e, map));
                return n;
            }
            // Any other class instance is shared by the original and the clone, unlike Unity,
            // which copies serializable class fields by value.
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool self = true, scene, keep;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new RectTransform { go = this };
            comps.Add(transform);
            if (inScene) Register();
        }

        internal void Register()
        {
            scene = true;
            Host.objects.Add(this);
            foreach (var c in transform.children) c.gameObject.Register();
        }

        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy { get { return self && (transform.par == null || transform.par.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            // Deactivating sends no OnDisable to the behaviours, unlike Unity.
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (!was && activeInHierarchy) Activate();
        }

        // The object has just become active in the hierarchy: Awake (first time) and OnEnable.
        internal void Activate()
        {
            if (!scene) return;
            foreach (var c in comps.ToArray()) if (c is Behaviour b) b.Wake();
            foreach (var ch in transform.children.ToArray()) if (ch.gameObject.self) ch.gameObject.Activate();
        }

        public T AddComponent<T>() where T : Component { return (T)Attach((Component)Activator.CreateInstance(typeof(T), true)); }

        internal Component Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (scene && activeInHierarchy && c is Behaviour b) b.Wake();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            var r = GetComponent<T>();
            if (r != null) return r;
            foreach (var ch in transform.children)
                if (ch.gameObject.self && (r = ch.gameObject.GetComponentInChildren<T>()) != null) return r;
            return default(T);
        }

        internal override void Kill()
        {
            // No OnDisable is sent before OnDestroy, unlike Unity, which disables enabled
            // behaviours first.
            foreach (var c in comps.ToArray()) if (c is Behaviour b && b.awoken && !b.dead) Host.Call(b, "OnDestroy");
            dead = true;
            foreach (var c in comps) c.dead = true;
            foreach (var ch in transform.children.ToArray()) ch.gameObject.Kill();
            transform.par?.children.Remove(transform);
        }

        /// <summary>
        /// Only an exact name matches, so a path with slashes, which Unity accepts, finds nothing
        /// here.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in Host.objects) if (!g.dead && g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var g in Host.objects) if (!g.dead && g.tag == tag && g.activeInHierarchy) l.Add(g);
            return l.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        internal override void Kill()
        {
            if (this is Behaviour b && b.awoken) Host.Call(b, "OnDestroy");
            dead = true;
            go.comps.Remove(this);
        }
    }

    public class Transform : Component
    {
        internal Transform par;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return par; } set { SetParent(value, true); } }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            par?.children.Remove(this);
            par = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Div(scale, p.lossyScale);
            }
            if (!was && go.activeInHierarchy) go.Activate();
        }

        internal Vector3 lossyScale { get { return par == null ? localScale : Vector3.Scale(par.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return par == null ? localPosition : par.position + par.rotation * Vector3.Scale(par.lossyScale, localPosition); }
            set { localPosition = par == null ? value : Div(Quaternion.Inverse(par.rotation) * (value - par.position), par.lossyScale); }
        }

        public Quaternion rotation
        {
            get { return par == null ? localRotation : par.rotation * localRotation; }
            set { localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
        }

        public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Only direct children are matched by exact name; Unity also accepts a path such as a/b.
        /// </summary>
        public Transform Find(string name)
        {
            foreach (var c in children) if (c.name == name) return c;
            return null;
        }
        public Transform FindChild(string name) { return Find(name); }

        public bool IsChildOf(Transform t)
        {
            for (var x = this; x != null; x = x.par) if (ReferenceEquals(x, t)) return true;
            return false;
        }

        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }

    // Every object's transform is a RectTransform.
    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        internal bool en = true, awoken, started;
        internal bool live { get { return en && !dead && go.activeInHierarchy; } }
        public bool enabled
        {
            get { return en; }
            set
            {
                if (en == value) return;
                en = value;
                // Setting false sends no OnDisable, unlike Unity.
                if (value && awoken && go.activeInHierarchy) Host.Call(this, "OnEnable");
            }
        }

        internal void Wake()
        {
            if (dead) return;
            if (!awoken)
            {
                awoken = true;
                if (this is NetworkView v && v.viewID == default(NetworkViewID)) v.viewID = Network.AllocateViewID();
                Host.Call(this, "Awake");
            }
            if (live) Host.Call(this, "OnEnable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartRoutine(this, routine); }
        public static void print(object message) { Debug.Log(message); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
