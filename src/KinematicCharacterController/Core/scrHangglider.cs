/*
 * Flies a hang glider that carries the player. Touching the trigger while the cooldown is over
 * starts a flight. Each frame the player is then pinned to the glider, hidden and kept from
 * moving, while vertical input pushes the glider forward, horizontal input turns it and Dive
 * pushes it down. When the crash trigger reports contact, the glider explodes, the player is
 * released with an upward velocity, and the glider returns to its starting pose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace KinematicCharacterController.Core {
    public class scrHangglider : MonoBehaviour
    {
        public float initualForce = 5f;
        public float forceMagnitude = 2f;
        public float torqueMagnitude = 10f;
        public float downForce = 1f;
        public float upForce = 0.5f;
        public float gravity = 0.01f;
        public float drag = 0.01f;
        public float angularDrag = 0.1f;
        public float zWobble = 2;
        public float xWobble = 1;
        public float cameraVertical = 50f;
        public float jumpWhenCrash = 10f;
        public float audioMaxVolume = 0.5f;
        public List<GameObject> turnOnDuringFlight = new List<GameObject>();
        /// <summary>
        /// Cooldown set on start and on crash; the crash check waits until it is at most 0.1, so
        /// the first 1.9 s of a flight cannot crash.
        /// </summary>
        private float noTriggerTimerDuration = 2f;
        public bool isOn;
        public GameObject NikoImage;
        public GameObject rope;
        private Vector3 force;
        private Vector3 torque;
        public TriggerChecker trigger;
        public scrHanggliderTrigger triggerHangglider;
        public GameObject visuals;
        public GameObject explosion;
        private MyCharacterController characterController;
        private PlayerCamera camera;
        /// <summary>
        /// Starting pose, saved in Start and restored after a crash.
        /// </summary>
        private Vector3 homePos;
        private Vector3 homeAng;
        private float noTriggerTimer;
        
        private AudioSource audioSource;

        private void Start()
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerCamera>();

            audioSource = GetComponent<AudioSource>();

            homePos = transform.position;
            homeAng = transform.localEulerAngles;

            // Drag is stored as a divisor: 0.01 becomes 1.01, so each 60th of a second the force
            // loses about 1%.
            drag += 1;
            angularDrag += 1;

            // A flight starts at initualForce along world -Z; the same value is set again on each
            // start.
            force = new Vector3(0f, 0f, -initualForce);
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            // Shows the player figure on the glider while flying and the rope while idle.
            NikoImage.SetActive(isOn);
            rope.SetActive(!isOn);

            // While the cooldown runs the trigger is ignored, so the player is not picked up again
            // right after a crash.
            if (noTriggerTimer > 0)
            {
                noTriggerTimer -= deltaTime;
            }
            else if (trigger.foundPlayer() && noTriggerTimer <= 0)
            {
                // The start-up steps run only on the first frame of a flight.
                if (!isOn)
                {
                    TurnOnObjects(true);
                    force = new Vector3(0f, 0f, -initualForce);
                    noTriggerTimer = noTriggerTimerDuration;
                    audioSource.Play();
                }
                isOn = true;
            }

            if (isOn)
            {
                // Repeated every frame so the player stays frozen, hidden and at the glider's
                // position while riding.
                characterController.blockMovementInput = true;
                characterController.state = MyCharacterController.States.Normal;
                characterController.requestNewVelocity(new Vector3(0f, 0f, 0f));
                characterController.Motor.ForceUnground();
                characterController.requestNewPosition(transform.position);
                characterController.transform.position = transform.position;
                characterController.playerAnimationManager.meshRenderer.enabled = false;
                camera.blockInput = true;


                // Scaling by deltaTime * 60 turns per-60th values into per-frame ones: at 60 fps
                // the factor is 1, at 30 fps it is 2.
                force += transform.forward * Input.GetAxis("Vertical") * forceMagnitude * deltaTime * 60;
                // Only yaw torque is built, so input turns the glider around its vertical axis.
                torque += new Vector3(0f, Input.GetAxis("Horizontal") * torqueMagnitude, 0f) * deltaTime * 60;
                camera.RequestAngle(new Vector3(cameraVertical, transform.eulerAngles.y, transform.eulerAngles.z), 5f);

                if (Input.GetButton("Dive"))
                {
                    force += new Vector3(0f, -downForce, 0f) * deltaTime * 60;
                }

                // Drag, input and gravity are given per 60th of a second and scaled by deltaTime,
                // so the flight does not depend on frame rate.
                force /= Mathf.Pow(drag, deltaTime * 60);
                torque /= Mathf.Pow(angularDrag, deltaTime * 60);

                // Rotation and position integrate torque and force over deltaTime, and gravity
                // lowers the glider by its value per 60th of a second.
                transform.eulerAngles += torque * deltaTime;
                transform.position += force * deltaTime;
                transform.position += new Vector3(0f, -gravity, 0f) * deltaTime * 60;

                // Visual tilt: pitch grows with speed times xWobble and roll follows yaw torque
                // times zWobble, so a speed of 5 with xWobble 1 tilts 5 degrees.
                visuals.transform.localEulerAngles = new Vector3(force.magnitude * xWobble, 0f, -torque.y * zWobble);

                if (!triggerHangglider.isEmpty() && noTriggerTimer <= 0.1f) //Crash
                {
                    // The cooldown is set again so the player just thrown off does not restart a
                    // flight at once.
                    noTriggerTimer = noTriggerTimerDuration;
                    TurnOnObjects(false);

                    GameObject explode = Instantiate(explosion);
                    explode.transform.position = transform.position;

                    characterController.blockMovementInput = false;
                    characterController.state = MyCharacterController.States.Normal;
                    characterController.Motor.ForceUnground();
                    characterController.requestNewVelocity(Vector3.up * jumpWhenCrash);
                    characterController.playerAnimationManager.meshRenderer.enabled = true;
                    camera.blockInput = false;
       
                    // The glider goes back home with zero force and torque.
                    transform.position = homePos;
                    transform.localEulerAngles = homeAng;
                    force = new Vector3(0f, 0f, 0f);
                    torque = new Vector3(0f, 0f, 0f);
                    isOn = false;
                }
            }

        }

        private void TurnOnObjects(bool on)
        {
            // Sets every listed object to the given active state.
            for (int i = 0; i < turnOnDuringFlight.Count; i++)
            {
                turnOnDuringFlight[i].SetActive(on);
            }
        }
    }
}
