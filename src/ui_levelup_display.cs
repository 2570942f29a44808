/*
 * Plays a level-up popup. DisplayLevelUp optionally writes the multiplier and plays the enter
 * sound and popup clip. The coroutine plays the exit sound after 1.5 seconds and destroys the
 * object 0.3 seconds later.
 */
using UnityEngine;
using System.Collections;

public class ui_levelup_display : MonoBehaviour {

	public GameObject animObject;
	public TextMesh levelMultiplyText;
    public AnimationClip popupAnim;

    public AudioClip sfxEnter;
    public AudioClip sfxExit;

    public Transform offset = null;

    public bool hasText = true;
	
	public void DisplayLevelUp(int inMultiplier)
	{
		if (hasText)
			levelMultiplyText.text = inMultiplier.ToString();
		
		// Sounds play through the object's AudioSource, which must exist whenever a clip is set.
		if (sfxEnter)
        {
            audio.PlayOneShot(sfxEnter);
        }

        animObject.animation.Play(popupAnim.name);
        StartCoroutine("DisplayQuestAchieveExit");
	}

    IEnumerator DisplayQuestAchieveExit()
    {
        yield return new WaitForSeconds(1.5f);

        if (sfxExit)
        {
            audio.PlayOneShot(sfxExit);
        }

        yield return new WaitForSeconds(0.3f);

        Destroy(this.gameObject);
    }
}
