/*
 * One key and value pair from a localization JSON items entry.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}
