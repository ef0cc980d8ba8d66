// Stand-in for Unity's Input System package: InputActionRebindingExtensions (binding indices and
// display strings, binding overrides saved and loaded as JSON, and interactive rebinding, which
// finishes when the host presses a control) and InputControlPath (a control path as text for people).
//
// Overrides JSON, as SaveBindingOverridesAsJson writes and LoadBindingOverridesFromJson reads:
// {"bindings":[{"action":"Game/Jump","id":"<binding id>","path":"<Keyboard>/k","interactions":"","processors":""}]}
// A saved override goes back onto the binding with the same id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        /// <summary>The index within the action's bindings of the first binding the mask matches, or -1.</summary>
        public static int GetBindingIndex(this InputAction action, InputBinding bindingMask)
        {
            var bindings = action.bindings;
            for (int i = 0; i < bindings.Count; i++)
                if (bindingMask.Matches(bindings[i])) return i;
            return -1;
        }

        /// <summary>The binding's control as shown to the player ("Space", "W", "Left Button"); for a
        /// composite, its parts joined with '/'. deviceLayoutName and controlPath are the two halves of
        /// the effective path ("Keyboard" and "space"), empty for a composite.</summary>
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, out string deviceLayoutName, out string controlPath)
        {
            var bindings = action.bindings;
            if (bindingIndex < 0 || bindingIndex >= bindings.Count) throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            var binding = bindings[bindingIndex];
            if (binding.isComposite)
            {
                deviceLayoutName = controlPath = "";
                var parts = new List<string>();
                for (int i = bindingIndex + 1; i < bindings.Count && bindings[i].isPartOfComposite; i++)
                    parts.Add(InputControlPath.ToHumanReadableString(bindings[i].effectivePath, out _, out _, InputControlPath.HumanReadableStringOptions.OmitDevice));
                return string.Join("/", parts);
            }
            return InputControlPath.ToHumanReadableString(binding.effectivePath, out deviceLayoutName, out controlPath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        }

        /// <summary>Sets the override path of the binding at bindingIndex (an index within the action's bindings).</summary>
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path) => action.SetOverride(bindingIndex, path);

        /// <summary>Takes the overrides off every binding of the action that the mask matches.</summary>
        public static void RemoveBindingOverride(this InputAction action, InputBinding bindingMask)
        {
            foreach (int i in action.bindingIndices)
                if (bindingMask.Matches(action.map.bindingArray[i])) action.map.bindingArray[i].overridePath = null;
        }

        public static string SaveBindingOverridesAsJson(this InputActionMap actions)
        {
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                w.WriteStartArray("bindings");
                foreach (var b in actions.bindingArray)
                {
                    if (b.overridePath == null) continue;
                    w.WriteStartObject();
                    w.WriteString("action", actions.mapName + "/" + b.action);
                    w.WriteString("id", b.id);
                    w.WriteString("path", b.overridePath);
                    w.WriteString("interactions", "");
                    w.WriteString("processors", "");
                    w.WriteEndObject();
                }
                w.WriteEndArray();
                w.WriteEndObject();
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>Replaces the map's overrides with those in the JSON.</summary>
        public static void LoadBindingOverridesFromJson(this InputActionMap actions, string json)
        {
            for (int i = 0; i < actions.bindingArray.Length; i++) actions.bindingArray[i].overridePath = null;
            using var doc = JsonDocument.Parse(json);
            if (!doc.RootElement.TryGetProperty("bindings", out var list) || list.ValueKind != JsonValueKind.Array) return;
            foreach (var entry in list.EnumerateArray())
            {
                if (!entry.TryGetProperty("id", out var id) || id.ValueKind != JsonValueKind.String) continue;
                if (!entry.TryGetProperty("path", out var path) || path.ValueKind != JsonValueKind.String) continue;
                for (int i = 0; i < actions.bindingArray.Length; i++)
                    if (string.Equals(actions.bindingArray[i].id, id.GetString(), StringComparison.OrdinalIgnoreCase))
                        actions.bindingArray[i].overridePath = path.GetString();
            }
        }

        /// <summary>Starts listening for the control that will replace the binding at bindingIndex
        /// (an index within the action's bindings); call Start on the result.</summary>
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex)
        {
            if (bindingIndex < 0 || bindingIndex >= action.bindingIndices.Length) throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            if (action.map.bindingArray[action.bindingIndices[bindingIndex]].isComposite)
                throw new InvalidOperationException("Cannot rebind the composite binding " + bindingIndex + " of '" + action + "'; rebind its parts.");
            return new RebindingOperation(action, bindingIndex);
        }

        /// <summary>
        /// A running rebind. Once started, the first control the host presses (a button; a stick when
        /// the binding is bound to a two-axis control) that no excluded path covers becomes the binding's
        /// override path, after the OnMatchWaitForAnother delay, and OnComplete is called. Pressing a
        /// canceling control calls OnCancel instead. Dispose stops it.
        /// </summary>
        public sealed class RebindingOperation : IDisposable
        {
            readonly InputAction action;
            readonly int bindingIndex;
            readonly List<string> excluded = new List<string>();
            readonly List<string> canceling = new List<string>();
            float wait;
            Action<RebindingOperation> onComplete, onCancel;
            bool expectVector, started, done;
            InputControl candidate;
            float candidateTime;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                this.action = action;
                this.bindingIndex = bindingIndex;
            }

            public RebindingOperation WithControlsExcluding(string path) { excluded.Add(path); return this; }
            public RebindingOperation WithCancelingThrough(string binding) { canceling.Add(binding); return this; }
            public RebindingOperation OnMatchWaitForAnother(float seconds) { wait = seconds; return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { onCancel = callback; return this; }

            public RebindingOperation Start()
            {
                if (started) return this;
                started = true;
                var binding = action.map.bindingArray[action.bindingIndices[bindingIndex]];
                expectVector = !binding.isPartOfComposite && InputSystem.Resolve(binding.effectivePath).Any(c => c.isVector);
                InputSystem.rebinds.Add(this);
                return this;
            }

            public void Dispose()
            {
                done = true;
                InputSystem.rebinds.Remove(this);
            }

            internal void Observe(List<InputControl> changed)
            {
                if (done) return;
                foreach (var c in changed)
                {
                    if (c.magnitude < InputSystem.pressPoint) continue;
                    if (!c.isVector && canceling.Any(p => InputSystem.PathCovers(p, c, false)))
                    {
                        Finish(onCancel);
                        return;
                    }
                    if (c.isVector != expectVector || c is InputDevice) continue;
                    if (excluded.Any(p => InputSystem.PathCovers(p, c, true))) continue;
                    if (candidate == null)
                    {
                        candidate = c;
                        candidateTime = Time.unscaledTime;
                    }
                }
                if (candidate != null && wait <= 0f) Complete();
            }

            internal void CheckWait()
            {
                if (!done && candidate != null && Time.unscaledTime >= candidateTime + wait) Complete();
            }

            void Complete()
            {
                action.SetOverride(bindingIndex, candidate.path);
                Finish(onComplete);
            }

            void Finish(Action<RebindingOperation> callback)
            {
                done = true;
                InputSystem.rebinds.Remove(this);
                try { callback?.Invoke(this); }
                catch (Exception e) { EngineHost.LogException(e); }
            }
        }
    }

    public static class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions
        {
            OmitDevice = 1 << 1,
            UseShortNames = 1 << 2,
        }

        static readonly Dictionary<string, InputDevice> templates = new Dictionary<string, InputDevice>(StringComparer.OrdinalIgnoreCase)
        {
            ["Keyboard"] = new Keyboard(),
            ["Mouse"] = new Mouse(),
            ["Gamepad"] = new Gamepad("Gamepad"),
        };

        /// <summary>"&lt;Keyboard&gt;/space" reads "Space [Keyboard]", or "Space" with OmitDevice; short
        /// names give e.g. "LMB" for the left mouse button. deviceLayoutName and controlPath get the two
        /// halves of the path ("Keyboard", "space"); a text that is no control path comes back as it is.</summary>
        public static string ToHumanReadableString(string path, out string deviceLayoutName, out string controlPath, HumanReadableStringOptions options)
        {
            if (!InputSystem.SplitPath(path, out deviceLayoutName, out controlPath))
            {
                deviceLayoutName = controlPath = "";
                return path ?? "";
            }
            bool shortNames = (options & HumanReadableStringOptions.UseShortNames) != 0;
            string text = controlPath;
            string device = deviceLayoutName;
            if (templates.TryGetValue(deviceLayoutName, out var template))
            {
                device = template.displayName;
                var control = template.TryGetControl(controlPath);
                if (control != null) text = shortNames ? control.shortDisplayName : control.displayName;
            }
            return (options & HumanReadableStringOptions.OmitDevice) != 0 ? text : text + " [" + device + "]";
        }
    }
}
