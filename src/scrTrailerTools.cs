/*
 * Provides a free-flying camera and on-screen controls for recording footage while trailer mode is
 * on. Start returns early unless the mode is on, then keeps the object across scene loads, sets
 * two save flags and takes the camera and depth-of-field setting. Each frame Update handles
 * scene-switch keys, mouse input for the tool panel, canvas toggles, FOV zoom and depth-of-field
 * blending from sliders, and lookups of scene objects. It then moves the camera, refreshes the
 * counter texts and sets the mixer to its sound-effects-only state. Public button methods reset
 * the camera or add to the counters.
 */
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public class scrTrailerTools : MonoBehaviour
{
    //check for trailer mode
    public bool enableme = false;

    //player objects
    public static Camera cam;
    MyCharacterController characterController;

    //movement
    private float cameraSpeed = 1f;
    public float camAcceleration = 32f;
    /// <summary>
    /// Each velocity axis is clamped to plus or minus this value separately, so diagonal speed can
    /// exceed it: x and z both at 12 give a magnitude near 17.
    /// </summary>
    public float camMaxSpeed = 12f;
    public float camTorqueAcceleration = 360f;
    public float camTorqueMax = 240f;

    /// <summary>
    /// Local-space velocity with z forward, x right and y up; it is kept across frames and zeroed
    /// while the camera is off or the panel is open.
    /// </summary>
    Vector3 camVelocity = new Vector3();
    /// <summary>
    /// Rotation rate in degrees per second about local x and y, damped every frame.
    /// </summary>
    Vector3 camTorque = new Vector3();

    scrGameSaveManager saveManager;
    scrWorldSaveDataContainer world;
    scrAudioMixerMaster mixer;
    scrCullingManager cullingManager;

    /// <summary>
    /// Static, so other scripts can read it without a reference to this object.
    /// </summary>
    public static bool trailerModeOn;
    /// <summary>
    /// Root of the tool panel; while it is active the mouse is enabled and the movement keys are
    /// ignored.
    /// </summary>
    public GameObject UIparent;
    public Canvas GameUIparent;
    public Canvas SnailUIparent;
    public Canvas loadingUIparent;
    public TextMeshProUGUI console;
    PostProcessVolume ppvolume;
    /// <summary>
    /// The DepthOfField setting taken from this volume's profile in Start; its overrides are
    /// written every frame.
    /// </summary>
    DepthOfField depthOfField;

    //near dof values
    float NAppature;
    float NFocalLength;
    float NFocusDistance;

    //far dof values
    float FAppature;
    float FFocalLenght;
    float FFocusDistance;
    float DOFDuration;

    //playerCam
    PlayerCamera playerCam;

    /// <summary>
    /// Holds this tool's GameObject; it is set before the mode check, so it is also set when the
    /// tools stay off.
    /// </summary>
    public static GameObject instance;

    //fov stuff
    public AnimationCurve fovCurve;
    /// <summary>
    /// 0 gives fovMin and 1 gives fovMax through fovCurve; the timer moves toward its target end
    /// over fovDuration seconds.
    /// </summary>
    private float fovTimer;
    private float fovMin = 30;
    private float fovMax = 70;
    private float fovDuration;
    private int fovSetting;
    private bool fovIn = true;

    //dof stuff
    private bool depthOfFieldNear;
    private bool depthOfFieldOn;
    /// <summary>
    /// 0 uses the near depth-of-field values and 1 the far ones, with a linear blend in between.
    /// </summary>
    private float dofTimer;

    [Header("Sliders 'n buttons")]
    public Slider sCamSpeed;
    public Slider sPlayerFOV;
    public Slider sZoomDuration;
    public Slider sMinZoom;
    public Slider sMaxZoom;
    public Slider sFocusDuration;
    public Slider sNAppature;
    public Slider sNFocalLenght;
    public Slider sNFocusDistance;
    public Slider sFAppature;
    public Slider sFFocalLenght;
    public Slider sFFocusDistance;
    public Toggle FOVOn;
    public Toggle Zoomed;
    public Toggle DOFON;
    public Toggle NearFocus;
    public Button btnResetCam;

    //values
    public TextMeshProUGUI txtCoin;
    public TextMeshProUGUI txtBug;
    public TextMeshProUGUI txtCassette;
    public TextMeshProUGUI txtKey;

    // Start is called before the first frame update
    void Start()
    {
        instance = gameObject;

        // enableme can only turn the mode on here, so a mode turned on by an earlier instance
        // stays on.
        if (enableme)
        {
            trailerModeOn = true;
        }

        // Without trailer mode the tools stay off and touch neither the save nor the mode.
        if (trailerModeOn == false)
        {
            enabled = false;
            return;
        }

        // Keeps the tools alive across the scene loads started by the F keys.
        DontDestroyOnLoad(gameObject);

        saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
        saveManager.gameData.generalGameData.wave1 = true;
        saveManager.gameData.generalGameData.wave2 = true;
        mixer = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrAudioMixerMaster>();


        cam = GetComponent<Camera>();
        // Set again after the enabled check; trailer mode is already on here.
        trailerModeOn = true;

        ppvolume = GetComponent<PostProcessVolume>();
        depthOfField = ppvolume.profile.GetSetting<DepthOfField>();
        // Depth of field starts off; HandleMiscControls sets the weight from the DOF toggle every
        // frame.
        ppvolume.weight = 0f;

        // Reads cameraSpeed from its slider before the first Update.
        HandleCamera();
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        HandleSceneSwitch();
        // Disabling stops later Updates, but the rest of this frame still runs.
        if (trailerModeOn == false)
        {
            enabled = false;
        }

        // The cursor is enabled only while the tool panel is shown; key 9 toggles the panel.
        if (UIparent.activeSelf)
        {
            MenuHelpers.SetMouseInputEnabled(true);
        }
        else
        {
            MenuHelpers.SetMouseInputEnabled(false);
        }

        HandleMiscControls();
        // HandleFind runs before HandleCamera and HandleAddValues, which use the player camera and
        // world container it finds.
        HandleFind();
        HandleCamera();
        HandleAddValues();

        // Called every frame, so the mixer stays in this state while the tools run.
        mixer.ChangeState(scrAudioMixerMaster.States.onlySFX);

    }

    private void FixedUpdate()
    {
        // Y divides the velocity by 1.2, so a forward speed of 12 becomes 10.
        if (Keyboard.current[Key.Y].wasPressedThisFrame)
        {
            camVelocity /= 1.2f;
        }
    }

    void HandleFind()
    {
        // Each lookup runs only while its reference is null, so objects created by a scene load
        // are found on a later frame, and each newly found culling manager gets both cull
        // distances set to 8000.
        if (characterController == null && GameObject.FindGameObjectWithTag("CharacterController"))
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
        }

        if (cullingManager == null && GameObject.FindGameObjectWithTag("WorldMaster"))
        {
            cullingManager = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrCullingManager>();
            cullingManager.cullDistance = 8000;
            cullingManager.projectorCullDistance = 8000;
        }

        if (playerCam == null && GameObject.FindGameObjectWithTag("MainCamera"))
        {
            playerCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerCamera>();
        }

        if (world == null)
        {
            // Taken from the static instance each frame until it is not null.
            world = scrWorldSaveDataContainer.instance;
        }
    }

    /// <summary>
    /// Refreshes the four counter labels every frame from the save data and the world container;
    /// world must already have been found by HandleFind.
    /// </summary>
    void HandleAddValues()
    {
        //set the counters
        txtCoin.text = "Coins: " + saveManager.gameData.generalGameData.coinAmount.ToString();
        txtCassette.text = "Cassettes: " + saveManager.gameData.generalGameData.cassetteAmount.ToString();
        txtKey.text = "Keys: " + saveManager.gameData.generalGameData.keyAmount.ToString();
        txtBug.text = "Bugs: " + world.bugAmount.ToString();
    }

    void HandleCamera()
    {
        //toggle the trailer cam
        if (Keyboard.current[Key.Digit8].wasPressedThisFrame)
        {
            // Key 8 toggles the trailer camera and also blocks player-camera input while it is on,
            // so playerCam must already have been found.
            cam.enabled = !cam.enabled;

            if (cam.enabled)
            {
                playerCam.blockInput = true;
                console.text = "Trailer cam ON";
            }
            else
            {
                playerCam.blockInput = false;
                console.text = "Trailer cam OFF";
            }
        }

        // Movement keys work only while the camera is on and the panel is hidden; otherwise the
        // velocity is zeroed.
        if (cam.enabled && !UIparent.activeSelf)
        {
            if (Keyboard.current[Key.I].isPressed)
            {
                camVelocity += new Vector3(0, 0, 1) * Time.deltaTime * camAcceleration;
            }
            if (Keyboard.current[Key.J].isPressed)
            {
                camVelocity += new Vector3(-1, 0, 0) * Time.deltaTime * camAcceleration;
            }
            if (Keyboard.current[Key.K].isPressed)
            {
                camVelocity += new Vector3(0, 0, -1) * Time.deltaTime * camAcceleration;
            }
            if (Keyboard.current[Key.L].isPressed)
            {
                camVelocity += new Vector3(1, 0, 0) * Time.deltaTime * camAcceleration;
            }

            if (Keyboard.current[Key.O].isPressed)
            {
                camVelocity += new Vector3(0, 1, 0) * Time.deltaTime * camAcceleration;
            }
            if (Keyboard.current[Key.U].isPressed)
            {
                camVelocity += new Vector3(0, -1, 0) * Time.deltaTime * camAcceleration;
            }

            // Damping removes deltaTime times the velocity each frame: at 60 fps a speed of 10
            // becomes about 9.83, and about 63 percent is lost per second.
            camVelocity -= (camVelocity * Time.deltaTime);

            camVelocity = new Vector3(Mathf.Clamp(camVelocity.x, -camMaxSpeed, camMaxSpeed),
                                                    Mathf.Clamp(camVelocity.y, -camMaxSpeed, camMaxSpeed),
                                                    Mathf.Clamp(camVelocity.z, -camMaxSpeed, camMaxSpeed));

            // The target lies one velocity length away along local axes and the step is magnitude
            // times deltaTime times cameraSpeed, so at 60 fps with magnitude 12 and speed 1 the
            // camera moves 0.2 units a frame.
            transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.forward * camVelocity.z +
                                                                          transform.right * camVelocity.x + transform.up * camVelocity.y,
                                                                          camVelocity.magnitude * Time.deltaTime * cameraSpeed);

            // Camera-axis y drives rotation about local x with its sign flipped, and axis x drives
            // rotation about local y.
            camTorque += new Vector3(-GameInput.GetCameraAxis(GameInputFilter.GAME).y * Time.deltaTime * camTorqueAcceleration,
                                                    GameInput.GetCameraAxis(GameInputFilter.GAME).x * Time.deltaTime * camTorqueAcceleration,
                                                    0f);

            // Torque decays by four times deltaTime each frame, so it fades faster than the
            // movement velocity.
            camTorque -= camTorque * Time.deltaTime * 4f;

            transform.Rotate(camTorque * Time.deltaTime, Space.Self);
            // Roll is zeroed after each rotation, because combined pitch and yaw in local space
            // would tilt the horizon.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
        }
        else
        {
            camVelocity = new Vector3(0, 0, 0);
        }

        // Read after the movement step, so a slider change takes effect on the next frame.
        cameraSpeed = sCamSpeed.value;
    }

    void HandleMiscControls()
    {
        //hide game canvas
        if (Keyboard.current[Key.Digit0].wasPressedThisFrame)
        {
            // The three canvases are looked up by tag on each press, so each tag must exist in the
            // current scene.
            SnailUIparent = GameObject.FindGameObjectWithTag("SnailCanvas").GetComponent<Canvas>();
            GameUIparent = GameObject.FindGameObjectWithTag("MainUI").GetComponent<Canvas>();
            loadingUIparent = GameObject.FindGameObjectWithTag("loadingUI").GetComponent<Canvas>();

            GameUIparent.enabled = !GameUIparent.enabled;
            SnailUIparent.enabled = !SnailUIparent.enabled;
            loadingUIparent.enabled = !loadingUIparent.enabled;

            if (SnailUIparent.enabled)
            {
                console.text = "Game UI ON";
            }
            else
            {
                console.text = "Game UI OFF";
            }
        }

        //player fov
        if (playerCam != null)
        {
            // The player camera's FOV follows the slider, clamped to 30 to 180 degrees.
            playerCam.camera.fieldOfView = Mathf.Clamp(sPlayerFOV.value, 30, 180);
        }

        //fov
        if (Keyboard.current[Key.Digit6].wasPressedThisFrame)
        {
            fovIn = !fovIn;
            Zoomed.isOn = fovIn;

            if (fovIn)
            {
                console.text = "FOV IN";
            }
            else
            {
                console.text = "FOV OUT";
            }
        }

        // Reading the toggle back after the key press means key 6 and the Zoomed toggle share one
        // state.
        fovIn = Zoomed.isOn;

        fovMin = sMinZoom.value;
        fovMax = sMaxZoom.value;
        fovDuration = sZoomDuration.value;

        if (fovIn)
        {
            // With a duration of 2 at 60 fps the timer moves 1/120 a frame and reaches the other
            // end in 2 seconds.
            fovTimer -= Time.deltaTime / fovDuration;
        }
        else
        {
            fovTimer += Time.deltaTime / fovDuration;
        }

        fovTimer = Mathf.Clamp(fovTimer, 0, 1);

        // With min 30, max 70 and a curve value of 0.5 the FOV is 50.
        cam.fieldOfView = fovMin + (fovMax - fovMin) * fovCurve.Evaluate(fovTimer);

        //reset fov if toggled off
        if (FOVOn.isOn == false && playerCam != null)
        {
            // When the zoom is off the trailer camera matches the player camera's FOV, once
            // HandleFind has found it.
            cam.fieldOfView = playerCam.camera.fieldOfView;
        }

        //dof
        depthOfFieldOn = DOFON.isOn;
        // The DOF toggle switches the whole volume weight, so every setting in its profile turns
        // on or off with it.
        if (depthOfFieldOn)
        {
            ppvolume.weight = 1;
        }
        else
        {
            ppvolume.weight = 0;
        }

        if (Keyboard.current[Key.Digit7].wasPressedThisFrame)
        {
            depthOfFieldNear = !depthOfFieldNear;
            NearFocus.isOn = depthOfFieldNear;

            if (depthOfFieldNear)
            {
                console.text = "Depth of Field NEAR";
            }
            else
            {
                console.text = "Depth of Field FAR";
            }
        }

        // As with the FOV, key 7 and the NearFocus toggle share one state.
        depthOfFieldNear = NearFocus.isOn;

        NAppature = sNAppature.value;
        NFocalLength = sNFocalLenght.value;
        NFocusDistance = sNFocusDistance.value;

        FAppature = sFAppature.value;
        FFocalLenght = sFFocalLenght.value;
        FFocusDistance = sFFocusDistance.value;


        // Near focus drives the timer toward 0 and far focus toward 1 over the focus-duration
        // slider's seconds.
        if (depthOfFieldNear)
        {
            dofTimer -= Time.deltaTime / sFocusDuration.value;
        }
        else
        {
            dofTimer += Time.deltaTime / sFocusDuration.value;
        }

        dofTimer = Mathf.Clamp(dofTimer, 0, 1);



        // Each parameter is blended linearly between its near and far sliders: with dofTimer 0.25,
        // a near aperture of 2 and a far aperture of 10 give 4.
        depthOfField.aperture.Override(Mathf.Lerp(NAppature, FAppature, dofTimer));
        depthOfField.focalLength.Override(Mathf.Lerp(NFocalLength, FFocalLenght, dofTimer));
        depthOfField.focusDistance.Override(Mathf.Lerp(NFocusDistance, FFocusDistance, dofTimer));



        if (Keyboard.current[Key.Digit9].wasPressedThisFrame)
        {
            // The panel's active state is what Update uses for the mouse and HandleCamera uses to
            // stop movement.
            UIparent.SetActive(!UIparent.activeSelf);
        }
    }

    /// <summary>
    /// Writes the three FOV settings to the console, marking the one selected by fovSetting with
    /// &gt;, and previews the minimum or maximum FOV for entries 0 and 1.
    /// </summary>
    private void ShowFovSettings()
    {
        switch (fovSetting)
        {
            case 0:
                console.text = ">FOV min: " + fovMin + "\n  FOV max: " + fovMax + "\n  FOV duration: " + fovDuration;
                cam.fieldOfView = fovMin;
                break;
            case 1:
                console.text = "  FOV min: " + fovMin + "\n>FOV max: " + fovMax + "\n  FOV duration: " + fovDuration;
                cam.fieldOfView = fovMax;
                break;
            case 2:
                console.text = "  FOV min: " + fovMin + "\n  FOV max: " + fovMax + "\n>FOV duration: " + fovDuration;
                break;
            default:
                console.text = "FOV error";
                break;
        }
    }

    /// <summary>
    /// F1 to F7 load build indexes 1 to 7, and F8 to F11 load 18, 19, 22 and 23; the else-if chain
    /// starts at most one load per frame.
    /// </summary>
    void HandleSceneSwitch()
    {
        if (Keyboard.current[Key.F1].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        }
        else if (Keyboard.current[Key.F2].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(2);
        }
        else if (Keyboard.current[Key.F3].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(3);
        }
        else if (Keyboard.current[Key.F4].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(4);
        }
        else if (Keyboard.current[Key.F5].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(5);
        }
        else if (Keyboard.current[Key.F6].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(6);
        }
        else if (Keyboard.current[Key.F7].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(7);
        }
        else if (Keyboard.current[Key.F8].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(18);
        }
        else if (Keyboard.current[Key.F9].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(19);
        }
        else if (Keyboard.current[Key.F10].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(22);
        }
        else if (Keyboard.current[Key.F11].wasPressedThisFrame)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(23);
        }
    }

    #region Button Functions
    /// <summary>
    /// Clears the velocity and snaps the trailer camera to the player camera's pose, so playerCam
    /// must already have been found.
    /// </summary>
    public void ResetCam()
    {
        camVelocity = new Vector3(0, 0, 0);
        transform.position = playerCam.transform.position;
        transform.eulerAngles = playerCam.transform.eulerAngles;
    }

    /// <summary>
    /// Changes the live save data directly; a negative amount subtracts.
    /// </summary>
    public void AddCoin(int amount)
    {
        saveManager.gameData.generalGameData.coinAmount += amount;
    }
    public void AddCassette(int amount)
    {
        saveManager.gameData.generalGameData.cassetteAmount += amount;
    }
    /// <summary>
    /// Bugs are stored in the world container, not in the general save data like the other
    /// counters.
    /// </summary>
    public void AddBug(int amount)
    {
        world.bugAmount += amount;
    }
    public void AddKey(int amount)
    {
        saveManager.gameData.generalGameData.keyAmount += amount;
    }
    #endregion

}
