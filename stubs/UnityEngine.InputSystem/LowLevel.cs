// Stand-in for Unity's Input System package, UnityEngine.InputSystem.LowLevel: InputEventPtr (one
// device event as InputSystem.onEvent hands it out: its type and the controls it changes) and
// StateEvent (the type of an event that carries a device's new state).
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.LowLevel
{
    public struct InputEventPtr
    {
        readonly InputDevice device;
        readonly InputControl[] changed;

        internal InputEventPtr(InputDevice device, List<InputControl> changed)
        {
            this.device = device;
            this.changed = changed.ToArray();
        }

        public FourCC type => StateEvent.Type;

        /// <summary>The controls of the device whose value this event changes.</summary>
        public IEnumerable<InputControl> EnumerateChangedControls(InputDevice device) =>
            changed != null && (device == null || device == this.device) ? changed : new InputControl[0];
    }

    public struct StateEvent
    {
        public static FourCC Type => new FourCC('S', 'T', 'A', 'T');
    }
}
