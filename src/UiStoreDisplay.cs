/*
 * Builds and runs the store screen: picks a background by aspect ratio, lays out item slots and
 * product slots in vertical columns, and switches between the items, products and help tabs.
 * Layout walks a y value downward from 0, placing dividers and slot copies as it goes; expanding a
 * slot pushes everything below it further down. SetCoins and SetCash update the balance labels and
 * replay their animations.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIStoreDisplay : MonoBehaviour
{
	public TextMesh coins;
	public Animation coinAnim;
	public TextMesh cash;
	public Animation cashAnim;
	public float	 gapDiv = 1;
	public float	 gapExpand = 64;
	public GameObject   scroll;
	public GameObject   singleUseDivider;
	public GameObject   upgradesDivider;
	public GameObject   charactersDivider;
	public GameObject	slot;

	public GameObject coinDivider;
	public GameObject coinSlot;
	public GameObject coinScroll;

	public float	   gap;
	public GameObject   bg_640X960;
	public GameObject   bg_768X1024;
	public GameObject   bg_691X1229;

	public Renderer		itemsButton;
	public Renderer		helpButton;
	public Renderer		productsButton;

	public Texture[]	itemsButtonTextures;
	public Texture[]	helpButtonTextures;
	public Texture[]	productsButtonTextures;

	public GameObject	help;

	public void Start()
	{
		bg_640X960.SetActive(false);
		bg_768X1024.SetActive(false);
		bg_691X1229.SetActive(false);

		StartCoroutine("BG");
	}

	IEnumerator BG(){
		// The background is chosen at the end of the first frame rather than in Start.
		yield return new WaitForEndOfFrame();
		// Only a 2:3 or 640:1136 ratio gets its own background; every other ratio, matched or not,
		// gets bg_768X1024.
		if(Mathf.Approximately(IosCameraSelector.sAspectRatio, 320.0f / 480.0f)){//640 480
			bg_640X960.SetActive(true);
		}else if(Mathf.Approximately(IosCameraSelector.sAspectRatio, 3.0f / 4.0f)){//768 1024
			bg_768X1024.SetActive(true);
		}else if(Mathf.Approximately(IosCameraSelector.sAspectRatio, 640f / 1136f)){//691 1229
			bg_691X1229.SetActive(true);
		}else if(Mathf.Approximately(IosCameraSelector.sAspectRatio, 9f / 16f) || 
		         Mathf.Approximately(IosCameraSelector.sAspectRatio, 480.0f / 854.0f)){ //Nexus 7 and Galaxy S3 or 768 1368
			bg_768X1024.SetActive(true);
		}else if(Mathf.Approximately(IosCameraSelector.sAspectRatio, 640f / 1024f)){ //768 1229
			bg_768X1024.SetActive(true);
		}else if(Mathf.Approximately(IosCameraSelector.sAspectRatio, 600f / 1024f)){ //768 1311
			bg_768X1024.SetActive(true);
		}else if(Mathf.Approximately(IosCameraSelector.sAspectRatio, 480f / 800f)){ // 768 1280
			bg_768X1024.SetActive(true);
		}else{
			bg_768X1024.SetActive(true);
		}
	}

	public void SetupItems()
	{
		Vector3 pos;
		GameObject go;
		
		Item[] items = ItemManager.sInstance.items;

		// Array.Sort orders items by Item's own comparison.
		Array.Sort (items);
	
		// A divider is placed only when the category changes, so each category's items must be
		// adjacent after sorting.
		Item.Category oldCategory = Item.Category.kNone;
		
		float y = 0;
		for (int i = 0; i < items.Length; i++)
		{
			Item item = items[i];

			if (item.category != oldCategory)
			{
				oldCategory = item.category;
				if (oldCategory == Item.Category.kSingleUse) {
					pos = singleUseDivider.transform.position;
					pos.y = y;
					singleUseDivider.transform.position = pos;
				} else if (oldCategory == Item.Category.kUpgrade) {
					pos = upgradesDivider.transform.position;
					pos.y = y;
					upgradesDivider.transform.position = pos;
				}
				 // With gapDiv 1 and gap 2, a divider at y=0 puts the first slot at -1 and the
				 // second at -3.
				 y -= gapDiv;
			}

			// Hidden items take no vertical space; a category change consumes gapDiv even for a
			// category without a divider.
			if (item.isShowInShop)
			{
				go = Instantiate(slot) as GameObject;
				go.transform.parent = scroll.transform;
				go.transform.position = new Vector3(go.transform.position.x, y, go.transform.position.z);
				go.GetComponent<UiStoreSlot>().Set(item);

				y -= gap;
			}
		}
	}

	/// <summary>
	/// Called with isExpand true and then false for the same slot, the two shifts cancel out.
	/// </summary>
	public void OnItemSlotExpand(bool isExpand, UiStoreSlot storeSlot)
	{
		Transform tr = scroll.transform;

		foreach (Transform go_tr in tr)
		{
			// Compared in world y, so only children lower than the slot move; the slot itself
			// stays put.
			if (go_tr.position.y < storeSlot.transform.position.y)
			{
				if (isExpand)
				{
					go_tr.position -= Vector3.up * gapExpand;
				}
				else
				{
					go_tr.position += Vector3.up * gapExpand;
				}
			}
		}
	}

	public void SetupProducts()
	{
		Vector3 pos;
		GameObject go;
		
		GemProduct[] products = GemProductManager.sInstance.products;		
		
		float y = 0;
		
		pos = coinDivider.transform.position;
		pos.y = y;
		coinDivider.transform.position = pos;
		// With gap 100, the divider sits at 0, the first shown product at -60 and the next at
		// -120.
		y -= gap * 0.6f;
		
		for (int i = 0; i < products.Length; i++)
		{
			GemProduct item = products[i];
			
			// Unavailable or hidden products leave no gap.
			if (item.isAvailable && item.isShowInStore)
			{
				go = Instantiate(coinSlot) as GameObject;
				go.transform.parent = coinScroll.transform;
				go.transform.position = new Vector3(go.transform.position.x, y, go.transform.position.z);
				go.GetComponent<UiCoinStoreSlot>().Set(item);
				
				y -= gap * 0.6f;
			}
		}
	}

	public void ShowProducts() {
		UiStoreSlot.Collapse();

		help.SetActive(false);
		coinScroll.SetActive(true);
		scroll.SetActive(false);
		UiStoreSlot.UpdateAllSlots();
		
		// Texture index 1 marks the active tab and its collider is disabled so it cannot be
		// pressed again; index 0 and an enabled collider mark the others. Each texture array needs
		// two entries.
		itemsButton.renderer.material.mainTexture = itemsButtonTextures[0];
		itemsButton.collider.enabled = true;
		productsButton.renderer.material.mainTexture = productsButtonTextures[1];
		productsButton.collider.enabled = false;
		helpButton.renderer.material.mainTexture = helpButtonTextures[0];
		helpButton.collider.enabled = true;
	}

	public void ShowItems() {
		UiStoreSlot.Collapse();
		UiStoreSlot.UpdateAllSlots();

		help.SetActive(false);
		coinScroll.SetActive(false);
		scroll.SetActive(true);
		
		itemsButton.renderer.material.mainTexture = itemsButtonTextures[1];
		itemsButton.collider.enabled = false;
		UiStoreSlot.UpdateAllSlots();
		productsButton.renderer.material.mainTexture = productsButtonTextures[0];
		productsButton.collider.enabled = true;
		helpButton.renderer.material.mainTexture = helpButtonTextures[0];
		helpButton.collider.enabled = true;
	}

	public void ShowHelp() {
		// Unlike the other tabs, help does not collapse or refresh the slots.
		coinScroll.SetActive(false);
		scroll.SetActive(false);
		help.SetActive(true);

		itemsButton.renderer.material.mainTexture = itemsButtonTextures[0];
		itemsButton.collider.enabled = true;
		productsButton.renderer.material.mainTexture = productsButtonTextures[0];
		productsButton.collider.enabled = true;
		helpButton.renderer.material.mainTexture = helpButtonTextures[1];
		helpButton.collider.enabled = false;
	}

	public void SetCoins(int coins) {
		this.coins.text = coins.ToString();
		coinAnim.Play();
	}

	public void SetCash(int cash) {
		this.cash.text = cash.ToString();
		cashAnim.Play();
	}
}
