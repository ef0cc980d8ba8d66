// Stand-in for Unity's Input System package: InputActionAsset (read from the JSON of an .inputactions
// file by InputActionAsset.FromJson), InputActionMap, InputAction, InputBinding and
// InputControlScheme. Actions take their value from the controls their bindings point at (the most
// actuated one wins, as in the engine), with 2D vector composites for WASD-style bindings, and work
// out at each input update whether they were triggered.
//
// The JSON read is the .inputactions layout:
// { "name": "GameControls",
//   "maps": [ { "name": "Game",
//               "actions":  [ { "name": "Jump", "type": "Button", "interactions": "Press(behavior=2)" },
//                             { "name": "Move", "type": "Value" } ],
//               "bindings": [ { "path": "<Keyboard>/space", "action": "Jump", "groups": "KeyboardMouse", "id": "..." },
//                             { "name": "WASD", "path": "2DVector", "action": "Move", "isComposite": true },
//                             { "name": "up", "path": "<Keyboard>/w", "action": "Move", "groups": "KeyboardMouse", "isPartOfComposite": true },
//                             ... ] } ],
//   "controlSchemes": [ { "name": "KeyboardMouse", "bindingGroup": "KeyboardMouse",
//                         "devices": [ { "devicePath": "<Keyboard>" }, { "devicePath": "<Mouse>" } ] } ] }
// - action "type": "Button" (performed when pressed past 0.5), "Value" (performed whenever its value
//   changes while not zero) or "PassThrough" (performed on every change, the release too); missing
//   means "Value". "interactions": only Press is read: "Press(behavior=0)" performs on press, 1 on
//   release, 2 on both; other interactions and all "processors" are not applied (a warning is logged).
// - binding "path": "<Keyboard>|<Mouse>|<Gamepad>/control[/part]" (see Devices.cs for control names),
//   or for a composite head "2DVector" / "Dpad", optionally "2DVector(mode=N)" with N 0 digital
//   normalized (the default), 1 digital, 2 analog; its parts follow it, named up/down/left/right.
//   "groups" is a ';'-separated list of control scheme binding groups. "id" names the binding in saved
//   overrides; a binding without one gets "<map name>/<index in map>".
// - control scheme "devices": device paths "<Keyboard>", "<Mouse>", "<Gamepad>". The last asset whose
//   map was enabled gives the control schemes that InputUser switches between.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();
        internal readonly List<InputControlScheme> controlSchemes = new List<InputControlScheme>();

        /// <summary>Host-facing: builds an asset from the JSON of an .inputactions file (layout in the
        /// comment at the top of this file).</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            asset.name = Str(root, "name") ?? "";
            bool processors = false;
            foreach (var m in Items(root, "maps"))
            {
                var map = new InputActionMap { mapName = Str(m, "name") ?? "", asset = asset };
                var bindings = new List<InputBinding>();
                foreach (var b in Items(m, "bindings"))
                {
                    processors |= !string.IsNullOrEmpty(Str(b, "processors"));
                    if (!string.IsNullOrEmpty(Str(b, "interactions")))
                        Debug.LogWarning("Input System stand-in: interactions on bindings are not applied (binding " + Str(b, "path") + ").");
                    bindings.Add(new InputBinding
                    {
                        path = Str(b, "path") ?? "",
                        name = Str(b, "name") ?? "",
                        id = Str(b, "id") ?? map.mapName + "/" + bindings.Count,
                        action = Str(b, "action") ?? "",
                        groups = Str(b, "groups") ?? "",
                        isComposite = Bool(b, "isComposite"),
                        isPartOfComposite = Bool(b, "isPartOfComposite"),
                    });
                }
                map.bindingArray = bindings.ToArray();
                var actions = new List<InputAction>();
                foreach (var a in Items(m, "actions"))
                {
                    processors |= !string.IsNullOrEmpty(Str(a, "processors"));
                    var action = new InputAction
                    {
                        actionName = Str(a, "name") ?? "",
                        map = map,
                        type = ParseType(Str(a, "type")),
                        pressBehavior = ParsePress(Str(a, "interactions")),
                    };
                    action.bindingIndices = Enumerable.Range(0, map.bindingArray.Length)
                        .Where(i => InputBinding.SameAction(map.bindingArray[i].action, action.actionName)).ToArray();
                    actions.Add(action);
                }
                map.actionArray = actions.ToArray();
                asset.maps.Add(map);
            }
            foreach (var s in Items(root, "controlSchemes"))
            {
                string schemeName = Str(s, "name") ?? "";
                var layouts = Items(s, "devices").Select(d => (Str(d, "devicePath") ?? "").Trim('<', '>', ' ')).ToArray();
                asset.controlSchemes.Add(new InputControlScheme(schemeName, Str(s, "bindingGroup") ?? schemeName, layouts));
            }
            if (processors) Debug.LogWarning("Input System stand-in: processors in '" + asset.name + "' are not applied.");
            return asset;
        }

        public InputActionMap FindActionMap(string nameOrId) =>
            maps.FirstOrDefault(m => string.Equals(m.mapName, nameOrId, StringComparison.OrdinalIgnoreCase));

        static string Str(JsonElement e, string key) =>
            e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        static bool Bool(JsonElement e, string key) =>
            e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.True;

        static IEnumerable<JsonElement> Items(JsonElement e, string key) =>
            e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.Array
                ? v.EnumerateArray().ToList() : new List<JsonElement>();

        static InputActionType ParseType(string type)
        {
            if (string.IsNullOrEmpty(type)) return InputActionType.Value;
            if (Enum.TryParse(type, true, out InputActionType t)) return t;
            throw new FormatException("Unknown input action type '" + type + "'.");
        }

        static int ParsePress(string interactions)
        {
            if (string.IsNullOrWhiteSpace(interactions)) return -1;
            int behavior = -1;
            foreach (var part in interactions.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var p = part.Trim();
                int open = p.IndexOf('(');
                string kind = open < 0 ? p : p.Substring(0, open);
                if (!kind.Equals("Press", StringComparison.OrdinalIgnoreCase) || behavior >= 0)
                {
                    Debug.LogWarning("Input System stand-in: interaction '" + p + "' is not applied.");
                    continue;
                }
                behavior = (int)InputBinding.Parameter(p, "behavior", 0f);
            }
            return behavior;
        }
    }

    internal enum InputActionType { Value, Button, PassThrough }

    public sealed class InputActionMap
    {
        internal string mapName;
        internal InputActionAsset asset;
        internal InputAction[] actionArray = new InputAction[0];
        internal InputBinding[] bindingArray = new InputBinding[0];
        internal bool enabled;

        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(actionArray);
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingArray);

        public InputAction FindAction(string actionNameOrId) =>
            actionArray.FirstOrDefault(a => InputBinding.SameAction(actionNameOrId, a.actionName));

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem.MapEnabled(this);
            foreach (var a in actionArray) a.Evaluate(false);
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputSystem.MapDisabled(this);
            foreach (var a in actionArray) a.ClearState();
        }

        public override string ToString() => (asset != null ? asset.name + ":" : "") + mapName;
    }

    public sealed class InputAction
    {
        internal string actionName;
        internal InputActionMap map;
        internal InputActionType type;
        /// <summary>-1 without a Press interaction; else 0 press, 1 release, 2 press and release.</summary>
        internal int pressBehavior = -1;
        internal int[] bindingIndices = new int[0];

        // State worked out at each input update.
        bool isVector;
        float scalar;
        Vector2 vector;
        float actuation;
        InputControl activeControl;
        bool pressed;
        int performedUpdate = -1;

        public string name => actionName;

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingIndices.Select(i => map.bindingArray[i]).ToArray());

        /// <summary>True in the input update (frame) in which the action was performed.</summary>
        public bool triggered => map.enabled && performedUpdate == InputSystem.updateCount;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!map.enabled || actuation <= 0f) return default;
            if (typeof(TValue) == typeof(float) && !isVector) return (TValue)(object)scalar;
            if (typeof(TValue) == typeof(Vector2) && isVector) return (TValue)(object)vector;
            throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from control '" + activeControl +
                                                "' bound to action '" + this + "' (the control gives a " + (isVector ? "Vector2" : "float") + ").");
        }

        public override string ToString() => map.mapName + "/" + actionName;

        internal void ClearState()
        {
            isVector = pressed = false;
            scalar = actuation = 0f;
            vector = Vector2.zero;
            activeControl = null;
        }

        internal void SetOverride(int bindingIndex, string path) => map.bindingArray[bindingIndices[bindingIndex]].overridePath = path;

        /// <summary>Reads the bindings again; when fire is set, a change that performs the action marks
        /// it triggered for this update.</summary>
        internal void Evaluate(bool fire)
        {
            bool vec = false;
            float s = 0f, best = 0f;
            Vector2 v = Vector2.zero;
            InputControl ctrl = null;
            var all = map.bindingArray;
            foreach (int i in bindingIndices)
            {
                var binding = all[i];
                if (binding.isPartOfComposite) continue;
                if (binding.isComposite)
                {
                    var value = Composite(i, out var partControl);
                    if (value.magnitude > best) { best = value.magnitude; vec = true; v = value; s = 0f; ctrl = partControl; }
                    continue;
                }
                foreach (var c in InputSystem.Resolve(binding.effectivePath))
                {
                    float m = c.magnitude;
                    if (m <= best) continue;
                    best = m;
                    ctrl = c;
                    vec = c.isVector;
                    v = vec ? c.ReadVector() : Vector2.zero;
                    s = vec ? 0f : c.ReadScalar();
                }
            }

            bool nowPressed = best >= InputSystem.pressPoint;
            var before = isVector ? vector : new Vector2(scalar, 0f);
            var after = vec ? v : new Vector2(s, 0f);
            bool changed = !before.Equals(after);
            if (fire)
            {
                bool perform;
                if (pressBehavior >= 0)
                    perform = (nowPressed && !pressed && pressBehavior != 1) || (!nowPressed && pressed && pressBehavior != 0);
                else if (type == InputActionType.PassThrough) perform = changed;
                else if (type == InputActionType.Button) perform = nowPressed && !pressed;
                else perform = changed && best > 0f;
                if (perform) performedUpdate = InputSystem.updateCount;
            }
            isVector = vec; scalar = s; vector = v; actuation = best; activeControl = ctrl; pressed = nowPressed;
        }

        /// <summary>The value of a 2D vector composite whose head is at index head of the map's bindings.</summary>
        Vector2 Composite(int head, out InputControl partControl)
        {
            var all = map.bindingArray;
            partControl = null;
            string kind = all[head].effectivePath ?? "";
            int open = kind.IndexOf('(');
            if (open >= 0) kind = kind.Substring(0, open);
            if (!kind.Trim().Equals("2DVector", StringComparison.OrdinalIgnoreCase) && !kind.Trim().Equals("Dpad", StringComparison.OrdinalIgnoreCase))
                return Vector2.zero;
            int mode = (int)InputBinding.Parameter(all[head].effectivePath, "mode", 0f);
            float up = 0f, down = 0f, left = 0f, right = 0f;
            float partBest = 0f;
            for (int i = head + 1; i < all.Length && all[i].isPartOfComposite; i++)
            {
                float value = 0f;
                foreach (var c in InputSystem.Resolve(all[i].effectivePath))
                {
                    float m = c.magnitude;
                    if (m > value) value = m;
                    if (m > partBest) { partBest = m; partControl = c; }
                }
                if (mode != 2) value = value >= InputSystem.pressPoint ? 1f : 0f;
                switch ((all[i].name ?? "").ToLowerInvariant())
                {
                    case "up": up = Mathf.Max(up, value); break;
                    case "down": down = Mathf.Max(down, value); break;
                    case "left": left = Mathf.Max(left, value); break;
                    case "right": right = Mathf.Max(right, value); break;
                }
            }
            var result = new Vector2(right - left, up - down);
            return mode == 0 ? result.normalized : result;
        }
    }

    public struct InputBinding
    {
        internal string path;
        internal string overridePath;
        internal string name;
        internal string id;
        internal bool isComposite;
        internal bool isPartOfComposite;

        public InputBinding(string path)
        {
            this = default;
            this.path = path;
        }

        public string effectivePath => overridePath ?? path;
        public string action { get; internal set; }
        public string groups { get; set; }

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        /// <summary>True when every field set in this mask matches the binding (paths and groups are
        /// ';'-separated lists that match on any common element).</summary>
        internal bool Matches(InputBinding binding)
        {
            if (!string.IsNullOrEmpty(path) && !ShareElement(path, binding.path) && !ShareElement(path, binding.effectivePath)) return false;
            if (!string.IsNullOrEmpty(action) && !SameAction(action, binding.action)) return false;
            if (!string.IsNullOrEmpty(groups) && !ShareElement(groups, binding.groups)) return false;
            if (!string.IsNullOrEmpty(name) && !string.Equals(name, binding.name, StringComparison.OrdinalIgnoreCase)) return false;
            if (!string.IsNullOrEmpty(id) && !string.Equals(id, binding.id, StringComparison.OrdinalIgnoreCase)) return false;
            return true;
        }

        static bool ShareElement(string a, string b)
        {
            if (a == null || b == null) return false;
            var second = b.Split(';').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            return a.Split(';').Select(x => x.Trim()).Where(x => x.Length > 0)
                .Any(x => second.Any(y => string.Equals(x, y, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Action names match on their last part, so "Game/Jump" matches "Jump".</summary>
        internal static bool SameAction(string a, string b)
        {
            if (a == null || b == null) return false;
            string last(string s) => s.Substring(s.LastIndexOf('/') + 1);
            return string.Equals(last(a), last(b), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Reads one parameter of "Name(key=value,...)", or fallback when absent.</summary>
        internal static float Parameter(string text, string key, float fallback)
        {
            int open = text?.IndexOf('(') ?? -1;
            if (open < 0) return fallback;
            foreach (var pair in text.Substring(open + 1).TrimEnd(')').Split(','))
            {
                var kv = pair.Split('=');
                if (kv.Length == 2 && kv[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase)
                    && float.TryParse(kv[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f))
                    return f;
            }
            return fallback;
        }

        public override string ToString() => (action ?? "") + ":" + effectivePath;
    }

    public struct InputControlScheme
    {
        internal readonly string bindingGroup;
        internal readonly string[] deviceLayouts;

        internal InputControlScheme(string name, string bindingGroup, string[] deviceLayouts)
        {
            this.name = name;
            this.bindingGroup = bindingGroup;
            this.deviceLayouts = deviceLayouts;
        }

        public string name { get; }

        internal bool SupportsDevice(InputDevice device) =>
            deviceLayouts != null && deviceLayouts.Any(l => string.Equals(l, device.layout, StringComparison.OrdinalIgnoreCase));
    }
}
