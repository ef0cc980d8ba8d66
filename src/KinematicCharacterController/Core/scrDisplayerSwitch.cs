/*
 * Shows a set of HUD displayers when the Hud button is pressed and hides them on a second press or
 * after Duration seconds, spawning a one-shot sound on each change. The state shared across frames
 * is isDown, the timer and mapButtonPressed, which turns a held button into one press. Start hides
 * everything at launch. Update does nothing at all while scrLevelIntroduction.isOn is true, so the
 * timer pauses then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrDisplayerSwitch : MonoBehaviour
    {

        /// <summary>
        /// True if the Hud button was held on the previous frame, so holding it toggles only once.
        /// </summary>
        bool mapButtonPressed;

        //references
        public scrCoinDisplayer coinDisplayer;  
        public scrFishDisplayer fishDisplayer;   
        public scrCassetteDisplayer cassetteDisplayer;
        public scrUIhider bugDisplayer;    
        public scrUIhider keyDisplayer;   
        public scrUIhider appleDisplayer;  
        public GameObject audioOneshot;
        public List<AudioClip> sndDown;
        /// <summary>
        /// True while the displayers are shown; cleared by a second press or the timeout.
        /// </summary>
        public bool isDown;

        scrLetterDisplayer letterDisplayer;
        CanvasGroup canvasGroup;

        /// <summary>
        /// Seconds the displayers stay up before hiding on their own.
        /// </summary>
        public float Duration = 8;    
        /// <summary>
        /// Seconds since the last show or hide; it only advances while isDown is true.
        /// </summary>
        public float timer;

        // Use this for initialization
        void Start()
        {
            letterDisplayer = GetComponent<scrLetterDisplayer>();
            canvasGroup = GetComponent<CanvasGroup>();
            SetDisplayerVisiability(false);
       
        }


        // Update is called once per frame
        void Update()
        {
            if (!scrLevelIntroduction.isOn)
            { 

                if (GameInput.GetButton("Hud", GameInputFilter.GAME))
                {
                    //on button down
                    if (!mapButtonPressed)
                    {
                        if (!isDown)
                        {
                            isDown = true;
                            SetDisplayerVisiability(true);                     
                               timer = 0;
                            GameObject obj = Instantiate(audioOneshot);
                            // A new audio object is spawned per toggle; the last argument is 1
                            // when showing and 0.8 when hiding.
                            obj.GetComponent<scrAudioOneShot>().setup(sndDown, 0.5f, 1);
                        }
                        else
                        {
                            isDown = false;
                            SetDisplayerVisiability(false);                     
                            timer = 0;
                            GameObject obj = Instantiate(audioOneshot);
                            obj.GetComponent<scrAudioOneShot>().setup(sndDown, 0.5f, 0.8f);
                        }
                    }

                    mapButtonPressed = true;



                }
                else
                {
                    // Letting go of the button re-arms the press detection.
                    mapButtonPressed = false;
                }
                
                // Runs after the button handling, so on the frame the displayers appear the timer
                // already gains that frame's deltaTime.
                if (isDown)
                {
                    timer += Time.deltaTime;
                    // Strictly greater: with Duration 8, hiding happens on the first frame the
                    // timer passes 8. The timer is not reset here; the next show sets it to 0.
                    if (timer > Duration)
                    {
                        SetDisplayerVisiability(false);                 
                        isDown = false;
                        GameObject obj = Instantiate(audioOneshot);
                        obj.GetComponent<scrAudioOneShot>().setup(sndDown, 0.6f, 0.8f);
                    }
                }

            }
        }


        /// <summary>
        /// Sets visible on all six displayer references; each must be assigned, because none is
        /// checked for null.
        /// </summary>
        void SetDisplayerVisiability(bool visable)
        {
            coinDisplayer.visible = visable;
            cassetteDisplayer.visible = visable;
            fishDisplayer.visible = visable;
            bugDisplayer.visible = visable;
            keyDisplayer.visible = visable;
            appleDisplayer.visible = visable;


        }

    }
}
