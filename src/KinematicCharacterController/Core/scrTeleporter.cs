/*
 * Moves the player character to a destination transform, optionally launching it forward as a
 * dive. Update starts Teleport when the player is in the trigger, and only while diving unless
 * diveRequired is off. Teleport chooses between three modes: grow an enterable object and move on
 * completion, hide the move behind a screen wipe, or move at once. MoveCharacter does the actual
 * relocation, camera snap and launch. isTeleporting is shared across these paths and is read by
 * other scripts to know when a teleport has finished.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace KinematicCharacterController.Core
{
    public class scrTeleporter : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            trigger = GetComponent<TriggerChecker>();
            characterController = MyCharacterController.instance;
            cam = PlayerCamera.instance;
            trans = scrTransitionManager.instance;
            if (GetComponent<AudioSource>())
            {
                sound = GetComponent<AudioSource>();
            }

            if(objectToEnter != null)
            {
                // The object's starting scale is the base that the enter animation grows from and
                // returns to.
                homeScale = objectToEnter.transform.localScale;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (trigger.foundPlayer())
            {
                // Called every frame while the condition holds; Teleport's isTeleporting check
                // keeps it from restarting the object or wipe modes mid-teleport.
                if (characterController.state == MyCharacterController.States.Diving || !diveRequired) 
                {
                    Teleport(true);
                }
            }

            if(isTeleporting && objectToEnter != null)
            {
                // Dividing by the duration normalises the timer, so it reaches 1 after
                // enterAnimationDuration seconds (0.8 by default).
                animationTimer += Time.deltaTime / enterAnimationDuration;

                float scaleGrowth = objectEnterAnimation.Evaluate(animationTimer);
                scaleGrowth *= enterAnimationIntencity;
                // All three axes grow by the same amount: with a curve value of 0.5 and intensity
                // 4, each axis is 2 units larger than its home scale.
                objectToEnter.transform.localScale = homeScale + new Vector3(scaleGrowth, scaleGrowth, scaleGrowth);

                // Ends the animation: re-enables the camera script, restores the object's scale,
                // then relocates the character and camera and spawns the effect.
                if(animationTimer > 1)
                {
                    isTeleporting = false;
                    cam.scriptIsOn = true;
                    objectToEnter.transform.localScale = homeScale;
                    MoveCharacter();
                    SpawnEffect();
                    animationTimer = 0;
                }
            }
        }


        [Tooltip("Leave empty to use no object.")]
        public GameObject objectToEnter;
        public Transform destination;
        public bool useWipe = true;
        public GameObject cameraEffect;
        public float enterAnimationDuration = 0.8f;
        public float enterAnimationIntencity = 4;
        public float force = 15;
        public bool diveRequired = true;
        bool shouldShoot = true;


        TriggerChecker trigger;
        MyCharacterController characterController;
        PlayerCamera cam;
        scrTransitionManager trans;

        public AnimationCurve objectEnterAnimation;
        public bool isTeleporting = false;
        float animationTimer = 0;
        Vector3 homeScale;
        AudioSource sound;

        /// <summary>
        /// newShouldShoot is stored only in the wipe mode; the object mode and the instant mode use
        /// whatever shouldShoot already holds, which starts as true.
        /// </summary>
        public void Teleport(bool newShouldShoot)
        {
            Debug.Log(destination);
            if(sound != null && !isTeleporting)
            {
                sound.Play();
            }
            if (!isTeleporting)
            {
                // Object mode: the character is moved and hidden (squisher scale zero) right away
                // while the camera script is paused, so the view stays on the object as it grows;
                // MoveCharacter runs again when the animation ends.
                if(objectToEnter != null)
                {
                    characterController.blockMovement = false;
                    characterController.squisher.transform.localScale = new Vector3(0, 0, 0);

                    characterController.Motor.ForceUnground();
                    characterController.Motor.SetPosition(destination.position, true);

                    cam.scriptIsOn = false;
                    isTeleporting = true;
                }
                else if (useWipe)
                {
                    // Movement stays blocked until MoveCharacter runs behind the obscured screen.
                    characterController.blockMovement = true;
                    shouldShoot = newShouldShoot;
                    StartCoroutine("WaitForTransition");
                    isTeleporting = true;
                }
                else
                {
                    MoveCharacter();
                    SpawnEffect();
                }
            }
        }
        /// <summary>
        /// Unblocks movement, places the motor at the destination after ungrounding it, and snaps
        /// both the camera's follow position and its transform there, so the camera does not glide
        /// across the distance.
        /// </summary>
        void MoveCharacter()
        {

            characterController.blockMovement = false;
            characterController.squisher.transform.localScale = new Vector3(0, 0, 0);

            characterController.Motor.ForceUnground();
            characterController.Motor.SetPosition(destination.position, true);

            cam._currentFollowPosition = destination.position;
            cam.transform.position = destination.position;
            // Only the destination's yaw is used, so the view faces the destination's heading
            // without its pitch or roll.
            cam.RequestAngle(new Vector3(0, destination.eulerAngles.y, 0), 0);

            // Launches along destination.forward at force units per second: with the default 15,
            // the character leaves at speed 15 in dive state, with its dive marked as already
            // used.
            if (shouldShoot)
            {
                characterController.state = MyCharacterController.States.Diving;
                characterController.requestNewVelocity(destination.forward * force);
                characterController._diveConsumed = true;
            }
        }

        /// <summary>
        /// The effect is placed at the camera's position and rotation, which MoveCharacter has
        /// already moved to the destination.
        /// </summary>
        void SpawnEffect()
        {
            if(cameraEffect != null)
            {
                GameObject effect = GameObject.Instantiate(cameraEffect);
                effect.transform.position = cam.transform.position;
                effect.transform.eulerAngles = cam.transform.eulerAngles;
            }
        }

        /// <summary>
        /// The character moves only once the transition reports fully obscured, so the jump is
        /// hidden. isTeleporting clears only after the reveal has begun.
        /// </summary>
        IEnumerator WaitForTransition()
        {
            trans.SwitchState(scrTransitionManager.States.obscuring);
            while(trans.state != scrTransitionManager.States.obscured) 
            {
                yield return null;
            }

            MoveCharacter();

            trans.SwitchState(scrTransitionManager.States.releaving);

            isTeleporting = false;

        }
    }
}
