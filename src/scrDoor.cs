/*
 * Swings the door between its start rotation and that rotation plus angleOffset while the trigger
 * finds the player. A 0 to 1 timer is shaped by the animation curve, and the door plays a squeak
 * as it opens and a close sound as it shuts.
 */
using UnityEngine;

public class scrDoor : MonoBehaviour
{
    public TriggerChecker trigger;
    public float duration = .2f;
    public Vector3 angleOffset;
    private Vector3 homeAngle;
    public AnimationCurve animationCurve;
    private float timer;



    [Header("Audio")]
    public AudioClip sndClose;
    public AudioClip sndSqueek;
    public AudioSource audioSource;
    public float sndCloseAmp = .5f;
    public float sndSqueekAmp = .5f;

    private bool canPlayClose;
    private bool canPlaySqueek;



    // Start is called before the first frame update
    void Start()
    {
        homeAngle = transform.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        if (trigger.foundPlayer())
        {
            timer += Time.deltaTime / duration;
        }
        else
        {
            timer -= Time.deltaTime / duration;
        }

        timer = Mathf.Clamp(timer, 0, 1);

        transform.eulerAngles = (homeAngle + angleOffset * animationCurve.Evaluate(timer));

        // Each sound is armed on one side of a threshold and fired past another. The close sound
        // arms above 0.5 and plays below 0.1, and the squeak arms below 0.1 and plays above 0.2,
        // so each sound plays once per swing.
        if (timer > .5) {
            canPlayClose = true;
        }
        if (timer < .1)
        {
            canPlaySqueek = true;
        }

        if (timer < .1f && canPlayClose)
        {
            audioSource.clip = sndClose;
            audioSource.volume = sndCloseAmp;
            canPlayClose = false;
            audioSource.Play();
            Debug.Log("close sound played");
        }
        if (timer > .2f && canPlaySqueek)
        {
            audioSource.clip = sndSqueek;
            audioSource.volume = sndSqueekAmp;
            canPlaySqueek = false;
            audioSource.Play();

        }



    }
}
