/*
 * Forwards a mouse press on this object to the scene's GuiHome as OnPress(uiButtonName), after
 * playing an optional sound and press animation.
 */
using UnityEngine;

public class GuiHomePress : MonoBehaviour
{
    public string uiButtonName;
    public AnimationClip pressAnimation;
    public Animation animationChild;
    public AudioClip sfx;

    void OnMouseDown()
    {
        // Nothing happens if no GuiHome exists. Sound and animation still play while GuiHome
        // ignores input, because sIsInput is only checked inside OnPress.
        GuiHome uiScreen = FindObjectOfType(typeof(GuiHome)) as GuiHome;
        if (uiScreen)
        {
            if (sfx)
            {
                So.und.playSound(sfx);
            }
            if (pressAnimation && animationChild)
            {
                animationChild.Play(pressAnimation.name);
            }
            uiScreen.OnPress(uiButtonName);
        }
    }
}
