/*
 * Plays the optional sound and press animation on tap, then after delay seconds finds the GuiShop
 * in the scene and forwards uiButtonName to its OnPress.
 */
using UnityEngine;

public class UiStorePress : MonoBehaviour
{
	public string			uiButtonName;
	public AnimationClip 	pressAnimation;
	public Animation 		animationChild;
	public AudioClip		sfx;
	public float		 delay = 0.5f;
	
	void OnMouseDown()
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

	void Execute()
	{
		GuiShop guiShop = FindObjectOfType(typeof(GuiShop)) as GuiShop;
		guiShop.OnPress(uiButtonName);
	}
}
