// Stand-in for the Unity player loop (frame loop, lifecycle messages, coroutines, destroys): the Unity engine is not on these machines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();

        public static event Action<float> AfterLateUpdate;
        public static event Action EndOfFrame;
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;

        /// <summary>
        /// Runs one frame
        /// </summary>
        public static void Step(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            foreach (var r in roots.ToArray())
            {
                Sync(r);
            }
            var now = behaviours.ToArray();
            foreach (var b in now)
            {
                if (b.onEnabled && !b.started && !b.destroyed && b is MonoBehaviour)
                {
                    b.started = true;
                    Send(b, Msg.Start);
                }
            }
            foreach (var b in now)
            {
                if (b.onEnabled && b.started && !b.destroyed) Send(b, Msg.Update);
            }
            foreach (var c in coroutines.ToArray())
            {
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) StopCoroutines(c.owner, c);
                else if (!c.done && c.frame != Time.frameCount) Advance(c);
            }
            foreach (var b in now)
            {
                if (b.onEnabled && b.started && !b.destroyed) Send(b, Msg.LateUpdate);
            }
            // Animators are advanced here, after LateUpdate. In Unity the animation update runs
            // after Update and before LateUpdate, so in this stub LateUpdate code sees the pose
            // from the previous frame rather than the current one.
            foreach (var b in behaviours.ToArray())
            {
                if (b is Animator a && a.onEnabled && !a.destroyed) a.Update(Time.deltaTime);
            }
            AfterLateUpdate?.Invoke(Time.deltaTime);
            while (toDestroy.Count > 0)
            {
                var o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            EndOfFrame?.Invoke();
            if (QuitRequested) Quit();
        }

        static bool quitSent;

        /// <summary>
        /// Sends OnApplicationQuit to every live MonoBehaviour (once; Application.Quit leads here at the end of the frame)
        /// </summary>
        public static void Quit()
        {
            if (quitSent) return;
            quitSent = true;
            foreach (var b in behaviours.ToArray())
            {
                if (!b.destroyed) Send(b, Msg.OnApplicationQuit);
            }
        }

        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (var r in roots.ToArray())
            {
                DumpObj(r, 0, sb);
            }
            foreach (var u in OpenedUrls)
            {
                sb.Append("url: ").Append(u).Append('\n');
            }
            sb.Append($"display: {Screen.width}x{Screen.height} {(Screen.fullScreen ? "full screen" : "windowed")}, vSyncCount {QualitySettings.vSyncCount}, targetFrameRate {Application.targetFrameRate}, locale {Localization.Settings.LocalizationSettings.SelectedLocale?.Identifier.Code}\n");
            return sb.ToString();
        }

        static void DumpObj(GameObject g, int depth, StringBuilder sb)
        {
            if (!g.self || g.destroyed) return;
            sb.Append(' ', depth * 2).Append(g.name);
            foreach (var c in g.comps)
            {
                var s = c.DumpState();
                if (s != null) sb.Append(" [").Append(s).Append(']');
            }
            sb.Append('\n');
            foreach (var k in g.tr.kids)
            {
                DumpObj(k.go, depth + 1, sb);
            }
        }

        /// <summary>
        /// Path as Dump() prints it: names joined by '/', the first one a root object; active objects first
        /// </summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            IEnumerable<GameObject> level = roots;
            GameObject hit = null;
            foreach (var p in parts)
            {
                var cands = level.Where(g => !g.destroyed && g.name == p).ToList();
                hit = cands.FirstOrDefault(g => g.activeInHierarchy) ?? cands.FirstOrDefault();
                if (hit == null) return null;
                level = hit.tr.kids.Select(k => k.go);
            }
            return hit;
        }

        /// <summary>
        /// Destroys every object, the last made first, and clears the engine state (between tests)
        /// </summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray().Reverse())
            {
                try { DestroyNow(r); }
                catch (Exception e) { Console.Error.WriteLine("Reset: " + e); }
            }
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            OpenedUrls.Clear();
            QuitRequested = quitSent = false;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
            Resources.ClearCache();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                yield return g;
                for (int i = g.tr.kids.Count - 1; i >= 0; i--)
                {
                    stack.Push(g.tr.kids[i].go);
                }
            }
        }

        internal static List<Transform> RootTransforms() => roots.Select(r => r.tr).ToList();

        // ---- lifecycle ----

        enum Msg { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit }

        static readonly Dictionary<Type, MethodInfo[]> methodCache = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo[] Methods(Type type)
        {
            if (methodCache.TryGetValue(type, out var ms)) return ms;
            var names = Enum.GetNames(typeof(Msg));
            ms = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour) && ms[i] == null; t = t.BaseType)
                {
                    ms[i] = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
            }
            return methodCache[type] = ms;
        }

        static void Send(Behaviour b, Msg msg)
        {
            if (msg == Msg.OnEnable) b.EngineEnable();
            if (msg == Msg.OnDisable) b.EngineDisable();
            if (!(b is MonoBehaviour mb)) return;
            var m = Methods(b.GetType())[(int)msg];
            if (m == null) return;
            object r;
            // An exception thrown by a message method is rethrown with its original stack and ends
            // the whole Step. Unity instead logs such an exception and goes on with the other
            // behaviours and the rest of the frame.
            try { r = m.Invoke(b, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            if (r is IEnumerator e2 && msg == Msg.Start) StartCoroutine(mb, e2);
        }

        internal static void Register(Behaviour b)
        {
            if (!behaviours.Contains(b)) behaviours.Add(b);
        }

        /// <summary>
        /// Brings the lifecycle of g and its children up to date with their active/enabled state
        /// </summary>
        internal static void Sync(GameObject g)
        {
            if (g.template || g.destroyed) return;
            foreach (var c in g.comps.ToArray())
            {
                if (c is Behaviour b) SyncBehaviour(b);
            }
            foreach (var k in g.tr.kids.ToArray())
            {
                Sync(k.go);
            }
        }

        internal static void SyncBehaviour(Behaviour b)
        {
            var g = b.go;
            if (g == null || g.template || b.destroyed) return;
            if (!b.awoken && g.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, Msg.Awake);
            }
            bool want = b.awoken && b.enabledSelf && g.activeInHierarchy && !b.destroyed;
            if (want && !b.onEnabled)
            {
                b.onEnabled = true;
                Send(b, Msg.OnEnable);
            }
            else if (!want && b.onEnabled)
            {
                b.onEnabled = false;
                if (!g.activeInHierarchy && b is MonoBehaviour mb) StopCoroutines(mb, null);
                Send(b, Msg.OnDisable);
            }
        }

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed || toDestroy.Contains(o)) return;
            // Destroying a Transform here destroys its GameObject. Unity refuses to destroy a
            // Transform and only logs an error.
            if (o is Transform t) o = t.go;
            toDestroy.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                g.tr.Detach();
                DestroyTree(g);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.go?.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (var k in g.tr.kids.ToArray())
            {
                DestroyTree(k.go);
            }
            g.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.onEnabled)
                {
                    b.onEnabled = false;
                    if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                    Send(b, Msg.OnDisable);
                }
                if (b.awoken) Send(b, Msg.OnDestroy);
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>
        /// what: null stops all of owner's coroutines, else that Coroutine or the one started as (or now running) that IEnumerator
        /// </summary>
        internal static void StopCoroutines(MonoBehaviour owner, object what)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, owner) && (what == null || what == c || what is IEnumerator e && c.stack.Contains(e)))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
            }
        }

        static void Advance(Coroutine c)
        {
            c.frame = Time.frameCount;
            if (Time.time < c.resumeAt) return;
            while (!c.done)
            {
                var top = c.stack.Peek();
                if (!top.MoveNext())
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        coroutines.Remove(c);
                    }
                    continue;
                }
                if (c.done) return;
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        c.resumeAt = Time.time + w.seconds;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    // Any other yielded value, a Coroutine included, resumes the routine on the
                    // next frame. Unity makes a routine that yields a Coroutine wait until that
                    // coroutine has finished.
                    default:
                        return;
                }
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
}
