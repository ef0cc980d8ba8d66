using UnityEngine.UI;
using UnityEngine.EventSystems;

// Used in Menus that only have Buttons, always consumes OnSubmit calls
public class ButtonContainer : OptionContainer
{
    public CustomButton Button;
    
    /// <summary>
    /// Passes selection on to Button whenever the container itself gets selected, so submit always
    /// reaches the button.
    /// </summary>
    public new virtual void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == gameObject)
            EventSystem.current.SetSelectedGameObject(Button.gameObject);
    }

    /// <summary>
    /// Hover and state visuals are left off; the inner button handles them.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Do nothing
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Do nothing
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // Do nothing
    }
}
