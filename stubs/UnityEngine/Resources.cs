// Stand-in for UnityEngine.Resources and Object.Instantiate: loads data files, view files (plain JSON prefabs) and blank placeholders; the Unity engine is not on these machines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var hit)) return hit;
            string file = Path.Combine(EngineHost.ResourcesRoot, path), last = path.Split('/').Last();
            Object r = null;
            // If no view file exists, a GameObject or component request gets a placeholder object
            // here instead of the null that Unity returns for a missing asset. A plain Object
            // request gets no placeholder and goes on to the text-file search.
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var view = File.Exists(file + ".json") ? LoadView(path, file + ".json") : null;
                if (view != null)
                {
                    r = type == typeof(Object) || type == typeof(GameObject) ? view : view.GetComponent(type);
                    if (r == null) Debug.LogWarning($"Resources.Load: view {path} has no {type.Name}");
                }
                else if (type != typeof(Object)) r = Placeholder(last, type);
            }
            // Missing TextAsset and Object requests still give null, as in Unity. Any other
            // concrete Object type that is not a component and has nothing on disk gets a blank
            // instance named after the path's last part, where Unity would return null.
            if (r == null && (type == typeof(TextAsset) || type == typeof(Object)))
            {
                var f = new[] { ".csv", ".txt", ".json", ".bytes" }.Select(e => file + e).FirstOrDefault(File.Exists);
                if (f != null) r = new TextAsset(File.ReadAllBytes(f)) { name = last };
            }
            else if (r == null && typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && type != typeof(TextAsset) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
                r = Blank(type, last);
            return cache[(path, type)] = r;
        }

        internal static void ClearCache()
        {
            cache.Clear();
            views.Clear();
        }

        static Object Blank(Type type, string name)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        /// <summary>
        /// A blank prefab: a GameObject named after the path's last part holding the requested component
        /// </summary>
        static Object Placeholder(string name, Type type)
        {
            var g = new GameObject(name, true, true);
            if (type == typeof(GameObject)) return g;
            var c = g.AddComponent(type);
            foreach (var k in g.comps.ToArray())
            {
                Fill(k, 0);
            }
            return c;
        }

        // ---- view files ----

        static GameObject LoadView(string path, string file)
        {
            if (views.TryGetValue(path, out var v)) return v;
            var pending = new List<(Component, JsonElement, GameObject)>();
            var root = Build(ParseView(file), null, null, pending);
            foreach (var (c, e, r) in pending)
            {
                if (e.TryGetProperty("fields", out var fields))
                    foreach (var p in fields.EnumerateObject())
                    {
                        SetMember(c, p.Name, p.Value, r);
                    }
                if (c is Animator a && e.TryGetProperty("controller", out var ctrl)) a.SetController(ctrl);
                // "key": the Text shows that localisation key's entry, now and whenever the locale changes
                if (c is UI.Text && e.TryGetProperty("key", out var key))
                {
                    var l = c.go.AddComponent<Localization.Components.LocalizeStringEvent>();
                    l.key = key.GetString();
                    l.Refresh(Localization.Settings.LocalizationSettings.SelectedLocale);
                }
            }
            foreach (var (c, _, _) in pending.ToArray())
            {
                Fill(c, 0);
            }
            return views[path] = root;
        }

        static JsonElement ParseView(string file) =>
            JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).RootElement;

        /// <summary>
        /// "view": "UI/X" builds that view file here (its paths relative to its own root); this element's name,
        /// components (matched to the view's by type) and children then apply on top
        /// </summary>
        static GameObject Build(JsonElement e, GameObject parent, GameObject root, List<(Component, JsonElement, GameObject)> pending)
        {
            GameObject g;
            if (e.TryGetProperty("view", out var inc))
            {
                g = Build(ParseView(Path.Combine(EngineHost.ResourcesRoot, inc.GetString()) + ".json"), parent, null, pending);
                if (e.TryGetProperty("name", out var iname)) g.name = iname.GetString();
            }
            else
            {
                g = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", true, true);
                if (parent != null)
                {
                    g.tr.par = parent.tr;
                    parent.tr.kids.Add(g.tr);
                }
            }
            root ??= g;
            if (e.TryGetProperty("active", out var act)) g.self = act.GetBoolean();
            if (e.TryGetProperty("components", out var comps))
                foreach (var ce in comps.EnumerateArray())
                {
                    var t = FindType(ce.GetProperty("type").GetString());
                    if (t == null) continue;
                    pending.Add((typeof(Transform).IsAssignableFrom(t) ? (Component)g.AddComponent(t) : g.GetComponents<Component>().FirstOrDefault(c => c.GetType() == t && !pending.Any(p => p.Item1 == (object)c && p.Item3 == root)) ?? g.AddComponent(t), ce, root));
                }
            if (e.TryGetProperty("children", out var kids))
                foreach (var ke in kids.EnumerateArray())
                {
                    Build(ke, g, root, pending);
                }
            return g;
        }

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            if (t == null) Debug.LogWarning("Resources: unknown type " + name);
            return types[name] = t;
        }

        static void SetMember(object target, string name, JsonElement v, GameObject root)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All);
                if (f != null) { f.SetValue(target, Convert(v, f.FieldType, root)); return; }
                var p = t.GetProperty(name, All);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(v, p.PropertyType, root)); return; }
            }
            Debug.LogWarning($"Resources: {target.GetType().Name} has no member {name}");
        }

        static object Convert(JsonElement v, Type t, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var path = v.GetString();
                var g = path == "" ? root : root.tr.Find(path)?.go;
                if (g == null) Debug.LogWarning("Resources: no object at " + path + " in " + root.name);
                return t == typeof(GameObject) ? g : g?.GetComponent(t);
            }
            if (typeof(Object).IsAssignableFrom(t)) return Load(v.GetString(), t);
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt32()) : Enum.Parse(t, v.GetString());
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                var items = v.EnumerateArray().ToList();
                var arr = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    arr.SetValue(Convert(items[i], t.GetElementType(), root), i);
                }
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in v.EnumerateArray())
                {
                    list.Add(Convert(item, t.GetGenericArguments()[0], root));
                }
                return list;
            }
            var o = Activator.CreateInstance(t, true);
            if (v.ValueKind == JsonValueKind.Array)
            {
                // a struct of floats given as [x, y, ...] (Vector2/3, Color, Rect)
                if (o is Color) o = Color.white;
                var fs = t.GetFields(All).Where(f => f.FieldType == typeof(float) || f.FieldType == typeof(int)).ToList();
                int i = 0;
                foreach (var item in v.EnumerateArray())
                {
                    fs[i].SetValue(o, System.Convert.ChangeType(item.GetDouble(), fs[i++].FieldType, CultureInfo.InvariantCulture));
                }
                return o;
            }
            foreach (var p in v.EnumerateObject())
            {
                SetMember(o, p.Name, p.Value, root);
            }
            return o;
        }

        internal static bool NonSer(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute));

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(All))
                {
                    if (!NonSer(f) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
                }
            }
        }

        /// <summary>
        /// Gives every serialized field still null a blank value, as the engine's loader would; object fields get placeholder children
        /// </summary>
        static void Fill(Component c, int depth)
        {
            // Unlike Unity, where an unassigned object reference stays null after loading, a null
            // GameObject or non-abstract component field here gets a new child object holding it,
            // up to three levels deep. A null Texture or Sprite field gets a blank one.
            foreach (var f in SerializedFields(c.GetType()))
            {
                var ft = f.FieldType;
                if (f.GetValue(c) != null && !(f.GetValue(c) is Object o && o == null)) continue;
                if (ft == typeof(string)) f.SetValue(c, "");
                else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                else if ((ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) && !ft.IsAbstract && depth < 3)
                {
                    var g = new GameObject(f.Name, true, true);
                    g.tr.par = c.go.tr;
                    c.go.tr.kids.Add(g.tr);
                    if (ft == typeof(GameObject)) f.SetValue(c, g);
                    else
                    {
                        var nc = g.AddComponent(ft);
                        f.SetValue(c, nc);
                        foreach (var k in g.comps.ToArray())
                        {
                            Fill(k, depth + 1);
                        }
                    }
                }
                else if (typeof(Texture).IsAssignableFrom(ft) || ft == typeof(Sprite)) f.SetValue(c, Blank(ft == typeof(Texture) ? typeof(Texture2D) : ft, f.Name));
                else if (!ft.IsValueType && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute)) && ft.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(ft));
            }
        }
    }

    /// <summary>
    /// Instantiate: a deep copy of a hierarchy; references to objects inside it point at the copies
    /// </summary>
    static class Cloner
    {
        const BindingFlags All = Resources.All;

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                // An Object outside any hierarchy gets a shallow MemberwiseClone, so the copy
                // shares lists and nested objects with the original. Unity's Instantiate copies
                // such an object's serialized fields instead.
                var copy = (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(srcGo, map, pairs);
            root.name = srcGo.name + "(Clone)";
            Object Remap(Object o) => o is not null && map.TryGetValue(o, out var m) ? m : o;
            foreach (var (s, d) in pairs)
            {
                d.CopyFrom(s, Remap);
            }
            if (parent != null)
            {
                root.tr.par = parent;
                parent.kids.Add(root.tr);
            }
            var live = !(parent?.go.template ?? false);
            if (live)
            {
                foreach (var (_, d) in pairs)
                {
                    d.go.template = false;
                }
                if (parent == null) EngineHost.roots.Add(root);
                foreach (var (_, d) in pairs)
                {
                    if (d is Behaviour b) EngineHost.Register(b);
                }
                EngineHost.Sync(root);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, src.tr is RectTransform, true) { self = src.self };
            map[src] = g;
            foreach (var sc in src.comps)
            {
                var dc = sc is Transform ? g.tr : g.comps.FirstOrDefault(c => c.GetType() == sc.GetType() && !map.ContainsValue(c)) ?? g.AddComponent(sc.GetType());
                map[sc] = dc;
                pairs.Add((sc, dc));
            }
            foreach (var k in src.tr.kids)
            {
                var kg = CloneTree(k.go, map, pairs);
                kg.tr.par = g.tr;
                g.tr.kids.Add(kg.tr);
            }
            return g;
        }

        /// <summary>
        /// Default Component.CopyFrom: serialized fields of game types, every field of the engine's own types
        /// </summary>
        internal static void CopyFields(Component src, Component dst, Func<Object, Object> remap)
        {
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (var f in t.GetFields(All))
                {
                    if (Resources.NonSer(f) || f.IsLiteral) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    f.SetValue(dst, Clone(f.GetValue(src), remap, 0));
                }
            }
            if (src is Behaviour sb) ((Behaviour)dst).enabledSelf = sb.enabledSelf;
        }

        static bool IsEngine(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("DG."));

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngine(t) && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static object Clone(object v, Func<Object, Object> remap, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return remap(o);
                case string _: return v;
                case Delegate _: return v;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++)
                    {
                        arr.SetValue(Clone(a.GetValue(i), remap, depth + 1), i);
                    }
                    return arr;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 8) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                {
                    list.Add(Clone(item, remap, depth + 1));
                }
                return list;
            }
            if (!(t.IsDefined(typeof(SerializableAttribute), false) || IsEngine(t)) || t.GetConstructor(All, Type.EmptyTypes) == null) return v;
            var copy = Activator.CreateInstance(t, true);
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
            {
                foreach (var f in bt.GetFields(All))
                {
                    if (!Resources.NonSer(f)) f.SetValue(copy, Clone(f.GetValue(v), remap, depth + 1));
                }
            }
            return copy;
        }
    }
}
