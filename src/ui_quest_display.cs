/*
 * Shows a quest-complete popup that plays its enter sound and sets the quest texture and texts.
 * After 1.5 seconds it plays the exit sound, and 0.3 seconds later it destroys itself.
 */
using UnityEngine;
using System.Collections;

public class ui_quest_display : MonoBehaviour {

	public GameObject questMesh;
	public Texture[] questTexture;
	public TextMesh descriptionText;
	public TextMesh numText;

    public AudioClip sfxQuestEnter;
    public AudioClip sfxQuestExit;

    public Transform offset = null;
	
	public void DisplayQuestAchieve(int inputQuest, string inDescription)
	{
		questMesh.renderer.material.mainTexture = questTexture[inputQuest];

        audio.PlayOneShot(sfxQuestEnter);

        descriptionText.text = inDescription;

        // inputQuest is zero-based: quest 0 uses questTexture[0] and shows "1".
        numText.text = (inputQuest+1).ToString();

		StartCoroutine("DisplayQuestAchieveExit");
	}

    IEnumerator DisplayQuestAchieveExit()
    {
        yield return new WaitForSeconds(1.5f);

        audio.PlayOneShot(sfxQuestExit);

        yield return new WaitForSeconds(0.3f);

        Destroy(this.gameObject);
    }
}
