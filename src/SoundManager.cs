/*
 * A singleton that is found or created on demand owns one looping music source and a pool of 2D
 * child sources. Awake keeps the first instance across scene loads and destroys any later copy.
 * PlayMusic and Play2DSound call PrepareAudioSources first, so sources that were destroyed are
 * rebuilt before use. Each 2D play records its clip's unscaled start time in lastPlayTimes;
 * CanPlayAgain reads that table and ClearGeneralAudioSources empties it. A 3D sound gets its own
 * GameObject outside the pool, and a one-shot one destroys itself after the clip ends.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's audio: one music source and a pool of 2D sources kept across scenes, and 3D
/// sounds placed in the scene. Sounds are grouped by mixer; MUSIC/Music follow the music volume,
/// the others the effects volume. The same clip is not started twice within a short limit unless
/// asked.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Only three values change behaviour. MUSIC and Music take the music volume in GetVolume, and
    /// UI_SIMPLE_NO_LIMIT skips the repeat limit in Play2DSound. Every other value plays at the
    /// effects volume.
    /// </summary>
    public enum SoundMangerAudiomixers
    {
        SFX,
        FX,
        FXSound,
        SFXCombat,
        Combat,
        SkillSound,
        EFFECTS,
        FEEDBACK,
        SOUNDS,
        SOUND_2D_UI,
        SoundTwoD,
        UI,
        UI_EFFECTS,
        UI_SIMPLE_NO_LIMIT,
        STINGER,
        VOICEOVER,
        Ambisfx,
        Audio_mixer_gameplay,
        MUSIC,
        Music
    }

    private static SoundManager instance;

    public float defaultMusicVolume = 1f;
    public float defaultFXVolume = 1f;
    /// <summary>
    /// This is the target size of the 2D pool. PrepareAudioSources only adds sources up to it and
    /// never removes extra ones, so lowering it at runtime keeps the larger pool.
    /// </summary>
    [SerializeField]
    private int generalSourcesCount = 12;
    /// <summary>
    /// This is the minimum gap, in unscaled seconds, between two 2D starts of the same clip. With
    /// 0.05, a repeat request 0.03 s later is dropped and one 0.06 s later plays.
    /// </summary>
    [SerializeField]
    private float repeatLimitSeconds = 0.05f;

    private AudioSource musicSource;
    private List<AudioSource> generalSources = new List<AudioSource>();
    /// <summary>
    /// Only Play2DSound writes this table, so 3D sounds never trigger the repeat limit.
    /// </summary>
    private Dictionary<AudioClip, float> lastPlayTimes = new Dictionary<AudioClip, float>();
    private float musicVolume;
    private float fxVolume;

    public static SoundManager Instance
    {
        get
        {
            // When nothing is registered, an existing SoundManager in the scene is reused before a
            // new one is made. The new component's Awake runs inside AddComponent and registers
            // it.
            if (instance == null)
            {
                instance = FindObjectOfType<SoundManager>();
                if (instance == null)
                {
                    instance = new GameObject("SoundManager").AddComponent<SoundManager>();
                }
            }
            return instance;
        }
    }

    private void Awake()
    {
        // A duplicate destroys its whole GameObject, which removes any other components on that
        // object too.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        this.musicVolume = this.defaultMusicVolume;
        this.fxVolume = this.defaultFXVolume;
        this.PrepareAudioSources();
    }

    private void OnDestroy()
    {
        // The check matters because a destroyed duplicate must not unregister the live instance.
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Makes the music source and the 2D pool if they are missing.
    /// </summary>
    public void PrepareAudioSources()
    {
        if (this.musicSource == null)
        {
            this.musicSource = this.CreateSource("Music");
            this.musicSource.loop = true;
        }
        // This drops sources whose GameObjects were destroyed before topping up. New names follow
        // the count at that moment: with 10 survivors, the next sources are Sound10 and Sound11.
        this.generalSources.RemoveAll(x => x == null);
        while (this.generalSources.Count < this.generalSourcesCount)
        {
            this.generalSources.Add(this.CreateSource("Sound" + this.generalSources.Count));
        }
    }

    /// <summary>
    /// Stops the 2D sounds (before a scene change).
    /// </summary>
    public void ClearGeneralAudioSources()
    {
        foreach (AudioSource source in this.generalSources)
        {
            if (source != null)
            {
                source.Stop();
                source.clip = null;
            }
        }
        // Emptying the table means no clip is held back by the repeat limit after a clear.
        this.lastPlayTimes.Clear();
    }

    public void PlayMusic(AudioClip _music)
    {
        this.PrepareAudioSources();
        // Requesting the clip that is already playing leaves it running. The same clip on a
        // stopped source restarts from the beginning.
        if (this.musicSource.clip == _music && this.musicSource.isPlaying)
        {
            return;
        }
        this.musicSource.clip = _music;
        this.musicSource.volume = this.musicVolume;
        if (_music != null)
        {
            this.musicSource.Play();
        }
        else
        {
            this.musicSource.Stop();
        }
    }

    public void SetMusicVolume(float _volume)
    {
        this.musicVolume = _volume;
        // This can run before Awake creates the source. The stored volume is then applied by the
        // next PlayMusic.
        if (this.musicSource != null)
        {
            this.musicSource.volume = _volume;
        }
    }

    public float GetMusicVolume()
    {
        return this.musicVolume;
    }

    public void SetFXVolume(float _volume)
    {
        this.fxVolume = _volume;
        // Idle sources get their volume when they are next used. A playing source takes the raw
        // value: a sound started at _volume 0.5 with effects at 1 becomes 0.8 after
        // SetFXVolume(0.8), not 0.4. 3D sounds are not touched.
        foreach (AudioSource source in this.generalSources)
        {
            if (source != null && source.isPlaying)
            {
                source.volume = _volume;
            }
        }
    }

    public void Play2DSound(AudioClip _clip, SoundMangerAudiomixers _mixer = SoundMangerAudiomixers.SFX)
    {
        this.Play2DSound(_clip, false, 1f, 1f, _mixer);
    }

    public void Play2DSound(AudioClip _clip, float _volume, SoundMangerAudiomixers _mixer)
    {
        this.Play2DSound(_clip, false, _volume, 1f, _mixer);
    }

    /// <summary>
    /// _noLimit plays the clip even if it just started.
    /// </summary>
    public void Play2DSound(AudioClip _clip, bool _loop, float _volume, float _pitch, SoundMangerAudiomixers _mixer, bool _noLimit = false)
    {
        if (_clip == null)
        {
            return;
        }
        // A clip started within repeatLimitSeconds is dropped here unless _noLimit or
        // UI_SIMPLE_NO_LIMIT is used.
        if (!_noLimit && _mixer != SoundMangerAudiomixers.UI_SIMPLE_NO_LIMIT && !this.CanPlayAgain(_clip))
        {
            return;
        }

        this.PrepareAudioSources();
        // If all sources are busy, source 0 is cut off and reused for the new clip.
        AudioSource source = this.generalSources.Find(x => !x.isPlaying) ?? this.generalSources[0];
        source.clip = _clip;
        source.loop = _loop;
        source.pitch = _pitch;
        // For example, _volume 0.5 on SFX with the effects volume at 0.8 gives 0.4.
        source.volume = _volume * this.GetVolume(_mixer);
        source.spatialBlend = 0f;
        source.Play();
        // The start time is recorded even for unlimited plays, so such a play still blocks a
        // limited play of the same clip right after it.
        this.lastPlayTimes[_clip] = Time.unscaledTime;
    }

    public AudioSource Play3DSound(AudioClip _clip, Vector3 _position, float _pitch = 1f)
    {
        return this.Create3DSound(_clip, _position, _pitch, SoundMangerAudiomixers.SFX, false);
    }

    public AudioSource Play3DSound(AudioClip _clip, Vector3 _position, SoundMangerAudiomixers _mixer)
    {
        return this.Create3DSound(_clip, _position, 1f, _mixer, false);
    }

    /// <summary>
    /// A looping 3D sound stays until the caller stops or destroys it.
    /// </summary>
    public AudioSource Play3DSound(AudioClip _clip, Vector3 _position, bool _loop)
    {
        return this.Create3DSound(_clip, _position, 1f, SoundMangerAudiomixers.SFX, _loop);
    }

    private AudioSource Create3DSound(AudioClip _clip, Vector3 _position, float _pitch, SoundMangerAudiomixers _mixer, bool _loop)
    {
        if (_clip == null)
        {
            return null;
        }
        // The object is created at the scene root, not under the manager, so it does not survive
        // scene loads.
        GameObject soundObject = new GameObject("3DSound_" + _clip.name);
        soundObject.transform.position = _position;
        AudioSource source = soundObject.AddComponent<AudioSource>();
        source.clip = _clip;
        source.loop = _loop;
        source.pitch = _pitch;
        // The volume is the mixer volume with no per-call scale, and later volume changes do not
        // reach it.
        source.volume = this.GetVolume(_mixer);
        source.spatialBlend = 1f;
        source.Play();
        if (!_loop)
        {
            // The delay is the clip length divided by the absolute pitch (at least 0.01), plus a
            // 0.1 s margin. A 2 s clip at pitch 2 lives 1.1 s; at pitch 0 it lives 200.1 s.
            Destroy(soundObject, _clip.length / Mathf.Max(0.01f, Mathf.Abs(_pitch)) + 0.1f);
        }
        return source;
    }

    private float GetVolume(SoundMangerAudiomixers _mixer)
    {
        return _mixer == SoundMangerAudiomixers.MUSIC || _mixer == SoundMangerAudiomixers.Music ? this.musicVolume : this.fxVolume;
    }

    private bool CanPlayAgain(AudioClip _clip)
    {
        float last;
        // A clip that has never been played always passes.
        return !this.lastPlayTimes.TryGetValue(_clip, out last) || Time.unscaledTime - last >= this.repeatLimitSeconds;
    }

    private AudioSource CreateSource(string _name)
    {
        GameObject child = new GameObject(_name);
        // Parenting the sources to the manager keeps them alive across scene loads along with it.
        child.transform.SetParent(this.transform);
        AudioSource source = child.AddComponent<AudioSource>();
        source.playOnAwake = false;
        return source;
    }
}
