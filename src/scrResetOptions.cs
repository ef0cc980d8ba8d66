/*
 * Resets one group of settings while its options tab is open and the reset input is pressed. For
 * the option groups, it resets each listed option that exists in the stored options. For the two
 * binding groups, it removes every binding override whose group matches the enum name. It then
 * raises the rebound event for each binding and sets GameInput.IsDirty.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class scrResetOptions : MonoBehaviour
{
    public ResetGroup Group;

    Menu _menu;
    private void OnEnable()
    {
        _menu = GetComponent<OptionsTabMenu>();
    }

    /// <summary>
    /// This runs on every physics step, so holding the input repeats the reset on each step rather
    /// than once per press.
    /// </summary>
    private void FixedUpdate()
    {
        if (!_menu.IsOpen)
        {
            return;
        }
        if (GameInput.UI_Reset.ReadValue<float>() <= 0)
        {
            return;
        }

        switch (Group)
        {
            case ResetGroup.Graphics:
                foreach (var entry in GameOptions.GraphicsOptions)
                {             
                    // Keys that are missing from the stored options are skipped instead of
                    // throwing.
                    if (GameOptions.OptionsData.Options.TryGetValue(entry, out IOption option))
                    {
                        option.ResetToDefault();
                    }
                }
                break;

            case ResetGroup.Audio:
                foreach (var entry in GameOptions.AudioOptions)
                {
                    if (GameOptions.OptionsData.Options.TryGetValue(entry, out IOption option))
                    {
                        option.ResetToDefault();
                    }
                }
                break;

            case ResetGroup.Gameplay:
                foreach (var entry in GameOptions.GameplayOptions)
                {
                    if (GameOptions.OptionsData.Options.TryGetValue(entry, out IOption option))
                    {
                        option.ResetToDefault();
                    }
                }
                break;

            case ResetGroup.KeyboardMouse:
                foreach (var action in GameInput.Instance.ActionMap.actions)
                {
                    // The group string is the enum name, "KeyboardMouse" or "Gamepad", so only
                    // overrides on bindings whose group carries exactly that name are removed.
                    action.RemoveBindingOverride(new InputBinding
                    {
                        groups = Group.ToString()
                    });
                    // The rebound event is raised once per binding index so that listeners of
                    // OnButtonReboundEnd can pick up the restored default paths.
                    foreach (var binding in action.bindings)
                    {
                        int index = action.GetBindingIndex(binding);
                        GameInput.OnButtonReboundEnd?.Invoke(action.name, index);
                    }
                    GameInput.IsDirty = true;
                }
                break;

            case ResetGroup.Gamepad:
                foreach (var action in GameInput.Instance.ActionMap.actions)
                {
                    // These are the same steps as the keyboard case; only the Group value, and so
                    // the group string, differs.
                    action.RemoveBindingOverride(new InputBinding
                    {
                        groups = Group.ToString()
                    });
                    foreach (var binding in action.bindings)
                    {
                        int index = action.GetBindingIndex(binding);
                        GameInput.OnButtonReboundEnd?.Invoke(action.name, index);
                    }
                    GameInput.IsDirty = true;
                }
                break;
        }
    }
}
