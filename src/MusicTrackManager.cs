/*
 * Plays background music from child AudioSources, one per entry in names, cross-fading from the
 * current track to a requested one. A track index of -1 means nothing is playing. The mute setting
 * is kept in PlayerPrefs under "muteMusic", and mVolume caches the level for new fades: 0.5 when
 * audible, 0 when muted. FadeIn restarts the ChangeMusic coroutine, which does the fading, and
 * StopAll cancels it and silences every source.
 */
using System.Collections;
using UnityEngine;

public class MusicTrackManager : MonoBehaviour
{
    public static MusicTrackManager sInstance;
        
    public string[] names = new string[0];
    
    private AudioSource[] audioSources;

    private int currentSound;
    private float mVolume;

    void Start()
	{
        DontDestroyOnLoad(gameObject);
        sInstance = this;

        if(!PlayerPrefs.HasKey("muteMusic"))
            PlayerPrefs.SetInt("muteMusic", 0);

        // The auto-mute flag is cleared on each Start, so the starting volume depends only on
        // "muteMusic".
        PlayerPrefs.SetInt("muteMusicAuto", 0);

        // get all audio sources
        if(names != null && names.Length > 0)
        {
            audioSources = new AudioSource[names.Length];
            
            for (int i = 0; i < names.Length; i++)
            {
                // Each source is looked up as a child named exactly like its entry, so
                // audioSources[i] matches names[i].
                audioSources[i] = transform.FindChild(names[i]).audio;
            }
            
            // no sound
            currentSound = -1;

            enabled = true;
        }
        else
        {
            Debug.LogError("No AudioSource names set - disabling script");
            enabled = false;
        }
        
		mVolume = (PlayerPrefs.GetInt("muteMusic") == 1 || PlayerPrefs.GetInt("muteMusicAuto") == 1) ? 0.0f : 0.5f;
    }

    public void Mute()
    {
        if(PlayerPrefs.GetInt("muteMusicAuto") == 0)
        {
            bool mute = (PlayerPrefs.GetInt("muteMusic") == 1);

            if (mute)
            {
                PlayerPrefs.SetInt("muteMusic", 0);
            }
            else
            {
                PlayerPrefs.SetInt("muteMusic", 1);
            }

            // mute holds the state before the toggle. If it was 1 (muted), music is now audible
            // and the volume becomes 0.5; if it was 0, the volume becomes 0.
            mVolume = !mute ? 0.0f : 0.5f;

            if(currentSound != -1)
                audioSources[currentSound].volume = mVolume;
        }
    }

    public bool IsMute()
    {
        return PlayerPrefs.GetInt("muteMusic") == 1;
    }

    public string GetCurrentTrackName()
    {
        // currentSound must be a valid index, so call this only after a track has started.
        return names[currentSound];
    }

    public bool IsPlaying(string inName)
    {
        int id = 0;
        for(; id < names.Length; id++)
        {
            if(inName == names[id])
                break;
        }
        
        // If the name is not found, id ends at names.Length, which never equals currentSound, so
        // the result is false.
        return id == currentSound;
    }

    public void FadeIn(string inName)
    {
        int id = 0;
        for(; id < names.Length; id++)
        {
            if(inName == names[id])
                break;
        }
        
        // Unknown names are ignored, and the current music continues.
        if(id < names.Length)
        {
            // Stopping by string only affects coroutines started by string, which is how
            // ChangeMusic is started.
            StopCoroutine("ChangeMusic");
            StartCoroutine("ChangeMusic", id);      // start fading music
        }
    }
    
    public void StopAll()
    {
        StopCoroutine("ChangeMusic");
        
        foreach(AudioSource source in audioSources)
        {
            source.Stop();
        }
        
        // reset
        currentSound = -1;
    }
    
    IEnumerator ChangeMusic(int id)
    {
        float fTimeCounter = 0.0f;

        int oldSound = currentSound;
        currentSound = id;
        
        // A fade cut short leaves its old track playing; only the track fading out and the new
        // one go on.
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (i != oldSound && i != currentSound)
                audioSources[i].Stop();
        }
        
        // Requesting the track already playing starts no new fade.
        if(currentSound != oldSound)
        {
            audioSources[currentSound].time = 0.0f;
            audioSources[currentSound].Play();
            
            // Clamp01 makes the counter land on exactly 1.0, which ends the loop. The counter
            // grows by one frame's deltaTime per step, and steps are at least 0.02 s apart.
            while (!Mathf.Approximately(fTimeCounter, 1.0f))
            {
                // moving (fading) value
                fTimeCounter = Mathf.Clamp01(fTimeCounter + Time.deltaTime);
                
                // set volume
                if(mVolume == 0.5f)
                {
                    if(oldSound != -1)  // fade out old sound
                        audioSources[oldSound].volume = (1.0f - fTimeCounter) * 0.5f;
                    
                    audioSources[currentSound].volume = fTimeCounter * 0.5f;  // fade in
                }
                else
                {
                    // just stop music
                    audioSources[currentSound].volume = 0.0f;
                    
                    if(oldSound != -1)
                        audioSources[oldSound].volume = 0.0f;  // fade out old sound
                }
                    
                // update music not every frame
                yield return new WaitForSeconds(0.02f);
            }
            
            // stop old audio source
            if(oldSound != -1)  
                audioSources[oldSound].Stop();
        }
    }
}
