/*
 * Asset that maps animation names to begin and end frame indices in a texture array through a
 * dictionary built on first need. Lookups by name or by list position return null when no entry
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Sprite Bank", menuName = "[Here Comes Niko Sprites]/Bank", order = 1)]
public class SpriteBank : ScriptableObject
{
    [SerializeField]
    public Texture2DArray Texture;
    [SerializeField]
    public int Width = 512;
    [SerializeField]
    public int Height = 512;
    [SerializeField]
    public Material Material;
    /// <summary>
    /// Parallel to AnimationBeginIndices and AnimationEndIndices: entry i of each list describes
    /// one animation.
    /// </summary>
    public List<string> AnimationNames;
    public List<int> AnimationBeginIndices;
    public List<int> AnimationEndIndices;

    private Dictionary<string, (int Begin, int End)> _lut;

    private void Awake()
    {
        TryConstructLUT();
    }

    private void TryConstructLUT()
    {
        if (_lut == null)
        {
            ReconstructLUT();
        }
    }

    public void ReconstructLUT()
    {
        // Rebuilds from scratch; both index lists must be at least as long as AnimationNames, and
        // a repeated name keeps its last entry.
        _lut = new Dictionary<string, (int Begin, int End)>(AnimationNames.Count);
        for (int i = 0; i < AnimationNames.Count; i++)
        {
            _lut[AnimationNames[i]] = (AnimationBeginIndices[i], AnimationEndIndices[i]);
        }
    }

    public (int Begin, int End)? GetFrameData(string originalTextureName)
    {
        // Ensures the table exists even when this runs before Awake.
        TryConstructLUT();
        if (_lut.TryGetValue(originalTextureName, out var data))
        {
            return data;
        }
        return null;
    }

    public (int Begin, int End)? GetFrameData(int animationIndex)
    {
        if (animationIndex < 0 || animationIndex >= AnimationNames.Count) return null;
        return (AnimationBeginIndices[animationIndex], AnimationEndIndices[animationIndex]);
    }
}
