/*
 * Drives a ball's sounds and water effects from its Rigidbody. Each frame the rolling loop's
 * volume follows linear speed and its pitch follows angular speed; while a particle marker is
 * below the water surface and inWater is set, a second water loop plays and particles are emitted
 * in step with distance travelled, otherwise that loop fades out. Collisions and the public Sound
 * methods spawn one-shot audio objects from the same prefab and share one capped list of live
 * sounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrHamsterBallSound : MonoBehaviour {

    public GameObject splash;

    public GameObject audioOneShot;

    public List<AudioClip> audioClipsBoing;

    public List<AudioClip> audioClipsJump;

    public List<AudioClip> audioClipsShoot;

    public List<GameObject> audioShots;

    public GameObject waterSurface;

    public AudioSource audioSourceWater;

    public ParticleSystem waterParticle;
    float waterParticleTimer;

    AudioSource audioSource;

    Rigidbody rb;

    /// <summary>
    /// Public flag that this script reads but never sets.
    /// </summary>
    public bool inWater;


    // Start is called before the first frame update
    void Start() {
        audioSource = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update() {
        if (gameObject.activeSelf) {
            // Example: speed 20 gives volume 0.25, and speeds of 28 and up reach the 0.35 cap;
            // angular speed 5 gives pitch 0.5.
            audioSource.volume = Mathf.Clamp(rb.velocity.magnitude / 80f, 0f, 0.35f);
            audioSource.pitch = Mathf.Clamp(rb.angularVelocity.magnitude / 10f, 0.2f, 2.2f);

            // The water particle's height serves as the probe for being under the surface.
            if(waterParticle.transform.position.y < waterSurface.transform.position.y && inWater) {

                audioSourceWater.volume = Mathf.Clamp(rb.velocity.magnitude / 70f, 0f, 0.6f);
                audioSourceWater.pitch = Mathf.Clamp(rb.angularVelocity.magnitude / 15f, 0.2f, 2.2f);

                // Accumulates 30 times speed times time, so one particle is emitted about every
                // 5/30, roughly 0.17, units travelled, and never more than one per frame.
                waterParticleTimer += Time.deltaTime * 30f * rb.velocity.magnitude;
                if (waterParticleTimer > 5){
                    waterParticle.Emit(1);
                    waterParticleTimer = 0;
                }
            } else {
                // Fades at 4 volume per second, so the 0.6 maximum reaches zero in 0.15 seconds.
                audioSourceWater.volume -= (Time.deltaTime * 4f);
                audioSourceWater.volume = Mathf.Max(audioSourceWater.volume, 0f);
            }
        }
    }

    void OnDisable() {
        // Fetched again in case Start has not run before the object is disabled.
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = 0f;
        audioSourceWater.volume = 0f;
    }

    void OnCollisionEnter(Collision collision) {

        // Destroyed one-shots compare equal to null in Unity, so pruning leaves only live sounds;
        // this script adds none past 9.
        audioShots.RemoveAll(x => x == null);

        if (audioShots.Count < 9) {
            GameObject audioShot = Instantiate(audioOneShot);
            audioShot.transform.position = transform.position;
            // Volume is 0.1 plus impact speed over 120, capped at 0.4: impact 24 gives 0.3, and 48
            // or more gives the 0.5 maximum.
            audioShot.GetComponent<scrAudioOneShot>().setup(audioClipsBoing, 0.1f+Mathf.Clamp(collision.relativeVelocity.magnitude / 120f, 0f, 0.4f), Random.Range(0.7f, 1.1f));
            audioShots.Add(audioShot);

            if (waterParticle.transform.position.y < waterSurface.transform.position.y) {
                // A splash needs impact speed above 24; it is placed on the water surface below
                // the ball.
                if ((collision.relativeVelocity.magnitude / 120f) > 0.2f) {
                    if (inWater) {
                        Instantiate(splash).transform.position = new Vector3(transform.position.x, waterSurface.transform.position.y, transform.position.z);
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Same capped spawn as for collisions but with a volume chosen by the caller; SoundJump and
    /// SoundShoot differ only in their clip lists.
    /// </summary>
    public void SoundBoing(float volume) {
        audioShots.RemoveAll(x => x == null);

        if (audioShots.Count < 9) {
            GameObject audioShot = Instantiate(audioOneShot);
            audioShot.transform.position = transform.position;
            audioShot.GetComponent<scrAudioOneShot>().setup(audioClipsBoing, volume, Random.Range(0.7f, 1.1f));
            audioShots.Add(audioShot);
        }

    }

    public void SoundJump(float volume) {
        audioShots.RemoveAll(x => x == null);

        if (audioShots.Count < 9) {
            GameObject audioShot = Instantiate(audioOneShot);
            audioShot.transform.position = transform.position;
            audioShot.GetComponent<scrAudioOneShot>().setup(audioClipsJump, volume, Random.Range(0.7f, 1.1f));
            audioShots.Add(audioShot);
        }

    }

    public void SoundShoot(float volume) {
        audioShots.RemoveAll(x => x == null);

        if (audioShots.Count < 9) {
            GameObject audioShot = Instantiate(audioOneShot);
            audioShot.transform.position = transform.position;
            audioShot.GetComponent<scrAudioOneShot>().setup(audioClipsShoot, volume, Random.Range(0.7f, 1.1f));
            audioShots.Add(audioShot);
        }

    }
}
