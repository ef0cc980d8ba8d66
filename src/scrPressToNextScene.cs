/*
 * Waits for the Action button, then over one second fades in a white image and lowers the audio
 * volume before loading the named scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class scrPressToNextScene : MonoBehaviour
{
    public string scene;
    public Image fadeImage;
    public AudioSource audio;
    private float timer;
    private bool fading;
    void Start()
    {
        fadeImage.color = new Color(1,1,1,0);
    }
    // Update is called once per frame
    void Update()
    {
        if (GameInput.GetButtonDown("Action", GameInputFilter.GAME))
        {
            fading = true;
        }

        if(fading)
        {
            timer += Time.deltaTime;
            audio.volume -= Time.deltaTime;
            fadeImage.color = new Color(1,1,1,timer);
        }

        // The timer only grows while fading, so the scene loads about one second after the press.
        if(timer > 1)
            SceneManager.LoadScene(scene);
    }
}
