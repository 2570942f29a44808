/*
 * Plays its optional sound on click, then passes buttonName to Ui_options.OnPress.
 */
using UnityEngine;

public class Ui_optionsPress : MonoBehaviour
{

	public Ui_options ui;
	public string buttonName;
	public AudioClip sfx;
	
	void OnMouseDown()
	{
		if (sfx)
		{
			So.und.playSound(sfx);
		}
		ui.OnPress(buttonName);
	}
}
