// Stand-in for Unity's audio (AudioClip, AudioSource, Audio.AudioMixer/AudioMixerGroup): plain holders;
// Play/Stop/Pause record the playing state and time moves on with the player loop; no sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>
        /// This stub accepts any name and always returns true, whereas Unity returns false for a
        /// name that is not an exposed parameter.
        /// </summary>
        public bool SetFloat(string _name, float _value) { this.values[_name] = _value; return true; }
        /// <summary>
        /// This stub returns false for any name not first given to SetFloat, whereas Unity returns
        /// true for every exposed parameter.
        /// </summary>
        public bool GetFloat(string _name, out float _value) { return this.values.TryGetValue(_name, out _value); }
        public bool ClearFloat(string _name) { return this.values.Remove(_name); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;

        public static AudioClip Create(string _name, int _lengthSamples, int _channels, int _frequency, bool _stream)
        {
            return new AudioClip { name = _name, samples = _lengthSamples, channels = _channels, frequency = _frequency, length = (float)_lengthSamples / Math.Max(1, _frequency) };
        }
    }

    /// <summary>Records what it plays; a non-looping clip stops when its length has passed.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] private bool playing;
        [NonSerialized] private bool paused;
        [NonSerialized] private float startedAt;
        [NonSerialized] private AudioClip oneShot;
        [NonSerialized] private float oneShotEnds;

        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        /// <summary>The last clip given to PlayOneShot.</summary>
        public AudioClip lastOneShot { get { return this.oneShot; } }

        public float time
        {
            get { return this.playing ? (Time.time - this.startedAt) * Math.Abs(this.pitch) : 0f; }
            set { this.startedAt = Time.time - value / Math.Max(0.0001f, Math.Abs(this.pitch)); }
        }

        public bool isPlaying
        {
            get
            {
                if (this.playing && !this.paused && !this.loop && this.clip != null && this.clip.length > 0f && this.time >= this.clip.length) this.playing = false;
                return (this.playing && !this.paused) || (this.oneShot != null && Time.time < this.oneShotEnds);
            }
        }

        public void Play() { this.playing = true; this.paused = false; this.startedAt = Time.time; }
        /// <summary>
        /// This stub ignores the delay and starts at once, whereas Unity waits that many samples
        /// before playing.
        /// </summary>
        public void Play(ulong _delay) { this.Play(); }
        public void PlayDelayed(float _delay) { this.Play(); this.startedAt = Time.time + _delay; }
        public void PlayOneShot(AudioClip _clip) { this.PlayOneShot(_clip, 1f); }
        /// <summary>
        /// This stub ignores the volume scale and remembers only the latest clip, whereas Unity can
        /// layer several one-shots.
        /// </summary>
        public void PlayOneShot(AudioClip _clip, float _volumeScale)
        {
            this.oneShot = _clip;
            this.oneShotEnds = Time.time + (_clip != null ? _clip.length : 0f);
        }
        public void Stop() { this.playing = false; this.paused = false; this.oneShotEnds = 0f; }
        public void Pause() { if (this.playing) this.paused = true; }
        public void UnPause() { this.paused = false; }
        /// <summary>
        /// Both overloads do nothing here, whereas Unity creates a temporary object that plays the
        /// clip and then removes itself.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip _clip, Vector3 _position) { }
        public static void PlayClipAtPoint(AudioClip _clip, Vector3 _position, float _volume) { }
    }
}
