using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled footstep sound (see scrInstantiable). setup moves it to the step, picks a clip for
/// the tag of the ground stepped on, and plays it after the delay.
/// </summary>
public class scrAudioFootstep : MonoBehaviour
{
    [System.Serializable]
    public class GroundSounds
    {
        public string groundTag;
        public List<AudioClip> clips = new List<AudioClip>();
    }

    public List<GroundSounds> groundSounds = new List<GroundSounds>();

    /// <summary>
    /// Played on ground whose tag has no sounds of its own.
    /// </summary>
    public List<AudioClip> defaultClips = new List<AudioClip>();

    /// <summary>
    /// Volume of a step of strength 1; a hard landing is louder.
    /// </summary>
    public float volume = 0.3f;

    public void setup(string groundTag, float strength, Vector3 position, float delay = 0)
    {
        transform.position = position;

        List<AudioClip> clips = defaultClips;
        for (int i = 0; i < groundSounds.Count; i++)
        {
            if (groundSounds[i].groundTag == groundTag)
            {
                clips = groundSounds[i].clips;
            }
        }
        if (clips.Count == 0)
        {
            return;
        }

        AudioSource audioSource = GetComponent<AudioSource>();
        audioSource.clip = clips[Random.Range(0, clips.Count)];
        audioSource.volume = volume * strength;
        audioSource.pitch = Random.Range(0.9f, 1.1f);
        Invoke("Play", delay);
    }

    void Play()
    {
        GetComponent<AudioSource>().Play();
    }
}
