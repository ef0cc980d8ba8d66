// Stand-in for Unity's audio (AudioSource, AudioClip, and UnityEngine.Audio's AudioMixer): no sound is
// made. A source knows what it plays: it plays from Play until Stop, until it is disabled, or until its
// clip has run out at its pitch on the unscaled clock (the engine's audio does not follow Time.timeScale).
// A mixer keeps the parameters set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int samples, frequency;

        AudioClip() { }

        /// <summary>The clip's length in seconds.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>Makes a clip of the given length in samples at the given sample rate (the host's way to
        /// make the clips a scene holds).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public class AudioSource : Behaviour, IEngineComponent
    {
        float volumeValue = 1f, pitchValue = 1f;
        bool playing;
        float position, lastTick;

        public AudioClip clip { get; set; }
        /// <summary>Kept between 0 and 1, as the engine keeps it.</summary>
        public float volume { get => volumeValue; set => volumeValue = Mathf.Clamp01(value); }
        /// <summary>The playback rate, kept between -3 and 3 as the engine keeps it.</summary>
        public float pitch
        {
            get => pitchValue;
            set { Advance(); pitchValue = Mathf.Clamp(value, -3f, 3f); }
        }
        public float maxDistance { get; set; } = 500f;

        public bool isPlaying
        {
            get { Advance(); return playing; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = clip != null;
            position = pitchValue < 0 && clip != null ? clip.length : 0f;
            lastTick = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        /// <summary>Moves the play position on by the time passed since the last look, and ends the playing
        /// once the clip has run out or the source has been disabled.</summary>
        void Advance()
        {
            if (!playing) return;
            if (clip == null || destroyed || !isActiveAndEnabled) { Stop(); return; }
            float now = Time.unscaledTime;
            position += (now - lastTick) * pitchValue;
            lastTick = now;
            if (position >= clip.length || position < 0f) Stop();
        }

        void IEngineComponent.OnActivated() { }
        void IEngineComponent.OnDestroyed() => Stop();
        void IEngineComponent.CopiedFrom(Component source)
        {
            var s = (AudioSource)source;
            clip = s.clip;
            volumeValue = s.volumeValue;
            pitchValue = s.pitchValue;
            maxDistance = s.maxDistance;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter. Every name counts as exposed here, since there is no mixer asset
        /// to declare them.</summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>False, with 0, for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
