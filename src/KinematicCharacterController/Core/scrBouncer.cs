/*
 * Launches the player upward while a trigger reports them inside, and sends a "hamsterball"
 * rigidbody upward when it touches this object. Each frame Update polls myTrigger, and the
 * vertical velocity request repeats on every frame the player is detected. canPlaySound acts as a
 * latch, so the sound, optional spin, dust burst, flip and onBounce fire once per visit. The latch
 * resets only on a frame where the trigger reports no player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace KinematicCharacterController.Core {
public class scrBouncer : MonoBehaviour
{
    public bool spinsObject;
    public float force = 5;
    public GameObject objectToAnimate;
    public TriggerChecker myTrigger;
    bool canPlaySound = true;
    MyCharacterController characterController;
    public GameObject audioOneShot;
    public GameObject audioOneShot2D;
    public List<AudioClip> audioClips;
    public float soundPitchRandomness = 0.50f;

    public UnityEvent onBounce;
    // Start is called before the first frame update
    void Start()
    {
        // Looked up by tag once, and Update uses it every frame, so an object tagged
        // "CharacterController" carrying MyCharacterController must exist when Start runs.
        characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (myTrigger.foundPlayer())
        {
            // The motor is ungrounded before the upward velocity is requested, every frame the
            // player is detected.
            characterController.Motor.ForceUnground();
            characterController.requestNewVerticalVelocity(force);

            if (canPlaySound)
            {
                
                GameObject o;
                o = Instantiate(audioOneShot);
                o.transform.position = transform.position;
                // Pitch falls between 1 - soundPitchRandomness and 1 + soundPitchRandomness; with
                // the default of 0.5 that is 0.5 to 1.5.
                o.GetComponent<scrAudioOneShot>().setup(audioClips, 0.6f, Random.Range(1f-soundPitchRandomness, 1f+soundPitchRandomness));
                canPlaySound = false;

                if (spinsObject)
                {
                    StartCoroutine("Spin");
                }

                characterController.dustParticleMid.Emit(16);
                // When the player is already diving, the dive is not re-enabled and no flip plays.
                if (characterController.state != MyCharacterController.States.Diving)
                {
                    characterController.AllowDive();
                    characterController.playerAnimationManager.DoFlip(1,3,true);
                }
                onBounce.Invoke();
            }
            
        }
        else
        {
            canPlaySound = true;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name=="hamsterball")
        {
            GameObject o;
            o = Instantiate(audioOneShot2D);
            o.transform.position = transform.position;
            o.GetComponent<scrAudioOneShot>().setup(audioClips, 0.5f, Random.Range(0.5f, 1.5f));
            // Only the vertical component is replaced: x and z keep the ball's current velocity,
            // and y becomes the y of transform.up scaled by force. For example, force 5 with up
            // (0, 0.8, 0.6) gives y = 4.
            other.GetComponent<Rigidbody>().velocity = new Vector3(other.GetComponent<Rigidbody>().velocity.x, (transform.up*force).y, other.GetComponent<Rigidbody>().velocity.z);
        }
    }

    IEnumerator Spin()
    {
        float spinSpeed = 10;
        // Each frame the step shrinks by a factor of 1.05, starting at 10 degrees, so it passes
        // 0.01 after about 142 frames and the total turn approaches 210 degrees (10 * 1.05 /
        // 0.05).
        while (spinSpeed > 0.01f)
        {
            objectToAnimate.transform.localEulerAngles += new Vector3(0, spinSpeed, 0);
            spinSpeed = spinSpeed / 1.05f;
            yield return 0;
        }
    }
}
}
