// Stand-in for Unity's Input System package: InputSystem (the devices, onEvent, settings and the input
// update that EngineHost runs at the start of each frame) and InputSettings; plus InputSystemHost, the
// host-facing side, through which the program or a test plugs in a gamepad and presses, releases and
// moves controls. Changes the host makes are queued and take effect in the next frame's input update,
// as device events do in the engine: each one is reported to onEvent, makes its device current,
// switches the user's control scheme when another kind of device is used, feeds a running interactive
// rebind, and updates the actions of the enabled maps.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Users;

namespace UnityEngine.InputSystem
{
    public class InputSettings
    {
        readonly Dictionary<string, bool> featureFlags = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        public void SetInternalFeatureFlag(string featureName, bool enabled) => featureFlags[featureName] = enabled;
    }

    public static class InputSystem
    {
        internal const float pressPoint = 0.5f;
        internal static readonly List<InputDevice> devices = new List<InputDevice>();
        internal static readonly List<InputActionMap> enabledMaps = new List<InputActionMap>();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> rebinds = new List<InputActionRebindingExtensions.RebindingOperation>();
        internal static readonly List<(InputControl control, Vector2 value)> pending = new List<(InputControl, Vector2)>();
        /// <summary>Counts input updates (one per frame); "this frame" checks compare against it.</summary>
        internal static int updateCount;
        /// <summary>The asset whose control schemes the user switches between, and the scheme in use.</summary>
        internal static InputActionAsset userActions;
        internal static InputControlScheme? userScheme;
        /// <summary>The current device of each kind: the last one added or used.</summary>
        internal static Keyboard keyboard;
        internal static Mouse mouse;
        internal static Gamepad gamepad;

        public static InputSettings settings { get; private set; } = new InputSettings();

        public static event Action<InputEventPtr, InputDevice> onEvent;

        static InputSystem() => ResetState();

        internal static void ResetState()
        {
            foreach (var map in enabledMaps.ToList()) map.Disable();
            devices.Clear(); enabledMaps.Clear(); rebinds.Clear(); pending.Clear();
            userActions = null;
            userScheme = null;
            settings = new InputSettings();
            gamepad = null;
            AddDevice(new Keyboard());
            AddDevice(new Mouse());
        }

        internal static void AddDevice(InputDevice device)
        {
            devices.Add(device);
            MakeCurrent(device);
        }

        static void MakeCurrent(InputDevice device)
        {
            switch (device)
            {
                case Keyboard k: keyboard = k; break;
                case Mouse m: mouse = m; break;
                case Gamepad g: gamepad = g; break;
            }
        }

        internal static void MapEnabled(InputActionMap map)
        {
            if (!enabledMaps.Contains(map)) enabledMaps.Add(map);
            if (map.asset != null && map.asset.controlSchemes.Count > 0 && userActions != map.asset)
            {
                userActions = map.asset;
                userScheme = null;
            }
        }

        internal static void MapDisabled(InputActionMap map) => enabledMaps.Remove(map);

        /// <summary>The controls of the connected devices that a path such as "&lt;Gamepad&gt;/leftStick/up" names.</summary>
        internal static IEnumerable<InputControl> Resolve(string path)
        {
            if (!SplitPath(path, out var layout, out var rest) || rest.Length == 0) yield break;
            foreach (var device in devices)
            {
                if (!string.Equals(device.layout, layout, StringComparison.OrdinalIgnoreCase)) continue;
                var control = device.TryGetControl(rest);
                if (control != null) yield return control;
            }
        }

        /// <summary>Splits "&lt;Layout&gt;/a/b" into "Layout" and "a/b".</summary>
        internal static bool SplitPath(string path, out string layout, out string rest)
        {
            layout = rest = "";
            if (string.IsNullOrEmpty(path)) return false;
            path = path.Trim();
            if (path[0] != '<') return false;
            int close = path.IndexOf('>');
            if (close < 0) return false;
            layout = path.Substring(1, close - 1);
            rest = path.Substring(close + 1).Trim('/');
            return true;
        }

        /// <summary>Whether a control falls under a path; with prefix set, a path naming a device or a
        /// control also covers the controls under it. A bare "Mouse" means "&lt;Mouse&gt;".</summary>
        internal static bool PathCovers(string pattern, InputControl control, bool prefix)
        {
            if (string.IsNullOrEmpty(pattern)) return false;
            if (pattern[0] != '<' && !pattern.Contains('/')) pattern = "<" + pattern + ">";
            if (!SplitPath(pattern, out var layout, out var rest)) return false;
            if (!string.Equals(layout, control.deviceRef.layout, StringComparison.OrdinalIgnoreCase)) return false;
            string own = control.pathInDevice;
            if (string.Equals(rest, own, StringComparison.OrdinalIgnoreCase)) return true;
            return prefix && (rest.Length == 0 || own.StartsWith(rest + "/", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The input update: runs first in each frame (EngineHost.Frame).</summary>
        internal static void Update()
        {
            updateCount++;
            bool reset = false;
            foreach (var device in devices)
                foreach (var control in device.allControls)
                    if (control is Vector2Control v && v.resetsEachUpdate && !v.value.Equals(Vector2.zero)) { v.value = Vector2.zero; reset = true; }
            if (reset) EvaluateActions();

            var events = pending.ToList();
            pending.Clear();
            foreach (var (control, value) in events) Process(control, value);

            foreach (var op in rebinds.ToList()) op.CheckWait();
        }

        static void Process(InputControl control, Vector2 value)
        {
            var device = control.deviceRef;
            if (!devices.Contains(device)) return;
            var before = device.allControls.Select(c => c.Sample()).ToArray();
            var old = control.ReadState();
            control.WriteState(value);
            var changed = new List<InputControl>();
            for (int i = 0; i < before.Length; i++)
                if (!device.allControls[i].Sample().Equals(before[i])) changed.Add(device.allControls[i]);
            // Listeners hear of the event before its state is in the device, as in the engine.
            control.WriteState(old);
            var eventPtr = new InputEventPtr(device, changed);
            if (onEvent != null)
                foreach (Action<InputEventPtr, InputDevice> listener in onEvent.GetInvocationList())
                {
                    try { listener(eventPtr, device); }
                    catch (Exception e) { EngineHost.LogException(e); }
                }
            control.WriteState(value);
            if (changed.Count == 0) return;

            MakeCurrent(device);
            foreach (var c in changed)
                if (c is ButtonControl b && b.isPressed != b.pressedState)
                {
                    b.pressedState = b.isPressed;
                    if (b.pressedState) b.pressUpdate = updateCount;
                }
            SwitchControlScheme(device);
            foreach (var op in rebinds.ToList()) op.Observe(changed);
            EvaluateActions();
        }

        static void SwitchControlScheme(InputDevice device)
        {
            if (userActions == null) return;
            if (userScheme.HasValue && userScheme.Value.SupportsDevice(device)) return;
            foreach (var scheme in userActions.controlSchemes)
            {
                if (!scheme.SupportsDevice(device)) continue;
                userScheme = scheme;
                InputUser.Raise(InputUserChange.ControlSchemeChanged, device);
                return;
            }
        }

        static void EvaluateActions()
        {
            foreach (var map in enabledMaps.ToList())
                foreach (var action in map.actionArray)
                    action.Evaluate(true);
        }
    }

    /// <summary>
    /// Host-facing: what the program or a test calls to play the player's part. A keyboard and a mouse
    /// are connected at first (the mouse can be unplugged with RemoveMouse); a gamepad is plugged in
    /// with AddGamepad. Controls are named by path:
    /// "&lt;Keyboard&gt;/space", "&lt;Keyboard&gt;/w", "&lt;Keyboard&gt;/1", "&lt;Mouse&gt;/leftButton",
    /// "&lt;Mouse&gt;/position", "&lt;Mouse&gt;/delta", "&lt;Mouse&gt;/scroll", "&lt;Gamepad&gt;/buttonSouth",
    /// "&lt;Gamepad&gt;/leftTrigger", "&lt;Gamepad&gt;/leftStick", "&lt;Gamepad&gt;/dpad/up"... (the current
    /// device of that kind). Changes take effect in the next frame's input update, in the order made;
    /// mouse delta and scroll go back to zero at the update after.
    /// </summary>
    public static class InputSystemHost
    {
        /// <summary>Connects a gamepad, which becomes Gamepad.current. The game's icon switching looks
        /// for "xbox" in the name.</summary>
        public static Gamepad AddGamepad(string displayName = "Xbox Controller")
        {
            var pad = new Gamepad(displayName);
            InputSystem.AddDevice(pad);
            return pad;
        }

        /// <summary>Unplugs the mouse, so Mouse.current is null, as on a setup with a pad only.</summary>
        public static void RemoveMouse()
        {
            InputSystem.devices.Remove(InputSystem.mouse);
            InputSystem.mouse = null;
        }

        /// <summary>Presses a button, key or trigger fully (value 1).</summary>
        public static void Press(string controlPath) => Set(controlPath, 1f);

        /// <summary>Lets go of a button, key or trigger (value 0).</summary>
        public static void Release(string controlPath) => Set(controlPath, 0f);

        /// <summary>Sets a button, key or trigger to a value from 0 to 1.</summary>
        public static void Set(string controlPath, float value)
        {
            var control = Find(controlPath);
            if (control.isVector) throw new ArgumentException("'" + controlPath + "' takes a Vector2.");
            InputSystem.pending.Add((control, new Vector2(value, 0f)));
        }

        /// <summary>Sets a stick, the mouse position, delta or scroll.</summary>
        public static void Set(string controlPath, Vector2 value)
        {
            var control = Find(controlPath);
            if (!control.isVector) throw new ArgumentException("'" + controlPath + "' takes a float.");
            InputSystem.pending.Add((control, value));
        }

        /// <summary>Back to a fresh keyboard and mouse with nothing held, no gamepad, no control scheme,
        /// no pending changes and no running rebind; enabled maps are disabled.</summary>
        public static void Reset() => InputSystem.ResetState();

        static InputControl Find(string controlPath)
        {
            if (!InputSystem.SplitPath(controlPath, out var layout, out var rest))
                throw new ArgumentException("'" + controlPath + "' is not a control path like \"<Keyboard>/space\".");
            InputDevice device = layout.ToLowerInvariant() switch
            {
                "keyboard" => Keyboard.current,
                "mouse" => Mouse.current,
                "gamepad" => Gamepad.current,
                _ => null,
            };
            if (device == null) throw new InvalidOperationException("No " + layout + " is connected" + (layout.Equals("Gamepad", StringComparison.OrdinalIgnoreCase) ? "; call InputSystemHost.AddGamepad first." : "."));
            var control = device.TryGetControl(rest) ?? throw new ArgumentException("'" + controlPath + "' names no control of the " + layout + ".");
            if (!control.hasState) throw new ArgumentException("'" + controlPath + "' follows another control; set that one instead.");
            return control;
        }
    }
}
