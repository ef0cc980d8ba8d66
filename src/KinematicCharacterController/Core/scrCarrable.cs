/*
 * Lets the player pick up this object by walking into its trigger, and put it down again with the
 * Action button. While carried, Update shows the put-back prompt and waits for Action. While not
 * carried, it starts a carry once four conditions hold: the player is in the trigger, the
 * re-pickup timer has run out, no textbox is open or the open one is dying, and the player is not
 * carrying anything else. StartCarry and StopCarry hand the back textures to PlayerAnimations and
 * back, hide or show the world copy, and spawn sounds and effects. Exceptions in the carry logic
 * are logged with Debug.Log and not rethrown.
 */
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController;
using System;

namespace KinematicCharacterController.Core
{
    public class scrCarrable : MonoBehaviour
    {
        /// <summary>
        /// Cached in Start from the singleton; its carry mesh supplies the Squisher and the spawn
        /// position for the pickup and drop effects.
        /// </summary>
        private PlayerAnimations playerAnimator;
        [Header("Textbox")]
        public bool onlyCarrableAfterConversation;
        public scrTextboxTrigger textboxTrigger;
        scrTextbox textbox;

        [Header("Visuals")]
        [Tooltip("The 0: front and 1: back image of this object when on the back of the player.")]public List<Texture> txrOnBack;
        [Tooltip("The texture seen when the object is thrown off.")] public Texture txrDisgard;
        [Tooltip("Disgard quad prefab.")] public GameObject disgardPrefab;
        /// <summary>
        /// Shader property on the discard quad's material that receives txrDisgard.
        /// </summary>
        string textureType = "_Texture";
        [Tooltip("Input a prefab of a oneshot particle effect for when the objects gets on and off the players back.")]public GameObject SmokeParticle;
        Squisher carrySquisher;

        [Header("Sound")]
        [Tooltip("Input the standard audioOneshot prefab.")]public GameObject audioOneshot;
        [Tooltip("Sound that plays on picking up this object.")] public List<AudioClip> sndGrab;
        [Tooltip("Sound that plays when dropping this object.")] public List<AudioClip> sndPutdown;

        [Header("State")]
        [Tooltip("Trigger which starts the carrying.")]public TriggerChecker trigger;

        /// <summary>
        /// Prompt key shown every frame while the object is carried and canPutback is true.
        /// </summary>
        string putDownTextkey = "putback";
        public bool isBeingCarried = false;
        /// <summary>
        /// When false, Action cannot drop the object, so only a StopCarry call from elsewhere, such
        /// as the jump-limit quest, ends the carry.
        /// </summary>
        public bool canPutback = true;

        scrActionButtonPromt actionButtonPromt;

        /// <summary>
        /// Seconds before the object can be grabbed again; StopCarry sets it to 1, so a drop inside
        /// the trigger is not instantly re-grabbed.
        /// </summary>
        float rePickupTimer = 0;

        void Start()
        {
            playerAnimator = PlayerAnimations.instance;
            actionButtonPromt = scrActionButtonPromt.instance;
            textbox = scrTextbox.instance;
            // PlayerAnimations.instance must exist by the time Start runs.
            carrySquisher = playerAnimator.meshRendererCarry.gameObject.GetComponent<Squisher>();
        }
        void Update()
        {
            // Fetched again each frame while null, because the textbox singleton may not be set
            // yet when Start runs.
            if (textbox == null)
            {
                textbox = scrTextbox.instance;          
            }

            try
            {
                if (isBeingCarried)
                {
                    if (canPutback)
                    {
                        actionButtonPromt.Show(putDownTextkey, false);

                        if (GameInput.GetButtonDown("Action", GameInputFilter.GAME))
                        {
                            StopCarry(true, true);
                        }
                    }
                }
                else
                {
                    if (trigger.foundPlayer())
                    {
                        // Strictly below zero, so after a drop the timer of 1 must count fully
                        // past 0, about 61 frames at 60 fps.
                        if (rePickupTimer < 0)
                        {
                            // A textbox that is closing counts as closed, so a pickup can happen
                            // during its close.
                            if (!textbox.isOn || textbox.isDying)
                            {
                                if (!playerAnimator.isCarrying)
                                {

                                    // Empty branch: when the flag is set and the linked
                                    // conversation is still new, pickup is withheld until that
                                    // conversation is no longer new.
                                    if (textboxTrigger != null && textboxTrigger.isNewConversation && onlyCarrableAfterConversation)
                                    {

                                    }
                                    else
                                    {
                                        StartCarry();
                                    }
                                }
                            }
                        }
                    }

                    // Counts down only while not carried, and stops changing once it is below
                    // zero.
                    if (rePickupTimer >= 0)
                    {
                        rePickupTimer -= Time.deltaTime;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        public void StartCarry()
        {
            playerAnimator.StartCarry(txrOnBack, 0.5f);
            isBeingCarried = true;
            // Child 0 is the copy seen in the world; hiding it makes the object look as if it
            // moved onto the back.
            transform.GetChild(0).gameObject.SetActive(false);

            // SFX and effect.
            GameObject soundTemp = Instantiate(audioOneshot); soundTemp.GetComponent<scrAudioOneShot>().setup(sndGrab, 0.6f); soundTemp.transform.position = playerAnimator.meshRendererCarry.transform.position;
            carrySquisher.Squish();
        }

        public void StopCarry(bool returnOriginal, bool useDisgardAnimation)
        {
            isBeingCarried = false;
            playerAnimator.StopCarry();
            trigger.ResetPlayerDetection();

            // SFX and Effect.
            GameObject smoke = Instantiate(SmokeParticle);
            smoke.transform.position = playerAnimator.meshRendererCarry.transform.position;
            GameObject soundTemp = Instantiate(audioOneshot); soundTemp.GetComponent<scrAudioOneShot>().setup(sndPutdown, 0.6f); soundTemp.transform.position = playerAnimator.meshRendererCarry.transform.position;

            // Starts the one-second lockout that Update counts down.
            rePickupTimer = 1;

            if (useDisgardAnimation)
            {
                GameObject disgard = Instantiate(disgardPrefab);
                // Placed at the player's root position, not at the carry mesh.
                disgard.transform.position = playerAnimator.transform.position;
                // The renderer's own material copy, so the shared asset and other quads keep their
                // textures.
                disgard.GetComponent<Renderer>().material.SetTexture(textureType, txrDisgard);
            }

            if (returnOriginal)
            {
                // Invoked by method name after one second, so renaming ReturnOriginal breaks this
                // without a compile error.
                Invoke("ReturnOriginal", 1);
            }
            
        }

        public void ReturnOriginal()
        {
            // Shows the world copy again where it started, with smoke at that spot.
            transform.GetChild(0).gameObject.SetActive(true);
            GameObject smoke = Instantiate(SmokeParticle);
            smoke.transform.position = transform.position;
        }
    }
}
