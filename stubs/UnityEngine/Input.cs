// Stand-in for the Unity engine's legacy input class (UnityEngine.Input) and KeyCode. Keys, mouse
// buttons and joysticks are read from the Input System stand-in's devices (set by the host through
// InputSystemHost); so are the named virtual axes and buttons of the old input manager ("Horizontal",
// "Jump", "TriggerLeft"...), through the controls that Resources/Input/InputManager.json gives each name:
// { "Horizontal": { "negative": ["<Keyboard>/a", "<Gamepad>/leftStick/left"], "positive": ["<Keyboard>/d"] }, ... }
// An axis reads its most pressed positive control less its most pressed negative one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space,
    }

    public static class Input
    {
        static Dictionary<string, Dictionary<string, string[]>> axes;

        public static float GetAxis(string axisName)
        {
            axes ??= JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string[]>>>(Resources.Load<TextAsset>("Input/InputManager").text);
            if (!axes.TryGetValue(axisName, out var axis)) throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            return Pressed(axis, "positive") - Pressed(axis, "negative");
        }

        static float Pressed(Dictionary<string, string[]> axis, string side) =>
            axis.TryGetValue(side, out var paths) ? paths.SelectMany(InputSystem.InputSystem.Resolve).Select(c => c.ReadScalar()).DefaultIfEmpty(0f).Max() : 0f;

        public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0f;

        /// <summary>Keys by their old names: "escape", "space", "a", "9", "left shift"...</summary>
        public static bool GetKey(string name) => Key(name).isPressed;

        public static bool GetKeyDown(KeyCode key) => Key(key.ToString()).wasPressedThisFrame;
        public static bool GetKeyDown(string name) => Key(name).wasPressedThisFrame;

        /// <summary>0 left, 1 right, 2 middle.</summary>
        public static bool GetMouseButton(int button)
        {
            string control = button switch { 0 => "leftButton", 1 => "rightButton", 2 => "middleButton", _ => null };
            if (control == null) throw new ArgumentException("Invalid mouse button index " + button + ".");
            return Mouse.current.TryGetControl(control) is ButtonControl b && b.isPressed;
        }

        public static string[] GetJoystickNames() => Gamepad.all.Select(g => g.displayName).ToArray();

        static ButtonControl Key(string name)
        {
            string control = (name ?? "").Replace(" ", "");
            return Keyboard.current.TryGetControl(control) as ButtonControl
                   ?? throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
