// Stand-in for the sound-effects kit the game calls (So.und.playSound, Sound.stop, Mute/IsMute).
// This is a plain stand-in written from the game's calls, not that product's code.
// So.und is the single instance: a component on a GameObject "So.und" made on first use and kept
// across scene loads. Effects play on that object's AudioSources; the mute choice is kept in
// PlayerPrefs ("muteSfx", 1 or 0) so it survives a restart.

using System.Collections.Generic;
using UnityEngine;

public class Sound
{
    public AudioSource m_AudioSource;

    private AudioClip mClip;

    internal Sound(AudioSource source, AudioClip clip)
    {
        m_AudioSource = source;
        mClip = clip;
    }

    // Stops the source, unless it has since been handed to another clip (the source is reused
    // once this sound is over, and a late stop() must not cut the newer sound).
    public void stop()
    {
        if (m_AudioSource != null && m_AudioSource.clip == mClip)
        {
            m_AudioSource.Stop();
        }
    }
}

public class So : MonoBehaviour
{
    public const string MuteKey = "muteSfx";

    private static So sInstance;

    private readonly List<AudioSource> mSources = new List<AudioSource>();
    private bool mIsMute;

    public static So und
    {
        get
        {
            if (sInstance == null)
            {
                GameObject go = new GameObject("So.und");
                DontDestroyOnLoad(go);
                So kit = go.AddComponent<So>();
                kit.mIsMute = PlayerPrefs.GetInt(MuteKey, 0) == 1;
                sInstance = kit;
            }
            return sInstance;
        }
    }

    public Sound playSound(AudioClip clip)
    {
        AudioSource source = FreeSource();
        source.clip = clip;
        source.volume = mIsMute ? 0.0f : 1.0f;
        if (clip != null)
        {
            source.Play();
        }
        return new Sound(source, clip);
    }

    public void Mute()
    {
        mIsMute = !mIsMute;
        PlayerPrefs.SetInt(MuteKey, mIsMute ? 1 : 0);
        PlayerPrefs.Save();

        float volume = mIsMute ? 0.0f : 1.0f;
        foreach (AudioSource source in mSources)
        {
            if (source != null)
            {
                source.volume = volume;
            }
        }
    }

    public bool IsMute()
    {
        return mIsMute;
    }

    private AudioSource FreeSource()
    {
        mSources.RemoveAll(source => source == null);
        foreach (AudioSource source in mSources)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }

        AudioSource added = gameObject.AddComponent<AudioSource>();
        mSources.Add(added);
        return added;
    }

    void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }
}
