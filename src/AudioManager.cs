using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's audio by Resources path (see SoundConfig): one background track, looping
/// channels keyed by path, and one-shot sound effects. It lives on its own object that survives
/// scene loads.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;

    private AudioSource _bgSource;
    private string _bgPath;
    private float _bgMusicVolume = 1;
    private readonly Dictionary<string, AudioSource> _music = new Dictionary<string, AudioSource>();
    private readonly Dictionary<AudioSource, string> _effects = new Dictionary<AudioSource, string>();

    /// <summary>
    /// The shared manager, created with its own persistent object when there is none.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Volume of the background track (0 mutes it while an ad shows).
    /// </summary>
    public float bgMusicVolume
    {
        get { return _bgMusicVolume; }
        set
        {
            _bgMusicVolume = value;
            if (_bgSource != null)
            {
                _bgSource.volume = value;
            }
        }
    }

    /// <summary>
    /// Switches the background track. The same track already playing keeps playing unless restart
    /// is true.
    /// </summary>
    public void PlayBgMusic(string path, bool isLoop = true, bool restart = false)
    {
        if (_bgSource == null)
        {
            _bgSource = gameObject.AddComponent<AudioSource>();
        }
        _bgSource.loop = isLoop;
        _bgSource.volume = _bgMusicVolume;
        if (path == _bgPath && _bgSource.isPlaying && !restart)
        {
            return;
        }
        AudioClip clip = loadClip(path);
        _bgSource.Stop();
        _bgPath = path;
        _bgSource.clip = clip;
        if (clip != null)
        {
            _bgSource.Play();
        }
    }

    /// <summary>
    /// Plays a clip on the channel kept for its path, looping by default, until StopMusicByPath.
    /// A channel already playing is left alone when keepIfPlaying is true, and only gets the new
    /// volume and loop when restart is false; otherwise it starts over.
    /// </summary>
    public void PlayMusic(string path, float volume = 1, bool isLoop = true, bool keepIfPlaying = false, bool restart = true)
    {
        AudioSource source;
        if (!_music.TryGetValue(path, out source) || source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            _music[path] = source;
        }
        if (source.isPlaying && keepIfPlaying)
        {
            return;
        }
        source.volume = volume;
        source.loop = isLoop;
        if (source.isPlaying && !restart)
        {
            return;
        }
        source.Stop();
        source.clip = loadClip(path);
        if (source.clip != null)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Stops the channel of that path, if any.
    /// </summary>
    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (_music.TryGetValue(path, out source) && source != null)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// The AudioSource of the channel of that path, or null when it was never played.
    /// </summary>
    public AudioSource GetMusicByPath(string path)
    {
        AudioSource source;
        if (_music.TryGetValue(path, out source) && source != null)
        {
            return source;
        }
        return null;
    }

    /// <summary>
    /// Plays a clip once, after delayTime seconds. Effects of the same path overlap unless
    /// stopSame is true, which stops the ones still playing first.
    /// </summary>
    public void PlaySoundEffect(string path, float volume = 1, float delayTime = 0, bool stopSame = false)
    {
        if (stopSame)
        {
            StopSoundEffect(path);
        }
        AudioClip clip = loadClip(path);
        if (clip == null)
        {
            return;
        }
        AudioSource source = null;
        foreach (AudioSource s in _effects.Keys)
        {
            if (s != null && !s.isPlaying)
            {
                source = s;
                break;
            }
        }
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        _effects[source] = path;
        source.clip = clip;
        source.volume = volume;
        source.loop = false;
        source.PlayDelayed(delayTime);
    }

    /// <summary>
    /// Stops every sound effect of that path that is still playing or waiting for its delay.
    /// </summary>
    public void StopSoundEffect(string path)
    {
        foreach (KeyValuePair<AudioSource, string> effect in _effects)
        {
            if (effect.Key != null && effect.Value == path)
            {
                effect.Key.Stop();
            }
        }
    }

    /// <summary>
    /// Stops the music channels and sound effects, and the background track too unless
    /// keepBgMusic is true.
    /// </summary>
    public void StopAll(bool keepBgMusic)
    {
        foreach (AudioSource source in _music.Values)
        {
            if (source != null)
            {
                source.Stop();
            }
        }
        foreach (AudioSource source in _effects.Keys)
        {
            if (source != null)
            {
                source.Stop();
            }
        }
        if (!keepBgMusic && _bgSource != null)
        {
            _bgSource.Stop();
        }
    }

    private AudioClip loadClip(string path)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Debug.LogWarning("AudioManager: no clip at " + path);
        }
        return clip;
    }
}
