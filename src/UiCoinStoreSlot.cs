/*
 * Displays one store product and starts its purchase; any inventory change redraws it, so an owned
 * character product swaps its buy button for an unlocked label.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiCoinStoreSlot : MonoBehaviour
{
	public GameObject 	button;
	public GameObject 	image;
	public GameObject 	buyButton;
	public TextMesh 	price;
	public TextMesh 	description;
	public TextMesh		unlocked;

	GemProduct 			mProduct;

	void OnEnable()
	{
		User.onItemCount += OnItemCount;
	}

	void OnDisable()
	{
		User.onItemCount -= OnItemCount;
	}

	private void OnItemCount(string name, int value)
	{
		Set();
	}

	public void Set(GemProduct product = null)
	{
		// Calling Set with no product reuses the stored one, so the first call must pass a product
		// before any inventory event arrives.
		if (product != null)
		{
			mProduct = product;
		}

		price.text = mProduct.price;
		description.text = mProduct.Title;
		image.renderer.material.mainTexture = mProduct.texture;


		unlocked.gameObject.SetActive(false);

		if (mProduct.ID.Contains("Character") && User.sInstance.GetItemCount(mProduct.ID) > 0)
		{
			button.SetActive(false);
			unlocked.gameObject.SetActive(true);
		}
	}

	public void OnPress(string inName)
	{
		if (GuiShop.sIsInput == false)
		{
			return;
		}

		switch (inName)
		{
			case "buy":
			// Clearing the shared shop input flag makes further OnPress calls return early.
			GuiShop.sIsInput = false;

			Dictionary<string, string> param = new Dictionary<string, string> ();
			param ["name"] = mProduct.ID;
			FlurryAnalytics.sInstance.TrackEvent ("Buy IAP Click", false, param);
				
			GemProductManager.sInstance.Purchase(mProduct);
				break;
		}
	}
}
