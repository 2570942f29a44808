/*
 * Button handler for the pause and stats screens. On click it finds a GuiPaused, or else a
 * GuiStats, plays the optional sound and press animation, and then forwards uiButtonName to that
 * screen's OnPress after delay seconds.
 */
using UnityEngine;

public class GuiPausePress : MonoBehaviour 
{
	public string		uiButtonName;
	public AnimationClip 	pressAnimation; 
	public Animation	animationChild;
	public AudioClip	sfx;
	public float		delay;
	
    GuiPaused           mUi;
	
	void OnMouseDown()
	{
		mUi = FindObjectOfType(typeof(GuiPaused)) as GuiPaused;
                
        if (!mUi)
        {
            // GuiStats derives from GuiPaused, so it fits the same field.
            mUi = FindObjectOfType(typeof(GuiStats)) as GuiStats;
        }
        
		if (mUi != null)
		{				
			if (sfx != null)
			{
				So.und.playSound( sfx);
			}
	
			if ((pressAnimation != null) && (animationChild != null))
			{
				animationChild.Play(pressAnimation.name);
			}
			Invoke( "Execute", delay );
		}
	}
	
    void Execute()
    {
        mUi.OnPress( uiButtonName);    
    }
}
