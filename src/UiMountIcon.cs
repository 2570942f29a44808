/*
 * Shows the mount texture for the selected character, so mountTexture needs an entry for every
 * character id.
 */
using UnityEngine;

public class UiMountIcon : MonoBehaviour {
	
	public Texture[]	mountTexture;

	void OnDisable() {
		User.onCharacterId -= OnCharacterId;
	}
	
	void OnEnable() {
		User.onCharacterId += OnCharacterId;
	}
	
	void Start() {
		OnCharacterId(User.sInstance.GetCharacterId());
	}
	
	private void OnCharacterId(int inId ) {
		renderer.material.mainTexture = mountTexture[User.sInstance.GetCharacterId() ];
	}
}
