// Stand-in for Unity's Input System package: the devices (InputDevice, Keyboard, Mouse, Gamepad), the
// Key enum and the controls they hold (UnityEngine.InputSystem.Controls: ButtonControl,
// Vector2Control). Each control keeps a value that the host sets through InputSystemHost; a button
// remembers the input update in which it was last pressed, and stick and d-pad directions are read
// from their stick or buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Layouts { }

namespace UnityEngine.InputSystem
{
    /// <summary>A named part of a device; paths look like "&lt;Keyboard&gt;/space" or "&lt;Gamepad&gt;/leftStick/up".</summary>
    public abstract class InputControl
    {
        internal string name;
        internal InputDevice deviceRef;
        internal InputControl parent;
        internal string shortDisplayName;

        public string displayName { get; internal set; }

        internal string pathInDevice => parent == null || parent is InputDevice ? name : parent.pathInDevice + "/" + name;
        internal string path => this is InputDevice d ? "<" + d.layout + ">" : "<" + deviceRef.layout + ">/" + pathInDevice;

        internal virtual bool isVector => false;
        internal virtual float ReadScalar() => 0f;
        internal virtual Vector2 ReadVector() => Vector2.zero;
        internal float magnitude => isVector ? ReadVector().magnitude : Mathf.Abs(ReadScalar());
        /// <summary>The value as a pair, a button's in x, for telling whether an event changed it.</summary>
        internal Vector2 Sample() => isVector ? ReadVector() : new Vector2(ReadScalar(), 0f);

        /// <summary>True for controls that keep their own value (not read from another control).</summary>
        internal virtual bool hasState => false;
        internal virtual Vector2 ReadState() => Vector2.zero;
        internal virtual void WriteState(Vector2 value) { }

        public override string ToString() => path;
    }

    public class InputDevice : InputControl
    {
        internal readonly string layout;
        internal readonly List<InputControl> allControls = new List<InputControl>();
        readonly Dictionary<string, InputControl> byPath = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        internal InputDevice(string layout, string displayName)
        {
            this.layout = layout;
            name = layout;
            deviceRef = this;
            this.displayName = displayName;
        }

        internal InputControl TryGetControl(string pathInDevice) =>
            pathInDevice != null && byPath.TryGetValue(pathInDevice.Trim('/'), out var c) ? c : null;

        internal T Add<T>(T control, string controlName, InputControl under = null, string shortName = null) where T : InputControl
        {
            control.name = controlName;
            control.deviceRef = this;
            control.parent = under ?? this;
            control.displayName = under == null || under == this ? Humanize(controlName) : under.displayName + " " + Humanize(controlName);
            control.shortDisplayName = shortName ?? (under == null || under == this ? control.displayName : under.shortDisplayName + " " + Humanize(controlName));
            allControls.Add(control);
            byPath[control.pathInDevice] = control;
            return control;
        }

        internal ButtonControl AddButton(string controlName, string shortName = null) => Add(new ButtonControl(), controlName, null, shortName);

        /// <summary>A stick: a two-axis value with up, down, left and right read from it as buttons.</summary>
        internal Vector2Control AddStick(string controlName, string shortName = null)
        {
            var stick = Add(new Vector2Control(), controlName, null, shortName);
            Add(new ButtonControl { source = () => Mathf.Clamp01(stick.value.y) }, "up", stick);
            Add(new ButtonControl { source = () => Mathf.Clamp01(-stick.value.y) }, "down", stick);
            Add(new ButtonControl { source = () => Mathf.Clamp01(-stick.value.x) }, "left", stick);
            Add(new ButtonControl { source = () => Mathf.Clamp01(stick.value.x) }, "right", stick);
            return stick;
        }

        /// <summary>A d-pad: four buttons, read together as a two-axis value.</summary>
        internal Vector2Control AddDpad(string controlName)
        {
            var pad = Add(new Vector2Control(), controlName);
            var up = Add(new ButtonControl(), "up", pad);
            var down = Add(new ButtonControl(), "down", pad);
            var left = Add(new ButtonControl(), "left", pad);
            var right = Add(new ButtonControl(), "right", pad);
            pad.source = () => new Vector2(right.value - left.value, up.value - down.value);
            return pad;
        }

        static readonly Dictionary<string, string> symbols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["backquote"] = "`", ["quote"] = "'", ["semicolon"] = ";", ["comma"] = ",", ["period"] = ".",
            ["slash"] = "/", ["backslash"] = "\\", ["leftBracket"] = "[", ["rightBracket"] = "]",
            ["minus"] = "-", ["equals"] = "=",
        };

        /// <summary>The name shown for a control: a letter key's letter in capitals, a symbol key's
        /// character, and otherwise the words of the name ("leftShift" shows "Left Shift").</summary>
        internal static string Humanize(string controlName)
        {
            if (symbols.TryGetValue(controlName, out var symbol)) return symbol;
            if (controlName.Length == 1) return controlName.ToUpperInvariant();
            if (controlName.Length <= 3 && controlName[0] == 'f' && controlName.Skip(1).All(char.IsDigit)) return controlName.ToUpperInvariant();
            var sb = new StringBuilder();
            for (int i = 0; i < controlName.Length; i++)
            {
                char c = controlName[i];
                bool wordStart = i == 0 || char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(controlName[i - 1]));
                if (i > 0 && wordStart) sb.Append(' ');
                sb.Append(wordStart ? char.ToUpperInvariant(c) : c);
            }
            return sb.ToString();
        }
    }

    public enum Key
    {
        None,
        Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash,
        LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu,
        Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End,
        Insert, Delete, CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    /// <summary>A keyboard with one button per Key; the control names are the Key names with a small
    /// first letter ("leftShift"), and the digit keys are named by their digit ("1").</summary>
    public class Keyboard : InputDevice
    {
        readonly Dictionary<Key, ButtonControl> keys = new Dictionary<Key, ButtonControl>();

        public static Keyboard current => InputSystem.keyboard;

        internal Keyboard() : base("Keyboard", "Keyboard")
        {
            foreach (Key key in Enum.GetValues(typeof(Key)))
                if (key != Key.None) keys[key] = AddButton(ControlName(key));
        }

        public ButtonControl this[Key key] => keys.TryGetValue(key, out var control) ? control : throw new ArgumentOutOfRangeException(nameof(key));

        static string ControlName(Key key)
        {
            string n = key.ToString();
            if (n.StartsWith("Digit")) return n.Substring(5);
            return char.ToLowerInvariant(n[0]) + n.Substring(1);
        }
    }

    /// <summary>A mouse: position, delta and scroll (delta and scroll go back to zero at each input
    /// update, as they count movement within one frame) and five buttons.</summary>
    public class Mouse : InputDevice
    {
        public static Mouse current => InputSystem.mouse;

        public Vector2Control position { get; }

        internal Mouse() : base("Mouse", "Mouse")
        {
            position = Add(new Vector2Control(), "position");
            Add(new Vector2Control { resetsEachUpdate = true }, "delta");
            Add(new Vector2Control { resetsEachUpdate = true }, "scroll");
            AddButton("leftButton", "LMB");
            AddButton("rightButton", "RMB");
            AddButton("middleButton", "MMB");
            AddButton("forwardButton");
            AddButton("backButton");
        }
    }

    /// <summary>A gamepad with face buttons by compass point, shoulders, triggers, start/select, two
    /// sticks (with their up/down/left/right) and a d-pad.</summary>
    public class Gamepad : InputDevice
    {
        public static Gamepad current => InputSystem.gamepad;

        public static ReadOnlyArray<Gamepad> all => new ReadOnlyArray<Gamepad>(InputSystem.devices.OfType<Gamepad>().ToArray());

        internal Gamepad(string displayName) : base("Gamepad", displayName)
        {
            AddButton("buttonSouth");
            AddButton("buttonEast");
            AddButton("buttonWest");
            AddButton("buttonNorth");
            AddButton("leftShoulder", "LB");
            AddButton("rightShoulder", "RB");
            AddButton("leftTrigger", "LT");
            AddButton("rightTrigger", "RT");
            AddButton("start");
            AddButton("select");
            AddButton("leftStickPress", "LS Press");
            AddButton("rightStickPress", "RS Press");
            AddStick("leftStick", "LS");
            AddStick("rightStick", "RS");
            AddDpad("dpad");
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A button, key or trigger: a value from 0 to 1, pressed from the press point (0.5) up.</summary>
    public class ButtonControl : InputControl
    {
        internal float value;
        /// <summary>Set for a direction of a stick, which reads its value from the stick.</summary>
        internal Func<float> source;
        internal bool pressedState;
        internal int pressUpdate = -1;

        public bool isPressed => ReadScalar() >= InputSystem.pressPoint;
        public bool wasPressedThisFrame => pressUpdate == InputSystem.updateCount;

        internal override float ReadScalar() => source != null ? source() : value;
        internal override bool hasState => source == null;
        internal override Vector2 ReadState() => new Vector2(value, 0f);
        internal override void WriteState(Vector2 state) => value = state.x;
    }

    /// <summary>A two-axis value: a pointer position, a movement, a stick or a d-pad.</summary>
    public class Vector2Control : InputControl
    {
        internal Vector2 value;
        internal bool resetsEachUpdate;
        /// <summary>Set for a d-pad, which reads its value from its four buttons.</summary>
        internal Func<Vector2> source;

        public Vector2 ReadValue() => ReadVector();

        internal override bool isVector => true;
        internal override Vector2 ReadVector() => source != null ? source() : value;
        internal override bool hasState => source == null;
        internal override Vector2 ReadState() => value;
        internal override void WriteState(Vector2 state) => value = state;
    }
}
