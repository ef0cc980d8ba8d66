using UnityEngine;

/// <summary>
/// A collectable letter. The key is both the flag saved when the letter is picked up and the
/// localization key of its text.
/// </summary>
[CreateAssetMenu(fileName = "letNew", menuName = "Collectable/Letter")]
public class Letter : ScriptableObject
{
    public string key;

    public Sprite paperSprite;
    public Sprite photoSprite;

    public bool hasCassetteGift;

    public string GetKey()
    {
        return key;
    }
}
