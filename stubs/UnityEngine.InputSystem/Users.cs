// Stand-in for Unity's Input System package, UnityEngine.InputSystem.Users: the one player of this
// game as an InputUser. Its control scheme is one of those of the last asset whose map was enabled,
// and it switches (raising onChange with ControlSchemeChanged) when a device that the current scheme
// does not hold is used.
using System;
using UnityEngine.InputSystem;

namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
        public InputControlScheme? controlScheme => InputSystem.userScheme;

        public static event Action<InputUser, InputUserChange, InputDevice> onChange;

        internal static void Raise(InputUserChange change, InputDevice device)
        {
            if (onChange == null) return;
            foreach (Action<InputUser, InputUserChange, InputDevice> listener in onChange.GetInvocationList())
            {
                try { listener(new InputUser(), change, device); }
                catch (Exception e) { EngineHost.LogException(e); }
            }
        }
    }

    public enum InputUserChange
    {
        ControlSchemeChanged,
    }
}
