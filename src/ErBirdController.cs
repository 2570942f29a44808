/*
 * Plays a bird mount's sounds and freezes its animation during pause. Activated plays the mount
 * sound and starts a loop sound every second after one second. Warning stops the loop and plays
 * the crash sound.
 */
using UnityEngine;


[AddComponentMenu("EndlessRunner/ErBirdController")]
public class ErBirdController : MonoBehaviour
{
    public AudioClip sfxMount;
    public AudioClip sfxCrash;
    public AudioClip sfxLoop;
        
    void Awake()
    {
    }


    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means a disabled bird gets no pause calls.
    /// </summary>
    void OnEnable()
    {
        ErController.onPauseE += OnPause;
    }

    void OnDisable()
    {
        ErController.onPauseE -= OnPause;
    }

    void OnPause(bool isPause)
    {
        animation.enabled = !isPause;
    }
        

    void StrafeLeft()
    {
    }

    void StrafeRight()
    {
    }
    
    void StrafeUp()
    {
    }
        
    void StrafeDown()
    {
    }

    void Activated()
    {
        So.und.playSound(sfxMount);
        animation.enabled = true;
        InvokeRepeating("PlaySfxLoop",1.0f,1.0f);
    }

    void Warning()
    {
        CancelInvoke("PlaySfxLoop");
        So.und.playSound(sfxCrash);
    }

    void PlaySfxLoop()
    {
        So.und.playSound(sfxLoop);
    }


    void Deactivate()
    {
        transform.position = Vector3.zero;
    }
}
