/*
 * Relays a tap to its store slot after delay seconds, playing the optional sound and press
 * animation immediately so they show before the slot acts.
 */
using UnityEngine;

public class UiCoinStoreSlotPress : MonoBehaviour
{
	public string			uiButtonName;
	public AnimationClip 	pressAnimation;
	public Animation 		animationChild;
	public AudioClip		sfx;
	public float		 	delay = 0.5f;
	public UiCoinStoreSlot	slot;

	void OnMouseDown()
	{
		if (slot)
		{
			if (sfx)
			{
				So.und.playSound(sfx);
			}
			
			if (pressAnimation && animationChild)
			{
				animationChild.Play(pressAnimation.name);
			}
			
			Invoke("Execute", delay);
		}
	}

	void Execute()
	{
		slot.OnPress(uiButtonName);
	}
}
