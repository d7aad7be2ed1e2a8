// Engine stand-in (UnityEngine): Resources.Load reads a prefab file Resources/<path>.json beside the
// build and returns a template object that is not in the scene. Written from the callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        static Dictionary<string, Type> types = new Dictionary<string, Type>();

        // No such file: null.
        public static Object Load(string path, Type systemTypeInstance = null)
        {
            // The type argument is ignored, and the prefab's GameObject comes back whatever type
            // is asked for; Unity returns only an asset of that type.
            if (!cache.TryGetValue(path, out var g))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (File.Exists(file))
                    using (var doc = JsonDocument.Parse(File.ReadAllText(file))) g = Build(doc.RootElement, null);
                cache[path] = g;
            }
            return g;
        }

        // {"name", "tag", "active", "components": [{"type", "fields": {...}}], "children": [...]}
        static GameObject Build(JsonElement e, Transform parent)
        {
            var g = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", false);
            if (e.TryGetProperty("tag", out var t)) g.tag = t.GetString();
            if (e.TryGetProperty("active", out var a)) g.self = a.GetBoolean();
            if (parent != null) g.transform.SetParent(parent, false);
            if (e.TryGetProperty("components", out var cs))
                foreach (var c in cs.EnumerateArray())
                {
                    var type = Find(c.GetProperty("type").GetString());
                    var comp = typeof(Transform).IsAssignableFrom(type) ? g.transform : g.Attach((Component)Activator.CreateInstance(type, true));
                    if (c.TryGetProperty("fields", out var fs))
                        foreach (var f in fs.EnumerateObject()) Set(comp, f.Name, f.Value);
                }
            if (e.TryGetProperty("children", out var ch))
                foreach (var c in ch.EnumerateArray()) Build(c, g.transform);
            return g;
        }

        static Type Find(string name)
        {
            if (types.TryGetValue(name, out var found)) return found;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException x) { all = x.Types; }
                foreach (var t in all)
                    if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) return types[name] = t;
            }
            throw new Exception("Resources: no component type named " + name);
        }

        // A field of that name, at any access level.
        static void Set(object target, string name, JsonElement value)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, all);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
            }
            throw new Exception("Resources: " + target.GetType().Name + " has no field " + name);
        }

        static object Convert(JsonElement v, Type t)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.String: return v.GetString();
                case JsonValueKind.Number: return System.Convert.ChangeType(v.GetDouble(), t);
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Array:
                    var items = new List<JsonElement>(v.EnumerateArray());
                    if (t == typeof(Vector3)) return new Vector3(items[0].GetSingle(), items[1].GetSingle(), items[2].GetSingle());
                    if (t.IsArray)
                    {
                        var arr = Array.CreateInstance(t.GetElementType(), items.Count);
                        for (int i = 0; i < items.Count; i++) arr.SetValue(Convert(items[i], t.GetElementType()), i);
                        return arr;
                    }
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var i in items) list.Add(Convert(i, t.GetGenericArguments()[0]));
                    return list;
                default: return null;
            }
        }
    }
}
