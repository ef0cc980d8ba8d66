/*
 * Base Selectable for one settings row. At Start it looks up its option by name, and it fades a
 * background Image and a FontAnimator between a highlighted and a normal look as its selection
 * state changes. With mouse input enabled, hovering selects the row. Subclasses bind specific
 * controls by overriding SetUpOptionBindings, OnMove, Autoapply and OnOptionNavigationLayout.
 * While enabled it listens to MenuHelpers.OnMouseInputToggled, and when mouse input turns off it
 * clears the selection and returns the row to its normal look.
 */
using TMPro;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;

public class OptionContainer : Selectable, ISubmitHandler
{
    public string OptionName;

    /// <summary>
    /// Stays null until SetUpOptionBindings runs.
    /// </summary>
    protected IOption _option;
    protected bool _isModifyingOption = true;
    public Image BackgroundImage;
    private OptionsTabMenu _tabMenu;

    public RectTransform _rectTransform;
    // FontAnimator changes between FontStyles depending on the option container state
    public FontAnimator OptionNameText; 

    /// <summary>
    /// Both stay default (transparent black) when the colour scheme lookup throws or when not
    /// playing.
    /// </summary>
    Color HighlightedColor, NormalColor;
    /// <summary>
    /// Holds the most recently started fade and is cleared when that fade completes.
    /// </summary>
    Coroutine _colorCoroutine;
    
    // Autoapply means that in- or decrementing the value ApplyChanges is called on the Option
    protected virtual bool Autoapply() {
        return false;
    }

    protected override void Awake()
    {
        base.Awake();

        _tabMenu = GetComponentInParent<OptionsTabMenu>();
        _rectTransform = GetComponent<RectTransform>();

        // PlayMode: Use our colors. EditMode -> (Exception) automatically thrown catch
        if (Application.isPlaying) 
        {
            try
            {
                HighlightedColor = MenuColorSchemePicker.ColorScheme.DarkBackgroundColor;
                // Same RGB with zero alpha, so fading between the two colours changes only the
                // opacity.
                NormalColor = new Color(HighlightedColor.r, HighlightedColor.g, HighlightedColor.b, 0f);
            } 
            catch(Exception) 
            {
                // We're in EditMode and are just overriding Awake for basic Selectable functionality
            }
        }
    }

    protected override void OnEnable()
    {
        // Set before base.OnEnable so Selectable applies no tint or sprite swap of its own; the
        // visuals come from the DoStateTransition override.
        transition = Transition.None;
        base.OnEnable();
        // Paired with RemoveListener in OnDisable so that disabled rows do not react to input
        // toggles.
        MenuHelpers.OnMouseInputToggled.AddListener(ClearHoverStatus);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        MenuHelpers.OnMouseInputToggled.RemoveListener(ClearHoverStatus);
    }

    private void ClearHoverStatus(bool isMouseActive)
    {
        if (!isMouseActive) 
        {
            // Simulate the mouse exiting our CustomButton
            EventSystem.current.SetSelectedGameObject(null);
            OnPointerExit(new PointerEventData(EventSystem.current));
            OnDeselect(new PointerEventData(EventSystem.current));
            
            // A row that is being pressed keeps its current look.
            if (currentSelectionState != SelectionState.Pressed) 
            {
                this.DoStateTransition(SelectionState.Normal, false);
                OptionNameText?.DoStateTransition(FontAnimator.FontState.DEFAULT, false);
            }
        }
    }

    protected override void Start() 
    {
        base.Start();
        // Rows with an empty name skip binding here and rely on a later explicit call.
        if (OptionName != string.Empty)
            SetUpOptionBindings();
    }

    // Since an option can be dynamically created,
    // call from child override *AFTER* setting OptionName
    protected virtual void SetUpOptionBindings() 
    {
        _option = GameOptions.GetOption(OptionName);
    }

    public virtual void Update()
    {
        if (EventSystem.current.currentSelectedGameObject != gameObject) 
            return;
    }

    public virtual void OnSubmit(BaseEventData eventData) {}

    // Override normal Selectable behaviour and consume Exit events
    // when mouse is visible, so that this component
    // only loses Selected Status when EventSystem.SetSelectedGameObject is called

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        if (!MenuHelpers.GetMouseInputEnabled())
            return;

        // Hover moves the EventSystem selection onto this row, so keyboard or controller input
        // continues from the row the mouse last touched.
        Select();
        OnSelect(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        if (currentSelectionState == SelectionState.Pressed)
            return;

        if (MenuHelpers.GetMouseInputEnabled() && EventSystem.current.currentSelectedGameObject == gameObject)
            this.DoStateTransition(SelectionState.Normal, true);
    }

    protected override void DoStateTransition(SelectionState state, bool instant) 
    {
        // Only the Highlighted and Normal states start a fade; every other state is just passed to
        // the base.
        if (state == SelectionState.Highlighted) 
        {
            OptionNameText?.DoStateTransition(FontAnimator.FontState.HIGHLIGHTED, false);
            _colorCoroutine = StartCoroutine(FadeColor(HighlightedColor, 0.1f));
        }
        else if (state == SelectionState.Normal) 
        {
            OptionNameText?.DoStateTransition(FontAnimator.FontState.DEFAULT, false);
            _colorCoroutine = StartCoroutine(FadeColor(NormalColor, 0.1f));
        }

        base.DoStateTransition(state, instant);
    }

    public virtual void OnOptionNavigationLayout(Selectable previous, Selectable next) {}

    /// <summary>
    /// The fade runs for about animationLength seconds of frame time, eased by SmoothStep. For
    /// example, at 60 frames per second a 0.1 s fade takes about 6 frames.
    /// </summary>
    public virtual IEnumerator FadeColor(Color targetColor, float animationLength = 0.1f)
    {
        float timer = 0;
        float t = 0;
        Color oldColor = BackgroundImage.color;
        while (timer < animationLength) 
        {
            t = Mathf.SmoothStep(0, 1, timer / animationLength);
            BackgroundImage.color = Color.Lerp(oldColor, targetColor, t);
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        } 

        // The loop ends before t reaches 1, so the target colour is set exactly here.
        BackgroundImage.color = targetColor;
        _colorCoroutine = null;
    }
}
