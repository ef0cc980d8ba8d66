/*
 * Fades a renderer in or out over fadeDuration seconds, following the visible flag, by writing
 * _ClipThreshold each frame.
 */
using UnityEngine;

public class scrFadeCharacter : MonoBehaviour
{
    public bool visible;
    public Renderer renderer;

    MaterialPropertyBlock alphaBlock;
    public float fadeDuration = 1;
    float fadeValue;

    // Start is called before the first frame update
    void Start()
    {
        if (renderer == null) {
            renderer = GetComponent<Renderer>();
        }
        // A property block sets the value for this renderer alone, without making material copies.
        alphaBlock = new MaterialPropertyBlock();
        if (!visible) {
            alphaBlock.SetFloat("_ClipThreshold", 1f);
            renderer.SetPropertyBlock(alphaBlock);
        }
       
    }

    // Update is called once per frame
    void Update()
    {

        if (visible)
        {
            fadeValue += Time.deltaTime / fadeDuration;
        }
        else
        {
            fadeValue -= Time.deltaTime / fadeDuration;
        }
        fadeValue = Mathf.Clamp(fadeValue, 0, 1);
        // fadeValue 1 gives a threshold of 0.53 and 0 gives 1.0. Halfway, at 0.5, it gives 0.765.
        alphaBlock.SetFloat("_ClipThreshold", ((1-fadeValue) * .47f) + .53f);
        renderer.SetPropertyBlock(alphaBlock);
    }

}
