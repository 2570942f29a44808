/*
 * Button that steps the selected character id forward or back, once on press and then repeatedly
 * every inputRate seconds while held.
 */
using UnityEngine;

public class UiCharacterSelectPress : MonoBehaviour {
	public bool isIncrement;
	public AudioClip sfx;
	public float inputRate = 1.0f;
	
	float mPressTime = 0;

	void OnMouseDown() {
		if (GuiHome.sIsInput) {
			// With inputRate 1, a press at t=5 fires at once and then repeats at t=6, 7 and so on
			// until OnMouseUp cancels it.
			float diffTime = Time.time - mPressTime;
			if (diffTime >= inputRate) {
				Press();
			}
		
			InvokeRepeating("Press", inputRate, inputRate);
		}
	}

	void OnMouseUp() {
		if (GuiHome.sIsInput) {
			CancelInvoke("Press");
		}
	}
	
	void Press() {
		if (GuiHome.sIsInput) {
			if (sfx != null) {
				So.und.playSound(sfx);
			}
			
			int numOfCharacter = User.sInstance.GetCharacterId();
			if (isIncrement) {
				numOfCharacter++;
				if (numOfCharacter >= User.kMaxCharacters) {
					numOfCharacter = 0;
				}	
			} else {
				numOfCharacter--;
				if (numOfCharacter < 0) {
					numOfCharacter = 2;
				}
			}
			User.sInstance.SetCharacterId(numOfCharacter);
			
			mPressTime = Time.time;
		}
	}
}
