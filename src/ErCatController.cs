/*
 * Animates a cat mount by clip name; the three duck clip names can be changed in the Inspector.
 * Each action cross-fades over 0.1 seconds and queues its follow-up. A roll ducks and holds the
 * duck idle, then StopRoll returns to the run.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErCatController")]
public class ErCatController : MonoBehaviour
{
    public string duckToRun = "Donkey_DuckToRun";
    public string duckIdle = "Donkey_DuckIdle";
    public string runToDuck = "Donkey_RunToDuck";
    public AudioClip sfxMount;
    public AudioClip sfxCrash;
    private Vector3 mOrigPos;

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

    void Awake()
    {
        mOrigPos = transform.position;
    }

    void Jump()
    {
      animation.Play("cat_jump_up");
    }

    void Land() {
      animation.CrossFade("cat_jump_down", 0.1f);
      animation.CrossFadeQueued("cat_run", 0.1f);
    }

    void StartRoll()
    {
        animation.CrossFade(runToDuck, 0.1f);
        animation.CrossFadeQueued(duckIdle, 0.1f);
    }

    void StopRoll()
    {
        animation.CrossFade(duckToRun, 0.1f);
        animation.CrossFadeQueued("cat_run", 0.1f);
    }

    void StrafeLeft()
    {
        animation.CrossFade("strafe_L", 0.1f);
        animation.CrossFadeQueued("cat_run", 0.1f);
    }

    void StrafeRight()
    {
        animation.CrossFade("strafe_R", 0.1f);
        animation.CrossFadeQueued("cat_run", 0.1f);
    }

    void Activated()
    {
        So.und.playSound(sfxMount);
        // Awake recorded the spawn position, so each activation starts back at that spot.
        transform.position = mOrigPos;
        animation.enabled = true;
        animation.Play("cat_run");
    }

    void Deactivate()
    {
        So.und.playSound(sfxCrash);
    }
}
