/*
 * Drives the fishing minigame at the fisher as a three-state machine: Inactive until the player,
 * once the fisher's conversation has been consumed, stands in the start trigger; Fishing while
 * they stay in the area until they swim; then Pullup, which lifts a hook along animation curves
 * and ends in a catch or a non-catch. The fish number is the index of the location trigger the
 * player swam in and indexes fishTextures, seaFish and pondFish alike. Catches are saved as flags
 * such as fish3, and once every location has one the fisher dances and spawns a single coin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using TMPro;
using Michsky.MUIP;

namespace KinematicCharacterController.Core
{
    public class scrFishingMaster : MonoBehaviour
    {

        /// <summary>
        /// Update checks the phases in order, so a change made earlier in a frame can run the later
        /// phase's code in that same frame, as when Fishing turns into Pullup.
        /// </summary>
        public States state;
        public enum States
        {
            Inactive,
            Fishing,
            Pullup
        }
        [Header("Fish")]
        public List<Texture> fishTextures;
        /// <summary>
        /// One entry is picked at random for each pullup that ends outside every fish location.
        /// </summary>
        public List<Texture> noCatchTextures;
        public Texture txrEmpty;
        /// <summary>
        /// The last trigger in this list that contains the swimming player decides currentFish; its
        /// count is also the number of fish needed to finish.
        /// </summary>
        public List<TriggerChecker> fishLocations;
        //the fish in the pond
        public List<scrFishInPond> pondFish;
        //the fish in the sea
        public List<scrFishInPond> seaFish;
        /// <summary>
        /// -1 means the player swam outside every fish location, which leads to a non-catch.
        /// </summary>
        public int currentFish = -1;
        public int currentNonFish;


        bool showSeaFish;
        public AnimationCurve pullupAnimationVertical;
        public AnimationCurve pullupAnimationLateral;
        [Header("Animation")]
        public float pullupAnimationDuration = 2;
        Vector3 pullupAnimationStartPoint;
        public GameObject pullupAnimationEndPoint;

        public GameObject hook;
        public GameObject hookFish;

        public TriggerChecker startTrigger;
        public TriggerChecker areaTrigger;
        /// <summary>
        /// Normalised progress of the pullup, from 0 to 1 over pullupAnimationDuration seconds.
        /// </summary>
        public float pullupAnimationTimer;
        public GameObject characterShadow;
        /// <summary>
        /// Captured in Start and restored whenever the state returns to Inactive, because the
        /// pullup moves the shadow along with the hook.
        /// </summary>
        Vector3 characterShadowHomePos;
        public GameObject vignette;
        public AnimationCurve vignetteCurve;
        public float vignetteSpeed;
        public scrFishDisplayer HUD;
        //POND ENTER
        public scrFishFall pondEnter;
        public Renderer pondEnterRenderer;
        public scrSplashAnimator pondEnterSplash;

        [Header("Fisher")]
        public GameObject fisher;
        public scrAnimateTextureStrip animator;
        public scrAnimateTextureArray animatorArray;
        public Texture txrFisherIdle;
        public Texture txrFisherGotFish;
        public Texture txrFisherGotWeird;
        public Texture txrFisherFishing;
        public Texture txrFisherPulling;
        public Texture txrFisherDance;
        public GameObject fisherTextbox;
        public GameObject fisherNewFish;
        public string noCatchConversation;
        public string oldCatchConversation;
        public string idleConverstation;
        public string caughtAllConversation;
        public bool gotCoin;
        /// <summary>
        /// One-shot flag: set when a state is entered and cleared after that state's entry actions
        /// have run.
        /// </summary>
        bool stateStart = true;
        /// <summary>
        /// Set once all fish are caught; while gotCoin is false it makes the fisher show the reward
        /// icon.
        /// </summary>
        public bool finalConversation;
        public scrHopOnBump hopper;
        float hoptimer;
        public GameObject coinObtainer;
        public LineRenderer line;
        public Transform lineStart;
        /// <summary>
        /// Becomes true once the trigger's conversation has been consumed, which unlocks fishing
        /// from the start trigger.
        /// </summary>
        bool firstTimeTalked;

        [Header("Audio")]
        public GameObject audioOneShot;
        public List<AudioClip> audioClipsStart;
        public List<AudioClip> audioClipsEnd;
        public List<AudioClip> audioClipsNewFish;
        public List<AudioClip> audioClipsPullUp;
        /// <summary>
        /// Jump frequencies given to every sea fish by checkIfLastFish when at most one fish
        /// remains.
        /// </summary>
        float lastFishFreqLow = 1;
        float lastFishFreqhHigh = 2;
        MyCharacterController characterController;
        PlayerCamera camera;
        scrWorldSaveDataContainer worldData;
        scrTextbox textbox;
        scrTextboxTrigger textboxTrigger;
        /// <summary>
        /// Set in Start, so with several instances the last one started wins.
        /// </summary>
        public static scrFishingMaster instance;
        /// <summary>
        /// Material property name used whenever a texture is written to a renderer here.
        /// </summary>
        string textureType = "_Texture";

        public AudioSource bigSplashAudio;
        void Start()
        {
            instance = this;
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerCamera>();
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            textbox = GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>();
            textboxTrigger = fisherTextbox.GetComponent<scrTextboxTrigger>();
            characterShadowHomePos = characterShadow.transform.localPosition;

            // Each pond fish gets its fish's animation strip and starts with its quad scaled to
            // zero; a missing component or texture entry throws and is swallowed so the loop
            // continues.
            for (int i = 0; i < pondFish.Count; i++)
            {
                try
                {
                    pondFish[i].GetComponentInChildren<scrAnimateTextureArray>().SetAnimationStripAndName(fishTextures[i].name, false);
                }
                catch (Exception)
                { }
                pondFish[i].quad.transform.localScale = new Vector3(0, 0, 0);
            }
            for (int i = 0; i < seaFish.Count; i++)
            {
                try
                {
                    seaFish[i].GetComponentInChildren<scrAnimateTextureArray>().SetAnimationStripAndName(fishTextures[i].name, false);
                }
                catch (Exception)
                { }
            }
            // Every sea fish starts jumping; RemoveIfObtained later stops those already caught.
            for (int i = 0; i < seaFish.Count; i++)
            {
                seaFish[i].JumpFreely = true;
            }
            showSeaFish = true;
            StartCoroutine("RemoveIfObtained");
            checkIfLastFish();
            if (animatorArray == null)
            {
                animatorArray = animator.gameObject.GetComponent<scrAnimateTextureArray>();
            }
            // The hook stays active for its first second and is then hidden until a pullup.
            Invoke("TurnHookOff", 1);
        }

        void TurnHookOff()
        {
            hook.SetActive(false);
        }
        void Update()
        {
            
            // Icon priority: reward while the coin is pending after the final conversation, quest
            // when the idle conversation is ready and nothing is in progress, otherwise talk.
            if (finalConversation && !gotCoin)
            {
                textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.reward,true);
            }
            else
            {
                if (textboxTrigger.conversation == idleConverstation && state == States.Inactive)
                {
                    textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
                }
                else
                {
                    textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.talk,false);
                }
            }
            
            if (firstTimeTalked)
            {

                // Fishing may start only when no textbox is open or the open one is closing, the
                // player stands in the start trigger, the state is Inactive and the fisher holds
                // one of its three ready conversations.
                if (!textbox.isOn || textbox.isDying)
                {
                    
                    if (startTrigger.foundPlayer() == true && state == States.Inactive)
                    {
                        if (textboxTrigger.conversation == idleConverstation || textboxTrigger.conversation == noCatchConversation || textboxTrigger.conversation == oldCatchConversation)
                        {
                            if (state != States.Fishing)
                            {
                                stateStart = true;
                            }
                            state = States.Fishing;
                        }
                    }
                }
            }
            // Placed after the start check, so fishing can begin no earlier than the frame after
            // the conversation is consumed.
            if (!textboxTrigger.isNewConversation)
            {
                firstTimeTalked = true;
            }

            // An open textbox that is not closing forces Inactive from any state; leaving Fishing
            // this way plays the end sound, resets the fisher's texture and hides the vignette.
            if (textbox.isOn & !textbox.isDying)
            {
                if (state == States.Fishing)
                {
                    GameObject o = Instantiate(audioOneShot);
                    o.transform.position = characterController.transform.position;
                    o.GetComponent<scrAudioOneShot>().setup(audioClipsEnd, 0.4f, UnityEngine.Random.Range(0.5f, 1.5f));
                    animator.SetTexture(txrFisherIdle);
                    animatorArray.SetAnimationStrip(txrFisherIdle.name, false);
                    StartCoroutine("HideVignette");
                }
                state = States.Inactive;
            }
            // Leaving the area ends fishing only once the player is stable on the ground, so while
            // airborne outside the area the state is kept.
            if (!areaTrigger.foundPlayer())
            {
                if (characterController.Motor.GroundingStatus.IsStableOnGround)
                {
                    if (state == States.Fishing)
                    {
                        GameObject o = Instantiate(audioOneShot);
                        o.transform.position = characterController.transform.position;
                        o.GetComponent<scrAudioOneShot>().setup(audioClipsEnd, 0.4f, UnityEngine.Random.Range(0.5f, 1.5f));
                        animator.SetTexture(txrFisherIdle);
                        animatorArray.SetAnimationStrip(txrFisherIdle.name, false);
                        StartCoroutine("HideVignette");
                    }
                    state = States.Inactive;
                }
            }
            // Entering Inactive puts the shadow back at its stored local position.
            if (state == States.Inactive)
            {
                if (stateStart == true)
                {
                    characterShadow.transform.localPosition = characterShadowHomePos;
                    stateStart = false;
                }
            }

            if (state == States.Fishing)
            {
                if (stateStart == true)
                {
                    GameObject o = Instantiate(audioOneShot);
                    o.transform.position = characterController.transform.position;
                    o.GetComponent<scrAudioOneShot>().setup(audioClipsStart, 0.4f, UnityEngine.Random.Range(0.5f, 1.5f));
                    stateStart = false;
                    HUD.Show(4);
                    StartCoroutine("ShowVignette");
                    // Uses sharedMaterial, so the emptied texture shows on every renderer using
                    // that material.
                    fisherNewFish.GetComponent<Renderer>().sharedMaterial.SetTexture(textureType, txrEmpty);
                }
                if (animator.GetTexture() != txrFisherFishing)
                {
                    animatorArray.SetAnimationStrip(txrFisherFishing.name, false);
                }
                if (animator.GetTexture() != txrFisherFishing)
                {
                    animatorArray.SetAnimationStrip(txrFisherFishing.name, false);
                }
                // Swimming triggers the pullup. With three locations and the player inside only
                // the second, currentFish becomes 1; inside none it stays -1; when triggers
                // overlap, the highest index wins.
                if (characterController.state == MyCharacterController.States.Swimming)
                {
                    currentFish = -1;
                    for (int i = 0; i < fishLocations.Count; i++)
                    {
                        if (fishLocations[i].foundPlayer() == true)
                        {
                            currentFish = i;
                        }
                    }
                    state = States.Pullup;
                    stateStart = true;
                }
            }
            if (state == States.Fishing || state == States.Pullup)
            {

                // The line runs from lineStart to half a unit above the player, or to the hook
                // during pullup.
                line.enabled = true;
                line.SetPosition(0, lineStart.position);
                line.SetPosition(1, characterController.transform.position + new Vector3(0, 0.5f, 0));
                if (state == States.Pullup)
                {
                    line.SetPosition(1, hook.transform.position);
                }
            }
            else
            {
                line.enabled = false;
            }
            if (state == States.Pullup)
            {
                // Reset every frame; it only matters in the finishing frame, where a matching
                // saved flag clears it.
                bool giveFishToWorldData = true;
                if (stateStart == true)
                {
                    checkIfLastFish();
                    pullupAnimationStartPoint = characterController.transform.position;
                    pullupAnimationTimer = 0;
                    animator.SetTexture(txrFisherPulling);
                    animatorArray.SetAnimationStrip(txrFisherPulling.name, false);
                    StartCoroutine("HideVignette");
                    GameObject o = Instantiate(audioOneShot);
                    o.transform.position = characterController.transform.position;
                    o.GetComponent<scrAudioOneShot>().setup(audioClipsPullUp, 1, 1);
                    // The player is hidden, stopped and ungrounded while the hook stands in for
                    // them on screen.
                    characterController.blockMovementInput = true;
                    characterController.state = MyCharacterController.States.Normal;
                    characterController.requestNewVelocity(new Vector3(0, 0, 0));
                    characterController.Motor.ForceUnground();
                    characterController.playerAnimationManager.meshRenderer.enabled = false;
                    hook.SetActive(true);
                    hook.transform.position = pullupAnimationStartPoint;
                    camera._targetVerticalAngle = 0;
                    camera.RequestSmooth();
                    camera.SlerpEverything(4);
                    // Random.Range with ints excludes the upper bound, so currentNonFish runs from
                    // 0 to Count minus 1.
                    if (currentFish >= 0)
                    {
                        hookFish.GetComponent<scrAnimateTextureArray>().SetAnimationStripAndName(fishTextures[currentFish].name, false);
                    }
                    else
                    {
                        currentNonFish = UnityEngine.Random.Range(0, noCatchTextures.Count);
                        hookFish.GetComponent<scrAnimateTextureArray>().SetAnimationStripAndName(noCatchTextures[currentNonFish].name, false);
                    }
                    stateStart = false;
                }

                // With a duration of 2 at 60 frames per second, each frame adds about 0.0083,
                // reaching 1 after about 120 frames.
                pullupAnimationTimer += Time.deltaTime / pullupAnimationDuration;
                // Each axis moves from the start point toward the end point by a curve value: x
                // and z use the lateral curve, y the vertical one. With start y 0, end y 10 and a
                // vertical curve value of 0.5, y is 5.
                hook.transform.position = new Vector3(pullupAnimationStartPoint.x + (pullupAnimationEndPoint.transform.position.x - pullupAnimationStartPoint.x) * pullupAnimationLateral.Evaluate(pullupAnimationTimer), pullupAnimationStartPoint.y + (pullupAnimationEndPoint.transform.position.y - pullupAnimationStartPoint.y) * pullupAnimationVertical.Evaluate(pullupAnimationTimer), pullupAnimationStartPoint.z + (pullupAnimationEndPoint.transform.position.z - pullupAnimationStartPoint.z) * pullupAnimationLateral.Evaluate(pullupAnimationTimer));
                hook.transform.LookAt(camera.transform);
                // The player is pinned at the end point for the whole pullup with movement
                // blocked, while the shadow follows the hook instead.
                characterController.transform.position = pullupAnimationEndPoint.transform.position;
                characterController.requestNewPosition(pullupAnimationEndPoint.transform.position);
                characterController.blockMovement = true;
                characterShadow.transform.position = hook.transform.position;
                // Finish: restore the shadow and movement, give a small upward velocity and a
                // flip, then settle the catch.
                if (pullupAnimationTimer >= 1)
                {
                    characterShadow.transform.localPosition = characterShadowHomePos;
                    characterController.blockMovement = false;
                    characterController.requestNewVelocity(new Vector3(0, 1, 0));
                    characterController.playerAnimationManager.DoFlip(1, 4, false);
                    if (currentFish >= 0)
                    {
                        if (!textbox.isOn)
                        {
                            animatorArray.SetAnimationStrip(txrFisherGotFish.name, false);
                        }
                        fisherNewFish.SetActive(true);
                        fisherNewFish.GetComponent<Renderer>().sharedMaterial.SetTexture(textureType, fishTextures[currentFish]);
                        // A repeat catch keeps oldCatchConversation; a new fish below replaces it
                        // with the fish's own key, such as fish3.
                        textboxTrigger.conversation = oldCatchConversation;
                        textboxTrigger.isNewConversation = true;
                        for (int i = 0; i < worldData.fishFlags.Count; i++)
                        {
                            // Skips the reward when this fish's flag is already saved, so each
                            // fish is recorded and announced once.
                            if (worldData.fishFlags[i] == "fish" + currentFish.ToString())
                            {
                                giveFishToWorldData = false;
                            }
                        }
                        if (giveFishToWorldData)
                        {
                            worldData.fishFlags.Add("fish" + currentFish.ToString());
                            worldData.SaveWorld();
                            textboxTrigger.conversation = "fish" + currentFish.ToString();
                            // seaFish is indexed by the same fish number, so it needs an entry for
                            // every fish location.
                            seaFish[currentFish].JumpFreely = false;
                            HUD.Show(4);
                            GameObject o = Instantiate(audioOneShot);
                            o.transform.position = characterController.transform.position;
                            o.GetComponent<scrAudioOneShot>().setup(audioClipsNewFish, 1, 1);
                            animator.SetTexture(txrFisherGotFish);
                            animatorArray.SetAnimationStrip(txrFisherGotFish.name, false);
                            textboxTrigger.Initiate();
                            giveFishToWorldData = false;
                        }
                    }
                    else
                    {
                        if (!textbox.isOn)
                        {
                            animatorArray.SetAnimationStrip(txrFisherGotWeird.name, false);
                        }
                        textboxTrigger.conversation = noCatchConversation;
                        textboxTrigger.isNewConversation = true;
                        fisherNewFish.SetActive(true);
                        fisherNewFish.GetComponent<Renderer>().sharedMaterial.SetTexture(textureType, noCatchTextures[currentNonFish]);
                    }
                    // Input stays blocked while a textbox is open and not closing.
                    if (!textbox.isOn || textbox.isDying)
                    {
                        characterController.blockMovementInput = false;
                    }
                    characterController.state = MyCharacterController.States.Normal;
                    characterController.Motor.ForceUnground();
                    characterController.playerAnimationManager.meshRenderer.enabled = true;
                    hook.SetActive(false);
                    // Re-checked after a possible new flag so the sea fish speed up as soon as one
                    // fish remains.
                    checkIfLastFish();
                    state = States.Inactive;
                    stateStart = true;
                }
            }
            // Once the catch conversation has been consumed and no textbox is open, the fisher
            // returns to idle, hides the shown catch and re-arms the idle conversation; this stops
            // after the coin is obtained.
            if (!textboxTrigger.isNewConversation && !textbox.isOn && !gotCoin)
            {
                animator.SetTexture(txrFisherIdle);
                animatorArray.SetAnimationStrip(txrFisherIdle.name, false);
                fisherNewFish.SetActive(false);
                textboxTrigger.conversation = idleConverstation;
                textboxTrigger.isNewConversation = true;
                textboxTrigger.conversationStarted = false;
            }
            // All caught: needs at least as many saved fish flags as locations, no catch on
            // display and no open textbox.
            if (worldData.fishFlags.Count >= fishLocations.Count && !fisherNewFish.activeSelf && !textbox.isOn)
            {
                if (!finalConversation)
                {
                    animator.SetTexture(txrFisherDance);
                    animatorArray.SetAnimationStrip(txrFisherDance.name, false);
                    animator.SetFrameDuration(1.5f);
                    animatorArray.SetFrameDuration(1.5f);
                    fisherNewFish.SetActive(false);
                    textboxTrigger.conversation = caughtAllConversation;
                    textboxTrigger.isNewConversation = true;
                    textboxTrigger.conversationStarted = false;
                    finalConversation = true;
                }

                // A saved fishing coin flag marks the coin as already given, so no second obtainer
                // spawns.
                for (int i = 0; i < worldData.coinFlags.Count; i++)
                {
                    if (worldData.coinFlags[i] == "fishing")
                    {
                        gotCoin = true;
                    }
                }
                if (!gotCoin)
                {
                    // gotCoin is set here at once, while the obtainer stores the flag only later,
                    // so the obtainer is spawned a single time.
                    Instantiate(coinObtainer).GetComponent<scrObtainCoin>().myFlag = "fishing";
                    gotCoin = true;
                }
            }
            if (gotCoin && !textbox.isOn)
            {
                // Hops every 1.5 seconds, toggling the dance frame between 0 and 1 with
                // FrameOffset kept in step.
                hoptimer += Time.deltaTime / 1.5f;
                if (hoptimer > 1)
                {
                    hoptimer = 0;
                    hopper.Hop();
                    animator.SetTexture(txrFisherDance);
                    animator.SetFrameDuration(1.5f);
                    animatorArray.SetAnimationStrip(txrFisherDance.name, false);
                    animatorArray.SetFrameDuration(1.5f);
                    if (animator.frame == 0)
                    { animator.SetFrameNumber(1); animatorArray.FrameOffset = 1; }
                    else
                    { animator.SetFrameNumber(0); animatorArray.FrameOffset = 0; }
                }
            }

            // Billboards the fisher by copying only the camera's yaw.
            animatorArray.transform.eulerAngles = new Vector3(0, PlayerCamera.instance.transform.eulerAngles.y, 0);
        }

        /// <summary>
        /// Waits for loaded world data, then restores saved progress: a saved fishing coin flag
        /// sets gotCoin, and each saved flag fish0 to fish19 makes that pond fish jump and stops
        /// the sea fish with the same index.
        /// </summary>
        IEnumerator RemoveIfObtained()
        {
            while (!worldData.worldLoaded)
            {
                yield return null;
            }
            for (int i = 0; i < worldData.coinFlags.Count; i++)
            {
                if (worldData.coinFlags[i] == "fishing")
                {
                    gotCoin = true;
                    textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.talk,false);
                }
            }
            // Only indexes 0 to 19 are checked, and a list index is touched only when its flag is
            // saved.
            for (int i = 0; i < 20; i++)
            {
                for (int a = 0; a < worldData.fishFlags.Count; a++)
                {
                    if ("fish" + i.ToString() == worldData.fishFlags[a])
                    {
                        pondFish[i].JumpFreely = true;
                        seaFish[i].JumpFreely = false;
                    }
                }
            }
        }

        /// <summary>
        /// Evaluates the curve backwards as aniTimer falls from 1 to 0 at vignetteSpeed per second,
        /// taking 1 divided by vignetteSpeed seconds; scale is 1 plus 0.5 times the curve value, so
        /// a curve rising from 0 to 1 gives scales from 1.5 down to 1.
        /// </summary>
        IEnumerator ShowVignette()
        {
            float aniTimer = 1;
            while (aniTimer > 0)
            {
                aniTimer -= Time.deltaTime * vignetteSpeed;
                vignette.transform.localScale = new Vector3(1, 1, 1) + new Vector3(0.5f, 0.5f, 0.5f) * vignetteCurve.Evaluate(aniTimer);
                yield return null;
            }
        }
        /// <summary>
        /// Mirror of ShowVignette, walking the curve forward from 0 to 1; both may run at once and
        /// then both write the scale in the same frames.
        /// </summary>
        IEnumerator HideVignette()
        {
            float aniTimer = 0;
            while (aniTimer < 1)
            {
                aniTimer += Time.deltaTime * vignetteSpeed;
                vignette.transform.localScale = new Vector3(1, 1, 1) + new Vector3(0.5f, 0.5f, 0.5f) * vignetteCurve.Evaluate(aniTimer);
                yield return null;
            }
        }

        /// <summary>
        /// With 8 locations this fires from 7 saved flags on, setting every sea fish's jump
        /// frequencies to 1 and 2; nothing here sets them back.
        /// </summary>
        void checkIfLastFish()
        {
            if (worldData.fishFlags.Count >= fishLocations.Count - 1)
            {
                for (int i = 0; i < seaFish.Count; i++)
                {
                    seaFish[i].jumpFreqShort = lastFishFreqLow;
                    seaFish[i].jumpFreqLong = lastFishFreqhHigh;
                }
            }
        }

        /// <summary>
        /// Needs currentFish at 0 or more; it shows that fish on the falling object, drops it and
        /// schedules the splash half a second later.
        /// </summary>
        public void DoPondEnterAnimation()
        {
            pondEnterRenderer.sharedMaterial.SetTexture(textureType, fishTextures[currentFish]);
            pondEnter.Drop();
            Invoke("DoPondEnterSplash", 0.5f);
            fisherNewFish.SetActive(false);
        }
        /// <summary>
        /// The splash and its sound play at the drop object's current position, and the matching
        /// pond fish starts jumping.
        /// </summary>
        public void DoPondEnterSplash()
        {
            pondEnterSplash.Activate();
            pondEnterSplash.transform.position = pondEnter.transform.position;
            bigSplashAudio.Play();
            pondFish[currentFish].JumpFreely = true;
        }
    }
}
