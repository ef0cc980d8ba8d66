/*
 * A Button that draws its own visuals instead of Unity's built-in transitions: a colour fade on
 * each selection state change, a press animation that slides the image down and back, and a
 * constant sway of roll, scale and outline. DoStateTransition starts these as coroutines and keeps
 * one handle each, so a new colour fade stops the old one, and a press slide starts only when none
 * is running. PressButton raises OnClickFinished when its slide ends, so listeners act after the
 * animation and not on the raw click. The sway runs in Update from a timer that advances faster
 * while hovered.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CustomButton : Button
{
    #region Transformations

    Vector3 _startAngles = Vector3.zero;
    Vector3 _startScale = Vector3.one;

    #endregion

    public Outline Outline;

    public bool IsHovering = false;

    [SerializeField] public Image ButtonImage;
    [SerializeField] public Image DropShadowImage;
    [SerializeField] public Color DefaultColor;
    [SerializeField] public Color PressedColor;

    bool _isClicking;
    float _outlineAspectRatio = 1f;

    RectTransform _outlineRectTransform;

    float _targetRoll = 0;
    float _targetScale = 0;
    float _targetOutlineScale = 0;

    public AnimationCurve ClickCurve;
    Vector3 _outlineStartScale = Vector3.zero;
    Color _outlineStartColor = Color.black;

    float Timer;

    protected override void Awake()
    {
        // The random start phase, between 0 and π/2, sets each button at a different point of its
        // sway.
        Timer = Random.value * Mathf.PI / 2;

        _startAngles = transform.rotation.eulerAngles;
        Outline = GetComponentInChildren<Outline>();
        // Visual state comes only from the overridden DoStateTransition below.
        transition = Transition.None;

        if (Outline != null)
        {
            _outlineStartScale = Outline.transform.localScale;
            _outlineStartColor = Outline.effectColor;
        }

        ButtonImage.color = DefaultColor;
        // The rest position that PressButton slides from and snaps back to. It is captured only
        // here.
        _oldButtonPosition = ButtonImage.rectTransform.anchoredPosition;
        // The first shadow is DefaultColor scaled by 0.5 in every channel, alpha included. Later
        // fades use 0.75 and force alpha to 1.
        DropShadowImage.color = DefaultColor * 0.5f;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Each listener added here is removed in OnDisable, so re-enabling does not add a second
        // click sound or hover reset.
        MenuHelpers.OnMouseInputToggled.AddListener(ClearHoverStatus);
        onClick.AddListener(OnPlayClickSound);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        MenuHelpers.OnMouseInputToggled.RemoveListener(ClearHoverStatus);
        onClick.RemoveListener(OnPlayClickSound);
        // Deactivating stops a running press animation, so the next press starts a new one.
        _clickCoroutine = null;
    }

    void OnPlayClickSound()
    {
        MenuHelpers.OnButtonClick.Invoke();
        // onClick fires for both pointer clicks and submit input, so either one plays the press
        // animation.
        DoStateTransition(SelectionState.Pressed, false);
    }


    void Update()
    {
        // Needed as Update() is called when not playing
        if (IsInGame())
        {
            // The timer runs at full speed while hovered and at a quarter speed otherwise, so the
            // sway slows but does not stop.
            AnimateHover((IsHovering ? 1f : 0.25f) * Time.deltaTime);

            transform.rotation = Quaternion.Euler(_startAngles + new Vector3(0, 0, _targetRoll));
            transform.localScale = _startScale * (1 + _targetScale);

            if (Outline != null)
            {
                Outline.effectDistance = 4f * Vector2.one * _targetOutlineScale;
                // Outline alpha drops to zero once its scale falls below 0.01, which hides the
                // remaining thin edge.
                Outline.effectColor = _outlineStartColor * new Color(1, 1, 1, _targetOutlineScale < 0.01f ? 0 : 1);
            }


            _targetRoll /= 1.1f;
            _targetScale /= 1.1f;
            // Only the outline scale persists between frames, because AnimateHover rewrites roll
            // and scale each frame. When not hovered it shrinks by a factor of 1.5 per frame.
            _targetOutlineScale /= 1.5f;
        }
    }

    void ClearHoverStatus(bool isMouseActive)
    {
        if (!isMouseActive)
        {
            // When mouse input turns off, selection, hover and highlight are all cleared so no
            // button stays highlighted from the last pointer position. A disabled button keeps its
            // disabled colour.
            EventSystem.current.SetSelectedGameObject(null);
            OnPointerExit(new PointerEventData(EventSystem.current));
            this.OnDeselect(new PointerEventData(EventSystem.current));
            if (currentSelectionState != SelectionState.Disabled)
            {
                DoStateTransition(SelectionState.Normal, false);
            }
        }
    }

    bool IsInGame()
    {
        return Application.IsPlaying(gameObject);
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // The running fade is stopped first so that two coroutines don't both write ButtonImage.
        if (_colorCoroutine != null)
        {
            StopCoroutine(_colorCoroutine);
        }

        if (state == SelectionState.Pressed)
        {
            _colorCoroutine = StartCoroutine(
                FadeButtonColor(PressedColor, 0.1f));
            // A press during a running slide still changes colour but does not restart the slide.
            // The handle is cleared when PressButton ends or the button is disabled.
            if (_clickCoroutine == null)
            {
                _clickCoroutine = StartCoroutine(
                    PressButton(1 / 6f));
            }
        }
        else if (state == SelectionState.Selected || state == SelectionState.Highlighted)
        {
            _colorCoroutine = StartCoroutine(
                FadeButtonColor(PressedColor, 0.1f));
        }
        else if (state == SelectionState.Normal)
        {
            _colorCoroutine = StartCoroutine(
                FadeButtonColor(DefaultColor, 0.1f));
        }
        else if (state == SelectionState.Disabled)
        {
            // The disabled colour is DefaultColor moved 25% toward white.
            _colorCoroutine = StartCoroutine(
                FadeButtonColor(Color.Lerp(DefaultColor, Color.white, 0.25f), 0.1f));
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        IsHovering = true;

        // IsHovering is set even when mouse input is off, but selection follows the pointer only
        // while it is on.
        if (!MenuHelpers.GetMouseInputEnabled())
        {
            return;
        }

        this.Select();
        this.OnSelect(eventData);
    }

    /// <summary>
    /// Eases with smoothstep from the current image colour to the target over animationLength
    /// seconds, one step per frame, and ends exactly on the target. The shadow follows at 75%
    /// brightness with alpha 1. A length of zero or less skips the loop.
    /// </summary>
    public virtual IEnumerator FadeButtonColor(Color targetColor, float animationLength = 0.1f)
    {
        float timer = 0f;
        float time = 0;
        Color oldColor = ButtonImage.color;
        Color shadowColor = targetColor;

        while (timer < animationLength)
        {
            time = Mathf.SmoothStep(0, 1, timer / animationLength);

            ButtonImage.color = Color.Lerp(oldColor, targetColor, time);

            shadowColor = Color.Lerp(oldColor, targetColor, time);
            shadowColor *= 0.75f;
            shadowColor.a = 1;
            DropShadowImage.color = shadowColor;

            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        ButtonImage.color = targetColor;


        shadowColor = targetColor;
        shadowColor *= 0.75f;
        shadowColor.a = 1;
        DropShadowImage.color = shadowColor;

        _colorCoroutine = null;
        yield break;
    }

    public UnityEvent OnClickFinished = new UnityEvent();

    Coroutine _colorCoroutine;
    Coroutine _clickCoroutine;

    Vector3 _oldButtonPosition;

    public virtual IEnumerator PressButton(float animationLength = 1 / 6f)
    {
        float timer = 0f;
        float time = 0;

        // ClickCurve must be assigned. Its output of 0 means rest and 1 means 16 units down, so a
        // curve that returns to 0 brings the image back up before the final snap.
        Vector3 pressedPosition = _oldButtonPosition + Vector3.down * 16;
        while (timer < animationLength)
        {
            time = Mathf.SmoothStep(0, 1, timer / animationLength);
            time = ClickCurve.Evaluate(time);
            ButtonImage.rectTransform.anchoredPosition = Vector3.Lerp(_oldButtonPosition, pressedPosition, time);

            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Listeners run before the image is put back at its rest position.
        OnClickFinished.Invoke();


        ButtonImage.rectTransform.anchoredPosition = _oldButtonPosition;
        _clickCoroutine = null;
        yield break;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        IsHovering = false;
        if (currentSelectionState == SelectionState.Disabled)
        {
            return;
        }

        // Resets to Normal only if this button still holds the EventSystem selection. A button
        // that keyboard or controller input has already moved away from is left as it is.
        if (MenuHelpers.GetMouseInputEnabled() && EventSystem.current.currentSelectedGameObject == gameObject)
        {
            DoStateTransition(SelectionState.Normal, true);
        }
    }

    void AnimateHover(float deltaTime)
    {
        Timer += deltaTime;

        var sin = Mathf.Sin(4 * Timer);
        var cos = Mathf.Cos(4 * Timer);
        // At four times the timer this gives about one sway every 1.57 s while hovered, with a roll
        // peak of about 0.7 degrees and a scale swing of 1.25%.
        _targetRoll = sin * 22.5f / 32;

        _targetScale = 0.0125f * cos;

        if (IsHovering)
        {
            // Outline size grows with Timer and is capped at 1. Timer is never reset, so once it
            // passes 1 the outline is full size from the first hovered frame.
            _targetOutlineScale = Mathf.Min(Timer * 1, 1);
        }
    }
}
