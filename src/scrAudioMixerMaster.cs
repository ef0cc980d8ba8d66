using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Lives on SystemMaster. Sets the audio mixer for the game's audio states and applies the volume
/// options to it.
/// </summary>
public class scrAudioMixerMaster : MonoBehaviour
{
    public static scrAudioMixerMaster instance;

    public enum States
    {
        normal, silence, interruptingMusic, onlySFX
    }

    public States state;

    public AudioMixer mixer;

    /// <summary>
    /// Mixer volume in decibels for a muted group.
    /// </summary>
    const float mutedVolume = -80f;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        GameOptions.OnMasterVolumeChanged.AddListener(SetMasterVolume);
        GameOptions.OnMusicVolumeChanged.AddListener(SetMusicVolume);
        GameOptions.OnSFXVolumeChanged.AddListener(SetSFXVolume);
        GameOptions.OnEnvironmentVolumeChanged.AddListener(SetEnvVolume);
    }

    void OnDisable()
    {
        GameOptions.OnMasterVolumeChanged.RemoveListener(SetMasterVolume);
        GameOptions.OnMusicVolumeChanged.RemoveListener(SetMusicVolume);
        GameOptions.OnSFXVolumeChanged.RemoveListener(SetSFXVolume);
        GameOptions.OnEnvironmentVolumeChanged.RemoveListener(SetEnvVolume);
    }

    void Start()
    {
        SetMasterVolume(GameOptions.MasterVolume);
        SetMusicVolume(GameOptions.MusicVolume);
        SetSFXVolume(GameOptions.SFXVolume);
        SetEnvVolume(GameOptions.EnvVolume);
        ChangeState(state);
    }

    /// <summary>
    /// Music plays only in the normal state, sound effects in every state but silence, and the
    /// environment in normal and interruptingMusic.
    /// </summary>
    public void ChangeState(States newState)
    {
        state = newState;
        mixer.SetFloat("MusicState", newState == States.normal ? 0 : mutedVolume);
        mixer.SetFloat("SFXState", newState == States.silence ? mutedVolume : 0);
        mixer.SetFloat("EnvState", newState == States.normal || newState == States.interruptingMusic ? 0 : mutedVolume);
    }

    void SetMasterVolume(float value) => mixer.SetFloat("MasterVolume", ToDecibel(value));
    void SetMusicVolume(float value) => mixer.SetFloat("MusicVolume", ToDecibel(value));
    void SetSFXVolume(float value) => mixer.SetFloat("SFXVolume", ToDecibel(value));
    void SetEnvVolume(float value) => mixer.SetFloat("EnvVolume", ToDecibel(value));

    static float ToDecibel(float volume)
    {
        return volume <= 0.0001f ? mutedVolume : Mathf.Log10(volume) * 20f;
    }
}
