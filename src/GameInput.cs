/*
 * Connects an InputActionAsset's "Game" and "UI" maps to static lookups, and answers Unity-style
 * button and axis queries that are gated by whether a menu is open. It also watches every Input
 * System event for a change of device, switching the control scheme and button icon maps and
 * raising events when they change. Binding overrides for the Game map are kept in Controls.json.
 * Each frame, while a menu is open, it switches between mouse and navigation modes. Awake has to
 * run before the static queries return anything, because it fills Controls, caches the axis
 * actions and only then loads the saved overrides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using JetBrains.Annotations;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

public class GameInput : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recent instance to wake up is the one stored here.
    /// </summary>
    public static GameInput Instance = null;

    /// <summary>
    /// Stays empty until SetSavePath runs near the end of Awake. SaveJSON and LoadJSON do nothing
    /// while it is empty, so if Awake returns early, nothing is read or written.
    /// </summary>
    [SerializeField, HideInInspector] private string controlsPath = string.Empty;

    public InputActionAsset Actions;

    [HideInInspector]
    public InputActionMap ActionMap;

    [HideInInspector]
    public InputActionMap UIMap;

    /// <summary>
    /// Keyed by the exact name passed to RegisterButton. It is static, so it is shared by every
    /// instance, and Awake clears it before filling it again.
    /// </summary>
    public static Dictionary<string, InputAction> Controls = new Dictionary<string, InputAction>();

    public static InputAction MoveAxis;

    public static InputAction LookAxis;

    public static InputAction UI_MoveAxis;

    public static InputAction UI_ScrollAxis;

    public static InputAction UI_Reset;

    /// <summary>
    /// Save writes the file only while this is true, then clears it. Code that changes bindings is
    /// expected to set it.
    /// </summary>
    public static bool IsDirty = false;

    public static UnityEvent<string> OnActiveSchemeChanged = new UnityEvent<string>();

    public static UnityEvent<string> OnActiveButtonMapChanged = new UnityEvent<string>();

    public static UnityEvent<string> OnActiveControllerButtonMapChanged = new UnityEvent<string>();

    public static UnityEvent<string, int> OnButtonReboundBegin = new UnityEvent<string, int>();

    public static UnityEvent<string, int> OnButtonReboundEnd = new UnityEvent<string, int>();

    public static bool IsRebindingKey = false;

    /// <summary>
    /// Changed only by TryChangeActiveScheme, which raises OnActiveSchemeChanged only when the
    /// value really differs.
    /// </summary>
    public static string ActiveScheme = "KeyboardMouse";

    private static string activeButtonIconMap = "KeyboardMouse";

    private static string activeControllerButtonIconMap = "Xbox";

    private Vector2 _previousMousePosition;

    private float _minimumMouseHideTime = 0.0f;

    /// <summary>
    /// Static, so the device check in OnInputSystemEvent is shared by every instance. Events from
    /// the device already recorded here return at once.
    /// </summary>
    private static InputDevice lastUsedDevice;

    private void Awake()
    {
        Instance = this;
        // Returning here comes before Controls.Clear, so whatever an earlier instance registered
        // stays in the dictionary.
        if (Actions == null)
        {
            return;
        }

        // Cleared first so that the RegisterButton calls below, which use Dictionary.Add, do not
        // throw for names an earlier Awake already added.
        Controls.Clear();
        InputActionMap gameMap = Actions.FindActionMap("Game");
        if (gameMap == null)
        {
            return;
        }

        ActionMap = gameMap;
        ActionMap.Enable();
        LookAxis = ActionMap.FindAction("Look");
        MoveAxis = ActionMap.FindAction("Move");
        RegisterButton("Move");
        RegisterButton("Look");

        RegisterButton("Action");
        RegisterButton("Jump");
        RegisterButton("Dive");
        RegisterButton("Pause");
        RegisterButton("CenterCamera");
        RegisterButton("Hud");
        RegisterButton("Letter");
        // Without a mouse the position stays where it was, so no move is seen.
        _previousMousePosition = Mouse.current?.position.ReadValue() ?? _previousMousePosition;

        // If the UI map is missing, Awake returns before the save path is set. No overrides are
        // then loaded or saved, and the UI actions stay null, so GetScrollAxis returns zero.
        InputActionMap uiMap = Actions.FindActionMap("UI");
        if (uiMap == null)
        {
            return;
        }

        
        UI_MoveAxis = uiMap.FindAction("Navigate");
        UI_ScrollAxis = uiMap.FindAction("ScrollWheel");
        UI_Reset = uiMap.FindAction("Reset");
        UIMap = uiMap;
        UIMap.Enable();

        // SetSavePath must come before LoadJSON, because LoadJSON does nothing while controlsPath
        // is empty.
        SetSavePath();
        LoadJSON();

        InputSystem.settings.SetInternalFeatureFlag("USE_OPTIMIZED_CONTROLS", true);
    }

    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled component gets no device events.
        InputSystem.onEvent += OnInputSystemEvent;
    }

    private void OnDisable()
    {
        InputSystem.onEvent -= OnInputSystemEvent;
    }

    /// <summary>
    /// Needs Awake to have found the UI map; until then UIMap is null.
    /// </summary>
    public void ToggleUIMap(bool toggle)
    {
        if (toggle)
        {
            UIMap.Enable();
        }
        else
        {
            UIMap.Disable();
        }
    }

    /// <summary>
    /// Splits both strings on the separator and returns true as soon as any element of the first
    /// equals any element of the second, ignoring case. It scans indices in place instead of
    /// allocating split arrays. Trace for "a;b" against "B": first element 'a' (i=0, j=1) does not
    /// match 'B'; i moves to 2, the element 'b' (j=3) matches 'B' once both are lowered, so the
    /// result is true. A null argument throws ArgumentNullException.
    /// </summary>
    private static bool CharacterSeparatedListsHaveAtLeastOneCommonElement(string firstList, string secondList, char separator)
    {
        if (firstList == null)
        {
            throw new ArgumentNullException(nameof(firstList));
        }

        if (secondList == null)
        {
            throw new ArgumentNullException(nameof(secondList));
        }

        int i = 0;
        int firstListLength = firstList.Length;
        int secondListLength = secondList.Length;

        while (i < firstListLength)
        {
            if (firstList[i] == separator)
            {
                i++;
            }

            int j = i + 1;
            while (j < firstListLength && firstList[j] != separator)
            {
                j++;
            }

            // The element is the run from i up to the next separator or the end of the string.
            int firstElementLength = j - i;

            int n = 0;
            while (n < secondListLength)
            {
                if (secondList[n] == separator)
                {
                    n++;
                }

                int m = n + 1;
                while (m < secondListLength && secondList[m] != separator)
                {
                    m++;
                }

                int secondElementLength = m - n;

                if (firstElementLength == secondElementLength)
                {
                    int k1 = i, k2 = n;

                    bool match = true;
                    for (int k = 0; k < firstElementLength; k++)
                    {
                        char firstListChar = firstList[k1 + k];
                        char secondListChar = secondList[k2 + k];
                        // compare chars using same logic that was used in List<string>.IndexOf()
                        if (char.ToLower(firstListChar) != char.ToLower(secondListChar))
                        {
                            match = false;
                            break;
                        }
                    }

                    if (match)
                    {
                        return true;
                    }
                }

                // Moves past the separator at m to the start of the next element of the second
                // list.
                n = m + 1;
            }

            // Moves past the separator at j to the start of the next element of the first list.
            i = j + 1;
        }

        return false;
    }

    /// <summary>
    /// Walks the Game map's bindings in order and stops at the first one whose effective path
    /// shares an element with the semicolon-separated mask. It outputs that binding's action and
    /// returns the binding's offset from the lowest-indexed binding of the same action. Example: if
    /// the bindings of Jump sit at indices 4 and 5 and index 5 matches, the result is 5 - 4 = 1.
    /// When nothing matches, it returns -1 and outputs a null action.
    /// </summary>
    public int FindDuplicateBinding(string mask, out InputAction action)
    {
        ReadOnlyArray<InputBinding> bindings = ActionMap.bindings;
        for (int bindingCount = bindings.Count, i = 0; i < bindingCount; i++)
        {
            InputBinding binding = bindings[i];

            if (CharacterSeparatedListsHaveAtLeastOneCommonElement(mask, binding.effectivePath, ';'))
            {
                action = ActionMap.FindAction(binding.action);
                int startingIndex = 0;
                // The loop does not break, so startingIndex ends at the lowest index, at or before
                // i, whose action name matches, compared without regard to case.
                for (int n = i; n >= 0; n--)
                {
                    if (string.Compare(bindings[n].action, action.name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        startingIndex = n;
                    }
                }

                return i - startingIndex;
            }
        }

        action = null;
        return -1;
    }

    /// <summary>
    /// Raises OnActiveSchemeChanged only on a real change, so listeners are not called on every
    /// input event.
    /// </summary>
    private void TryChangeActiveScheme(string scheme)
    {
        if (ActiveScheme == scheme)
        {
            return;
        }

        ActiveScheme = scheme;
        OnActiveSchemeChanged.Invoke(scheme);
    }

    public static string GetActiveButtonIconMap()
    {
        return activeButtonIconMap;
    }

    public static string GetActiveControllerButtonIconMap()
    {
        return activeControllerButtonIconMap;
    }

    private void TryChangeActiveButtonIconMap(string newButtonMap)
    {
        if (newButtonMap == activeButtonIconMap)
        {
            return;
        }

        activeButtonIconMap = newButtonMap;
        OnActiveButtonMapChanged.Invoke(newButtonMap);
    }

    private void TryChangeActiveControllerButtonIconMap(string newButtonMap)
    {
        if (newButtonMap == activeControllerButtonIconMap)
        {
            return;
        }

        activeControllerButtonIconMap = newButtonMap;
        OnActiveControllerButtonMapChanged.Invoke(newButtonMap);
    }

    /// <summary>
    /// Runs for every Input System event. A state event from a new device counts only if at least
    /// one of its controls changed; events of other types switch the device directly. Devices whose
    /// display name is exactly "Mouse" or "Keyboard" select the KeyboardMouse scheme and icons. Any
    /// other device selects the Controller scheme, and the icon maps change to Xbox only when its
    /// display name contains "xbox" in any case; other controllers leave both icon maps as they
    /// were.
    /// </summary>
    private void OnInputSystemEvent(InputEventPtr eventPtr, InputDevice device)
    {
        if (lastUsedDevice == device)
        {
            return;
        }

        if (eventPtr.type == StateEvent.Type && eventPtr.EnumerateChangedControls(device).Any() == false)
        {
            return;
        }

        // Recorded before the branches below, so later events from the same device return at the
        // first check.
        lastUsedDevice = device;

        if (lastUsedDevice.displayName == "Mouse" || lastUsedDevice.displayName == "Keyboard")
        {
            TryChangeActiveScheme("KeyboardMouse");
            TryChangeActiveButtonIconMap("KeyboardMouse");
        }
        else
        {
            TryChangeActiveScheme("Controller");
            if (lastUsedDevice.displayName.ToLower().Contains("xbox"))
            {
                TryChangeActiveButtonIconMap("Xbox");
                TryChangeActiveControllerButtonIconMap("Xbox");
            }
        }
    }

    private void SetSavePath()
    {
       controlsPath = Path.Combine(Application.persistentDataPath, "Controls.json");
    }

    /// <summary>
    /// Writes only when bindings are marked as changed. If SaveJSON throws, the exception reaches
    /// the caller and IsDirty stays true.
    /// </summary>
    public void Save()
    {
        if (IsDirty)
        {
            SaveJSON();
            IsDirty = false;
        }
    }

    /// <summary>
    /// Only the Game map's overrides are written, encoded as ASCII, replacing the whole file.
    /// </summary>
    private void SaveJSON()
    {
        if (controlsPath == string.Empty)
        {
            return;
        }

        string rebinds = ActionMap.SaveBindingOverridesAsJson();
        byte[] bytes = Encoding.ASCII.GetBytes(rebinds);
        File.WriteAllBytes(controlsPath, bytes);
    }

    /// <summary>
    /// A failed read, such as a missing file on first run, is ignored and leaves the text empty,
    /// which skips loading. Only the Game map receives the overrides.
    /// </summary>
    private void LoadJSON()
    {
        if (controlsPath == string.Empty)
        {
            return;
        }

        string result = string.Empty;
        try
        {
            result = File.ReadAllText(controlsPath);
        }
        catch (Exception)
        {

        }
        

        if (result == string.Empty)
        {
            return;
        }

        ActionMap.LoadBindingOverridesFromJson(result);
    }

    /// <summary>
    /// While a menu is open, this switches between mouse and navigation modes. When the mouse is
    /// hidden, time builds up for more than 0.25 s before any mouse movement counts, so small
    /// movements right after hiding are ignored. When the mouse is active, any navigation input
    /// hides it and restores the menu's previous selection. Both transitions reset the timer.
    /// </summary>
    private void Update()
    {
        Vector2 currentMousePosition = Mouse.current?.position.ReadValue() ?? _previousMousePosition;
        if (MenuHelpers.GetActiveMenu())
        {
            if (!MenuHelpers.IsMouseActive)
            {
                // Example: with the timer at 0.3 s and the mouse moved by 2 pixels, delta is 2, so
                // mouse input is enabled again and the selection is cleared.
                float delta = Vector2.Distance(currentMousePosition, _previousMousePosition);
                if (_minimumMouseHideTime > 0.25f)
                {
                    if (delta > 0)
                    {
                        MenuHelpers.SetMouseInputEnabled(true);
                        EventSystem.current.SetSelectedGameObject(null);
                        _minimumMouseHideTime = 0.0f;
                    }
                }
                else
                {
                    _minimumMouseHideTime += Time.deltaTime;
                }
            }
            else if (UI_MoveAxis.ReadValue<Vector2>().magnitude > 0)
            {
                MenuHelpers.SetMouseInputEnabled(false);
                MenuHelpers.GetActiveMenu()?.SelectPreviouslySelectedSelectable();
                _minimumMouseHideTime = 0.0f;
            }
        }

        // Updated every frame, even with no menu open, so movement made outside a menu does not
        // count as movement once a menu opens.
        _previousMousePosition = currentMousePosition;
    }

    /// <summary>
    /// Dictionary.Add throws if the same name is registered twice in one Awake.
    /// </summary>
    private void RegisterButton(string button)
    {
        Debug.Log("Finding action: " + button);
        InputAction action = ActionMap.FindAction(button);
        Controls.Add(button, action);
    }

    /// <summary>
    /// GAME passes only when no menu is active, and MENU only when one is; any other filter value
    /// returns false.
    /// </summary>
    private static bool IsAllowedInput(GameInputFilter filter)
    {
        return (filter == GameInputFilter.GAME && MenuHelpers.GetActiveMenu() == null) ||
               (filter == GameInputFilter.MENU && MenuHelpers.GetActiveMenu() != null);
    }

    /// <summary>
    /// Returns null for names RegisterButton never added.
    /// </summary>
    public static InputAction GetInputAction(string button)
    {
        if (!Controls.ContainsKey(button))
        {
            return null;
        }

        return Controls[button];
    }

    /// <summary>
    /// True in a frame where the action was triggered and still reads above zero, which is a press.
    /// </summary>
    public static bool GetButtonDown(string button, GameInputFilter filter = GameInputFilter.GAME)
    {
        if (!IsAllowedInput(filter))
        {
            return false;
        }

        if (!Controls.ContainsKey(button))
        {
            return false;
        }

        return Controls[button].triggered && Controls[button].ReadValue<float>() > 0;
    }

    /// <summary>
    /// True for every frame the action reads above zero, with no check of triggered.
    /// </summary>
    public static bool GetButton(string button, GameInputFilter filter = GameInputFilter.GAME)
    {
        if (!IsAllowedInput(filter))
        {
            return false;
        }

        if (!Controls.ContainsKey(button))
        {
            return false;
        }

        return Controls[button].ReadValue<float>() > 0;
    }

    /// <summary>
    /// True in a frame where the action was triggered and reads exactly zero, which is a release.
    /// </summary>
    public static bool GetButtonUp(string button, GameInputFilter filter = GameInputFilter.GAME)
    {
        if (!IsAllowedInput(filter))
        {
            return false;
        }

        if (!Controls.ContainsKey(button))
        {
            return false;
        }

        return Controls[button].triggered && Controls[button].ReadValue<float>() == 0;
    }

    /// <summary>
    /// Returns zero when the filter blocks input or Awake found no Look action.
    /// </summary>
    public static Vector2 GetCameraAxis(GameInputFilter filter = GameInputFilter.GAME)
    {
        if (!IsAllowedInput(filter))
        {
            return Vector2.zero;
        }

        if (LookAxis == null)
        {
            return Vector2.zero;
        }

        return LookAxis.ReadValue<Vector2>();
    }

    public static Vector2 GetMoveAxis(GameInputFilter filter = GameInputFilter.GAME)
    {
        if (!IsAllowedInput(filter))
        {
            return Vector2.zero;
        }

        if (MoveAxis == null)
        {
            return Vector2.zero;
        }

        return MoveAxis.ReadValue<Vector2>();
    }

    /// <summary>
    /// Reads the UI map's ScrollWheel action but still applies the filter, whose default is GAME,
    /// so callers inside a menu must pass MENU.
    /// </summary>
    public static Vector2 GetScrollAxis(GameInputFilter filter = GameInputFilter.GAME)
    {
        if (!IsAllowedInput(filter))
        {
            return Vector2.zero;
        }

        if (UI_ScrollAxis == null)
        {
            return Vector2.zero;
        }

        return UI_ScrollAxis.ReadValue<Vector2>();
    }

    /// <summary>
    /// Filtered in the same way as GetMoveAxis, so blocked input gives 0.
    /// </summary>
    public static float GetHorizontalAxis(GameInputFilter filter = GameInputFilter.GAME)
    {
        return GetMoveAxis(filter).x;
    }

    public static float GetVerticalAxis(GameInputFilter filter = GameInputFilter.GAME)
    {
        return GetMoveAxis(filter).y;
    }

    public static float GetVerticalScrollAxis(GameInputFilter filter = GameInputFilter.GAME)
    {
        return GetScrollAxis(filter).y;
    }
}
