/*
 * Shows one option's current choice as text, with optional previous and next arrow buttons that
 * step through the values allowed by the option's IAllowedValuesModifier. Setup runs from
 * SetUpOptionBindings once the base has loaded the option. It caches the index, writes the text
 * and wires listeners so that arrow clicks and changes made elsewhere both refresh the text. Left
 * and right input is passed to the arrows as submit events, throttled by a 0.2 second timer that
 * Update counts down only while the row is selected.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

// A general Option list UI component, with a set amount of options
public class ListOptionContainer : OptionContainer
{
    public CustomButton PreviousButton, NextButton;
    public TextMeshProUGUI OptionText;

    /// <summary>
    /// Optional component on OptionText; when present, the formatted string is also passed to its
    /// Localize.
    /// </summary>
    private scrLocalizedText localizedText;
    private int _currentIndex;

    private Type _cachedType;
    private float _previousPressTimer;
    private Option _castedOption;

    protected void Setup()
    {
        _cachedType = _option.GetType();
        // Explicit cast, so an _option that is not an Option throws here; OnOptionChanged is
        // reached through this cast.
        _castedOption = (Option) _option;

        // When the option has no modifier, Setup stops here, so the text is never written and no
        // arrow or change listener is attached.
        IAllowedValuesModifier optionModifier = (IAllowedValuesModifier) _option.GetModifier();
        if (optionModifier == null)
            return;

        localizedText = OptionText.GetComponent<scrLocalizedText>();
        _currentIndex = optionModifier.GetIndex(_option);
        FormatText(_option);

        // Re-reading the index from the changed option keeps _currentIndex in step with changes
        // made outside this row, not just through the arrows.
        _castedOption.OnOptionChanged.AddListener((option) => 
        {
            _currentIndex = optionModifier.GetIndex(option);
            FormatText(option);
        });

        // The null-conditional lets a row omit either arrow. FormatText runs after every step, so
        // the text updates even when Autoapply leaves the change unapplied.
        PreviousButton?.OnClickFinished.AddListener(() => 
        {
            Decrement(_option, optionModifier);
            FormatText(_option);
        });

        NextButton?.OnClickFinished.AddListener(() => 
        {
            Increment(_option, optionModifier);
            FormatText(_option);
        });

        SetButtonNavigation(PreviousButton);
        SetButtonNavigation(NextButton);
    }

    /// <summary>
    /// Every direction points back to the container, so focus never stays on an arrow button. A
    /// row may lack either arrow.
    /// </summary>
    private void SetButtonNavigation(CustomButton button)
    {
        if (button == null)
            return;

        Navigation n = new Navigation()
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = this,
            selectOnDown = this,
            selectOnRight = this,
            selectOnLeft = this
        };

        button.navigation = n;
    }

    public override void OnMove(AxisEventData eventData)
    {
        // Up and down go to normal Selectable navigation; only horizontal moves change the value.
        if ((eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right))
        {
            // A step fires only when the timer is exactly zero, which Update's clamp guarantees
            // once it has run out; moves arriving earlier are dropped.
            if (_previousPressTimer == 0) {
                if (Mathf.Sign(eventData.moveVector.x) == 0)
                    return;

                CustomButton arrow = eventData.moveDir == MoveDirection.Left ? PreviousButton : NextButton;
                if (arrow == null)
                    return;

                // Submitting to the arrow, rather than changing the value here, lets CustomButton
                // handle the move as it would a press.
                ExecuteEvents.Execute(
                    arrow.gameObject,
                    new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);

                // At 60 frames per second (about 0.0167 s each) this blocks roughly 12 frames
                // before a held direction steps again.
                _previousPressTimer = 0.2f;
            }
        }
        else
            base.OnMove(eventData);
    }

    protected override void SetUpOptionBindings()
    {
        // The base call loads _option by name, and Setup reads it immediately, so the order
        // matters.
        base.SetUpOptionBindings();
        Setup();
    }

    public override void Update()
    {
        base.Update();

        bool isSelected = EventSystem.current.currentSelectedGameObject == gameObject;

        // With mouse input the buttons keep their own hover; without it both light up while the
        // row is selected. A row that lacks an arrow still counts down below.
        if (PreviousButton != null && NextButton != null)
        {
            // With mouse input enabled, the arrow keeps whatever hover state it already had.
            // Without it, the hover state simply equals isSelected.
            PreviousButton.IsHovering = (MenuHelpers.GetMouseInputEnabled() && PreviousButton.IsHovering) 
                                        || (!MenuHelpers.GetMouseInputEnabled() && isSelected);

            NextButton.IsHovering = (MenuHelpers.GetMouseInputEnabled() && NextButton.IsHovering)
                                    || (!MenuHelpers.GetMouseInputEnabled() && isSelected);
        }

        if (!isSelected)
            return;

        // The value is clamped at 0 so OnMove's equality test can succeed. Example: 0.2 minus four
        // frames of 0.06 would be -0.04, which clamps to 0.
        _previousPressTimer = Mathf.Max(0, _previousPressTimer - Time.deltaTime);
    }

    private void Decrement(IOption option, IAllowedValuesModifier modifier)
    {
        // The modifier changes the value; it is applied only if Autoapply returns true and the
        // option reports itself dirty.
        modifier.Decrement(option);
        if (Autoapply())
            ApplyChanges(option);
    }

    private void Increment(IOption option, IAllowedValuesModifier modifier)
    {
        modifier.Increment(option);
        if (Autoapply()) 
            ApplyChanges(option);
    }

    private void ApplyChanges(IOption option) {
        if (option.IsDirty()) 
            option.Apply();
    }

    private void FormatText(IOption option)
    {
        string displayString = option.Format();
        OptionText.text = option.Format();

        if (localizedText != null)
            localizedText.Localize(displayString);
    }

    /// <summary>
    /// Whichever of this method and SetButtonNavigation runs last decides where up and down lead
    /// from the arrows.
    /// </summary>
    public override void OnOptionNavigationLayout(Selectable previous, Selectable next)
    {
        // We only want to have an up/down connection here
        // so that both buttons are considered the same object
        Navigation n = new()
        {
            mode = Navigation.Mode.Explicit,
            // Left/Right wrap around
            selectOnUp = previous,
            selectOnDown = next,
            selectOnLeft = this,
            selectOnRight = this
        };

        if (PreviousButton != null)
            PreviousButton.navigation = n;
        if (NextButton != null)
            NextButton.navigation = n;
    }
}
