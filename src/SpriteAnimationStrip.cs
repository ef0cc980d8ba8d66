/*
 * Asset, creatable from the editor's Create menu, that holds a single texture reference.
 */
using UnityEngine;
using UnityEngine.Assertions;

[CreateAssetMenu(fileName = "Animation Strip", menuName = "[Here Comes Niko Sprites]/Animation Strip", order = 1)]
public class SpriteAnimationStrip : ScriptableObject
{
    [SerializeField]
    public Texture Texture;
}
