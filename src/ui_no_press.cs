/*
 * Ignores clicks for 1.5 seconds after each enable, then calls CancelMedpack on the in-game UI for
 * each click.
 */
using UnityEngine;

public class ui_no_press : MonoBehaviour {

	public Ui_in_game Ui_in_gameScript;

    bool mIsOn = false;

    void OnEnable() 
    {
        mIsOn = false;
        Invoke("On", 1.5f);
    }

    void On()
    {
        mIsOn = true;
    }

    void OnMouseDown()
    {
        if (mIsOn)
        {
            Ui_in_gameScript.CancelMedpack();
        }
    }
	
}
