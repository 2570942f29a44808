/*
 * Title screen that creates its prefab under this screen's transform and fades to the menu track
 * unless that track is already playing.
 */
using UnityEngine;

public class GuiTitle : UiScreen 
{
	void Start()
	{
		GameObject title	= 	Instantiate( Resources.Load( "UI/GuiTitle")) as GameObject;
		title.transform.parent	=	transform;
		
        if (MusicTrackManager.sInstance && !MusicTrackManager.sInstance.IsPlaying("Menu"))
        {
            MusicTrackManager.sInstance.FadeIn("Menu");    
        }
	}	
}
