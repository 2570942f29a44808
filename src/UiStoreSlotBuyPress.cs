/*
 * Forwards a click on a store button to UiStoreSlot.OnPress with its uiButtonName after delay
 * seconds, first playing an optional sound and press animation. Clicks are ignored after a scroll
 * drag, and until one second after Execute runs.
 */
using UnityEngine;

public class UiStoreSlotBuyPress : MonoBehaviour
{
	public string uiButtonName;
	public AnimationClip pressAnimation;
	public Animation animationChild;
	public AudioClip sfx;
	public UiStoreSlot slot;
	public float delay = 0.5f;
	
	private bool mIsEnabled = true;
	
	private void OnMouseUp()
	{
		if (mIsEnabled && !UiTouchScroll.sDidScroll && slot) 
		{
			if (sfx) So.und.playSound(sfx);
			if (pressAnimation && animationChild) animationChild.Play(pressAnimation.name);
			// This blocks repeat presses until Enable runs.
			mIsEnabled = false;
			Invoke("Execute",delay);
		}
	}

	private void Execute()
	{
		slot.OnPress(uiButtonName);
		Invoke("Enable",1);
	}
	
	private void Enable()
	{
		mIsEnabled = true;
	}
}
