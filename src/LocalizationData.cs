/*
 * Top-level JSON shape that JsonUtility fills: one items array.
 */
using UnityEngine;

[System.Serializable]
public  class LocalizationData
{
    public LocalizationItem[] items;
}
