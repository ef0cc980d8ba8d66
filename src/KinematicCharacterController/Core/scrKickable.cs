/*
 * Makes a rigidbody that the player kicks by touching its trigger, with impact sounds, an optional
 * self-destruct, water floating and splashes, and snowball growth. Update launches the body away
 * from the player on every frame the trigger reports the player, and frees any kinematic body
 * stacked on top. FixedUpdate plays an impact sound sized by the change in velocity since the last
 * step, holds floating bodies at the water surface with damping and a single splash, and grows
 * snowballs while they spin. OnCollisionEnter adds a splash when the bottom is under the water
 * surface and no splash has played yet.
 */
using System.Collections.Generic;
using TMPro;
using KinematicCharacterController;
using KinematicCharacterController.Core;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrKickable : MonoBehaviour
    {

        [Header("Forces")]
        public float kickForce = 24;
        [Header("Objects")]
        private MyCharacterController characterController;
        private Rigidbody rb;
        /// <summary>
        /// Body resting on this one. It must also carry a scrKickable, because the release chain
        /// recurses through that component.
        /// </summary>
        public Rigidbody objectOntopOfMe;
        public float extraUpwardForce;

        public GameObject audioOneShot;
        [Header("Audio")]
        public float maxVolume = 1;
        public List<AudioClip> audioClips;
        public List<AudioClip> audioClipsReleaseSound;
        public TriggerChecker trigger;

        [Header("Kill timer")]
        public bool useKillTimer;
        public float killTimer = 1;
        public GameObject killEffect;

        /// <summary>
        /// Velocity from the previous physics step, compared with the current velocity to detect
        /// impacts.
        /// </summary>
        Vector3 oldVelocity;
        Vector3 homeScale;
        /// <summary>
        /// Upper limit for a snowball's uniform local scale.
        /// </summary>
        public float maxSize = 400;

        [Header("Water")]
        public bool floats;
        public Transform bottom;
        scrInstantiable splash;
        public GameObject waterSurface;
        public bool inWater;
        /// <summary>
        /// Keeps the splash to one per water entry. It is cleared when the body is out of water or
        /// at least one unit above the surface.
        /// </summary>
        bool splashed;
        public bool isSnowball;

        void Start()
        {
            characterController = MyCharacterController.instance;
            rb = GetComponent<Rigidbody>();
            splash = GameObject.FindGameObjectWithTag("instancesSplashes").GetComponent<scrInstantiable>();
            homeScale = transform.localScale;
            // Overwrites the tag at runtime, whatever was set in the editor.
            tag = "Kickable";
        }
        void Update()
        {
            if (trigger.foundPlayer())
            {
                // The release sound plays only on the first kick, while the body is still
                // kinematic.
                if (rb.isKinematic)
                {
                    if (audioClipsReleaseSound.Count > 0)
                    {
                        GameObject sfx = Instantiate(audioOneShot);
                        sfx.transform.position = transform.position;
                        sfx.GetComponent<scrAudioOneShot>().setup(audioClipsReleaseSound, maxVolume, Random.Range(0.8f, 1.2f));
                    }                             
                }
                rb.isKinematic = false;

                // Sets the velocity rather than adding to it. Example: kickForce 24,
                // extraUpwardForce 2, player directly west of the object gives velocity (24, 2,
                // 0).
                rb.velocity = (transform.position - characterController.transform.position).normalized * kickForce + new Vector3(0, extraUpwardForce, 0);
                // Torque is half the new velocity, so the spin axis follows the kick direction.
                rb.AddTorque(rb.velocity / 2);
                
                if (useKillTimer)
                    Invoke("Destroy", killTimer);

                TriggerObjectOntopOfMe();
            }
        }

        private void FixedUpdate()
        {
            // A sleeping body skips impact sounds, floating and snowball growth.
            if (rb.IsSleeping())
            {
                return;
            }

            // A velocity change above 4 between steps counts as an impact. Volume is change /
            // kickForce * maxVolume, clamped: a change of 12 with kickForce 24 and maxVolume 1
            // gives 0.5.
            if (Vector3.Distance(rb.velocity, oldVelocity) > 4)
            {
                GameObject sfx = Instantiate(audioOneShot);
                sfx.transform.position = transform.position;
                sfx.GetComponent<scrAudioOneShot>().setup(audioClips, Mathf.Clamp(Vector3.Distance(rb.velocity, oldVelocity) / kickForce * maxVolume, 0, maxVolume), Random.Range(0.5f, 1.5f));
            }
            oldVelocity = rb.velocity;

            // Floating.
            if (inWater)
            {
                // Applies only at or below the surface; the Mathf.Max then lifts the body exactly
                // to the surface height.
                if (floats && transform.position.y <= waterSurface.transform.position.y) 
                {
                    transform.position = new Vector3(transform.position.x, Mathf.Max(waterSurface.transform.position.y, transform.position.y), transform.position.z);
                    // Slow down.
                    rb.velocity = rb.velocity * 0.9f;
                    rb.angularVelocity = rb.angularVelocity * 0.9f;

                    // Force transform synch for buggy frame culling in unity.
                    scrCullingManager.NumberOfRigidBodyTransformsNeedToBeSynced++;

                    if (!splashed)
                    {
                        GameObject splashObject = splash.Instantiate();
                        splashObject.transform.position = new Vector3(transform.position.x, waterSurface.transform.position.y, transform.position.z);
                        // Splash strength is the damped speed relative to kickForce.
                        splashObject.GetComponent<scrSplashAnimator>().intencity = rb.velocity.magnitude / kickForce;
                        splashObject.GetComponent<scrSplashAnimator>().Activate();
                        splashed = true;
                    }
                    
                }
            }
            else
            {
                splashed = false;
            }



            // Re-arms the splash once the body is at least one unit above the surface, so falling
            // back in splashes again.
            if (waterSurface != null && transform.position.y >= waterSurface.transform.position.y + 1)
            {
                splashed = false;
            }
            


            // Snowballs
            if (isSnowball)
            {
                if (rb.angularVelocity.magnitude > 1)
                {
                    // Inside FixedUpdate, Time.deltaTime returns the fixed step, so growth is 5
                    // units per second on each axis while angular speed exceeds 1. The scale is
                    // then made uniform from x and clamped to maxSize.
                    transform.localScale += new Vector3(5, 5, 5) * Time.deltaTime;
                    float size = Mathf.Clamp(transform.localScale.x, 0, maxSize);
                    transform.localScale = new Vector3(size, size, size);
                }
            }
        }

        void TriggerObjectOntopOfMe()
        {
            if (objectOntopOfMe != null)
            {
                // Recurses up the stack first, then makes this upper body non-kinematic.
                objectOntopOfMe.GetComponent<scrKickable>().TriggerObjectOntopOfMe();
                objectOntopOfMe.isKinematic = false;
            }
        }

        private void Destroy()
        {
            // Reached through Invoke after killTimer. Spawns killEffect at the current position,
            // then destroys the whole GameObject.
            Instantiate(killEffect).transform.position = transform.position;
            Destroy(gameObject);
        }

        private void OnCollisionEnter(Collision collision)
        {
            // bottom must be assigned whenever waterSurface is set.
            if (waterSurface != null && bottom.position.y < waterSurface.transform.position.y && inWater && !splashed)
            {
                GameObject splashObject = splash.Instantiate();
                splashObject.transform.position = new Vector3(transform.position.x, waterSurface.transform.position.y, transform.position.z);
                splashObject.GetComponent<scrSplashAnimator>().Activate();
                splashed = true;
            }
        }
    }
}
