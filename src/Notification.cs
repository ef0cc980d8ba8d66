/*
 * Defines a notification asset, created from the editor menu, that bundles a text key, avatar,
 * sound and voice with timing and skip settings.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "notNew", menuName = "Textbox/Notification")]
public class Notification : ScriptableObject
{
    [Header("Text")]
    public string key;

    [Header("Image")]
    public Sprite avatar;

    [Header("Sound")]
    public AudioClip sound;
    public Voice voice;

    [Header("Settings")]
    public bool timed;
    public float duration = 10;
    public bool skip;
    public string coinFlag;
}
