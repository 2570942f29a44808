/*
 * Animates a bull mount through fixed clip names and shows a glow object while it is active.
 * Activated plays a sound, starts the running loop and shows the glow. Deactivate hides the glow
 * and plays the crash sound. Each strafe plays a side clip and queues the run.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErBullController")]
public class ErBullController : MonoBehaviour
{
    public AudioClip sound;
    public AudioClip sfxBullCrash;
    public GameObject glow;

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

    void Jump()
    {
      animation.Play("jump2");
    }


    void StrafeLeft()
    {
        animation.Play("Bull_Strafe_left");
        animation.PlayQueued("Bull_Running");
    }

    void StrafeRight()
    {
        animation.Play("Bull_Strafe_right");
        animation.PlayQueued("Bull_Running");
    }

    void Land() {
      animation.CrossFade("Bull_Running", 0.1f);
    }

    void Start()
    {
        Collider collider = GetComponent<Collider>();
        if (!collider){
            Debug.LogError("Powerup needs a collider!");
        } else {
            // Making the collider a trigger means overlaps raise trigger events and do not push
            // other bodies.
            collider.isTrigger = true;
        }
        glow.SetActive(false);
    }
    
    public void Deactivate()
    {
        glow.SetActive(false);
        So.und.playSound(sfxBullCrash);
    }

    void Activated()
    {
        So.und.playSound(sound);
        animation.enabled = true;
        animation.Play("Bull_Running");
        glow.SetActive(true);
    }
}
