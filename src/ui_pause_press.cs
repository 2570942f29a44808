/*
 * Calls Pause on the in-game UI on every click.
 */
using UnityEngine;

public class ui_pause_press : MonoBehaviour {

	public Ui_in_game Ui_in_gameScript;

    void OnMouseDown()
    {
        Ui_in_gameScript.Pause();
    }
}
