/*
 * Ten property names: world and local position, single axes, scale and color.
 */
using UnityEngine;

public enum LeanProp
{
    position,
    localPosition,
    x,
    y,
    z,
    localX,
    localY,
    localZ,
    scale,
    color
}
