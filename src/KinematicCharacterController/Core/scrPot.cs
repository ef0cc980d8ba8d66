/*
 * Models one flower pot with a colour state. When a collider tagged flowerPlanter enters while the
 * pot is empty, the pot takes the planter's colour. It then swaps the flower's texture strip and
 * particle material, emits a burst and replays a short grow animation. It also marks the planter
 * as planted, and for a planter that is not an echo, it tells the planter's seed to drop.
 */
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrPot : MonoBehaviour
    {
        /// <summary>
        /// empty means nothing is planted. scrFlowerPuzzle treats every other state as filled, and
        /// white is the finished look.
        /// </summary>
        public enum States
        {
            empty,
            red,
            blue,
            yellow,
            white
        }

        public States state;

        public Renderer rndFlower;
        public GameObject objFlower;
        public int particleAmount = 5;
        public ParticleSystem particles;
        public ParticleSystemRenderer rndParticles;

        public Material mtrRed;
        public Material mtrBlue;
        public Material mtrYellow;
        public Material mtrWhite;
        public Material mtrEmpty;

        public Material mtrPRed;
        public Material mtrPBlue;
        public Material mtrPYellow;
        public Material mtrPWhite;
        public Material mtrPEmpty;

        /// <summary>
        /// Progress of the grow animation. It rises at twice real time, so a replay lasts about
        /// half a second. Because it starts at 0, the flower also grows when the pot first runs.
        /// </summary>
        float flowerAnimation;
        Vector3 flowerHomeScale;

        public AnimationCurve animationCurve;

        scrAnimateTextureArray _animateTextureArray;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            flowerHomeScale = rndFlower.transform.localScale;
        }

        void OnEnable()
        {
            // Fetched in OnEnable, which runs before Start, so ChangeState and SetToDoneNoAnim
            // need the pot to have been enabled at least once.
            _animateTextureArray = GetComponentInChildren<scrAnimateTextureArray>();
        }
        // Update is called once per frame
        void Update()
        {
            if (flowerAnimation < 1)
            {
                flowerAnimation += Time.deltaTime * 2f;
                
                // The scale is the home scale times the curve value; at progress 0.5 it is
                // flowerHomeScale times curve(0.5). The last step can evaluate slightly past 1.
                objFlower.transform.localScale = flowerHomeScale * animationCurve.Evaluate(flowerAnimation);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            try
            {
                if (other.CompareTag("flowerPlanter"))
                {
                    scrFlowerPlanter tempPlanter = other.gameObject.GetComponent<scrFlowerPlanter>();
                    // Only an empty pot accepts a planter. A filled pot ignores further planters
                    // until the shovel empties it.
                    if (state == States.empty)
                    {
                        ChangeState(tempPlanter.state);
                        // The planter's colour scripts react to gotPlanted by spawning echoes or
                        // further planters.
                        tempPlanter.gotPlanted = true;

                        if (!tempPlanter.isEcho)
                        {
                            tempPlanter.mySeed.OnPotHit();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception raised inside is logged here, so a bad planter does not stop the
                // trigger.
                Debug.Log(ex);
            }
        }

        /// <summary>
        /// Jumps straight to white for a restored save. It sets the texture strip, particle
        /// material and state, but emits no particles, does not restart the grow animation and
        /// leaves the flower renderer's enabled flag unchanged.
        /// </summary>
        public void SetToDoneNoAnim()
        {
            _animateTextureArray.SetAnimationStrip("txrTulipsWhite", false);
            rndParticles.sharedMaterial = mtrPWhite;
            state = States.white;
        }

        public void ChangeState(States newState)
        {
            switch (newState)
            {
                // Emptying hides the flower without restarting the grow animation. Every other
                // colour shows the flower and restarts the animation from 0.
                case States.empty:
                    rndFlower.enabled = false;
                    rndParticles.sharedMaterial = mtrPEmpty;
                    particles.Emit(particleAmount);
                    state = States.empty;
                    break;
                case States.red:
                    rndFlower.enabled = true;
                    _animateTextureArray.SetAnimationStrip("txrTulipsRed", false);
                    rndParticles.sharedMaterial = mtrPRed;
                    particles.Emit(particleAmount);
                    flowerAnimation = 0;
                    state = States.red;
                    break;
                case States.blue:
                    rndFlower.enabled = true;
                    _animateTextureArray.SetAnimationStrip("txrTulipsBlue", false);
                    rndParticles.sharedMaterial = mtrPBlue;
                    particles.Emit(particleAmount);
                    flowerAnimation = 0;
                    state = States.blue;
                    break;
                case States.yellow:
                    rndFlower.enabled = true;
                    _animateTextureArray.SetAnimationStrip("txrTulipsYellow", false);
                    rndParticles.sharedMaterial = mtrPYellow;
                    particles.Emit(particleAmount);
                    flowerAnimation = 0;
                    state = States.yellow;
                    break;
                case States.white:
                    rndFlower.enabled = true;
                    _animateTextureArray.SetAnimationStrip("txrTulipsWhite", false);
                    rndParticles.sharedMaterial = mtrPWhite;
                    particles.Emit(particleAmount);
                    flowerAnimation = 0;
                    state = States.white;
                    break;
            }
        }
    }
}
