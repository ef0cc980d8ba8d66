/*
 * The first time the trigger finds the player while the target is shown, hides the target and
 * shows the particles. It also gives the optional audio a random pitch between the two limits and
 * destroys this object destroyTimer seconds later.
 */
using UnityEngine;

public class scrExplodeInParticles : MonoBehaviour
{
    public TriggerChecker trigger;
    public GameObject objectToRemove;
    public GameObject particleEffect;
    public float destroyTimer = 10;
    public AudioSource audioSource;
    public float topPitch = 1.2f;
    public float bottomPitch = .8f;

    // Start is called before the first frame update
    void Start()
    {
        objectToRemove.SetActive(true);
        particleEffect.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Because the target is hidden straight away, the activeSelf check lets this run only
        // once.
        if (objectToRemove.activeSelf && trigger.foundPlayer())
        {
            objectToRemove.SetActive(false);
            particleEffect.SetActive(true);
            Invoke("DestroySelf", destroyTimer);
            if (audioSource != null) {
                audioSource.pitch = Random.Range(bottomPitch, topPitch);
            }
        }
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }

}
