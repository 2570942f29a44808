/*
 * Shows the high score of the currently selected character, refreshing it at start and whenever
 * the character id changes.
 */
using UnityEngine;

public class UiBestRun : MonoBehaviour {

	public TextMesh scoreText;
	public AudioClip sfx;

	void OnDisable(){
		User.onCharacterId -= OnCharacterId;
	}

	void OnEnable() {
		User.onCharacterId += OnCharacterId;
	}

	void Start() {
		OnCharacterId(User.sInstance.GetCharacterId());
	}

	private void OnCharacterId(int inId ) {
		scoreText.text = User.sInstance.GetHighScore(User.sInstance.GetCharacterId()).ToString();
	}
}
