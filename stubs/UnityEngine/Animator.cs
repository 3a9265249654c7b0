// Stand-in for UnityEngine.Animator and its controller assets (states, transitions, clips with events, state machine behaviours): the Unity engine is not on these machines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        internal float len = 1;
        internal List<(float time, string function)> events = new List<(float, string)>();

        public float length => len;

        internal static AnimationClip Parse(JsonElement e, string name, float len)
        {
            var c = new AnimationClip { name = name, len = e.TryGetProperty("length", out var l) ? l.GetSingle() : len };
            if (e.TryGetProperty("events", out var evs))
                foreach (var ev in evs.EnumerateArray())
                {
                    c.events.Add((ev.GetProperty("time").GetSingle(), ev.GetProperty("function").GetString()));
                }
            return c;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            public string name, next, clip;
            public float length;
            public Type[] behaviours;
        }

        internal sealed class Transition
        {
            public string from, to, trigger, boolName;
            public bool value;
        }

        internal string def;
        internal List<State> states = new List<State>();
        internal List<Transition> transitions = new List<Transition>();
        internal List<AnimationClip> clips = new List<AnimationClip>();
        internal Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimationClip[] animationClips => clips.Select(Clip).ToArray();

        internal AnimationClip Clip(AnimationClip original) => overrides.TryGetValue(original, out var o) && o != null ? o : original;
        internal State Find(string name) => states.Find(s => s.name == name);

        internal AnimationClip ClipOf(State s)
        {
            var c = clips.Find(x => x.name == (s.clip ?? s.name));
            return c == null ? null : Clip(c);
        }

        /// <summary>
        /// Reads the view file's "controller" object; an "overrides" list makes an AnimatorOverrideController
        /// </summary>
        internal static RuntimeAnimatorController Parse(JsonElement e, string name)
        {
            var c = e.TryGetProperty("overrides", out var ovs) ? new AnimatorOverrideController() : new RuntimeAnimatorController();
            c.name = name;
            if (e.TryGetProperty("clips", out var cl))
                foreach (var ce in cl.EnumerateArray())
                {
                    c.clips.Add(AnimationClip.Parse(ce, ce.GetProperty("name").GetString(), 1));
                }
            if (c is AnimatorOverrideController)
                foreach (var oe in ovs.EnumerateArray())
                {
                    var orig = c.clips.Find(x => x.name == oe.GetProperty("original").GetString());
                    if (orig != null && oe.TryGetProperty("override", out var ov) && ov.ValueKind == JsonValueKind.String)
                        c.overrides[orig] = AnimationClip.Parse(oe, ov.GetString(), orig.len);
                }
            foreach (var se in e.GetProperty("states").EnumerateArray())
            {
                var s = new State
                {
                    name = se.GetProperty("name").GetString(),
                    next = se.TryGetProperty("next", out var n) ? n.GetString() : null,
                    clip = se.TryGetProperty("clip", out var sc) ? sc.GetString() : null,
                    behaviours = se.TryGetProperty("behaviours", out var bs) ? bs.EnumerateArray().Select(b => Resources.FindType(b.GetString())).Where(t => t != null).ToArray() : Type.EmptyTypes,
                };
                s.length = se.TryGetProperty("length", out var l) ? l.GetSingle() : c.ClipOf(s)?.len ?? 1;
                c.states.Add(s);
            }
            c.def = e.TryGetProperty("default", out var d) ? d.GetString() : c.states.FirstOrDefault()?.name;
            if (e.TryGetProperty("transitions", out var ts))
                foreach (var te in ts.EnumerateArray())
                {
                    c.transitions.Add(new Transition
                    {
                        from = te.TryGetProperty("from", out var f) ? f.GetString() : "any",
                        to = te.GetProperty("to").GetString(),
                        trigger = te.TryGetProperty("trigger", out var tr) ? tr.GetString() : null,
                        boolName = te.TryGetProperty("bool", out var bn) ? bn.GetString() : null,
                        value = !te.TryGetProperty("value", out var v) || v.GetBoolean(),
                    });
                }
            return c;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public int overridesCount => clips.Count;

        /// <summary>
        /// One (original, override) pair per clip of the controller; the override is null where none is set
        /// </summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (var c in clips)
            {
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, this.overrides.TryGetValue(c, out var o) ? o : null));
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        float len, norm;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            this.name = name;
            len = length;
            norm = normalizedTime;
        }

        public float length => len;
        public float normalizedTime => norm;
        public bool IsName(string name) => name != null && (name == this.name || name == "Base Layer." + this.name);
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController ctrl;
        RuntimeAnimatorController.State cur;
        float t, evFrom;
        string pending;
        float pendingNorm;
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> behs = new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();

        public float speed { get; set; } = 1;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => ctrl;
            set
            {
                ctrl = value;
                behs.Clear();
                Rebind();
            }
        }

        internal void SetController(JsonElement e) => runtimeAnimatorController = RuntimeAnimatorController.Parse(e, name);

        /// <summary>
        /// Unity resets an animator's state and parameters when it is enabled again
        /// </summary>
        internal override void EngineEnable() => Rebind();

        void Rebind()
        {
            cur = null;
            pending = null;
            t = 0;
            triggers.Clear();
            bools.Clear();
        }

        public void Play(string stateName) => Play(stateName, 0, float.NegativeInfinity);

        /// <summary>
        /// The state changes on the next update; the default normalizedTime keeps a state that already plays
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (ctrl == null) return;
            if (ctrl.Find(stateName) == null)
            {
                Debug.LogWarning($"Animator.GotoState: State could not be found: {stateName} ({name})");
                return;
            }
            pending = stateName;
            pendingNorm = normalizedTime;
        }

        /// <summary>
        /// SetTrigger, SetBool and GetBool accept any name here, and an unknown bool reads false;
        /// Unity logs a "Parameter does not exist" warning for names the controller does not
        /// define.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

        StateMachineBehaviour[] Behs(RuntimeAnimatorController.State s)
        {
            if (!behs.TryGetValue(s, out var b))
                behs[s] = b = s.behaviours.Select(x => (StateMachineBehaviour)Activator.CreateInstance(x, true)).ToArray();
            return b;
        }

        /// <summary>
        /// layerIndex is ignored because this stub has a single layer, while Unity returns the
        /// state of the layer that was asked for.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = cur ?? ctrl?.Find(ctrl.def);
            return s == null ? default : Info(s);
        }

        AnimatorStateInfo Info(RuntimeAnimatorController.State s) => new AnimatorStateInfo(s.name, s.length, s == cur && s.length > 0 ? t / s.length : 0);

        public void Update(float deltaTime)
        {
            if (ctrl == null || ctrl.states.Count == 0) return;
            if (pending != null)
            {
                var p = pending;
                pending = null;
                if (!(float.IsNegativeInfinity(pendingNorm) && cur?.name == p)) Enter(p, float.IsNegativeInfinity(pendingNorm) ? 0 : pendingNorm);
            }
            else if (cur == null) Enter(ctrl.def, 0);
            if (cur == null) return;
            foreach (var tr in ctrl.transitions)
            {
                if (tr.from != "any" && tr.from != cur.name) continue;
                if (tr.trigger != null ? !triggers.Contains(tr.trigger) : tr.boolName == null || GetBool(tr.boolName) != tr.value || tr.to == cur.name) continue;
                if (tr.trigger != null) triggers.Remove(tr.trigger);
                // The transition switches states immediately, with no blend, whereas Unity can
                // crossfade over the transition's duration.
                Enter(tr.to, 0);
                break;
            }
            t += deltaTime * speed;
            for (int guard = 0; guard < 16 && cur != null; guard++)
            {
                var s = cur;
                float end = s.next != null ? Math.Min(t, s.length) : t;
                FireEvents(s, evFrom, end);
                evFrom = end;
                if (cur != s || s.next == null || t < s.length) break;
                float left = t - s.length;
                Enter(s.next, 0);
                t = left;
            }
            if (cur != null)
                foreach (var b in Behs(cur))
                {
                    b.OnStateUpdate(this, Info(cur), 0);
                }
        }

        void Enter(string stateName, float norm)
        {
            var s = ctrl.Find(stateName);
            if (s == null) return;
            if (cur != null)
            {
                var old = cur;
                foreach (var b in Behs(old))
                {
                    b.OnStateExit(this, Info(old), 0);
                }
            }
            cur = s;
            t = norm * s.length;
            evFrom = t - 1e-6f;
            foreach (var b in Behs(s))
            {
                b.OnStateEnter(this, Info(s), 0);
            }
        }

        /// <summary>
        /// Animation events call the named parameterless method on the MonoBehaviours of this GameObject
        /// </summary>
        void FireEvents(RuntimeAnimatorController.State s, float from, float to)
        {
            var clip = ctrl.ClipOf(s);
            if (clip == null || to <= from) return;
            foreach (var (time, fn) in clip.events.ToArray())
            {
                if (time <= from || time > to) continue;
                foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = null;
                    for (var ty = mb.GetType(); ty != null && m == null; ty = ty.BaseType)
                    {
                        // Only parameterless methods are found; Unity also calls receivers that
                        // take a float, int, string, Object or AnimationEvent.
                        m = ty.GetMethod(fn, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                    // A component without the method is skipped silently; when no receiver exists
                    // at all, Unity logs an "AnimationEvent has no receiver" error.
                    if (m == null) continue;
                    try { m.Invoke(mb, null); }
                    catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                }
            }
        }

        protected internal override string DumpState() => cur != null ? "state " + cur.name : null;

        protected internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            var a = (Animator)src;
            ctrl = a.ctrl;
            speed = a.speed;
            enabledSelf = a.enabledSelf;
        }
    }

    /// <summary>
    /// Legacy animation component: no clip data here, it only records whether it plays (Dump() shows it)
    /// </summary>
    public sealed class Animation : Behaviour
    {
        bool playing;

        /// <summary>
        /// Always returns true, whereas Unity's Animation.Play returns false when there is no
        /// default clip to play.
        /// </summary>
        public bool Play() => playing = true;
        public void Stop() => playing = false;

        protected internal override string DumpState() => playing ? "playing" : null;
    }
}
