/*
 * Keeps one KeyState per HotkeyDefine, indexed by the enum's numeric value, and refreshes them all
 * once per frame in Update. A button hotkey is held while any bound key or pad button is pressed.
 * A stick is held from magnitude 0.5 up and reports a change of direction in Dir. After the states
 * are refreshed the device mode is worked out, and only then does the top panel read the hotkeys,
 * so panels see this frame's edges and mode. One instance survives scene loads, and any other
 * instance stays idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace Dradavio
{
    /// <summary>
    /// Reads keyboard, mouse and gamepad each frame, follows the device used last (CurInputMode) and hands
    /// the hotkeys to the top-most shown panel. The left stick drives DirectionMove only and the arrow keys
    /// and d-pad MoveUp/Down/Left/Right only, so one press never moves a selection twice.
    /// </summary>
    public class CustomInputManager : MonoBehaviour
    {
        /// <summary>
        /// Held is this frame's state; Down and Up are edges that are true only in the first frame
        /// pressed or released.
        /// </summary>
        public struct KeyState
        {
            public bool Held;
            public bool Down;
            public bool Up;
            public Vector2 Value;          // stick value (sticks only)
            public InputDirection? Dir;    // set in the frame the stick is pushed into a new direction
        }

        /// <summary>
        /// Stick magnitude from 0.5 up counts as pressed for both Held and ToDir; (0.3, 0.3) has
        /// magnitude about 0.42 and is ignored.
        /// </summary>
        private const float StickPress = 0.5f;

        /// <summary>
        /// A hotkey missing here, such as the SkillWorkShop ones, can only be pressed on a pad, and
        /// those missing from PadBinds only on the keyboard.
        /// </summary>
        private static readonly Dictionary<HotkeyDefine, Key[]> KeyBinds = new Dictionary<HotkeyDefine, Key[]>
        {
            { HotkeyDefine.Confirm, new[] { Key.Enter, Key.NumpadEnter, Key.Space } },
            { HotkeyDefine.Escape, new[] { Key.Escape } },
            { HotkeyDefine.MoveUp, new[] { Key.UpArrow } },
            { HotkeyDefine.MoveDown, new[] { Key.DownArrow } },
            { HotkeyDefine.MoveLeft, new[] { Key.LeftArrow } },
            { HotkeyDefine.MoveRight, new[] { Key.RightArrow } },
            { HotkeyDefine.GeneralLB, new[] { Key.Q } },
            { HotkeyDefine.GeneralRB, new[] { Key.E } },
            { HotkeyDefine.Inventory, new[] { Key.Tab } },
            { HotkeyDefine.TrainOpenSetting, new[] { Key.T } },
            { HotkeyDefine.SkillNodeComponentOp, new[] { Key.LeftShift, Key.RightShift } },
            { HotkeyDefine.Detail, new[] { Key.F } },
            { HotkeyDefine.SkillNodeRecycle, new[] { Key.R } },
        };

        /// <summary>
        /// Bindings are selectors because Gamepad.current can change between frames; one button can
        /// serve several hotkeys, e.g. selectButton drives both Inventory and Detail.
        /// </summary>
        private static readonly Dictionary<HotkeyDefine, Func<Gamepad, ButtonControl>[]> PadBinds = new Dictionary<HotkeyDefine, Func<Gamepad, ButtonControl>[]>
        {
            { HotkeyDefine.Confirm, new Func<Gamepad, ButtonControl>[] { p => p.buttonSouth } },
            { HotkeyDefine.Escape, new Func<Gamepad, ButtonControl>[] { p => p.buttonEast, p => p.startButton } },
            { HotkeyDefine.MoveUp, new Func<Gamepad, ButtonControl>[] { p => p.dpad.up } },
            { HotkeyDefine.MoveDown, new Func<Gamepad, ButtonControl>[] { p => p.dpad.down } },
            { HotkeyDefine.MoveLeft, new Func<Gamepad, ButtonControl>[] { p => p.dpad.left } },
            { HotkeyDefine.MoveRight, new Func<Gamepad, ButtonControl>[] { p => p.dpad.right } },
            { HotkeyDefine.GeneralLB, new Func<Gamepad, ButtonControl>[] { p => p.leftShoulder } },
            { HotkeyDefine.GeneralRB, new Func<Gamepad, ButtonControl>[] { p => p.rightShoulder } },
            { HotkeyDefine.Inventory, new Func<Gamepad, ButtonControl>[] { p => p.selectButton } },
            { HotkeyDefine.TrainOpenSetting, new Func<Gamepad, ButtonControl>[] { p => p.buttonNorth } },
            { HotkeyDefine.Detail, new Func<Gamepad, ButtonControl>[] { p => p.selectButton } },
            { HotkeyDefine.SkillWorkShopY, new Func<Gamepad, ButtonControl>[] { p => p.buttonNorth } },
            { HotkeyDefine.SkillWorkShopX, new Func<Gamepad, ButtonControl>[] { p => p.buttonWest } },
            { HotkeyDefine.SkillWorkShopA, new Func<Gamepad, ButtonControl>[] { p => p.buttonSouth } },
            { HotkeyDefine.SkillWorkShopB, new Func<Gamepad, ButtonControl>[] { p => p.buttonEast } },
            { HotkeyDefine.SkillWorkShopLB, new Func<Gamepad, ButtonControl>[] { p => p.leftShoulder } },
            { HotkeyDefine.SkillWorkShopRB, new Func<Gamepad, ButtonControl>[] { p => p.rightShoulder } },
            { HotkeyDefine.SkillWorkShopLT, new Func<Gamepad, ButtonControl>[] { p => p.leftTrigger } },
            { HotkeyDefine.SkillWorkShopRT, new Func<Gamepad, ButtonControl>[] { p => p.rightTrigger } },
            { HotkeyDefine.SkillWorkShopComponent, new Func<Gamepad, ButtonControl>[] { p => p.startButton } },
            { HotkeyDefine.SkillWorkShopLS, new Func<Gamepad, ButtonControl>[] { p => p.leftStickButton } },
        };

        private static readonly HotkeyDefine[] AllKeys = (HotkeyDefine[])Enum.GetValues(typeof(HotkeyDefine));

        private static CustomInputManager instance;
        /// <summary>
        /// Creates a host object on first use when none exists; its Awake then sets instance as
        /// well.
        /// </summary>
        public static CustomInputManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject(nameof(CustomInputManager)).AddComponent<CustomInputManager>();
                }
                return instance;
            }
        }

        public InputMode CurInputMode { get; private set; } = InputMode.Keyboard;

        /// <summary>
        /// HotkeyDefine values must run from 0 to Length-1 without gaps, or states[(int)key] would
        /// go out of range or two hotkeys would share a slot.
        /// </summary>
        private readonly KeyState[] states = new KeyState[AllKeys.Length];

        private void Awake()
        {
            // Always takes over instance, so the object that woke most recently is the one that
            // updates; DontDestroyOnLoad keeps it across scene loads.
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Returns a copy of the struct, so callers cannot change the stored state.
        /// </summary>
        public KeyState GetState(HotkeyDefine key) => states[(int)key];

        private void Update()
        {
            // Only the current instance refreshes states and dispatches hotkeys, so neither
            // happens twice in a frame.
            if (instance != this)
            {
                return;
            }
            var kb = Keyboard.current;
            var pad = Gamepad.current;
            foreach (var key in AllKeys)
            {
                // Taken by ref so the writes below change the array slot rather than a copy.
                ref KeyState s = ref states[(int)key];
                bool held = false;
                if (key == HotkeyDefine.DirectionMove || key == HotkeyDefine.RightStick)
                {
                    // With no pad connected the stick reads zero and releases, so Up fires if it
                    // was held.
                    Vector2 v = pad == null ? Vector2.zero : (key == HotkeyDefine.DirectionMove ? pad.leftStick : pad.rightStick).ReadValue();
                    held = v.magnitude >= StickPress;
                    InputDirection? dir = ToDir(v);
                    // Dir is set only when the direction differs from last frame's: moving from
                    // (0.8, 0.1) to (0.2, 0.9) gives Up once, then null while it is held.
                    s.Dir = dir != ToDir(s.Value) ? dir : null;
                    // Stored only after the comparison above, because ToDir(s.Value) has to see
                    // last frame's value.
                    s.Value = v;
                }
                else
                {
                    if (kb != null && KeyBinds.TryGetValue(key, out var ks))
                    {
                        foreach (var k in ks)
                        {
                            // Held is the OR of all bindings, so releasing one key while another
                            // bound key or button is still down gives no Up.
                            held |= kb[k].isPressed;
                        }
                    }
                    if (pad != null && PadBinds.TryGetValue(key, out var ps))
                    {
                        foreach (var p in ps)
                        {
                            held |= p(pad).isPressed;
                        }
                    }
                }
                s.Down = held && !s.Held;
                s.Up = !held && s.Held;
                s.Held = held;
            }
            // The mode is settled before panels read hotkeys, so a handler sees the device that
            // made this frame's input.
            UpdateInputMode();
            // Only the top panel of the current UIManager gets hotkeys; unscaled delta keeps
            // timing running even when timeScale is 0.
            UIManager.Current?.TopPanel?.HandleHotkeys(this, Time.unscaledDeltaTime);
        }

        private static InputDirection? ToDir(Vector2 v)
        {
            if (v.magnitude < StickPress)
            {
                return null;
            }
            // The larger axis wins and an exact tie counts as vertical: (0.6, 0.6) is Up, (0.6,
            // -0.6) Down, (-0.9, 0.2) Left.
            return Mathf.Abs(v.x) > Mathf.Abs(v.y) ? (v.x < 0 ? InputDirection.Left : InputDirection.Right)
                : (v.y > 0 ? InputDirection.Up : InputDirection.Down);
        }

        /// <summary>
        /// A press on the pad switches to Gamepad, a key press or any mouse use back to Keyboard.
        /// </summary>
        private void UpdateInputMode()
        {
            InputMode mode = CurInputMode;
            var kb = Keyboard.current;
            var mouse = Mouse.current;
            var pad = Gamepad.current;
            // The pad is checked first, so a frame with both pad and keyboard input ends in
            // Gamepad mode; any mouse movement counts as Keyboard.
            if (pad != null && PadUsed(pad))
            {
                mode = InputMode.Gamepad;
            }
            else if ((kb != null && kb.anyKey.wasPressedThisFrame) || (mouse != null && (mouse.leftButton.wasPressedThisFrame
                || mouse.rightButton.wasPressedThisFrame || mouse.delta.ReadValue() != Vector2.zero)))
            {
                mode = InputMode.Keyboard;
            }
            // The event fires only on an actual change, not every frame.
            if (mode != CurInputMode)
            {
                CurInputMode = mode;
                EventHub.I.NotifyInputModeChangeTo(mode);
            }
        }

        private bool PadUsed(Gamepad p)
        {
            // Covers every pad button, triggers and d-pad included, so any new press on the pad
            // switches the mode.
            ButtonControl[] bs =
            {
                p.buttonSouth, p.buttonEast, p.buttonWest, p.buttonNorth, p.leftShoulder, p.rightShoulder,
                p.leftTrigger, p.rightTrigger, p.startButton, p.selectButton, p.leftStickButton, p.rightStickButton,
                p.dpad.up, p.dpad.down, p.dpad.left, p.dpad.right,
            };
            foreach (var b in bs)
            {
                if (b.wasPressedThisFrame)
                {
                    return true;
                }
            }
            // Stick use counts only in the frame Dir is set, so a stick held still does not switch
            // the mode back after a key press; this relies on Update having refreshed states
            // earlier in the frame.
            return states[(int)HotkeyDefine.DirectionMove].Dir != null || states[(int)HotkeyDefine.RightStick].Dir != null;
        }
    }
}
