/*
 * Makes an object hop and bounce in place when a "CharacterController"-tagged collider enters its
 * trigger, or when Hop is called. Both paths set a timer to 1, play the optional AudioSource at a
 * randomly varied pitch, give an optional Squisher a minor squish and raise onHop. Update then
 * counts the timer down and lifts the local position above the home position taken at Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class scrHopOnBump : MonoBehaviour
{
    public float hopHeight = 0.5f;
    public float hopSpeed = 1.5f;
    public float soundPitchRange = 0.2f;
    
    private float timer;
    
    Vector3 homePos;
    
    AudioSource audioSource;

    public bool hasHopped = false;

    public UnityEvent onHop = new UnityEvent();

    private bool _playSoundOnHop = true;

    private Squisher squisher;
    
    void Start(){
        audioSource = GetComponent<AudioSource>();

        // With no AudioSource, every sound step in this component is skipped.
        _playSoundOnHop = audioSource != null;
        if (_playSoundOnHop) audioSource.Stop();

        homePos = transform.localPosition;
        squisher = GetComponent<Squisher>();
    }

    private void Update() {
        if (timer > 0)
        {
            timer -= Time.deltaTime * hopSpeed;
            // The timer falls from 1 at hopSpeed per second. |sin(2πt)| makes two bounces as it
            // falls, and multiplying by the remaining timer shrinks them: at timer 0.75 the height
            // is 1 × 0.75 × hopHeight.
            transform.localPosition = homePos + new Vector3(0, Mathf.Abs(Mathf.Sin(timer * Mathf.PI * 2)) * timer * hopHeight, 0);
        }
        else
        {
            timer = 0;
        }
    }


    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("CharacterController"))
        {
            timer = 1;
            if (_playSoundOnHop){
                audioSource.pitch = Random.Range(1-soundPitchRange, 1+soundPitchRange);
                audioSource.Play();
            }

            if (squisher != null) squisher.MinorSquish();
            
            hasHopped = true;
            onHop.Invoke();

            if (!_playSoundOnHop) return;
            // Only trigger hops add to the saved frog-bump count, not calls to Hop, and only when
            // the clip has one of these two names.
            if (audioSource.clip.name == "sndFrogBump" || audioSource.clip.name == "sndVoicePepper")
            {
                scrGameSaveManager.instance.gameData.generalGameData.frogBumps++;
            }

        }
    }

    public void Hop(){
        timer = 1;

        onHop.Invoke();


        if (_playSoundOnHop){
            audioSource.pitch = Random.Range(1-soundPitchRange, 1+soundPitchRange);
            audioSource.Play();
        }

        if (squisher != null) squisher.MinorSquish();
    }
}
