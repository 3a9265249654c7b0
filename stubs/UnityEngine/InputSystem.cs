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
        internal InputDevice device;

        public bool isPressed => source != null ? source() : down;

        public bool wasPressedThisFrame => isPressed && !prev;

        public bool wasReleasedThisFrame => !isPressed && prev;

        public float ReadValue() => isPressed ? 1 : 0;
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; internal set; }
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

        public override Vector2 ReadValue() =>
            new Vector2(right.ReadValue() - left.ReadValue(), up.ReadValue() - down.ReadValue());
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket,
        Minus, Equals, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock,
        NumLock, PrintScreen, ScrollLock, Pause, NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus,
        NumpadPeriod, NumpadEquals, Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8,
        Numpad9, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class InputDevice
    {
        internal readonly List<ButtonControl> buttons = new List<ButtonControl>();
        internal bool updated;

        // True in the frame after the host changed one of the device's controls.
        public bool wasUpdatedThisFrame => updated;

        internal T Add<T>(T b) where T : ButtonControl
        {
            b.device = this;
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
            keys = new KeyControl[(int)Key.F12 + 1];
            for (int i = 1; i < keys.Length; i++)
                keys[i] = Add(new KeyControl { keyCode = (Key)i });
            keys[0] = new KeyControl();
            anyKey = Button(() => Array.Exists(keys, k => k.down));
        }

        public static Keyboard current => InputHost.Kb;

        public KeyControl this[Key key] => keys[(int)key];

        public ButtonControl anyKey { get; }
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl enterKey => this[Key.Enter];
        public KeyControl numpadEnterKey => this[Key.NumpadEnter];
        public KeyControl spaceKey => this[Key.Space];
        public KeyControl tabKey => this[Key.Tab];
        public KeyControl backspaceKey => this[Key.Backspace];
        public KeyControl deleteKey => this[Key.Delete];
        public KeyControl upArrowKey => this[Key.UpArrow];
        public KeyControl downArrowKey => this[Key.DownArrow];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];
        public KeyControl pageUpKey => this[Key.PageUp];
        public KeyControl pageDownKey => this[Key.PageDown];
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl rightShiftKey => this[Key.RightShift];
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl rightCtrlKey => this[Key.RightCtrl];
        public KeyControl leftAltKey => this[Key.LeftAlt];
        public KeyControl rightAltKey => this[Key.RightAlt];
        public KeyControl aKey => this[Key.A]; public KeyControl bKey => this[Key.B]; public KeyControl cKey => this[Key.C];
        public KeyControl dKey => this[Key.D]; public KeyControl eKey => this[Key.E]; public KeyControl fKey => this[Key.F];
        public KeyControl gKey => this[Key.G]; public KeyControl hKey => this[Key.H]; public KeyControl iKey => this[Key.I];
        public KeyControl jKey => this[Key.J]; public KeyControl kKey => this[Key.K]; public KeyControl lKey => this[Key.L];
        public KeyControl mKey => this[Key.M]; public KeyControl nKey => this[Key.N]; public KeyControl oKey => this[Key.O];
        public KeyControl pKey => this[Key.P]; public KeyControl qKey => this[Key.Q]; public KeyControl rKey => this[Key.R];
        public KeyControl sKey => this[Key.S]; public KeyControl tKey => this[Key.T]; public KeyControl uKey => this[Key.U];
        public KeyControl vKey => this[Key.V]; public KeyControl wKey => this[Key.W]; public KeyControl xKey => this[Key.X];
        public KeyControl yKey => this[Key.Y]; public KeyControl zKey => this[Key.Z];
        public KeyControl digit1Key => this[Key.Digit1]; public KeyControl digit2Key => this[Key.Digit2];
        public KeyControl digit3Key => this[Key.Digit3]; public KeyControl digit4Key => this[Key.Digit4];
        public KeyControl digit5Key => this[Key.Digit5]; public KeyControl digit6Key => this[Key.Digit6];
        public KeyControl digit7Key => this[Key.Digit7]; public KeyControl digit8Key => this[Key.Digit8];
        public KeyControl digit9Key => this[Key.Digit9]; public KeyControl digit0Key => this[Key.Digit0];
    }

    public class Pointer : InputDevice
    {
        internal Pointer()
        {
            press = Button();
        }

        public static Pointer current => InputHost.Ms;

        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
        public ButtonControl press { get; }
    }

    public class Mouse : Pointer
    {
        internal Mouse()
        {
            rightButton = Button();
            middleButton = Button();
        }

        public static new Mouse current => InputHost.Ms;

        public ButtonControl leftButton => press;
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public Vector2Control scroll { get; } = new Vector2Control();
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

        // Stick directions press past 0.5, as the Input System's default press point.
        private StickControl Stick()
        {
            StickControl s = new StickControl();
            s.up = Button(() => s.value.y > 0.5f);
            s.down = Button(() => s.value.y < -0.5f);
            s.left = Button(() => s.value.x < -0.5f);
            s.right = Button(() => s.value.x > 0.5f);
            return s;
        }

        // One pad is always plugged in.
        public static Gamepad current => InputHost.Pad;

        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl aButton => buttonSouth;
        public ButtonControl bButton => buttonEast;
        public ButtonControl xButton => buttonWest;
        public ButtonControl yButton => buttonNorth;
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

    // Stand-in-only: the host (example program, tests) sets device states here. Control names: Key names
    // ("Escape", "W"), "pad." + Gamepad property ("pad.buttonSouth", "pad.dpad.up"), "mouse." + Mouse property.
    // Changes made between two EngineHost.Step calls are seen by the next frame.
    public static class InputHost
    {
        internal static readonly Keyboard Kb = new Keyboard();
        internal static readonly Mouse Ms = new Mouse();
        internal static readonly Gamepad Pad = new Gamepad();
        private static readonly Dictionary<string, ButtonControl> controls =
            new Dictionary<string, ButtonControl>(StringComparer.OrdinalIgnoreCase);

        static InputHost()
        {
            for (Key k = Key.Space; k <= Key.F12; k++)
                controls[k.ToString()] = Kb[k];
            foreach (var p in typeof(Gamepad).GetProperties())
                if (p.GetValue(Pad) is ButtonControl b)
                    controls["pad." + p.Name] = b;
            foreach (var p in typeof(Mouse).GetProperties())
                if (p.GetValue(Ms) is ButtonControl b)
                    controls["mouse." + p.Name] = b;
            DpadControl d = Pad.dpad;
            controls["pad.dpad.up"] = d.up;
            controls["pad.dpad.down"] = d.down;
            controls["pad.dpad.left"] = d.left;
            controls["pad.dpad.right"] = d.right;
            EngineHost.EndOfFrame += EndOfFrame;
        }

        private static ButtonControl Get(string control) =>
            controls.TryGetValue(control, out ButtonControl b) ? b : throw new ArgumentException("unknown control: " + control);

        // Down in the next frame, released in the frame after.
        public static void Press(string control) => Set(Get(control), true, true);

        public static void Hold(string control) => Set(Get(control), true, false);

        public static void Release(string control) => Set(Get(control), false, false);

        private static void Set(ButtonControl b, bool down, bool pulse)
        {
            b.down = down;
            b.pulse = pulse;
            b.device.updated = true;
        }

        // Gamepad left stick (right stick with right = true); stays until set again.
        public static void Stick(float x, float y, bool right = false)
        {
            (right ? Pad.rightStick : Pad.leftStick).value = new Vector2(x, y);
            Pad.updated = true;
        }

        // Moves the mouse; the move is the mouse delta of the next frame.
        public static void Pointer(Vector2 position)
        {
            Ms.delta.value += position - Ms.position.value;
            Ms.position.value = position;
            Ms.updated = true;
        }

        // Releases every control and centres the sticks (for a fresh start in tests).
        public static void ReleaseAll()
        {
            foreach (InputDevice dev in new InputDevice[] { Kb, Ms, Pad })
                foreach (ButtonControl b in dev.buttons)
                    b.down = b.prev = b.pulse = false;
            Pad.leftStick.value = Pad.rightStick.value = Ms.delta.value = Vector2.zero;
        }

        private static void EndOfFrame()
        {
            foreach (InputDevice dev in new InputDevice[] { Kb, Ms, Pad })
            {
                dev.updated = false;
                foreach (ButtonControl b in dev.buttons)
                    b.prev = b.isPressed;
                foreach (ButtonControl b in dev.buttons)
                {
                    if (b.pulse)
                    {
                        b.down = b.pulse = false;
                        dev.updated = true;
                    }
                }
            }
            Ms.delta.value = Ms.scroll.value = Vector2.zero;
        }
    }
}
