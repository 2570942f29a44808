/*
 * Places each home-screen character on a carousel: the selected id at x=0, the next id (wrapping
 * to 0) at x=10, all others at x=-10, and slides them there when the selection changes. The
 * selected character plays a random voice clip every 13 seconds while the shop screen is closed,
 * and runs forward when OnPlay is called. sVox is shared by all instances, so a new clip stops the
 * previous one.
 */
using UnityEngine;

public class UiHomeCharacter : MonoBehaviour {
	private static Sound 	sVox;

	public int 			id;
	public float		runSpeed = 1;
	public float 		changeSpeed = 10;
	public AnimationClip	runAnimClip;
	public GameObject 		unlockIcon;
	public AudioClip[]		vfx;
	public AudioClip		vfxStart;
	public TextMesh 		nameText;

	
	/// <summary>
	/// mDestX is where the current slide stops; mX is where the character snaps once it passes
	/// mDestX, and differs only when a new target arrives mid-slide.
	/// </summary>
	private float		mDestX;
	private float		mX;
	private float		mVX;
	private bool		mIsRunning;

	void OnDisable(){
		CancelInvoke("VoiceOver");
		User.onItemCount -= OnInventoryChanged;
		User.onCharacterId -= OnCharacterId;
	}
	
	void OnEnable() {
		User.onItemCount += OnInventoryChanged;
		User.onCharacterId += OnCharacterId;
	}
	

	// Use this for initialization
	void Start () {
		if (id != User.sInstance.GetCharacterId()) {
			Vector3 pos = transform.position;
			int numOfCharacter = User.sInstance.GetCharacterId() + 1;
			if (numOfCharacter >= User.kMaxCharacters) {
				numOfCharacter = 0;
			}
			if (numOfCharacter == id) {
				pos.x = mX = mDestX = 10;
			} else {
				pos.x = mX = mDestX = -10;
			}
			transform.position = pos;
		} else if (vfx != null && vfx.Length > 0) {
			InvokeRepeating("VoiceOver", 0, 13f);
		}
		
		unlockIcon.SetActive(User.sInstance.GetItemCount("Character" + id) == 0); 
	}
	
	// Update is called once per frame
	void Update () {
		if (mIsRunning) {
			transform.Translate( transform.forward * Time.deltaTime * runSpeed );
		} else {
			Vector3 pos;
			if (mVX > 0) {
				transform.Translate( transform.right * Time.deltaTime * mVX );
				// On passing the target the speed is zeroed and x snapped, removing any overshoot
				// from the last frame's step.
				if (transform.position.x > mDestX) {
					mVX = 0;
					pos = transform.position;
					if (mX != mDestX) {
						pos.x = mX;
					} else {
						pos.x = mDestX;
					}
					transform.position = pos;
				}
			} else if (mVX < 0) {
				transform.Translate( transform.right * Time.deltaTime * mVX );
				if (transform.position.x < mDestX) {
					mVX = 0;
					pos = transform.position;
					if (mX != mDestX) {
						pos.x = mX;
					} else {
						pos.x = mDestX;
					}
					transform.position = pos;
				}
			}
		}
	}
	
	public void OnPlay() {
		if (id == User.sInstance.GetCharacterId()) {
			if (sVox != null) {
				sVox.stop();
			}
			if (vfxStart != null) {
				So.und.playSound(vfxStart);
			}
			animation.Play(runAnimClip.name);
			mIsRunning = true;
			// Detaching the name text leaves it in place while the character runs away.
			nameText.transform.parent = null;
		}
	}

	private void OnInventoryChanged(string inName, int inAmount) {
		OnCharacterId(User.sInstance.GetCharacterId());
	}

	private void VoiceOver() {
		if (UiManager.HasScreen("GuiShop") == false) {
			int rndId = Random.Range(0, vfx.Length);
			if (sVox != null) {
				sVox.stop();
			}
			sVox = So.und.playSound(vfx[rndId]);
		}
	}

	private void OnCharacterId(int inId ) {
		if (inId == id) {
			if (vfx != null && vfx.Length > 0) {
				CancelInvoke("VoiceOver");
				InvokeRepeating("VoiceOver", 0, 13f);
			}
		} else {
			CancelInvoke("VoiceOver");
		}
		
		unlockIcon.SetActive(User.sInstance.GetItemCount("Character" + id) == 0);
		
		int numOfCharacter;
		Vector3 pos = transform.position;
		// This character was the selected one: if it is next after the new selection it slides
		// right to x=10, otherwise left to x=-10.
		if (pos.x == 0 && inId != id) {
			numOfCharacter = inId + 1;
			if (numOfCharacter >= User.kMaxCharacters) {
				numOfCharacter = 0;
			}			
			if (numOfCharacter == id) {
				mX = mDestX = 10;
				mVX = changeSpeed;
			} else {
				mX = mDestX = -10;
				mVX = -changeSpeed;
			}
		} else if (inId == id) {
			mX = mDestX = 0;
			if (transform.position.x > 0) {
				mVX = -changeSpeed;
			} else {
				mVX = changeSpeed;
			}
		} else {
			pos = transform.position;
			numOfCharacter = inId + 1;
			if (numOfCharacter >= User.kMaxCharacters) {
				numOfCharacter = 0;
			}			
			if (numOfCharacter == id) {
				pos.x = 10;
			} else {
				pos.x = -10;
			}
			
			// Mid-slide only mX changes, so the current slide finishes and then snaps to the new
			// side; a resting character jumps there at once.
			if (mVX != 0) {
				mX = pos.x;
			} else {
				mX = mDestX = pos.x;
				transform.position = pos;
			}
		}
	}
}
