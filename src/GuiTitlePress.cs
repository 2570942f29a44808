/*
 * Click handler on the title that logs the click, plays the optional sound and replaces GuiTitle
 * with GuiHome.
 */
using UnityEngine;

public class GuiTitlePress : MonoBehaviour 
{
	public AudioClip	sfx;
	
	void OnMouseDown()
	{
        FlurryAnalytics.sInstance.TrackEvent("GuiTitle:Click", false);

		if( sfx != null)
		{
			So.und.playSound( sfx);
		}
		
		UiManager.RemoveScreen("GuiTitle");
		UiManager.AddScreen( "GuiHome", string.Empty, true, false);
	}
}
