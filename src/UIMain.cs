using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Base of every panel. Panels bind their hotkeys in Awake; CustomInputManager delivers them only
    /// while the panel is the top-most shown one (UIManager.TopPanel).
    /// </summary>
    public class UIMain : UIContent
    {
        private enum OpKind
        {
            Button,
            Bool,
            Vector,
            Direction,
            VectorRepeat,
            ButtonRepeat,
            LongPress,
        }

        private class HotkeyOp
        {
            public HotkeyDefine Key;
            public OpKind Kind;
            public Action Op;
            public Action LongOp;
            public Action<bool> BoolOp;
            public Action<Vector2> VectorOp;
            public Action<InputDirection> DirOp;
            public float Time;
            public float Held;
            public float Next;
            public bool Long;
            public bool Done;
            public Vector2 Last;
        }

        private const float RepeatDelay = 0.4f;    // hold before a repeat op starts
        private const float LongPressStart = 0.5f; // hold that turns a press into a long press

        private readonly List<HotkeyOp> hotkeyOps = new List<HotkeyOp>();

        protected override void OnEnable()
        {
            base.OnEnable();
            UIManager.Current?.BringToTop(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            UIManager.Current?.Remove(this);
        }

        public virtual void CloseUI()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// flag: kept for the callers' signature; every press is delivered.
        /// </summary>
        protected void AddHotkeyButtonOp(HotkeyDefine key, Action op, bool flag = false)
        {
            hotkeyOps.Add(new HotkeyOp { Key = key, Kind = OpKind.Button, Op = op });
        }

        /// <summary>
        /// One call per push of the stick into a direction.
        /// </summary>
        protected void AddHotkeyDirctionInput(HotkeyDefine key, Action<InputDirection> op)
        {
            hotkeyOps.Add(new HotkeyOp { Key = key, Kind = OpKind.Direction, DirOp = op });
        }

        /// <summary>
        /// true on press, false on release.
        /// </summary>
        protected void AddHotkeyOp(HotkeyDefine key, Action<bool> op)
        {
            hotkeyOps.Add(new HotkeyOp { Key = key, Kind = OpKind.Bool, BoolOp = op });
        }

        /// <summary>
        /// The stick value whenever it changes, the return to zero included.
        /// </summary>
        protected void AddHotkeyOp(HotkeyDefine key, Action<Vector2> op)
        {
            hotkeyOps.Add(new HotkeyOp { Key = key, Kind = OpKind.Vector, VectorOp = op });
        }

        /// <summary>
        /// While the stick stays pushed: after a short hold, every interval seconds.
        /// </summary>
        protected void AddLongPressV2InputRepeatOp(HotkeyDefine key, float interval, Action<Vector2> op)
        {
            hotkeyOps.Add(new HotkeyOp { Key = key, Kind = OpKind.VectorRepeat, VectorOp = op, Time = interval });
        }

        protected void AddLongPressButtonRepeatOp(HotkeyDefine key, float interval, Action op)
        {
            hotkeyOps.Add(new HotkeyOp { Key = key, Kind = OpKind.ButtonRepeat, Op = op, Time = interval });
        }

        /// <summary>
        /// Held past LongPressStart: onChangeToLongPress; held time seconds more: onLongPress. A key with a
        /// long press fires its button ops on release of a short press only.
        /// </summary>
        protected void AddLongPressButtonOp(HotkeyDefine key, float time, Action onChangeToLongPress, Action onLongPress)
        {
            hotkeyOps.Add(new HotkeyOp { Key = key, Kind = OpKind.LongPress, Op = onChangeToLongPress, LongOp = onLongPress, Time = time });
        }

        private HotkeyOp FindLongPress(HotkeyDefine key) => hotkeyOps.Find(o => o.Kind == OpKind.LongPress && o.Key == key);

        internal void HandleHotkeys(CustomInputManager input, float dt)
        {
            foreach (var h in hotkeyOps.ToArray())
            {
                // A handler may have closed this panel or opened another one over it.
                if (UIManager.Current == null || UIManager.Current.TopPanel != this)
                {
                    return;
                }
                var s = input.GetState(h.Key);
                switch (h.Kind)
                {
                    case OpKind.Button:
                        var lp = FindLongPress(h.Key);
                        if (lp == null ? s.Down : s.Up && !lp.Long)
                        {
                            h.Op?.Invoke();
                        }
                        break;
                    case OpKind.Bool:
                        if (s.Down || s.Up)
                        {
                            h.BoolOp?.Invoke(s.Down);
                        }
                        break;
                    case OpKind.Vector:
                        if (s.Value != h.Last)
                        {
                            h.Last = s.Value;
                            h.VectorOp?.Invoke(s.Value);
                        }
                        break;
                    case OpKind.Direction:
                        if (s.Dir.HasValue)
                        {
                            h.DirOp?.Invoke(s.Dir.Value);
                        }
                        break;
                    case OpKind.VectorRepeat:
                    case OpKind.ButtonRepeat:
                        if (!s.Held)
                        {
                            h.Held = 0;
                            h.Next = 0;
                            break;
                        }
                        h.Held += dt;
                        if (h.Held >= RepeatDelay && (h.Next -= dt) <= 1e-4f)
                        {
                            h.Next = h.Time;
                            if (h.Kind == OpKind.ButtonRepeat)
                            {
                                h.Op?.Invoke();
                            }
                            else
                            {
                                h.VectorOp?.Invoke(s.Value);
                            }
                        }
                        break;
                    case OpKind.LongPress:
                        if (s.Down)
                        {
                            h.Held = 0;
                            h.Long = h.Done = false;
                        }
                        if (!s.Held)
                        {
                            break;
                        }
                        h.Held += dt;
                        if (!h.Long && h.Held >= LongPressStart)
                        {
                            h.Long = true;
                            h.Op?.Invoke();
                        }
                        if (h.Long && !h.Done && h.Held >= LongPressStart + h.Time)
                        {
                            h.Done = true;
                            h.LongOp?.Invoke();
                        }
                        break;
                }
            }
        }
    }
}
