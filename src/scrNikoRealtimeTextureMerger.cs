/*
 * On Start, disables every SpriteRenderer that FindObjectsOfType returns in the scene.
 */
using UnityEngine;

public class scrNikoRealtimeTextureMerger : MonoBehaviour
{
    private void Start()
    {
        foreach (SpriteRenderer sr in GameObject.FindObjectsOfType<SpriteRenderer>())
        {
            sr.enabled = false;
        }
    }
}
