using UnityEngine;
using UnityEngine.SceneManagement;

public class scrFadeOutMusic : MonoBehaviour
{

    AudioSource audioSource;
    public bool fade;
    public float fadeSpeed = .2f;
    // Start is called before the first frame update
    void Start()
    {
        // The object survives scene loads, so the fade carries on across the level change.
        DontDestroyOnLoad(gameObject);
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
       
        if (fade)
        {
            // A fadeSpeed of 0.2 takes full volume to silence in 5 s.
            audioSource.volume -= fadeSpeed * Time.deltaTime;
        }

        if (scrTrailerTools.trailerModeOn) {
            audioSource.volume = 0;
        }
    }

}
