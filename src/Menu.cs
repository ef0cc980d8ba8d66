using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base of every menu panel. MenuHelpers opens and closes menus; opening runs
/// OpenCloseAnimation from 0 up to 1, and closing runs it back down to 0 and then hides the panel.
/// </summary>
public class Menu : MonoBehaviour
{
    /// <summary>
    /// Selected when the menu gains focus.
    /// </summary>
    public Selectable Default;

    /// <summary>
    /// A menu that cannot close keeps IsOpen when MenuHelpers closes it.
    /// </summary>
    public bool CannotClose;

    /// <summary>
    /// Seconds that the open and the close animation take. Unscaled time is used, so menus animate
    /// while the game is paused.
    /// </summary>
    public float AnimationDuration = 0.25f;

    public UnityEvent OnMenuClosed = new UnityEvent();

    public bool IsOpen { get; set; }

    /// <summary>
    /// The CanvasGroup of a disabled menu takes no clicks or presses, so a menu under another stays
    /// in view but cannot be used.
    /// </summary>
    public bool IsDisabled
    {
        get => _isDisabled;
        set
        {
            _isDisabled = value;
            CanvasGroup.interactable = !value;
        }
    }

    private bool _isDisabled;

    private RectTransform _rectTransform;
    public RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }

    private CanvasGroup _canvasGroup;
    public CanvasGroup CanvasGroup
    {
        get
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }
    }

    private Selectable _previouslySelected;
    private Coroutine _animation;
    private float _animationProgress;

    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// Remembers the last selectable of this menu that was selected, so focus can go back to it.
    /// </summary>
    protected void Update()
    {
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        if (selected != null && selected.transform.IsChildOf(transform))
        {
            _previouslySelected = selected.GetComponent<Selectable>();
        }
    }

    public virtual void OnOpen(Menu previousMenu)
    {
        RunAnimation(OpenAnimation());
    }

    public virtual void OnClose(Menu nextMenu)
    {
        RunAnimation(CloseAnimation());
        OnMenuClosed.Invoke();
    }

    public virtual void OnFocus(bool isFocus)
    {
        if (isFocus)
        {
            MenuHelpers.SetActiveSelection(Default);
        }
    }

    /// <summary>
    /// Progress 0 is closed and 1 is open. The base menu fades its CanvasGroup.
    /// </summary>
    public virtual void OpenCloseAnimation(float progress)
    {
        if (CanvasGroup != null)
        {
            CanvasGroup.alpha = progress;
        }
    }

    public virtual IEnumerator Open()
    {
        while (_animationProgress < 1)
        {
            _animationProgress = Mathf.Min(1, _animationProgress + Time.unscaledDeltaTime / AnimationDuration);
            OpenCloseAnimation(_animationProgress);
            yield return null;
        }
    }

    public virtual IEnumerator Close()
    {
        while (_animationProgress > 0)
        {
            _animationProgress = Mathf.Max(0, _animationProgress - Time.unscaledDeltaTime / AnimationDuration);
            OpenCloseAnimation(_animationProgress);
            yield return null;
        }
    }

    public void SelectPreviouslySelectedSelectable()
    {
        MenuHelpers.SetActiveSelection(_previouslySelected != null ? _previouslySelected : Default);
    }

    IEnumerator OpenAnimation()
    {
        yield return Open();
        _animation = null;
    }

    /// <summary>
    /// The panel is hidden only after Close has finished, so a subclass's Close runs to its end.
    /// </summary>
    IEnumerator CloseAnimation()
    {
        yield return Close();
        _animation = null;
        if (!IsOpen)
        {
            gameObject.SetActive(false);
        }
    }

    void RunAnimation(IEnumerator animation)
    {
        if (_animation != null)
        {
            StopCoroutine(_animation);
            _animation = null;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        _animation = StartCoroutine(animation);
    }
}
