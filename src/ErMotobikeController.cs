/*
 * Plays the motorbike's animation clips for running, jumping, ducking and strafing, and plays the
 * mount and crash sounds. While enabled, it pauses its animation through ErController's pause
 * event.
 */
using UnityEngine;

/// <summary>
/// Motorbike light mount; the duck clip names are editable fields, the others are fixed names.
/// </summary>
[AddComponentMenu("EndlessRunner/ErMotobikeController")]
public class ErMotobikeController : MonoBehaviour
{
    public string duckToRun = "Motorbike_DuckToRun";
    public string duckIdle = "Motorbike_DuckIdle";
    public string runToDuck = "Motorbike_RunToDuck";
    public AudioClip sfxMount;
    public AudioClip sfxCrash;
    private Vector3 mOrigPos;

    void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed
        // bike from receiving pause calls.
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

    void Awake()
    {
        // Activated moves the bike back to this recorded start position, so each mount begins from
        // the same spot.
        mOrigPos = transform.position;
    }

    void Jump()
    {
        animation.Play("Motorbike_Jump");
    }

    void Land()
    {
        animation.CrossFade("Motorbike_Running", 0.1f);
    }

    void StartRoll()
    {
        animation.CrossFade(runToDuck, 0.1f);
        // The queued crossfade starts the idle clip only after the duck transition ends.
        animation.CrossFadeQueued(duckIdle, 0.1f);
    }

    void StopRoll()
    {
        animation.CrossFade(duckToRun, 0.1f);
        animation.CrossFadeQueued("Motorbike_Running", 0.1f);
    }

    void StrafeLeft()
    {
        animation.CrossFade("Motorbike_strafe_left", 0.1f);
        animation.CrossFadeQueued("Motorbike_Running", 0.1f);
    }

    void StrafeRight()
    {
        animation.CrossFade("Motorbike_strafe_right", 0.1f);
        animation.CrossFadeQueued("Motorbike_Running", 0.1f);
    }

    void Activated()
    {
        So.und.playSound(sfxMount);
        transform.position = mOrigPos;
        // Re-enables the animation in case a pause left it disabled.
        animation.enabled = true;
        animation.Play("Motorbike_Running");
    }

    void Deactivate()
    {
        So.und.playSound(sfxCrash);
    }
}
