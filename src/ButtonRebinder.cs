using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

/// <summary>
/// Key-rebind row of the controls tabs. Submitting it waits for the next control pressed on the
/// row's scheme and binds it to the row's action; Escape cancels. A control that another binding
/// already uses is handed this binding's previous control, so no control is bound twice.
/// </summary>
public class ButtonRebinder : OptionContainer
{
    public string Action;
    public SubButton SubButtonBinding = SubButton.NONE;
    public string Scheme = "KeyboardMouse";

    /// <summary>
    /// Rebinds a whole axis, such as a stick, rather than one direction of it.
    /// </summary>
    public bool IsAxisRebinder;

    private InputActionRebindingExtensions.RebindingOperation _rebindOperation;

    public override void OnSubmit(BaseEventData eventData)
    {
        if (GameInput.IsRebindingKey)
            return;

        InputAction action = GameInput.GetInputAction(Action);
        // Counted the same way as scrBlankButton, so the row rebinds the binding it shows.
        int bindingIndex = action.GetBindingIndex(InputBinding.MaskByGroup(Scheme));
        if (SubButtonBinding != SubButton.NONE)
            bindingIndex += (int) SubButtonBinding;
        string previousPath = action.bindings[bindingIndex].effectivePath;

        GameInput.IsRebindingKey = true;
        GameInput.Instance.ToggleUIMap(false);
        // The action's map is off while the row listens, as the Input System rebinds only disabled
        // actions, so the control pressed (Escape too) does not also act in the menu.
        GameInput.Instance.ActionMap.Disable();
        GameInput.OnButtonReboundBegin.Invoke(Action, bindingIndex);

        _rebindOperation = action.PerformInteractiveRebinding(bindingIndex)
            .WithControlsExcluding("<Mouse>")
            .WithControlsExcluding(Scheme == "Controller" ? "<Keyboard>" : "<Gamepad>")
            .WithCancelingThrough("<Keyboard>/escape")
            .OnMatchWaitForAnother(0.1f)
            .OnComplete(operation =>
            {
                SwapDuplicate(action, bindingIndex, previousPath);
                EndRebinding(bindingIndex, true);
            })
            .OnCancel(operation => EndRebinding(bindingIndex, false))
            .Start();
    }

    /// <summary>
    /// The new binding is set back to its previous control while the map is searched, so the
    /// search finds only another binding of the new control.
    /// </summary>
    private void SwapDuplicate(InputAction action, int bindingIndex, string previousPath)
    {
        string newPath = action.bindings[bindingIndex].effectivePath;
        action.ApplyBindingOverride(bindingIndex, previousPath);

        int duplicateIndex = GameInput.Instance.FindDuplicateBinding(newPath, out InputAction duplicateAction);
        if (duplicateAction != null)
        {
            Debug.Log(newPath + " was bound to " + duplicateAction.name + ", which gets " + previousPath);
            duplicateAction.ApplyBindingOverride(duplicateIndex, previousPath);
        }

        action.ApplyBindingOverride(bindingIndex, newPath);
    }

    private void EndRebinding(int bindingIndex, bool rebound)
    {
        _rebindOperation.Dispose();
        _rebindOperation = null;

        GameInput.Instance.ActionMap.Enable();
        GameInput.Instance.ToggleUIMap(true);
        GameInput.IsRebindingKey = false;

        if (rebound)
        {
            GameInput.IsDirty = true;
            GameInput.Instance.Save();
        }

        GameInput.OnButtonReboundEnd.Invoke(Action, bindingIndex);
    }
}
