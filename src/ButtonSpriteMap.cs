/*
 * Looks up a sprite for an input control path in an asset-edited list, building a dictionary
 * lazily on first use and falling back to the entry keyed "default".
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SpriteMap", menuName = "UI/Create button sprite map", order = 1)]
public class ButtonSpriteMap : ScriptableObject
{
    public SpriteMapping[] SpriteMappings;

    // Internal
    Dictionary<string, Sprite> Map;

    public Sprite GetBinding(string controlPath, out bool isDefault)
    {
        Sprite s;
        // The map is built once, so later changes to SpriteMappings are not seen, and duplicate
        // control paths keep the last entry.
        if (Map == null)
        {
            Map = new Dictionary<string, Sprite>();
            foreach (var mapping in SpriteMappings)
            {
                Map[mapping.controlPath] = mapping.sprite;
            }
        }
        if (Map.TryGetValue(controlPath, out s))
        {
            isDefault = false;
            return s;
        }
        // isDefault is true only when this fallback is used; with no match and no "default" entry
        // the result is null.
        if (Map.TryGetValue("default", out s))
        {
            isDefault = true;
            return s;
        }

        isDefault = false;
        return null;
    }
}
