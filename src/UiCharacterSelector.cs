/*
 * Lets a horizontal drag on this object change the selected character by one step per press, and
 * shows either the play button or the buy button depending on whether that character is owned.
 * Ownership is rechecked on every character change and every inventory change.
 */
using UnityEngine;

public class UICharacterSelector : MonoBehaviour {

	public GameObject playButton;
	public GameObject buyBonesButton;

	public AudioClip sfx;
	
	private Vector3 mMousePos;
	private bool mIsMouseDown;
	private bool mIsSwiped;

	void OnDisable() {
		User.onItemCount -= OnInventoryChanged;
		User.onCharacterId -= OnCharacterId;
	}

	void OnEnable() {
		User.onItemCount += OnInventoryChanged;
		User.onCharacterId += OnCharacterId;
	}

	void Start() {
		OnCharacterId(User.sInstance.GetCharacterId());
	}

	void Update() {
		if (mIsMouseDown && mIsSwiped == false) {
			Vector3 force = Input.mousePosition - mMousePos;
			if (Mathf.Abs(force.x) > 10.0f) {
				if (GuiHome.sIsInput) {
					if (sfx != null) {
						So.und.playSound(sfx);
					}
					int numOfCharacter = User.sInstance.GetCharacterId();
					// Because the drag already exceeds 10 pixels here, this test means a leftward
					// drag, which advances to the next id; a rightward drag goes back.
					if (force.x < 10.0f) {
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
				}
				
				mMousePos = Input.mousePosition;
				// Only one step per press; OnMouseDown clears the flag.
				mIsSwiped = true;
			}
		}
	}

	void OnMouseDown() {
		mMousePos = Input.mousePosition;
		mIsMouseDown = true;
		mIsSwiped = false;
	}
	
	void OnMouseUp() {
		mIsMouseDown = false;
		mIsSwiped = false;
	}

	private void OnCharacterId(int inId ) {
		if (User.sInstance.GetItemCount("Character" + User.sInstance.GetCharacterId()) > 0) {
			playButton.SetActive(true);
			buyBonesButton.SetActive(false);
		} else {
			playButton.SetActive(false);
			buyBonesButton.SetActive(true);
		}
	}

	private void OnInventoryChanged(string inName, int inAmount) {
		OnCharacterId(User.sInstance.GetCharacterId());
	}
}
