/*
 * Runs the train-ride scene as a state machine: timed Niko animations, then a conversation, then
 * an end phase. The end phase can fade a title image and the music before passing nextLevel to the
 * train manager's UseTrain. The reset cue puts the sitting strip back, and the scene needs an
 * object tagged TrainManager.
 */
using System;
using System.Collections.Generic;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class scrInsideTrainManager : MonoBehaviour
{
    public enum States {
        firstAnimation,
        idle,
        textbox,
        endAnimation

    }

    public string textKey;
    public States state;
    public scrTextboxTrigger textboxTrigger;
    public scrTextbox textbox;
    private scrTrainManager trainManager;
    public float animationDuration = 10;
    public scrAnimateTextureStrip NikoAnimations;
    public scrAnimateTextureArray NikoAnimationsArray;
    public Texture txrNikoSit, txrNikoLookThroughWindow, txrNikoLookAtPhone, txrNikoListenToPhone;
    public GameObject audioOneShot;
    public List<AudioClip> sndGetPhone;
    public float timer = 0;
    public bool isTitleScreen;
    public Image titleImage;
    float titleTimer;
    public scrFadeOutMusic fadeOutMusic;
    public bool loadMapGoal;
    public int nextLevel = 2;
    [HideInInspector]
    public bool resetNiko;

    // Start is called before the first frame update
    void Start()
    {
        // This always replaces any NikoAnimationsArray set in the inspector with the component on
        // NikoAnimations.
        NikoAnimationsArray = NikoAnimations.GetComponent<scrAnimateTextureArray>();
        trainManager = GameObject.FindGameObjectWithTag("TrainManager").GetComponent<scrTrainManager>();
        NikoAnimationsArray.SetAnimationStrip(txrNikoSit.name, false);
        textboxTrigger.conversation = textKey;
        if (isTitleScreen) {
            titleImage.color = new Color(1, 1, 1, 0);
        }
        if (loadMapGoal) {
            // With loadMapGoal set, the destination comes from SystemMaster.mapSceneGoal, and
            // StateFirstAnimation does not start the conversation.
            nextLevel = SystemMaster.mapSceneGoal;
        }

    }

    private void OnEnable()
    {
       // The listener is added on enable and removed on disable, so the static event does not call
       // a disabled manager.
       scrResetNikoCue.resetNikoCueEvent.AddListener(ListenToResetNikoCue);
    }
   
    private void OnDisable()
    {
         scrResetNikoCue.resetNikoCueEvent.RemoveListener(ListenToResetNikoCue);
    }

    private void ListenToResetNikoCue(bool a)
    {   
        // Only a flag is set here; the reset runs in Update after the state handlers, so it
        // overrides any strip they chose that frame.
        resetNiko = true;
    }

    // Update is called once per frame
    void Update()
    {
        // With the default duration of 10, each 0.1 of timer is one second, so the opening
        // sequence lasts about 8 seconds.
        timer += Time.deltaTime / animationDuration;
        switch (state)
        {
            case States.firstAnimation:
                StateFirstAnimation();
                break;
            case States.textbox:
                StateTextbox();
                break;
            case States.endAnimation:
                StateEndAnimation();
                break;

        }

        if (resetNiko) {
            NikoAnimationsArray.SetAnimationStrip(txrNikoSit.name, false);
            resetNiko = false;
        }
    }

    private void StateFirstAnimation()
    {
        
        if (timer < .1f)
            NikoAnimationsArray.SetAnimationStrip(txrNikoSit.name, false);
        else if (timer < .2f)
            NikoAnimationsArray.SetAnimationStrip(txrNikoLookThroughWindow.name, false);
        else if (timer < .6f)
            NikoAnimationsArray.SetAnimationStrip(txrNikoSit.name, false);
        else if (timer < .8f)
            NikoAnimationsArray.SetAnimationStrip(txrNikoLookAtPhone.name, false);
        else if (timer < 1) {
            // On the first frame timer reaches 0.8, the listening strip is set, the state becomes
            // textbox and timer restarts.
            NikoAnimationsArray.SetAnimationStrip(txrNikoListenToPhone.name, false);


            state = States.textbox;
            timer = 0;

            if (!loadMapGoal) {
                textboxTrigger.Initiate();
            }
        }

           
    }
    private void StateTextbox()
    {
        // Ends the conversation phase only when the textbox is closed and more than 0.2 of timer
        // has passed, which is 2 seconds at the default duration.
        if (!textbox.isOn && timer >.2f) {
            timer = 0;
            state = States.endAnimation;
        }
    }
    private void StateEndAnimation()
    {
        if (isTitleScreen)
        {
            titleTimer += Time.deltaTime;
            if (titleTimer < 7)
            {
                // titleTimer is used directly as alpha: it rises over the first second and stays
                // at or above 1 until 7 seconds. It then falls from 1 to 0 by 8 seconds, when the
                // train is used.
                titleImage.color = new Color(1f, 1f, 1f, titleTimer);
            }
            else
            {
                titleImage.color = new Color(1f, 1f, 1f, 1f - (titleTimer - 7));
            }
            if (titleTimer > 8)
            {
                if (fadeOutMusic != null)
                {
                    fadeOutMusic.fade = true;
                }


                trainManager.UseTrain(nextLevel, true);
                state = States.idle;
            }
        }
        else
        {
            // timer was just reset to 0 on entering this state, so outside the title screen the
            // train is used on the first frame.
            if (timer < .3f)
            {
                if (fadeOutMusic != null)
                {
                    fadeOutMusic.fade = true;
                }

                trainManager.UseTrain(nextLevel, true);
                state = States.idle;
            }
        }
    }

    private void PlaySound(List<AudioClip> audioClips, float volume)
    {
        GameObject aos = Instantiate(audioOneShot);
        aos.transform.position = transform.position;
        aos.GetComponent<scrAudioOneShot>().setup(audioClips, volume, 1);
    }
   
}
