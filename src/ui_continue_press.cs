/*
 * Ignores clicks for one second after each enable, then calls UseMedpack on the in-game UI for
 * each click.
 */
using UnityEngine;

public class ui_continue_press : MonoBehaviour {

	public Ui_in_game Ui_in_gameScript;

    bool mIsOn = false;

    void OnEnable() 
    {
        mIsOn = false;
        Invoke("On", 1.0f);
    }

    void On()
    {
        mIsOn = true;
    }

    void OnMouseDown()
    {
        if (mIsOn)
        {
            Ui_in_gameScript.UseMedpack();
        }
    }
	
}
