/*
 * Options screen that, on Start, creates the options button prefab as a child of this screen's
 * transform.
 */
using UnityEngine;

public class GuiOptions : UiScreen 
{
	void Start()
	{
		GameObject ui = Instantiate( Resources.Load( "UI/pf_options_button")) as GameObject;
		ui.transform.parent	=	transform;
	}	
}
