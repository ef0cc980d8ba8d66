/*
 * Lets the player start an NPC conversation and drives the shared textbox, camera and NPC visuals
 * while it runs. OnTriggerStay shows the action prompt to a character in Normal or Swimming state
 * and calls Initiate on Action. Initiate records a save flag, passes the conversation data to the
 * textbox and registers End on its endEvent. Each Update, HandleCamera blends the player camera
 * between camPoints chosen by the textbox's camIndex, and expressions follow talkerImageIndex. The
 * icon shows only while no textbox is open. Several members compare the textbox's conversation
 * with their own to tell whether the open dialogue is theirs. End gives the camera back and
 * unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace KinematicCharacterController.Core {
public class scrTextboxTrigger : MonoBehaviour
{
    scrTextbox objTextbox;
    MyCharacterController scrCharacter;
    MyPlayer scrPlayer;
    PlayerCamera scrCamera;
    scrActionButtonPromt actionButton;
    AudioSource enviromentAudio;
    public List<Voice> voices = new List<Voice>();

    [Header("Conversation")]
    public string conversation;
    public string buttonPromtTextKey = "talk";
    public bool canWaklaway = true;

    [Header("Objects")]
    public GameObject myCameraFollowPoint;
    public GameObject objIcon;
    [SerializeField]
    scrNPCIcon scrIcon;
    SpriteRenderer rndIcon;
    public string[] strIcons;

    [Header("Expressions")]
    public bool usesExpressions;
    [Tooltip("Will return to expression 0 after conversation.")]
    public string[] strExpressions;
    public scrAnimateTextureStrip animator;
    public scrAnimateTextureArray arrayAnimator;
    bool animationReset = false;

    [Header("Effects")]
    public bool usesEffects;
    public List<GameObject> effects;

    public UnityEvent eventEffectZero;

    [Header("Camera")]
    bool usesCamera;
    public int currentCam;
    public float camAnimationTimer;
    public float requestedDistance = 5;
    public float moveAsideForce = 10;
    public float camSwitchDuration = 2f;
    /// <summary>
    /// Blending to camera point 0 takes this fixed half second; other points take
    /// camSwitchDuration.
    /// </summary>
    float camSwitchDurationZero = 0.5f;
    public List<Transform> camPoints = new List<Transform>();
    public AnimationCurve camSwitchCurve = AnimationCurve.EaseInOut(0,0,1,1);
    Vector3 previousPosition;
    Quaternion previousAngle;
    [Header("State")]
    public float enviromentChatter;
    public bool conversationStarted;
    public bool isThought;
    public bool dontRotateCamOnInit;
    public bool isNewConversation = true;
    /// <summary>
    /// Cleared by Initiate and by ChangeIcon when newConversation is false; while it is false
    /// Update keeps the icon hidden.
    /// </summary>
    bool iconShouldBeActive = true;

    public float smoothCamera = 24;
    [Header("Saving")]
    public bool saveIfTalked;
    public string flag = "";

    scrWorldSaveDataContainer worldData;

    public enum IconType {talk, quest, reward} 

    // In Awake, so that another object's Start can call ChangeIcon before this one's Start has run.
    private void Awake() {
        scrIcon = objIcon.GetComponent<scrNPCIcon>();
    }

    private void Start() {
        objTextbox = scrTextbox.instance;
        scrCharacter = MyCharacterController.instance;
        scrCamera = PlayerCamera.instance;
        actionButton = scrActionButtonPromt.instance;
        rndIcon = objIcon.GetComponent<SpriteRenderer>();
        usesCamera = true;
        worldData = scrWorldSaveDataContainer.instance;

        if (saveIfTalked)
        {
            // Waits for the world to load, then marks the conversation as already seen if its flag
            // is saved.
            StartCoroutine("RemoveIfObtained");
        }
        //Make sure the follow point is the first in the list of camera points
        if (usesCamera)
        {
            // The follow point takes index 0, and points set in the inspector shift up by one, so
            // a textbox camIndex of 1 selects the first of them.
            camPoints.Insert(0, myCameraFollowPoint.transform);
        }

        if (usesEffects)
        {
            // Every trigger with effects subscribes to the same event, so InstantiateEffect checks
            // the conversation name to react only to its own dialogue.
            objTextbox.effectEvent.AddListener(InstantiateEffect);
        }

        if (arrayAnimator == null && animator != null)
        {
            arrayAnimator = animator.gameObject.GetComponent<scrAnimateTextureArray>();
        }
    }

    private void Update() {
        objTextbox = scrTextbox.instance;
        scrCharacter = MyCharacterController.instance;
        actionButton = scrActionButtonPromt.instance;
        scrCamera = PlayerCamera.instance;

        if (usesCamera)
        {
            HandleCamera();
        }

        if (objTextbox.isOn && usesExpressions && objTextbox.conversation == conversation)
        {
            if (arrayAnimator != null)
            {
                // talkerImageIndex is clamped to the array, e.g. index 5 with three expressions
                // uses strExpressions[2].
                arrayAnimator.SetAnimationStrip(strExpressions[Mathf.Clamp(objTextbox.talkerImageIndex, 0, strExpressions.Length-1)], false);
            }

            animationReset = false;
        }
        else if (!animationReset && usesExpressions)
        {
            if (arrayAnimator != null)
            {
                // Returns to expression 0 once after the conversation; animationReset stops it
                // being set again every frame.
                arrayAnimator.SetAnimationStrip(strExpressions[0], false);
            }
            animationReset = true;
        }

        if (!objTextbox.isOn && iconShouldBeActive)
        {
            if (objIcon.activeSelf == false)
            {
                objIcon.SetActive(true);
            }
        }
        else
        { 
            if (scrIcon) 
            {
                scrIcon.Reanimate();
            }
            
            objIcon.SetActive(false);
        }
    }

    private void OnTriggerStay(Collider other) {
        //Show selection promt
        if (other.CompareTag("CharacterController"))
        {
            if (!objTextbox.isOn&&!scrCharacter.blockMovementInput)
            {
                // The prompt works only in Normal or Swimming states. Action is read with
                // GetButton, so holding it while entering the trigger also starts the
                // conversation.
                if (scrCharacter.state == MyCharacterController.States.Swimming || scrCharacter.state == MyCharacterController.States.Normal)
                {
                    actionButton.Show(buttonPromtTextKey,isNewConversation);
                    if (GameInput.GetButton("Action", GameInputFilter.GAME))
                    {
                        //Starts dialogue
                        Initiate();
                    }
                }
            }
        }
    }
    

    public void ChangeIcon(IconType iconType, bool newConversation)
    {
        // Defaults to the talk icon; quest and reward read indices 1 and 2, so strIcons needs
        // three entries for them.
        string s = strIcons[0];
        if (iconType == IconType.talk)
        {
            s = strIcons[0];
        }
        else if (iconType == IconType.quest)
        {
            s = strIcons[1];
        }
        else if (iconType == IconType.reward)
        {
            s = strIcons[2];
        }

        // The icon is reanimated only when the sprite actually changes.
        if (s != scrIcon.GetSprite())
        {
            scrIcon.Reanimate();
        }
        
        scrIcon.SetSprite(s);

        if (newConversation)
        {
            iconShouldBeActive = true;
        }
        else
        {
            iconShouldBeActive = false;
        }
        
    }

    public scrNPCIcon GetIcon()
    {
        return scrIcon;
    }

    public void Initiate(){
        // Only the first conversation on a trigger that saves records its flag. The flag is added
        // once and the world is saved at once.
        if (isNewConversation && saveIfTalked)
        {  
            bool found = false;
            for (int i = 0; i < worldData.miscFlags.Count; i++)
            {
                if (worldData.miscFlags[i] == flag)
                {
                    found = true;
                }
            }
            if (found == false)
            {
                worldData.miscFlags.Add(flag);
                worldData.SaveWorld();
            }
        }
        conversationStarted = true;
        isNewConversation = false;
        iconShouldBeActive = false;
        objIcon.SetActive(false);
        
        // When the follow point is a direct child of this NPC, it is turned to the camera's
        // current yaw, so the first shot faces the way the player was looking.
        if (transform == myCameraFollowPoint.transform.parent && (dontRotateCamOnInit == false))
        {
            myCameraFollowPoint.transform.eulerAngles = new Vector3(0,PlayerCamera.instance.transform.eulerAngles.y,0);
        }
        objTextbox.isThought = isThought;
        objTextbox.TurnOn(conversation);
        objTextbox.voices =  voices;
        objTextbox.canWaklaway = canWaklaway;
        
        // End removes itself from endEvent, so each Initiate adds one listener that lasts for one
        // conversation.
        objTextbox.endEvent.AddListener(End);
        if (GameObject.FindGameObjectWithTag("CharacterController") != false)
        {
            // Pushes the player along the follow point's right axis; the default moveAsideForce of
            // 10 gives a speed of 10.
            scrCharacter.requestNewVelocity(myCameraFollowPoint.transform.right * moveAsideForce);
        }  

        previousPosition = scrCamera.transform.position;
        previousAngle = scrCamera.transform.rotation;
        // camIndex and currentCam are both 0 here, so HandleCamera blends from the pose saved
        // above to the follow point over camSwitchDurationZero.
        objTextbox.camIndex = 0;
    }
    //Instantiates the effect the textbox requests for this conversation
    public void InstantiateEffect() {
        if (objTextbox.conversation == conversation)
        {
            GameObject effectObject;
            // effectIndex selects the prefab, which spawns at this NPC's position and rotation;
            // index 0 also fires eventEffectZero.
            effectObject = Instantiate(effects[objTextbox.effectIndex]);
            effectObject.transform.position = transform.position;
            effectObject.transform.eulerAngles = transform.eulerAngles;
            if (objTextbox.effectIndex == 0)
            {
                eventEffectZero.Invoke();
            }
        }
    }

    public void HandleCamera(){
        // Runs only for this trigger's own conversation while the textbox is not dying. Otherwise
        // currentCam and the timer reset, so the next conversation starts at point 0.
        if (objTextbox.isOn && !objTextbox.isDying && objTextbox.conversation == conversation)
        {
            // The player camera's script stays off for the whole conversation and is switched back
            // on in End.
            scrCamera.scriptIsOn = false;
            // A new camIndex restarts the blend from wherever the camera is now.
            if (objTextbox.camIndex != currentCam)
            {
                camAnimationTimer = 0;
                currentCam = objTextbox.camIndex;
                previousPosition = scrCamera.transform.position;
                previousAngle = scrCamera.transform.rotation;
                Debug.Log("Pre");
                // A camera point parented to this NPC is turned to the camera's yaw, as in
                // Initiate.
                if (transform == camPoints[currentCam].transform.parent)
                {
                    camPoints[currentCam].transform.eulerAngles = new Vector3(0,PlayerCamera.instance.transform.eulerAngles.y,0);
                    Debug.Log("During");
                }
                
            }
            // The timer runs from 0 to 1. With camSwitchDuration 2 at 60 fps it gains about 0.0083
            // per frame, so the blend takes about 120 frames.
            if (camAnimationTimer < 1)
            {
                if (currentCam == 0)
                {
                    camAnimationTimer += Time.deltaTime/camSwitchDurationZero;
                }
                else
                {
                    camAnimationTimer += Time.deltaTime/camSwitchDuration;
                }

                // The target sits requestedDistance behind the point along its forward axis.
                // Clamping the curve to [0, 1] keeps the pose between the start and the target
                // even if the curve overshoots.
                scrCamera.transform.position = Vector3.Lerp(previousPosition, camPoints[currentCam].position - camPoints[currentCam].forward*requestedDistance, Mathf.Clamp(camSwitchCurve.Evaluate(camAnimationTimer), 0,1));
                scrCamera.transform.rotation = Quaternion.Slerp(previousAngle, camPoints[currentCam].rotation, Mathf.Clamp(camSwitchCurve.Evaluate(camAnimationTimer), 0,1));
            }
        }
        else
        {
            currentCam = 0;
            camAnimationTimer = 0;
        }
    }

    void End(){
        currentCam = 0;
        camAnimationTimer = 0;
        scrCamera.SlerpEverything(4f);
        // The vertical target angle is set to the camera's current pitch when control returns.
        scrCamera._targetVerticalAngle = scrCamera.transform.eulerAngles.x;
        scrCamera.scriptIsOn = true;

        objTextbox.endEvent.RemoveListener(End);
    }

    IEnumerator RemoveIfObtained()
    {
        // Checks once per frame until worldLoaded, so miscFlags is read only after the world data
        // has loaded.
        while (!worldData.worldLoaded)
        {
            yield return null;
        }
        bool found = false;
        for (int i = 0; i < worldData.miscFlags.Count; i++)
        {
            if (worldData.miscFlags[i] == flag)
            {
                found = true;
            }
        }

        // Only isNewConversation changes; the trigger and its conversation remain.
        if (found)
        {
            isNewConversation = false;
        }
        
    }

    }
}
