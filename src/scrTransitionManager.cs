/*
 * Runs a screen transition as a state machine driven from Update. A circle scales up along the
 * curve to cover the screen, the screen stays covered until SwitchState is called with releaving,
 * and then a hole scales up to reveal it. SwitchState sets a flag so that each state's handler
 * does its one-time setup on its first frame. The audio mixer is silenced and restored around the
 * transition when muteAudio is set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class scrTransitionManager : MonoBehaviour
{
    /// <summary>
    /// True on the first frame of a state; it starts true so the initial state runs its setup.
    /// </summary>
    private bool stateStart = true;
    /// <summary>
    /// The timer rises at 1.5 per second, so obscuring and revealing each take about 0.67 seconds.
    /// </summary>
    private float transitionSpeed = 1.5f;

    public static scrTransitionManager instance;

    public Color transitionColorStandard;
    /// <summary>
    /// Static, so the chosen color is shared by every manager; Start resets it to the standard
    /// color.
    /// </summary>
    public static Color transitionColor;

    public UnityEvent screenObscured;

    public UnityEvent screenRevealed;

    public enum States
    {
        idle, obscuring, obscured, releaving
    }

    public States state;
    public bool muteAudio = true;

    // Start is called before the first frame update
    void Start()
    {
        // Only the first manager to start claims the static instance; Update reclaims it whenever
        // it becomes null.
        if (instance == null)
            instance = this;

        transitionColor = transitionColorStandard;

        ColorImages();

        circle.SetActive(false);
        hole.SetActive(false);

        hole.transform.localScale = new Vector3(0, 0, 0);
        circle.transform.localScale = new Vector3(0, 0, 0);

        mixerMaster = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrAudioMixerMaster>();
    }

    // Update is called once per frame
    void Update()
    {
        if(instance == null)
        {
            instance = this;
        }

        switch(state)
        {
            case States.idle:
                Idle();
                break;
            case States.obscuring:
                Obscuring();
                break;
            case States.obscured:
                Obscured();
                break;
            case States.releaving:
                Revealing();
                break;
        }
    }
    public AnimationCurve animationCurve;
    public GameObject circle;
    public GameObject hole;
    public List<Image> transitionImages;
    private float transitionTimer = 0;

    private scrAudioMixerMaster mixerMaster;
    void Idle()
    {
        if(stateStart)
        {
            circle.SetActive(false);
            hole.SetActive(false);
            hole.transform.localScale = new Vector3(0, 0, 0);
            circle.transform.localScale = new Vector3(0, 0, 0);
            transitionTimer = 0;
            stateStart = false;
        }
    }

    void Obscuring()
    {
        if(stateStart)
        {
            ColorImages();
            circle.SetActive(true);
            hole.SetActive(false);
            hole.transform.localScale = new Vector3(0, 0, 0);
            circle.transform.localScale = new Vector3(0, 0, 0);
            transitionTimer = 0;
            if(muteAudio)
                mixerMaster.ChangeState(scrAudioMixerMaster.States.silence);
            stateStart = false;
        }

        transitionTimer += Time.deltaTime * transitionSpeed;
        float curveMul = animationCurve.Evaluate(transitionTimer);
        circle.transform.localScale = new Vector3(curveMul, curveMul, curveMul);
        if(transitionTimer >= 1)
        {
            // The state switches before the event fires, so a listener that calls SwitchState
            // overrides the obscured state.
            SwitchState(States.obscured);
            screenObscured.Invoke();
        }
    }

    void Obscured()
    {
        if(stateStart)
        {
            circle.SetActive(true);
            hole.SetActive(true);
            hole.transform.localScale = new Vector3(1, 1, 1);
            circle.transform.localScale = new Vector3(1, 1, 1);
            transitionTimer = 0;
            stateStart = false;
        }
    }

    void Revealing()
    {
        if(stateStart)
        {
            circle.SetActive(false);
            hole.SetActive(true);
            hole.transform.localScale = new Vector3(1, 1, 1);
            circle.transform.localScale = new Vector3(0, 0, 0);
            transitionTimer = 0;
            if(muteAudio)
                mixerMaster.ChangeState(scrAudioMixerMaster.States.normal);
            stateStart = false;
        }

        transitionTimer += Time.deltaTime * transitionSpeed;
        // The hole scale runs from 1 up to 281 as the curve goes from 0 to 1; for example, a curve
        // value of 0.5 gives a scale of 141.
        float curveMul = 1 + animationCurve.Evaluate(transitionTimer) * 280;
        hole.transform.localScale = new Vector3(curveMul, curveMul, curveMul);
        if(transitionTimer >= 1)
        {
            SwitchState(States.idle);
            muteAudio = true;
            // Fired last, so a listener may start the next transition or keep its audio playing.
            screenRevealed.Invoke();
        }
    }

    public void SwitchState(States newState)
    {
        state = newState;
        stateStart = true;
    }

    public void ColorImages()
    {
        // Pure black counts as unset and falls back to the standard color, so black itself cannot
        // be used as a transition color.
        if(transitionColor.r == 0 && transitionColor.g == 0 && transitionColor.b == 0)
        {
            transitionColor = transitionColorStandard;
        }

        // Alpha is forced to 1, so the images cover fully whatever alpha the chosen color has.
        transitionColor = new Color(transitionColor.r, transitionColor.g, transitionColor.b, 1);

        for(int i = 0; i < transitionImages.Count; i++)
        {
            transitionImages[i].color = transitionColor;
        }
    }
}
