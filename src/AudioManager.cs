/*
 * Plays the game's background music and sound effects on AudioSources of its own GameObject,
 * with clips loaded from Resources by path and kept once loaded. Music loops; a sound effect takes
 * a source that is not playing, or a new one. MuteBGM and MuteAC mute the music or the effects,
 * also those started later.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;

    private readonly Dictionary<AudioSource, string> _bgmSources = new Dictionary<AudioSource, string>();
    private readonly Dictionary<AudioSource, string> _acSources = new Dictionary<AudioSource, string>();
    private bool _muteBGM;
    private bool _muteAC;

    public static AudioManager Instance
    {
        get { return _instance; }
    }

    public static bool HasInstance
    {
        get { return _instance != null; }
    }

    public static AudioManager CreateInstance(GameObject target)
    {
        if (!_instance)
        {
            if (!target)
            {
                target = new GameObject("AudioManager");
            }
            _instance = target.GetComponent<AudioManager>();
            if (!_instance)
            {
                _instance = target.AddComponent<AudioManager>();
            }
        }
        return _instance;
    }

    void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(this);
        }
    }

    public bool MuteBGM
    {
        get { return _muteBGM; }
        set
        {
            _muteBGM = value;
            foreach (AudioSource source in _bgmSources.Keys)
            {
                source.mute = value;
            }
        }
    }

    public bool MuteAC
    {
        get { return _muteAC; }
        set
        {
            _muteAC = value;
            foreach (AudioSource source in _acSources.Keys)
            {
                source.mute = value;
            }
        }
    }

    public void PlayBGM(string path)
    {
        play(_bgmSources, path, true, 1f, 1f, _muteBGM);
    }

    public bool IsBGMPlaying(string path)
    {
        foreach (KeyValuePair<AudioSource, string> pair in _bgmSources)
        {
            if (pair.Value == path && pair.Key.isPlaying)
            {
                return true;
            }
        }
        return false;
    }

    public void StopAllBGM()
    {
        foreach (AudioSource source in _bgmSources.Keys)
        {
            source.Stop();
        }
    }

    public void Play(string path, float volume, float pitch)
    {
        play(_acSources, path, false, volume, pitch, _muteAC);
    }

    public void Stop(string path)
    {
        foreach (KeyValuePair<AudioSource, string> pair in _acSources)
        {
            if (pair.Value == path)
            {
                pair.Key.Stop();
            }
        }
    }

    public void StopAllAC()
    {
        foreach (AudioSource source in _acSources.Keys)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Plays the clip at path on a free source of the given set; a path with no clip (or none at
    /// all) plays nothing.
    /// </summary>
    void play(Dictionary<AudioSource, string> sources, string path, bool loop, float volume, float pitch, bool mute)
    {
        AudioClip clip = string.IsNullOrEmpty(path) ? null : Resources.Load<AudioClip>(path);
        if (!clip)
        {
            return;
        }
        AudioSource source = getFreeSource(sources);
        sources[source] = path;
        source.clip = clip;
        source.loop = loop;
        source.volume = volume;
        source.pitch = pitch;
        source.mute = mute;
        source.Play();
    }

    AudioSource getFreeSource(Dictionary<AudioSource, string> sources)
    {
        foreach (AudioSource source in sources.Keys)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }
        return gameObject.AddComponent<AudioSource>();
    }
}
