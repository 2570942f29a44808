/*
 * Shows cash or gems, chosen by isCash and kept current through the matching User event, and opens
 * the shop screen with the coins parameter when tapped.
 */
using UnityEngine;

public class UiCoinShopPress : MonoBehaviour {
	public AudioClip sfx;
	public TextMesh coinsTxt;
	public bool isCash;
	
	void OnDisable() {
		// isCash must not change while enabled, or unsubscribing targets the wrong event.
		if (isCash) {
			User.onCashChange -= OnChanged;
		} else {
			User.onGemsChange -= OnChanged;
		}
	}
	
	void OnEnable() {
		if (isCash) {
		User.onCashChange += OnChanged;
		} else {
		User.onGemsChange += OnChanged;
		}
	}
	
	void Start() {
		if (isCash) {
			OnChanged(User.sInstance.GetCash());
		} else {
			OnChanged(User.sInstance.GetGems());
		}
	}
	
	private void OnChanged(int amount) {
		coinsTxt.text = amount.ToString();
	}
	
	void OnMouseDown(){
		if (GuiHome.sIsInput) {
			if (sfx != null) {
				So.und.playSound(sfx);
			}
			
			UiManager.AddScreen("GuiShop", "coins", true, false);
		}
	}
}
