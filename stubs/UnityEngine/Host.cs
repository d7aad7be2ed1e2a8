// Engine stand-in (UnityEngine): the frame loop, messages, coroutines, Time, Application, Screen,
// Input, PlayerPrefs and Debug, plus Host, the handle the example host and tests drive it by.
// Written from the callers in src/; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        // Exceptions thrown by messages and coroutines: logged, and the frame goes on, as in the engine.
        public static List<Exception> Errors = new List<Exception>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> doomed = new List<Object>();
        static List<Coroutine> routines = new List<Coroutine>();
        static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static double fixedTime;
        internal static int frame;

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

        public static void Frame()
        {
            frame++;
            // Each frame advances by the fixed unscaledDeltaTime (1/60 s after Reset), not by
            // measured real time as in Unity.
            Time.unscaled += Time.unscaledDeltaTime;
            Time.scaled += Time.unscaledDeltaTime * Time.timeScale;
            Network.Pump();
            Starts();
            while (Time.fixedDeltaTime > 0 && fixedTime + Time.fixedDeltaTime <= Time.scaled + 1e-7)
            {
                fixedTime += Time.fixedDeltaTime;
                Physics.Step();
            }
            Starts();
            Each("Update");
            foreach (var a in All<NavMeshAgent>()) a.Turn();
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (c.frame == frame || c.wait is Coroutine w && !w.done || c.wait is WaitForSeconds && Time.time + 1e-5f < c.until) continue;
                c.Step();
            }
            routines.RemoveAll(c => c.done);
            Each("LateUpdate");
            Each("OnPreCull", true);
            foreach (var o in doomed.ToArray()) if (!o.dead) o.Kill();
            doomed.Clear();
            objects.RemoveAll(g => g.dead);
            Input.EndFrame();
        }

        // Destroys every object and resets time, input, screen, prefs and network. Scenes stay.
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (!g.dead) g.Kill();
            objects.Clear(); doomed.Clear(); routines.Clear(); Errors.Clear();
            fixedTime = 0; frame = 0;
            Time.scaled = Time.unscaled = 0;
            Time.unscaledDeltaTime = 1f / 60f; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
            Input.Reset();
            Screen.width = 1280; Screen.height = 720;
            PlayerPrefs.DeleteAll();
            Network.Reset();
            Physics.touching.Clear();
            Resources.cache.Clear();
            Application.loadedLevelName = ""; Application.isEditor = false; Application.isPlaying = true;
            Application.platform = RuntimePlatform.Android; Application.targetFrameRate = -1;
            EventSystems.EventSystem.current.currentSelectedGameObject = null;
        }

        // Calls a message (any access level) on every behaviour of the object, enabled or not.
        public static void Send(GameObject go, string message, params object[] args)
        {
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour b && !b.dead) Call(b, message, args);
        }

        // Components of active objects in the scene, in creation order.
        internal static List<T> All<T>()
        {
            var l = new List<T>();
            foreach (var g in objects)
                if (!g.dead && g.activeInHierarchy)
                    foreach (var c in g.comps) if (c is T t) l.Add(t);
            return l;
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (var b in All<MonoBehaviour>()) if (b.live) Call(b, message, args);
        }

        static void Starts()
        {
            foreach (var b in All<MonoBehaviour>())
                if (!b.started && b.awoken && b.live) { b.started = true; Call(b, "Start"); }
        }

        static void Each(string message, bool camerasOnly = false)
        {
            foreach (var b in All<MonoBehaviour>())
                if (b.started && b.live && (!camerasOnly || b.go.GetComponent<Camera>() != null))
                    Call(b, message);
        }

        internal static MethodInfo Method(Type type, string name, bool rpc = false)
        {
            if (!methods.TryGetValue((type, name, rpc), out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (x.Name == name && (!rpc || x.IsDefined(typeof(RPC)))) { m = x; break; }
                methods[(type, name, rpc)] = m;
            }
            return m;
        }

        internal static void Call(Behaviour b, string name, params object[] args) { Invoke(b, Method(b.GetType(), name), args); }

        // Missing trailing arguments get default values (e.g. an RPC's NetworkMessageInfo).
        internal static void Invoke(Behaviour b, MethodInfo m, object[] args)
        {
            if (m == null) return;
            var ps = m.GetParameters();
            var a = new object[ps.Length];
            for (int i = 0; i < a.Length; i++)
                a[i] = i < args.Length ? args[i] : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            try { m.Invoke(b, a); }
            catch (TargetInvocationException e) { Error(e.InnerException); }
        }

        internal static void Error(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
        {
            var c = new Coroutine { e = e, owner = owner };
            routines.Add(c);
            c.Step();
            return c;
        }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal IEnumerator e;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal float until;
        internal int frame;
        internal Coroutine waiter;

        // Runs to the next yield; a finished coroutine resumes the one waiting on it at once.
        internal void Step()
        {
            while (true)
            {
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Host.Error(x); more = false; }
                if (!more)
                {
                    done = true;
                    var w = waiter;
                    waiter = null;
                    if (w != null && !w.done && w.owner) w.Step();
                    return;
                }
                wait = e.Current;
                frame = Host.frame;
                if (wait is Coroutine c)
                {
                    if (c.done) continue;
                    c.waiter = this;
                }
                if (wait is WaitForSeconds s) until = Time.time + s.seconds;
                return;
            }
        }
    }

    public static class Time
    {
        internal static double scaled, unscaled;
        public static float unscaledDeltaTime = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return unscaledDeltaTime * timeScale; } }
        public static float time { get { return (float)scaled; } }
        public static float unscaledTime { get { return (float)unscaled; } }
    }

    public enum RuntimePlatform { LinuxEditor, Android }

    public static class Application
    {
        public static string loadedLevelName = "";
        public static bool isEditor;
        public static bool isPlaying = true;
        /// <summary>
        /// Reset also sets this to Android on any machine, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static int targetFrameRate = -1;

        // Destroys every root object not kept by DontDestroyOnLoad, then runs the scene's builder.
        public static void LoadLevel(string name)
        {
            // Unlike Unity, where the new scene loads at the next frame, this destroys the old
            // roots and runs the scene's builder at once, inside the caller's call.
            foreach (var g in Host.objects.ToArray())
                if (!g.dead && g.transform.par == null && !g.keep) g.Kill();
            Host.objects.RemoveAll(g => g.dead);
            loadedLevelName = name;
            if (Host.Scenes.TryGetValue(name, out var build)) build();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes that Reset restores, unlike Unity, where they follow the real screen or
        /// window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { LeftShift, A, D, S, W, LeftArrow, RightArrow, DownArrow, UpArrow }

    // The host sets mousePosition and touches, and presses buttons and keys between frames.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];
        static HashSet<int> held = new HashSet<int>(), down = new HashSet<int>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static void PressMouse(int button) { held.Add(button); down.Add(button); }
        public static void ReleaseMouse(int button) { held.Remove(button); }
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) keys.Add(key); else keys.Remove(key); }

        public static bool GetMouseButton(int button) { return held.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(button); }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        // The default axes: "Horizontal" from A/D and the left/right arrows, "Vertical" from S/W and down/up.
        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal") return Held(KeyCode.D, KeyCode.RightArrow) - Held(KeyCode.A, KeyCode.LeftArrow);
            // Any axis name other than "Horizontal" reads as "Vertical" here, unlike Unity, which
            // throws for an axis that is not set up.
            return Held(KeyCode.W, KeyCode.UpArrow) - Held(KeyCode.S, KeyCode.DownArrow);
        }
        static float Held(KeyCode key, KeyCode arrow) { return keys.Contains(key) || keys.Contains(arrow) ? 1f : 0f; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        internal static void EndFrame() { down.Clear(); }
        internal static void Reset()
        {
            mousePosition = Vector3.zero; touches = new Touch[0];
            held.Clear(); keys.Clear(); EndFrame();
        }
    }

    // Held in memory for the life of the process.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static int GetInt(string key) { return prefs.TryGetValue(key, out var v) && v is int i ? i : 0; }
        public static float GetFloat(string key) { return prefs.TryGetValue(key, out var v) && v is float f ? f : 0f; }
        public static string GetString(string key) { return prefs.TryGetValue(key, out var v) && v is string s ? s : ""; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetFloat(string key, float value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { prefs.Remove(key); }
        public static void DeleteAll() { prefs.Clear(); }
        /// <summary>
        /// Does nothing, unlike Unity, which writes the prefs to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}
