// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour: the Unity engine is not on these machines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objName = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name { get => objName; set => objName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;

        /// <summary>
        /// Destroyed objects compare equal to null, as in Unity
        /// </summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent);
        public static void Destroy(Object obj) => EngineHost.Destroy(obj);
        /// <summary>
        /// The body is empty in this stub. Unity marks the object to survive scene loads, but here
        /// the call changes nothing.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in EngineHost.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.comps)
                {
                    if (c is T t && (!(c is Behaviour b) || b.enabled)) return t;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool self = true;
        internal bool template; // a loaded prefab or one being built: not in the scene, no lifecycle

        public GameObject(string name) : this(name, false, false) { }

        internal GameObject(string name, bool rect, bool template)
        {
            this.name = name;
            this.template = template;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            if (!template) EngineHost.roots.Add(this);
        }

        public Transform transform => tr;
        public bool activeSelf => self;
        public bool activeInHierarchy => !template && !destroyed && ActiveChain;
        internal bool ActiveChain => self && (tr.par == null || tr.par.go.ActiveChain);

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            EngineHost.Sync(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform)) return tr as RectTransform ?? tr.ToRect();
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in rc.types)
                {
                    if (t != null && GetComponent(t) == null) AddComponent(t);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is Behaviour b && !template)
            {
                EngineHost.Register(b);
                EngineHost.SyncBehaviour(b);
            }
            return c;
        }

        public Component GetComponent(Type type) => comps.FirstOrDefault(c => type.IsInstanceOfType(c));

        public T GetComponent<T>()
        {
            foreach (var c in comps)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.ActiveChain) return;
            list.AddRange(g.comps.OfType<T>());
            foreach (var ch in g.tr.kids)
            {
                Collect(ch.go, inactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.par)
            {
                var c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go?.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        /// <summary>
        /// What Dump() prints beside the object's name; null prints nothing
        /// </summary>
        protected internal virtual string DumpState() => null;

        /// <summary>
        /// Instantiate copies the source's state into a fresh component; remap maps objects inside the copied hierarchy
        /// </summary>
        protected internal virtual void CopyFrom(Component src, Func<Object, Object> remap) => Cloner.CopyFields(src, this, remap);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledSelf = true;
        [NonSerialized] internal bool awoken, onEnabled, started;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (go != null) EngineHost.SyncBehaviour(this);
            }
        }

        public bool isActiveAndEnabled => onEnabled;

        /// <summary>
        /// Engine-side lifecycle of stand-in components (game MonoBehaviours get their messages by reflection)
        /// </summary>
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null) EngineHost.StopCoroutines(this, routine);
        }

        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, null);
    }
}
