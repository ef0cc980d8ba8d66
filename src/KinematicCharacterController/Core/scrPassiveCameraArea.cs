/*
 * Two trigger-driven components. scrPassiveCameraArea detects when the player enters its zone
 * while no textbox is open. It then switches the shared PlayerCamera to Passive and can request an
 * angle, a distance or a new follow target, and can lock camera input or movement. Leaving the
 * zone, running out its duration or an opened textbox returns the camera to FreeRoam and undoes
 * those changes. scrWater compares the character's height with waterSurface each frame to move it
 * in and out of Swimming, set isTouchingWater and emit particles. It also hands itself to hamster
 * balls, kickables and apples that enter it.
 */
using JetBrains.Annotations;
using KinematicCharacterController.Examples;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrPassiveCameraArea : MonoBehaviour
    {

        public Transform requestedAngleTransform;


        private MyCharacterController characterController;


        /// <summary>
        /// Static, so every area shares the one camera that the first Start finds.
        /// </summary>
        private static PlayerCamera scrCamera;


        public bool locked = false;

        public bool requestAngle = true;
        public bool requestDistance = true;
        public float requestedDistance = 10;


        public bool useNewFollowTransform;
        /// <summary>
        /// The camera's follow target as of Start. Disengage restores it when useNewFollowTransform
        /// swapped it out.
        /// </summary>
        private Transform homeFollow;
        public bool isStartArea;


        /// <summary>
        /// Scaled before use: divided by 10 for SlerpEverything and by 2 for the angle request, so
        /// 24 gives 2.4 and 12.
        /// </summary>
        public float smooth = 24;

        /// <summary>
        /// When above zero, an engaged zone releases after this many seconds. Time spent while
        /// letterDisplayer is on does not count.
        /// </summary>
        public float duration;
        private float timer;

        public bool blockInput;

        /// <summary>
        /// A one-time zone destroys its GameObject on its first disengage.
        /// </summary>
        public bool oneTime;
        public bool isOn;

        /// <summary>
        /// Gives edge detection, so Engage runs once per entry and Disengage once per exit rather
        /// than every frame.
        /// </summary>
        private bool playerIsInside;

        private TriggerChecker trigger;
        private scrLetterDisplayer letterDisplayer;

        private scrTextbox textbox;

        // Start is called before the first frame update
        private void Start()
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();

            if (scrCamera == null)
            {
                scrCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerCamera>();
            }


            letterDisplayer = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrLetterDisplayer>();
            textbox = GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>();

            homeFollow = scrCamera.FollowTransform;

            timer = 0;

            trigger = gameObject.AddComponent<TriggerChecker>();
        }

        // Update is called once per frame
        private void Update()
        {

            // The timed release. Disengage sets the timer to the duration, so it doesn't fire a
            // second time.
            if (duration > 0 && isOn && !letterDisplayer.isOn)
            {
                timer += Time.deltaTime;
                if (timer >= duration)
                {
                    Disengage();
                }
            }



            // An open textbox makes the player count as outside. Opening one while standing here
            // disengages the zone, and once it closes the zone engages again on the next frame the
            // player is found.
            if (trigger.foundPlayer() && textbox.isOn == false)
            {



                if (!playerIsInside)
                {


                    // Skips Engage if something else already engaged the zone through the public
                    // method.
                    if (!isOn)
                    {
                        Engage();
                    }



                    playerIsInside = true;
                }

            }
            else if (playerIsInside)
            {
                Disengage();

                playerIsInside = false;
            }
        }

        public void Engage()
        {

            isOn = true;
            // A timed zone counts its duration again from each engage.
            timer = 0;



            scrCamera.state = PlayerCamera.States.Passive;


            scrCamera.SlerpEverything(smooth / 10);



            if (blockInput)
            {
                characterController.blockMovementInput = true;
            }

            if (requestAngle)
            {
                // The angle is applied only when automatic camera control is allowed, or when this
                // zone forces control by locking, swapping the follow target or blocking input.
                if (PlayerCamera.autoCameraAllowed || locked || useNewFollowTransform || blockInput)
                {
                    scrCamera.RequestAngle(requestedAngleTransform.eulerAngles, this.smooth / 2);
                }


            }

            if (requestDistance)
            {
                scrCamera.RequestDistance(requestedDistance);
            }


            if (locked)
            {
                scrCamera.blockInput = true;
            }


            if (useNewFollowTransform)
            {
                scrCamera.FollowTransform = requestedAngleTransform;

            }


            // Lets a textbox finishing while the zone is engaged trigger ReEnage. Disengage
            // removes this listener.
            textbox.endEvent.AddListener(ReEnage);
        }

        /// <summary>
        /// Undoes what Engage set, guarded by the same flags, and returns the camera to free
        /// roaming with smoothing.
        /// </summary>
        private void Disengage()
        {
            isOn = false;
            // Setting the timer to the duration keeps the timed release from firing again until
            // Engage resets it.
            timer = duration;

            scrCamera.state = PlayerCamera.States.FreeRoam;
            scrCamera.RequestSmooth();
            scrCamera.SlerpEverything(smooth / 10);

            // Keeps the resumed free camera's pitch between 0 and 25 degrees: -10 becomes 0, and
            // 40 becomes 25.
            scrCamera._targetVerticalAngle = Mathf.Clamp(scrCamera._targetVerticalAngle, 0, 25);


            if (locked)
            {
                scrCamera.blockInput = false;
            }

            if (useNewFollowTransform)
            {
                scrCamera.FollowTransform = homeFollow;
            }


            if (blockInput)
            {
                characterController.blockMovementInput = false;
            }

            if (oneTime)
            {
                // Unity destroys the object at the end of the frame, so the listener removal below
                // still runs.
                Destroy(this.gameObject);
            }

            textbox.endEvent.RemoveListener(ReEnage);
        }

        /// <summary>
        /// Engages the zone again one second after the textbox ends, calling Engage by its name.
        /// </summary>
        private void ReEnage()
        {
            Invoke("Engage", 1);
        }
    }

    public class scrWater : MonoBehaviour
    {

        public Transform waterSurface;

        private MyCharacterController characterController;

        /// <summary>
        /// Set on entry unless the character is returning to a daisy, and cleared on exit. Update
        /// does nothing while it is false.
        /// </summary>
        private bool isCharacterInThisWater;



        /// <summary>
        /// Grows by 50 per second while the character moves fast under the surface. Emitting when
        /// it passes 5 gives a burst about every 0.1 s.
        /// </summary>
        private float particleTimer;

        // Start is called before the first frame update
        private void Start()
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();

            isCharacterInThisWater = false;
        }


        /// <summary>
        /// For props, records this water object on the prop's component and flags the prop as in
        /// water.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("CharacterController"))
            {

                // A character returning to a daisy is ignored, so it never gets flagged as in this
                // water.
                if (characterController.state != MyCharacterController.States.backToDaisy)
                {
                    isCharacterInThisWater = true;
                }
            }
            else if (other.CompareTag("Hamsterball"))
            {
                scrHamsterBallSound ball = other.GetComponent<scrHamsterBallSound>();

                if (ball != null)
                {
                    ball.waterSurface = gameObject;
                    ball.inWater = true;
                }

            }
            else if (other.CompareTag("Kickable"))
            {
                scrKickable kickable = other.GetComponent<scrKickable>();

                if (kickable != null)
                {
                    kickable.waterSurface = gameObject;
                    kickable.inWater = true;
                }
            }
            else if (other.CompareTag("Apple"))
            {
                scrApple apple = other.GetComponent<scrApple>();

                if (apple != null)
                {
                    apple.waterSurface = gameObject;
                    apple.inWater = true;
                }
            }
        }

        private void Update()
        {
            if (!isCharacterInThisWater)
            {
                return;
            }


            if (characterController.state != MyCharacterController.States.backToDaisy)
            {


                // The offset is the character's height minus the surface height. At -0.5 or lower
                // it swims; above -0.4 it leaves Swimming; between the two the state is kept, so
                // it doesn't flicker at the surface. For example, -0.45 keeps whatever state it
                // had.
                if (characterController.gameObject.transform.position.y - waterSurface.position.y <= -0.5f)
                {

                    // Only a falling or level character is switched to swimming, so one rising
                    // through the water isn't.
                    if (characterController.GetCurrentVelocity().y <= 0)
                    {
                        if (characterController.state != MyCharacterController.States.Swimming)
                        {
                            // Ungrounding and the splash happen only on the switch into Swimming,
                            // not on every frame spent swimming.
                            characterController.Motor.ForceUnground();

                            // Splashes only when the switch happens at most 2 below the surface:
                            // an offset of -1.2 splashes, -3 doesn't.
                            if (characterController.gameObject.transform.position.y - waterSurface.position.y >= -2)
                            {
                                characterController.SfxSplash();
                            }
                        }
                        characterController.state = MyCharacterController.States.Swimming;
                        characterController.waterSurface = waterSurface;
                    }

                }
                else if (characterController.gameObject.transform.position.y - waterSurface.position.y > -0.4f)
                {
                    {
                        if (characterController.state == MyCharacterController.States.Swimming)
                        {
                            characterController.state = MyCharacterController.States.Normal;
                        }
                    }
                }



                if (characterController.gameObject.transform.position.y - waterSurface.position.y <= -0.1f)
                {
                    characterController.isTouchingWater = true;
                    if (characterController.GetCurrentVelocity().magnitude > 1)
                    {


                        particleTimer += Time.deltaTime * 50;

                        if (particleTimer > 5)
                        {
                            // The burst size grows with speed: a speed of 14 gives round(1.4) + 1
                            // = 2 particles.
                            characterController.waterParticle.Emit(Mathf.RoundToInt(characterController.GetCurrentVelocity().magnitude / 10) + 1);
                            particleTimer = 0;
                        }



                    }
                }
                else
                {
                    characterController.isTouchingWater = false;
                }
            }
        }

        /// <summary>
        /// When the character leaves, it is forced out of Swimming and its water flags are cleared.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("CharacterController"))
            {
                isCharacterInThisWater = false;

                characterController.isTouchingWater = false;

                if (characterController.state == MyCharacterController.States.Swimming)
                {
                    characterController.state = MyCharacterController.States.Normal;
                }
            }
            else if (other.CompareTag("Hamsterball"))
            {
                scrHamsterBallSound ball = other.GetComponent<scrHamsterBallSound>();

                // Clears the prop's flag only if this is the water it recorded, so leaving one
                // overlapping water doesn't clear a flag set by another.
                if (ball != null && ball.waterSurface == gameObject)
                {
                    ball.inWater = false;
                }
            }
            else if (other.CompareTag("Kickable"))
            {
                scrKickable kickable = other.GetComponent<scrKickable>();

                if (kickable != null && kickable.waterSurface == gameObject)
                {
                    kickable.inWater = false;
                }
            }
            else if (other.CompareTag("Apple"))
            {
                scrApple apple = other.GetComponent<scrApple>();

                if (apple != null && apple.waterSurface == gameObject)
                {
                    apple.inWater = false;
                }
            }
        }
    }
}
