/*
 * Debounces a power-up button. The first click plays the optional clip and, after delay seconds,
 * calls ActivatePowerUp with buttonName; clicks in between are ignored.
 */
using UnityEngine;

public class ui_powerup_press : MonoBehaviour {

	public Ui_in_game Ui_in_gameScript;
    public string buttonName;
    public Animation anim;
    public AnimationClip clip;
    public float delay;

    private bool mIsPressed = false;

    void OnMouseDown()
    {
        if (!mIsPressed)
        {
            if (anim &&
                clip &&
                clip.name != string.Empty)
            {
                anim.Play(clip.name);
            }
            mIsPressed = true;
            Invoke("Press", delay);
        }
    }

    void Press()
    {
        // Clearing the flag here re-enables the button once the activation is sent.
        mIsPressed = false;
        Ui_in_gameScript.ActivatePowerUp(buttonName);
    }
}
