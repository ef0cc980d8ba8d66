/*
 * Swaps the global fog while the character controller is inside this trigger. Entering applies
 * colorInside with a fixed range of -70 to 70, and leaving restores the colour and distances
 * captured at Start.
 */
using UnityEngine;

public class scrFogColorSetter : MonoBehaviour
{
    public Color colorInside = Color.black;
    private Color colorOutside;
    private float startDistanceOutside;
    private float endDistanceOutside;
    // Start is called before the first frame update
    void Start()
    {
        // The outside values are read only once, so any fog change made elsewhere after Start is
        // overwritten on exit.
        colorOutside = RenderSettings.fogColor;
        startDistanceOutside = RenderSettings.fogStartDistance;
        endDistanceOutside = RenderSettings.fogEndDistance;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("CharacterController"))
        {
            RenderSettings.fogColor = colorInside;
            RenderSettings.fogStartDistance = -70;
            RenderSettings.fogEndDistance = 70;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("CharacterController"))
        {
            RenderSettings.fogColor = colorOutside;
            RenderSettings.fogStartDistance = startDistanceOutside;
            RenderSettings.fogEndDistance = endDistanceOutside;
        }
    }
}
