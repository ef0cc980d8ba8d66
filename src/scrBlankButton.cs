/*
 * Shows the icon or key label for one input action's binding, using this object's Image and a
 * child TextMeshPro text. When enabled, it may first copy its action, sub-binding, scheme and axis
 * flag from a parent ButtonRebinder. It then listens on GameInput for rebind-end and scheme or
 * button-map changes, and redraws. OnDisable removes the same listeners. Each redraw finds the
 * binding index, reads its display string and control path, picks an icon map and looks up a
 * sprite in scrDeviceManager.SpriteMap. With UseActionAsSpriteName set, Action is read as a
 * control path, the graphic is drawn once and no events are subscribed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class scrBlankButton : MonoBehaviour
{
    private Image _backgroundImage;
    private TextMeshProUGUI _buttonText;
    /// <summary>
    /// Key into GameInput.Controls, or, when UseActionAsSpriteName is set, a control path shown
    /// directly.
    /// </summary>
    public string Action;
    /// <summary>
    /// Binding group given to InputBinding.MaskByGroup; "KeyboardMouse" and "Controller" also steer
    /// the icon map and which listeners are added.
    /// </summary>
    public string Scheme = "KeyboardMouse";
    public SubButton SubButtonBinding;

    public bool UseActionAsSpriteName;

    /// <summary>
    /// Whether or not to use the active button icon set or to use the exact device.
    /// </summary>
    public bool UseActiveScheme;
    /// <summary>
    /// When true, the last path segment is cut before the sprite lookup, so a composite part shows
    /// its base control.
    /// </summary>
    public bool ShowCompositeBase;

    private ButtonRebinder _rebinder;

    private InputAction GetAction()
    {
        return GameInput.Controls[Action];
    }

    public void SetAction(string action)
    {
        // Skips the redraw when the name is unchanged.
        if (Action == action)
            return;
        Action = action;
        ForceUpdateGraphic();
    }

    /// <summary>
    /// Takes the first binding matching the scheme group, then adds the SubButton value as an
    /// offset; for example, a first match at 2 with a SubButton worth 1 gives 3. NONE returns the
    /// match unchanged.
    /// </summary>
    private int GetBindingIndex()
    {
        var mask = GetMask();
        var bindingIndex = GetAction().GetBindingIndex(mask);
        if (SubButtonBinding == SubButton.NONE)
            return bindingIndex;

        return bindingIndex + (int) SubButtonBinding;
    }

    private InputBinding GetMask()
    {
        return InputBinding.MaskByGroup(Scheme);
    }

    private void Awake()
    {
        // Cached here, before OnEnable's redraw needs them. Sprite-name mode draws here because
        // OnEnable returns early for it.
        _backgroundImage = GetComponent<Image>();
        _buttonText = GetComponentInChildren<TextMeshProUGUI>();

        if (UseActionAsSpriteName)
        {
            ForceUpdateGraphic();
        }
    }

    private void OnEnable()
    {
        if (UseActionAsSpriteName)
        {
            return;
        }
        
        // Rebinder settings are copied before subscribing, so the Scheme check below sees the
        // rebinder's scheme; UseActiveScheme then overrides it.
        _rebinder = GetComponentInParent<ButtonRebinder>();
        if (_rebinder != null)
        {
            Debug.Log("Found rebinder in parent: " + _rebinder);
            Action = _rebinder.Action;
            SubButtonBinding = _rebinder.SubButtonBinding;
            Scheme = _rebinder.Scheme;
            ShowCompositeBase = _rebinder.IsAxisRebinder;
        }
        
        if (UseActiveScheme)
        {
            Scheme = GameInput.ActiveScheme;
            GameInput.OnActiveSchemeChanged.AddListener(TryUpdateScheme);
            GameInput.OnActiveButtonMapChanged.AddListener(OnActiveButtonMapChanged);
        }
        else if (Scheme == "Controller")
        {
            GameInput.OnActiveControllerButtonMapChanged.AddListener(OnActiveButtonMapChanged);
        }

        ForceUpdateGraphic();
        GameInput.OnButtonReboundEnd.AddListener(TryUpdateGraphic);
    }

    private void OnDisable()
    {
        // Mirrors OnEnable's branches so the same listeners come off.
        if (UseActionAsSpriteName)
        {
            return;
        }
        
        GameInput.OnButtonReboundEnd.RemoveListener(TryUpdateGraphic);
        
        if (UseActiveScheme)
        {
            GameInput.OnActiveSchemeChanged.RemoveListener(TryUpdateScheme);
            GameInput.OnActiveButtonMapChanged.RemoveListener(OnActiveButtonMapChanged);
        }
        else if (Scheme == "Controller")
        {
            GameInput.OnActiveControllerButtonMapChanged.RemoveListener(OnActiveButtonMapChanged);
        }
    }

    private void OnActiveButtonMapChanged(string buttonMap)
    {
        ForceUpdateGraphic();
    }

    private void ForceUpdateGraphic()
    {
        var action = UseActionAsSpriteName ? null : GetAction();
        var bindingIndex = UseActionAsSpriteName ? 0 : GetBindingIndex();

        var deviceLayout = string.Empty;
        string bindingPath = string.Empty;
        string buttonText = string.Empty;
        if (UseActionAsSpriteName)
        {
            new InputBinding(path: Action);
            // The device part is left out and short control names are used; the layout and path
            // outputs feed the sprite lookup.
            buttonText = InputControlPath.ToHumanReadableString(Action, out deviceLayout, out bindingPath,
                InputControlPath.HumanReadableStringOptions.OmitDevice | InputControlPath.HumanReadableStringOptions.UseShortNames);
        }
        else
        {
            buttonText = action.GetBindingDisplayString(bindingIndex, out deviceLayout, out bindingPath);
        }

        // Keyboard map by default; the active scheme's map takes precedence over the controller
        // map.
        var iconMap = "KeyboardMouse";
        if (UseActiveScheme)
        {
            iconMap = GameInput.GetActiveButtonIconMap();
        }
        else if (Scheme == "Controller")
        {
            iconMap = GameInput.GetActiveControllerButtonIconMap();
        }

        if (ShowCompositeBase)
        {
            // this one is really woe inducing.
            // It should be a string ending in /{ArrowButton}
            // let's cut this part out and then it can be shortened.
            var lastSlash = bindingPath.LastIndexOf("/");
            if (lastSlash >= 0)
            {
                bindingPath = bindingPath.Substring(0, lastSlash);
            }
        }
        
        var found = false;
        // found is set by GetBinding; the label is shown only for the keyboard scheme when a match
        // exists.
        var sprite = scrDeviceManager.SpriteMap[iconMap]?.GetBinding(bindingPath, out found);
        // Keyboard doesn't show icons (with some few exceptions), but it does replace the text so we can show key symbols.
        if (Scheme == "KeyboardMouse" && found)
        {
            _buttonText.enabled = true;
            _buttonText.text = buttonText;
            _buttonText.alpha = 1;
        }
        else
        {
            _buttonText.enabled = false;
            _buttonText.alpha = 0;
        }

        // A missing sprite keeps the previous image; an identical one skips reassignment.
        if (sprite == null)
        {
            return;
        }

        if (sprite == _backgroundImage.sprite)
        {
            return;
        }

        _backgroundImage.sprite = sprite;
    }

    private void TryUpdateGraphic(string action, int bindingIndex)
    {
        // Handles rebind-end: redraws only when both the action name and the resolved index match
        // the rebound binding.
        if (Action != action)
        {
            return;
        }

        if (GetBindingIndex() != bindingIndex)
        {
            return;
        }

        ForceUpdateGraphic();
    }

    private void TryUpdateScheme(string scheme)
    {
        // The scheme is stored either way, but a redraw happens only in active-scheme mode.
        Scheme = scheme;
        if(UseActiveScheme)
            ForceUpdateGraphic();
    }
}
