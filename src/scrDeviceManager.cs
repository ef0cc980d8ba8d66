/*
 * Tracks which kind of input device the player is using and maps logical button names to the
 * matching prompt sprite. A static device type and input type, shared with all code, are set from
 * the Input System whenever the active control scheme changes. GetButtonSprite turns the input
 * type into a column index and picks that entry from the inspector list for the requested button.
 * Two ButtonSpriteMap assets are loaded from Resources into a static dictionary on enable, and
 * static trigger flags report the left and right triggers as if they were buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem;

public class scrDeviceManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so other objects' Awake and OnEnable still see it as null.
    /// </summary>
    public static scrDeviceManager instance;

    public static DeviceTypes deviceType = DeviceTypes.PC;
    /// <summary>
    /// Static, so it outlives this component; the key checks in OnEnable keep a second enable, or a
    /// second instance, from adding the same key again, which Dictionary.Add would reject with an
    /// exception.
    /// </summary>
    public static Dictionary<string, ButtonSpriteMap> SpriteMap = new Dictionary<string, ButtonSpriteMap>();


    // Enums.
    public enum DeviceTypes
    {
        PC,
        NS
    }

    public enum InputTypes
    {
        keyboard,
        xbox,
        xbox360,
        doulbeJoycon
    }

    /// <summary>
    /// Picks the sprite column in GetButtonSprite; its default is keyboard, the first member of the
    /// enum.
    /// </summary>
    public static InputTypes inputType;

    public static bool inputTriggerLeft = false, inputTriggerLeftDown = false, inputTriggerLeftUp = false;
    public static bool inputTriggerRight = false, inputTriggerRightDown = false, inputTriggerRightUp = false;
    
    public enum Buttons
    {
        Jump,
        Dive,
        Action,
        Move,
        Camera,
        CameraRecenter,
        Extra,
        Triggers,
        HUD,
        Menu,
        Letters
    }
    
    // Sprites.
    [Header("Button Icons")]
    public List<Sprite> spritesJump;
    public List<Sprite> spritesDive;
    public List<Sprite> spritesAction;
    public List<Sprite> spritesMove;
    public List<Sprite> spritesCamera;
    public List<Sprite> spritesCameraRecenter;
    public List<Sprite> spritesExtra;
    public List<Sprite> spritesTriggers;
    public List<Sprite> spritesHUD;
    public List<Sprite> spritesMenu;
    public List<Sprite> spritesLetters;
    
    void Start()
    {
        instance = this;
    }

    private void OnEnable()
    {
        if (!SpriteMap.ContainsKey("KeyboardMouse"))
        {
            SpriteMap.Add("KeyboardMouse", Resources.Load<ButtonSpriteMap>("Buttons/KeyboardMouse"));
        }
        if (!SpriteMap.ContainsKey("Xbox"))
        {
            SpriteMap.Add("Xbox", Resources.Load<ButtonSpriteMap>("Buttons/Xbox"));
        }

        // Subscribed on every enable and removed again in OnDisable.
        InputUser.onChange += OnInputDeviceChange;
    }

    void OnInputDeviceChange(InputUser user, InputUserChange change, InputDevice device)
    {
        // Other kinds of change, and schemes with names other than these two, leave both types as
        // they were.
        if (change == InputUserChange.ControlSchemeChanged)
        {
            string controlSchemeName = user.controlScheme.Value.name;

            if (controlSchemeName == "KeyboardMouse")
            {
                deviceType = DeviceTypes.PC;
                inputType = InputTypes.keyboard;
            }
            else if (controlSchemeName == "Controller")
            {
                deviceType = DeviceTypes.PC;
                inputType = InputTypes.xbox;
            }
        }
    }
    
    void OnDisable()
    {
        InputUser.onChange -= OnInputDeviceChange;
    }

    void Update()
    {
    }

    void HandleIdentifyControllers()
    {
        if (deviceType == DeviceTypes.PC)
        {
            // A PC with any joystick name reported switches to the xbox set; with none it uses
            // keyboard prompts.
            if (Input.GetJoystickNames().Length > 0)
            {
                inputType = InputTypes.xbox;
            } else
            {
                inputType = InputTypes.keyboard;
            }
        }

        // NS always uses the joycon set, whatever joysticks are reported.
        if (deviceType == DeviceTypes.NS)
        {
            inputType = InputTypes.doulbeJoycon;
        }
    }

    /// <summary>
    /// Turns trigger input into held, down and up flags for both triggers. A trigger counts as held
    /// above 0.1 on its own axis, when its button is pressed, or, with xbox input, when the shared
    /// TriggerXboxOne axis leaves the 0.1 dead zone: below -0.1 means left and above 0.1 means
    /// right. Pressing clears the matching up flag, and releasing clears the down flag.
    /// </summary>
    void HandleTriggerInput()
    {
        // Triggers (Custom)
        if (Input.GetAxis("TriggerLeft") > 0.1f || Input.GetButton("TriggerLeft") || (inputType == InputTypes.xbox && Input.GetAxis("TriggerXboxOne") < -0.1f))
        {
            inputTriggerLeft = true;
            inputTriggerLeftUp = false;

            if (!inputTriggerLeftDown)
            {
                inputTriggerLeftDown = true;
            } else
            {
                inputTriggerLeftDown = false;
            }
        } else
        {
            inputTriggerLeft = false;
            inputTriggerLeftDown = false;

            if (!inputTriggerLeftUp)
            {
                inputTriggerLeftUp = true;
            } else
            {
                inputTriggerLeftUp = false;
            }
        }

        if (Input.GetAxis("TriggerRight") > 0.1f || Input.GetButton("TriggerRight") || (inputType == InputTypes.xbox && Input.GetAxis("TriggerXboxOne") > 0.1f))
        {
            inputTriggerRight = true;
            inputTriggerRightUp = false;

            if (!inputTriggerRightDown)
            {
                inputTriggerRightDown = true;
            }
            else
            {
                inputTriggerRightDown = false;
            }
        }
        else
        {
            inputTriggerRight = false;
            inputTriggerRightDown = false;

            if (!inputTriggerRightUp)
            {
                inputTriggerRightUp = true;
            }
            else
            {
                inputTriggerRightUp = false;
            }
        }
    }

    public Sprite GetButtonSprite(Buttons button)
    {
        // This default needs spritesJump to hold at least one entry, even when another button is
        // asked for.
        Sprite sprGet = spritesJump[0];
        int n = 0;

        // Each sprite list is laid out in columns: 0 for joycon, 1 for keyboard, and 2 shared by
        // both Xbox types, so every list needs three entries to show Xbox prompts.
        switch (inputType)
        {
            case InputTypes.doulbeJoycon:
                n = 0;
                break;
            case InputTypes.keyboard:
                n = 1;
                break;
            case InputTypes.xbox:
                n = 2;
                break;
            case InputTypes.xbox360:
                n = 2;
                break;
        }

        // Example: keyboard input with Buttons.Dive gives n = 1 and returns spritesDive[1].
        switch (button)
        {
            case Buttons.Camera:
                sprGet = spritesCamera[n];
                break;
            case Buttons.CameraRecenter:
                sprGet = spritesCameraRecenter[n];
                break;
            case Buttons.Dive:
                sprGet = spritesDive[n];
                break;
            case Buttons.Action:
                sprGet = spritesAction[n];
                break;
            case Buttons.Extra:
                sprGet = spritesExtra[n];
                break;
            case Buttons.HUD:
                sprGet = spritesHUD[n];
                break;
            case Buttons.Jump:
                sprGet = spritesJump[n];
                break;
            case Buttons.Menu:
                sprGet = spritesMenu[n];
                break;
            case Buttons.Move:
                sprGet = spritesMove[n];
                break;
            case Buttons.Triggers:
                sprGet = spritesTriggers[n];
                break;
            case Buttons.Letters:
                sprGet = spritesLetters[n];
                break;
        }

        return sprGet;
    }
}
