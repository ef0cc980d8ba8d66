/*
 * Serializable pair of a control path string and a Sprite, editable in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public struct SpriteMapping
{
    public string controlPath;
    public Sprite sprite;
}
