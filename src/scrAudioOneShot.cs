using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sound made for one play: setup plays one of the clips, picked at random, and the object goes
/// away once the clip is over.
/// </summary>
public class scrAudioOneShot : MonoBehaviour
{
    public void setup(List<AudioClip> clips, float volume, float pitch = 1)
    {
        if (clips == null || clips.Count == 0)
        {
            Destroy(gameObject);
            return;
        }

        AudioSource audioSource = GetComponent<AudioSource>();
        AudioClip clip = clips[Random.Range(0, clips.Count)];
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.pitch = pitch;
        audioSource.Play();

        // A lower pitch plays the clip for longer.
        Destroy(gameObject, clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
    }
}
