using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The icon above an NPC. It shows one of its sprites, picked by name, and pops in again each time
/// it is reanimated.
/// </summary>
public class scrNPCIcon : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();

    /// <summary>
    /// Seconds that the pop-in takes.
    /// </summary>
    public float popDuration = 0.3f;

    private string currentSprite = "";
    private Vector3 homeScale;
    private float popTimer = 1;

    void Awake()
    {
        homeScale = transform.localScale;
    }

    void Update()
    {
        if (popTimer < 1)
        {
            popTimer = Mathf.Min(1, popTimer + Time.deltaTime / popDuration);
            transform.localScale = homeScale * Mathf.SmoothStep(0, 1, popTimer);
        }
    }

    /// <summary>
    /// Starts the pop-in from nothing.
    /// </summary>
    public void Reanimate()
    {
        popTimer = 0;
        transform.localScale = Vector3.zero;
    }

    public string GetSprite()
    {
        return currentSprite;
    }

    public void SetSprite(string spriteName)
    {
        currentSprite = spriteName;
        GetComponent<SpriteRenderer>().sprite = sprites.Find(sprite => sprite.name == spriteName);
    }
}
