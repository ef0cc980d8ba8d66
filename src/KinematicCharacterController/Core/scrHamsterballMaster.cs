/*
 * Runs a hamsterball minigame in which the player rolls a physics ball around an arena to collect
 * sunflower seeds. Diving into the start trigger calls StartHamsterball, which hides the player,
 * swaps the start object for the active ball, walls, obstacles and seeds, and points the camera at
 * a follow point. Action calls ResetHamsterball to undo all of it. Update handles visuals and
 * jumping, while FixedUpdate handles rolling, charged shots, splashes and quest completion once no
 * seed children remain. Seeds report pickups through UpdateRecord, and RemoveIfObtained restores
 * saved progress from the coin and misc flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace KinematicCharacterController.Core 
{
    public class scrHamsterballMaster : MonoBehaviour 
    {
        [Header("Ball")]
        public scrUIhider seedDisplayer;
        public Transform seedUIParent;
        public GameObject hamsterballStart;
        public GameObject walls;
        public GameObject obstacles;
        public TriggerChecker hamsterballStartTrigger;
        public GameObject hamsterball;
        public GameObject hamsterballFollow;
        private Rigidbody hamsterballRB;
        public GameObject nikoInBall;
        /// <summary>
        /// Vertical offset of the player figure from the ball centre, moved by nikoInBallYVelocity
        /// to make it bounce inside the ball.
        /// </summary>
        private float nikoInBallY;
        private float nikoInBallYVelocity;
        /// <summary>
        /// Seeds left: set from the seeds parent's child count, then lowered by pickups and by
        /// seeds removed on load.
        /// </summary>
        public int seedCount;
        public GameObject sunflowerSeedsParent;
        public bool isTiny;
        public scrHamsterJumpCheck bottom;
        public float torque = 10f;
        public float force = 5f;
        /// <summary>
        /// Shot charge from 0 to 1, built while Dive is held and spent on release.
        /// </summary>
        private float shootForce;
        public float upforceTiny = 1;
        public GameObject visuals;
        public GameObject ballVisual;
        private string stopTextKey = "hamsterballStop";
        public float camDistance = 24f;
        public float camHeight = 4f;
        public float jumpForce = 30f;
        public float shootForceMultiplier = 500f;
        public float squishAnimationIntencity = 0.2f;
        /// <summary>
        /// Runs from 0 to 1 over half a second to play jumpAnimation; starting at 1 keeps the ball
        /// at rest.
        /// </summary>
        private float jumpAnimationTimer = 1;
        public AnimationCurve jumpAnimation;
        /// <summary>
        /// Coin flag that, once saved, makes the reward NPC show instead of the quest NPC.
        /// </summary>
        private string myFlag = "hamsterball";
        public scrHamsterBallSound soundMaster;
        public AudioSource soundPreShoot;
        private float jumpReplenishTimer;
        private bool isBraking;

        [Header("Effects")]
        private scrInstantiable splash;
        private scrAudioMixerMaster mixerMaster;
        private AudioSource myMusic;
        

        [Header("NPCs")]
        public GameObject NPC;
        public scrTextboxTrigger NPCTrigger;
        public GameObject NPCReward;
        public GameObject NPCRewardIcon;
        private scrHopOnBump NPCRewardHopper;

        [Header("Niko")]
        public Transform playerResetPoint;
        private MyCharacterController characterController;
        private Vector3 characterShadowHomePos;
        public GameObject characterShadow;
        private PlayerCamera cam;
        public Transform camFollowNormal;
        private scrActionButtonPromt actionButtonPromt;
        private bool isInWater;
        public Transform waterSurface;


        private scrWorldSaveDataContainer worldData;
        
        private bool questComplete;

        private void Start()
        {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            mixerMaster = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrAudioMixerMaster>();
            StartCoroutine("RemoveIfObtained");
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerCamera>();
            // Delayed by 0.1 s; whatever the camera follows at that moment becomes the target
            // ResetHamsterball restores.
            Invoke("CheckCameraFollow", 0.1f);
            hamsterballRB = hamsterball.GetComponent<Rigidbody>();
            characterShadowHomePos = characterShadow.transform.localPosition;
            actionButtonPromt = GameObject.FindGameObjectWithTag("ActionButtonPromt").GetComponent<scrActionButtonPromt>();

            // Begins with only the start object active; the ball, arena and seeds appear when the
            // player dives in.
            hamsterballStart.SetActive(true);
            hamsterball.SetActive(false);
            hamsterballFollow.SetActive(false);
            walls.SetActive(false);
            obstacles.SetActive(false);
            sunflowerSeedsParent.SetActive(false);

            NPCRewardHopper = NPCReward.GetComponent<scrHopOnBump>();

            seedCount = sunflowerSeedsParent.transform.childCount;

            myMusic = GetComponent<AudioSource>();

            splash = GameObject.FindGameObjectWithTag("instancesSplashesBig").GetComponent<scrInstantiable>();
        }

        private void Update()
        {
            if (hamsterball.activeSelf)
            {
                if (jumpReplenishTimer > 0)
                {
                    jumpReplenishTimer -= Time.deltaTime;
                }
                
                // The squash visuals stay unrotated in world space while ballVisual copies the
                // ball's rotation, so the squash always acts vertically.
                visuals.transform.eulerAngles = new Vector3(0, 0, 0);

                // Squash adds the jump curve and the shot charge. If the curve gives 0 and
                // shootForce is 1 at intensity 0.2, squish is 0.4 and the scale becomes 1.2, 0.6,
                // 1.2.
                float squishAnimation = jumpAnimation.Evaluate(jumpAnimationTimer) * squishAnimationIntencity + shootForce * 2 * squishAnimationIntencity;

                visuals.transform.localScale = new Vector3(1 + squishAnimation / 2, 1 - squishAnimation, 1 + squishAnimation / 2);

                ballVisual.transform.eulerAngles = hamsterball.transform.eulerAngles;

                // Jumps are allowed only while the bottom check is touching something.
                if (GameInput.GetButtonDown("Jump", GameInputFilter.GAME) && bottom.IsColliding())
                {
                    jumpReplenishTimer = 0.3f;
                    jumpAnimationTimer = 0f;
                    hamsterballRB.AddForce(new Vector3(0f, jumpForce, 0f));
                    soundMaster.SoundJump(0.5f);
                }
                if(GameInput.GetButtonDown("Action", GameInputFilter.GAME))
                {
                    ResetHamsterball();
                }

                HandleFollowPoint();
            }
        }

        private void FixedUpdate()
        {
            // The minigame starts only when the player is inside the start trigger and diving.
            if (hamsterballStartTrigger.foundPlayer() && characterController.state == MyCharacterController.States.Diving)
            {
                StartHamsterball();
            }

            HandleEffects();

            // Music is stopped every step while the start object is shown, so the track does not
            // play outside the minigame.
            if (hamsterballStart.activeSelf)
            {
                myMusic.Stop();
            }

            if (hamsterball.activeSelf)
            {
                HandleHamsterballControls();

                actionButtonPromt.Show(stopTextKey, true);

                // questComplete makes this run once, as soon as the last seed child is gone.
                if (!questComplete && sunflowerSeedsParent.transform.childCount == 0)
                {
                    CompleteQuest();
                }
            }

            if (NPC.activeSelf)
            {
                NPCTrigger.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
            }

            if (NPCReward.activeSelf)
            {
                // Runs in FixedUpdate, so Time.deltaTime here is the fixed step; the reward NPC
                // hops every 0.6 s.
                moomyDanceTimer += Time.deltaTime;
                if (moomyDanceTimer > 0.6f)
                {
                    NPCRewardHopper.Hop();
                    moomyDanceTimer = 0;
                }
            }
        }

        private void StartHamsterball()
        {
            jumpAnimationTimer = 0f;
            hamsterballStart.SetActive(false);
            hamsterball.SetActive(true);
            hamsterballFollow.SetActive(true);
            walls.SetActive(true);
            obstacles.SetActive(true);
            sunflowerSeedsParent.SetActive(true);

            // The player's velocity, times ten, is applied to the ball as a force so the dive
            // carries into the roll.
            hamsterballRB.AddForce(characterController.GetCurrentVelocity() * 10);

            cam.FollowTransform = hamsterballFollow.transform;
            cam.RequestSmooth();
            cam.state = PlayerCamera.States.Passive;
            cam.RequestDistance(camDistance);
            cam.requestDistanceDamping = 5;

            seedDisplayer.visible = true;

            mixerMaster.ChangeState(scrAudioMixerMaster.States.interruptingMusic);
            // Stopping before playing restarts the track from its beginning.
            myMusic.Stop();
            myMusic.Play();

            characterController.blockMovementInput = true;

            // The shadow is moved far below the level to hide it while the player is frozen and
            // not drawn.
            characterShadow.transform.localPosition = new Vector3(0f, -500f, 0f);
            characterController.state = MyCharacterController.States.Normal;
            characterController.requestNewVelocity(new Vector3(0f, 0f, 0f));
            characterController.Motor.ForceUnground();
            characterController.playerAnimationManager.meshRenderer.enabled = false;

            UpdateRecord();

            hamsterballStartTrigger.resetTrigger();
        }

        private void ResetHamsterball()
        {
            characterController.blockMovementInput = false;

            characterShadow.transform.localPosition = characterShadowHomePos;
            // Gives the player a small upward velocity as they are moved to the reset point.
            characterController.requestNewVelocity(new Vector3(0f, 1f, 0f));
            characterController.playerAnimationManager.meshRenderer.enabled = true;
            characterController.playerAnimationManager.DoFlip(1f, 4f, false);
            characterController.requestNewPosition(playerResetPoint.position);

            seedDisplayer.visible = false;
            mixerMaster.ChangeState(scrAudioMixerMaster.States.normal);
            // Called before hamsterballStart is reactivated, because StopMusic stops the track
            // only while the start object is inactive.
            StopMusic();
            cam.FollowTransform = camFollowNormal; 
            cam.RequestSmooth();
            cam.state = PlayerCamera.States.FreeRoam;

            // The ball is stopped and returned to the start pose before being deactivated, ready
            // for the next run; collected seeds stay destroyed.
            hamsterballRB.velocity = new Vector3(0f, 0f, 0f);
            hamsterball.transform.position = hamsterballStart.transform.position;
            hamsterball.transform.eulerAngles = hamsterballStart.transform.eulerAngles;
            hamsterballStart.SetActive(true);
            hamsterball.SetActive(false);
            hamsterballFollow.SetActive(false);
            walls.SetActive(false);
            obstacles.SetActive(false);
            sunflowerSeedsParent.SetActive(false);

            // Silences the charge sound, which only HandleHamsterballControls updates.
            soundPreShoot.volume = 0;
        }

        private void HandleHamsterballControls()
        {
            // Torque about the follow point's right axis and force along its forward axis both
            // scale with input strength, so the ball rolls toward the input direction.
            hamsterballRB.AddTorque(hamsterballFollow.transform.right * torque * characterController.moveInputVectorCopy.magnitude);
            hamsterballRB.AddForce(hamsterballFollow.transform.forward * force * characterController.moveInputVectorCopy.magnitude);
            // A tiny ball gets an upward push along the follow point's up axis while grounded and
            // steered; a normal ball gets a small constant downward push.
            if (isTiny)
            {
                if (bottom.IsColliding())
                {
                    hamsterballRB.AddForce(hamsterballFollow.transform.up * upforceTiny * Time.deltaTime * characterController.moveInputVectorCopy.magnitude);
                }
            }
            else
            {
                hamsterballRB.AddForce(new Vector3(0, -0.1f, 0f));
            }

            // Advances at 2 per second, so the jump curve plays over half a second.
            jumpAnimationTimer += Time.deltaTime / 0.5f;
            jumpAnimationTimer = Mathf.Clamp(jumpAnimationTimer, 0f, 1f);

            if (GameInput.GetButton("Dive", GameInputFilter.GAME))
            {
                // Holding Dive brakes horizontal motion: with a 0.02 s step, x and z velocity are
                // divided by 1.1 each step.
                hamsterballRB.velocity = new Vector3(hamsterballRB.velocity.x / (1f + 5f * Time.deltaTime), hamsterballRB.velocity.y, hamsterballRB.velocity.z / (1f + 5f * Time.deltaTime));
                // With input above 0.2 the charge rises by up to a third per second, so a full
                // charge takes three seconds at full input; otherwise it drains at that rate.
                if (Mathf.Clamp(characterController.moveInputVectorCopy.magnitude, 0f, 1f) > 0.2f)
                {
                    shootForce += Time.deltaTime / 3 * Mathf.Clamp(characterController.moveInputVectorCopy.magnitude, 0f, 1f);
                }
                else
                {
                    shootForce -= Time.deltaTime / 3;
                }
                shootForce = Mathf.Clamp(shootForce, 0f, 1f);
                isBraking = true;
            }
            else if (isBraking)
            {
                // On release the stored charge becomes one force along the facing direction: force
                // 5, multiplier 500, full charge and full input give 2500.
                hamsterballRB.AddForce(hamsterballFollow.transform.forward * shootForce * force * shootForceMultiplier * characterController.moveInputVectorCopy.magnitude);
                // Only charges above one half play the shot sound and the squash.
                if (shootForce > 0.5f)
                {
                    jumpAnimationTimer = 0f;
                    soundMaster.SoundShoot(1f);
                }
                isBraking = false;
                shootForce = 0;
            }

            soundPreShoot.volume = shootForce * 1;

            if (!isTiny)
            {
                // Half the travel range of the player figure: a ball scaled 6 lets it move between
                // -4 and 4.
                float magnitude = hamsterball.transform.localScale.y - 2f;

                // The figure is pushed opposite to the ball's vertical velocity, so it lags when
                // the ball rises or falls, while its own velocity drops by a quarter per second
                // like gravity.
                nikoInBallY += -hamsterballRB.velocity.y / 50;
                nikoInBallYVelocity -= Time.deltaTime / 4;
                nikoInBallYVelocity = Mathf.Clamp(nikoInBallYVelocity, -10, 10);
                if (nikoInBallY < -magnitude + 2f) //if niko was hit oo the bottom of the sphere and velocty is still downwards, will instantly bounce
                {
                    nikoInBallYVelocity = Mathf.Abs(nikoInBallYVelocity / 2);
                }
                nikoInBallY += nikoInBallYVelocity;

                // Clamped after the bounce check so the figure stays inside the ball.
                nikoInBallY = Mathf.Clamp(nikoInBallY, -magnitude, magnitude);
                nikoInBall.transform.position = hamsterball.transform.position + new Vector3(0f, nikoInBallY, 0f);

                nikoInBall.transform.eulerAngles = hamsterball.transform.eulerAngles;
            }
            else
            { 
                nikoInBall.transform.eulerAngles = hamsterball.transform.eulerAngles;
            }
        }

        private void HandleFollowPoint()
        {
            // The follow point faces the input direction, keeps only its yaw, and sits camHeight
            // above the ball; its axes drive the controls.
            hamsterballFollow.transform.LookAt(hamsterballFollow.transform.position + characterController.moveInputVectorCopy);
            hamsterballFollow.transform.eulerAngles = new Vector3(0f, hamsterballFollow.transform.eulerAngles.y, 0f);
            hamsterballFollow.transform.position = hamsterball.transform.position + new Vector3(0f, camHeight, 0f);
        }

        private void HandleEffects()
        {
            // The ball's top is taken as its position plus half its world y scale. A splash is
            // spawned once when the top drops below the water surface, and isInWater is cleared
            // once it rises above.
            if (isInWater)
            {
                if (hamsterball.transform.position.y + hamsterball.transform.lossyScale.y / 2 > waterSurface.position.y) //is above water
                {
                    isInWater = false;
                }
            }
            else if (!isInWater && hamsterball.transform.position.y + hamsterball.transform.lossyScale.y / 2 < waterSurface.position.y) //was above water
            {
                GameObject newSplash = splash.Instantiate();
                newSplash.transform.position = hamsterball.transform.position + new Vector3(0f, hamsterball.transform.lossyScale.y / 2, 0f);
                newSplash.GetComponent<scrSplashAnimator>().Activate();
                isInWater = true;
            }
        }

        private void StopMusic()
        {
            if (!hamsterballStart.activeSelf)
            {
                myMusic.Stop();
            }
        }

        private void CheckCameraFollow()
        {
            camFollowNormal = cam.FollowTransform;
        }

        public void UpdateRecord()
        {
            // Shows one icon per collected seed: all icons are hidden, then the first icon count
            // minus remaining seeds are shown again.
            for (int i = 0; i < seedUIParent.childCount; i++)
            {
                seedUIParent.GetChild(i).gameObject.SetActive(false);
            }
            int remainingSeedCount = sunflowerSeedsParent.transform.childCount;
            for (int i = 0; i < sunflowerSeedsParent.transform.childCount; i++)
            {
                scrSunflowerSeed seed = sunflowerSeedsParent.transform.GetChild(i).GetComponent<scrSunflowerSeed>();
                // Seeds marked isPickedUp are excluded because a destroyed seed stays a child
                // until the end of the frame.
                if (seed == null || seed.isPickedUp)
                {
                    remainingSeedCount--;
                }
            }
            // Example: with 10 icons and 7 seeds left, icons 0 to 2 are shown.
            for (int i = 0; i < seedUIParent.childCount - remainingSeedCount; i++)
            {
                seedUIParent.GetChild(Mathf.Clamp(i, 0, seedUIParent.childCount - 1)).gameObject.SetActive(true);
            }
        }

        private float moomyDanceTimer;
        private void CompleteQuest()
        {
            NPC.SetActive(false);
            NPCReward.SetActive(true);
            questComplete = true;
        }

        private IEnumerator RemoveIfObtained()
        {
            // Waits one frame at a time until the world data has loaded.
            while (!worldData.worldLoaded)
            {
                yield return null;
            }

            // A saved coin flag swaps the quest NPC for the reward NPC.
            for (int i = 0; i < worldData.coinFlags.Count; i++)
            {
                if (worldData.coinFlags[i] == myFlag)
                {
                    CompleteQuest();
                }
            }

            // Seeds whose object names appear in the misc flags were collected earlier; they are
            // destroyed and seedCount is lowered to match.
            for (int i = 0; i < worldData.miscFlags.Count; i++)
            {
                for (int j = 0; j < sunflowerSeedsParent.transform.childCount; j++)
                {
                    if (worldData.miscFlags[i] == sunflowerSeedsParent.transform.GetChild(j).gameObject.name)
                    {
                        Destroy(sunflowerSeedsParent.transform.GetChild(j).gameObject);
                        seedCount--;
                        UpdateRecord();
                    }
                }
            }

            // Refreshes the icons once all saved seeds have been handled.
            UpdateRecord();
        }
    }
}
