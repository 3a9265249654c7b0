// Stand-in for Unity's Input System package (Keyboard, Mouse, Gamepad and their controls): the Unity engine is not
// on these machines. The host sets control states through InputHost; edges last one frame.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        internal bool down, prev, pulse; // pulse: pressed by InputHost.Press, released after the next frame
        internal Func<bool> source;      // derived buttons (stick directions, anyKey) read their state from here

        public bool isPressed => source != null ? source() : down;

        public bool wasPressedThisFrame => isPressed && !prev;

        /// <summary>
        /// Gives only 0 or 1. Unity's ButtonControl reads the control's actual value, so a
        /// half-pulled trigger gives a fraction there.
        /// </summary>
        public float ReadValue() => isPressed ? 1 : 0;
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control
    {
        internal Vector2 value;

        public virtual Vector2 ReadValue() => value;
    }

    public class StickControl : Vector2Control
    {
        public ButtonControl up { get; internal set; }
        public ButtonControl down { get; internal set; }
        public ButtonControl left { get; internal set; }
        public ButtonControl right { get; internal set; }
    }

    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; internal set; }
        public ButtonControl down { get; internal set; }
        public ButtonControl left { get; internal set; }
        public ButtonControl right { get; internal set; }

        /// <summary>
        /// A diagonal such as up plus right reads (1, 1) here, while Unity's dpad normalizes it to
        /// a vector of length 1.
        /// </summary>
        public override Vector2 ReadValue() =>
            new Vector2(right.ReadValue() - left.ReadValue(), up.ReadValue() - down.ReadValue());
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        /// <summary>
        /// Only these keys exist, and their numbers differ from Unity's Key enum, which has further
        /// keys between Tab and A. Only the names match Unity, not integers cast to Key.
        /// </summary>
        None, Space, Enter, Tab, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftShift, RightShift, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, NumpadEnter
    }

    public class InputDevice
    {
        internal readonly List<ButtonControl> buttons = new List<ButtonControl>();

        internal T Add<T>(T b) where T : ButtonControl
        {
            buttons.Add(b);
            return b;
        }

        internal ButtonControl Button(Func<bool> source = null) => Add(new ButtonControl { source = source });
    }

    public class Keyboard : InputDevice
    {
        private readonly KeyControl[] keys;

        internal Keyboard()
        {
            keys = new KeyControl[(int)Key.NumpadEnter + 1];
            for (int i = 1; i < keys.Length; i++)
            {
                keys[i] = Add(new KeyControl());
            }
            keys[0] = new KeyControl();
            anyKey = Button(() => Array.Exists(keys, k => k.down));
        }

        /// <summary>
        /// Never null in this stub, whereas in Unity Keyboard.current and Mouse.current are null
        /// when no such device is present.
        /// </summary>
        public static Keyboard current => InputHost.Kb;

        public KeyControl this[Key key] => keys[(int)key];

        public ButtonControl anyKey { get; }
    }

    public class Pointer : InputDevice
    {
        internal Pointer()
        {
            press = Button();
        }

        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
        public ButtonControl press { get; }
    }

    public class Mouse : Pointer
    {
        internal Mouse()
        {
            rightButton = Button();
        }

        public static Mouse current => InputHost.Ms;

        public ButtonControl leftButton => press;
        public ButtonControl rightButton { get; }
    }

    public class Gamepad : InputDevice
    {
        internal Gamepad()
        {
            buttonSouth = Button(); buttonEast = Button(); buttonWest = Button(); buttonNorth = Button();
            leftShoulder = Button(); rightShoulder = Button(); leftTrigger = Button(); rightTrigger = Button();
            startButton = Button(); selectButton = Button(); leftStickButton = Button(); rightStickButton = Button();
            dpad = new DpadControl { up = Button(), down = Button(), left = Button(), right = Button() };
            leftStick = Stick();
            rightStick = Stick();
        }

        /// <summary>
        /// Stick directions press past 0.5, as the Input System's default press point.
        /// </summary>
        private StickControl Stick()
        {
            StickControl s = new StickControl();
            s.up = Button(() => s.value.y > 0.5f);
            s.down = Button(() => s.value.y < -0.5f);
            s.left = Button(() => s.value.x < -0.5f);
            s.right = Button(() => s.value.x > 0.5f);
            return s;
        }

        /// <summary>
        /// One pad is always plugged in.
        /// </summary>
        public static Gamepad current => InputHost.Pad;

        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public ButtonControl leftStickButton { get; }
        public ButtonControl rightStickButton { get; }
        public DpadControl dpad { get; }
        public StickControl leftStick { get; }
        public StickControl rightStick { get; }
    }

    /// <summary>
    /// Stand-in-only: the host (example program, tests) sets device states here. Control names: Key names
    /// ("Escape", "W"), "pad." + Gamepad property ("pad.buttonSouth", "pad.dpad.up"), "mouse." + Mouse property.
    /// Changes made between two EngineHost.Step calls are seen by the next frame.
    /// </summary>
    public static class InputHost
    {
        internal static readonly Keyboard Kb = new Keyboard();
        internal static readonly Mouse Ms = new Mouse();
        internal static readonly Gamepad Pad = new Gamepad();
        private static readonly Dictionary<string, ButtonControl> controls =
            new Dictionary<string, ButtonControl>(StringComparer.OrdinalIgnoreCase);

        static InputHost()
        {
            for (Key k = Key.Space; k <= Key.NumpadEnter; k++)
            {
                controls[k.ToString()] = Kb[k];
            }
            foreach (var p in typeof(Gamepad).GetProperties())
            {
                if (p.GetValue(Pad) is ButtonControl b)
                    controls["pad." + p.Name] = b;
            }
            foreach (var p in typeof(Mouse).GetProperties())
            {
                if (p.GetValue(Ms) is ButtonControl b)
                    controls["mouse." + p.Name] = b;
            }
            DpadControl d = Pad.dpad;
            controls["pad.dpad.up"] = d.up;
            controls["pad.dpad.down"] = d.down;
            controls["pad.dpad.left"] = d.left;
            controls["pad.dpad.right"] = d.right;
            EngineHost.EndOfFrame += EndOfFrame;
        }

        private static ButtonControl Get(string control) =>
            controls.TryGetValue(control, out ButtonControl b) ? b : throw new ArgumentException("unknown control: " + control);

        /// <summary>
        /// Down in the next frame, released in the frame after.
        /// </summary>
        public static void Press(string control) => Set(Get(control), true, true);

        public static void Hold(string control) => Set(Get(control), true, false);

        public static void Release(string control) => Set(Get(control), false, false);

        private static void Set(ButtonControl b, bool down, bool pulse)
        {
            b.down = down;
            b.pulse = pulse;
        }

        /// <summary>
        /// Gamepad left stick; stays until set again.
        /// </summary>
        public static void Stick(float x, float y) => Pad.leftStick.value = new Vector2(x, y);

        /// <summary>
        /// Moves the mouse; the move is the mouse delta of the next frame.
        /// </summary>
        public static void Pointer(Vector2 position)
        {
            Ms.delta.value += position - Ms.position.value;
            Ms.position.value = position;
        }

        /// <summary>
        /// Releases every control and centres the sticks (for a fresh start in tests).
        /// </summary>
        public static void ReleaseAll()
        {
            foreach (InputDevice dev in new InputDevice[] { Kb, Ms, Pad })
            {
                foreach (ButtonControl b in dev.buttons)
                {
                    b.down = b.prev = b.pulse = false;
                }
            }
            Pad.leftStick.value = Pad.rightStick.value = Ms.delta.value = Vector2.zero;
        }

        private static void EndOfFrame()
        {
            foreach (InputDevice dev in new InputDevice[] { Kb, Ms, Pad })
            {
                foreach (ButtonControl b in dev.buttons)
                {
                    b.prev = b.isPressed;
                }
                foreach (ButtonControl b in dev.buttons)
                {
                    if (b.pulse)
                        b.down = b.pulse = false;
                }
            }
            Ms.delta.value = Vector2.zero;
        }
    }
}
