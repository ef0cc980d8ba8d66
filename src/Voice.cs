/*
 * Asset that holds the audio clips for one voice, together with a base pitch and a pitch
 * randomness value; it only stores data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "vocNew", menuName = "Textbox/Voice")]
public class Voice : ScriptableObject
{
    [Header("Clips")]
    public List<AudioClip> clips = new List<AudioClip>();
    [Header("Ajustments")]
    public float pitch = 1;
    public float pitchRandomness;
}
