/*
 * Button handler for the results screen. When GuiResults.sIsInput allows, it plays the optional
 * sound and press animation and forwards uiButtonName to GuiResults.OnPress after delay seconds.
 * After 1 second it switches to loopAnimation if one is set.
 */
using UnityEngine;

public class GuiResultsPress : MonoBehaviour 
{
	public string		uiButtonName;
	public AnimationClip 	pressAnimation; 
	public AnimationClip 	loopAnimation; 
	public Animation	animationChild;
	public AudioClip	sfx;
	
    GuiResults           mUi;
	
    public float		delay	=	0.5f;

    void OnMouseDown()
    {
        // Checked before the lookup, so clicks made while input is off trigger no sound, animation
        // or action.
        if (!GuiResults.sIsInput)
        {
            return;    
        }

        mUi = FindObjectOfType(typeof(GuiResults)) as GuiResults;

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
            // With the default delay of 0.5 s, the press is forwarded half a second before the
            // loop animation resumes.
            Invoke("ContinueIdle", 1.0f);
		}
    }

    void Execute()
    {
        mUi.OnPress( uiButtonName);    
    }

    void ContinueIdle()
    {
        if (loopAnimation != null)
        {
            animationChild.Play(loopAnimation.name);    
        }
    }
}
