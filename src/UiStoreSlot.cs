/*
 * Renders one store entry and handles its purchases. Set fills the texts, upgrade pips and the
 * coin and cash buttons from the stored Item and the user's balances. It also tags each button
 * with a name (buy_coins, out_coins, buy_cash or out_cash) that UiStoreSlotBuyPress later passes
 * back to OnPress. OnPress then buys, opens a not-enough-currency alert, or expands or collapses
 * the slot. The static sSlot tracks the expanded slot, so expanding one collapses the previous
 * one. After a purchase every slot is redrawn through UpdateAllSlots, because the balances they
 * show have changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UiStoreSlot : MonoBehaviour 
{
	/// <summary>
	/// The slot that is currently expanded, or null. It is set by an expand press and cleared by
	/// Collapse, by a collapse press, and by Start.
	/// </summary>
	public static UiStoreSlot sSlot;
	
	public GameObject image;
	public GameObject buyCashButton, buyCoinsButton;
	public Animation inventoryAnim;
	public GameObject[] upgradeLevels;
	public TextMesh priceCoins;
	public TextMesh priceCash;
	public TextMesh inventoryCount;
	public TextMesh description;
	public TextMesh descLine0;
	public TextMesh descLine1;
	public Texture upgradeOnTexture;
	public Texture upgradeOffTexture;
	public Texture buyCoinTexture;
	public Texture buyCashTexture;
	public Texture maxUpgradeTexture;
	public GameObject coinIcon; 
	public GameObject cashIcon; 
	public GameObject collapse;
	public GameObject expand;
	
	/// <summary>
	/// Set must first be given a non-null item, because calls without an argument reuse this one,
	/// and Buy and OnAlertClicked read it too.
	/// </summary>
	private Item mItem = null;
	
	private void Start()
	{
		expand.SetActive(false);
		collapse.SetActive(true);
		// Each slot clears the shared expanded slot when it starts, so a newly built store opens
		// with no slot expanded.
		sSlot = null;
	}

	public void Set(Item item = null)
	{
		// UpdateAllSlots calls this with no argument, which redraws the stored item against fresh
		// balances.
		if (item != null) mItem = item;
		description.text = mItem.description;
		descLine0.text = mItem.descLine0;
		descLine1.text = mItem.descLine1;
		
		int upgrade = 0;
		
		bool isUpgrade = true, isInventory = false, isUnlocked = false;
		
		// For kSingleUse and kCharacter items, upgrade stays 0, so their price is always taken
		// from index 0 of the cost arrays.
		if (mItem.category == Item.Category.kSingleUse) {
			foreach(GameObject go in upgradeLevels) { 
				go.SetActive(false);
			}
			int count = User.sInstance.GetItemCount(mItem.name);
			inventoryCount.gameObject.SetActive(true);
			inventoryCount.text = count.ToString();
		} else if (mItem.category == Item.Category.kUpgrade) {
				upgrade = User.sInstance.GetItemUpgrade(mItem.name);
				// The owned level is also the index into both cost arrays. For example, with three
				// coin costs and three cash costs, level 3 makes isUpgrade false.
				isUpgrade = upgrade < mItem.upgradeCosts.Length || upgrade < mItem.upgradeCostsCash.Length;
				inventoryCount.gameObject.SetActive(false);
				int ctr = 0;
				foreach(GameObject go in upgradeLevels) { 
					// Pips below the current level are shown as on. At level 2, the first two pips
					// light and the rest stay off.
					go.renderer.material.mainTexture = (ctr < upgrade) ? upgradeOnTexture : upgradeOffTexture;
					ctr++;
				}
		} else if (mItem.category == Item.Category.kCharacter) {
			foreach(GameObject go in upgradeLevels) { 
				go.SetActive(false);
			}
			// A kCharacter item counts as owned once its count is positive, and then both prices
			// show "Unlocked".
			isUnlocked = User.sInstance.GetItemCount(mItem.name) > 0;
			inventoryCount.gameObject.SetActive(false);
		}
		
		int currentPrice = 0;
		
		// If the price is zero, or the level is past the end of the array, this currency isn't
		// offered and the whole coin column is hidden.
		if (upgrade < mItem.upgradeCosts.Length && mItem.upgradeCosts[upgrade] > 0) {
			currentPrice = mItem.upgradeCosts[upgrade];
		}
		
		if (currentPrice <= 0) {
			priceCoins.gameObject.SetActive(false);
			coinIcon.SetActive(false);
			buyCoinsButton.SetActive(false);
		} else {
			buyCoinsButton.SetActive(true);
			// Coin prices are checked against the gem balance, which is the same balance Buy
			// reduces through SetGems.
			bool canAfford = (currentPrice<=User.sInstance.GetGems());
			// An affordable item that is still purchasable gets a live buy_coins button. An owned
			// character shows Unlocked instead. An item the user can't afford is tagged out_coins,
			// so a press opens an alert rather than buying.
			if (canAfford && isUpgrade && !isUnlocked) {
				priceCoins.gameObject.SetActive(true);
				priceCoins.text = currentPrice.ToString();
				buyCoinsButton.collider.enabled = true;
				buyCoinsButton.renderer.material.mainTexture = buyCoinTexture;
				buyCoinsButton.GetComponent<UiStoreSlotBuyPress>().uiButtonName = "buy_coins";
				coinIcon.SetActive(true);
			}
			else if (isUnlocked) {
				priceCoins.gameObject.SetActive(true);
				priceCoins.text = "Unlocked";
				coinIcon.SetActive(false);
				buyCoinsButton.SetActive(false);
			}
			else if (!isUpgrade) {
				priceCoins.gameObject.SetActive(false);
				coinIcon.SetActive(false);
				buyCoinsButton.renderer.material.mainTexture = maxUpgradeTexture;
				buyCoinsButton.collider.enabled = false;
			}
			else {
				priceCoins.gameObject.SetActive(true);
				priceCoins.text = currentPrice.ToString();
				buyCoinsButton.renderer.material.mainTexture = buyCoinTexture;
				buyCoinsButton.collider.enabled = true;
				buyCoinsButton.GetComponent<UiStoreSlotBuyPress>().uiButtonName = "out_coins";
			}
		}
		
		currentPrice = 0;
		
		// The cash column is chosen the same way as the coin column, using the cash cost array at
		// the same level index.
		if (upgrade < mItem.upgradeCostsCash.Length && mItem.upgradeCostsCash[upgrade] > 0) {
			currentPrice = mItem.upgradeCostsCash[upgrade];
		}
		
		if (currentPrice <= 0) {
			priceCash.gameObject.SetActive(false);
			cashIcon.SetActive(false);
			buyCashButton.SetActive(false);
		}
		else {
			buyCashButton.SetActive(true);
			// Cash prices are checked against GetCash, which is the balance Buy reduces through
			// SetCash.
			bool canAfford = (currentPrice<=User.sInstance.GetCash());
			if (canAfford && isUpgrade && !isUnlocked) {
				priceCash.gameObject.SetActive(true);
				priceCash.text = currentPrice.ToString();
				buyCashButton.collider.enabled = true;
				buyCashButton.renderer.material.mainTexture = buyCashTexture;
				buyCashButton.GetComponent<UiStoreSlotBuyPress>().uiButtonName = "buy_cash";
				cashIcon.SetActive(true);
			}
			else if (isUnlocked) {
				priceCash.gameObject.SetActive(true);
				priceCash.text = "Unlocked";
				cashIcon.SetActive(false);
				buyCashButton.SetActive(false);
			}
			else if (!isUpgrade) {
				priceCash.gameObject.SetActive(true);
				priceCash.text = "Full";
				cashIcon.SetActive(false);
				buyCashButton.renderer.material.mainTexture = maxUpgradeTexture;
				buyCashButton.collider.enabled = false;
			}
			else {
				priceCash.gameObject.SetActive(true);
				priceCash.text = currentPrice.ToString();
				buyCashButton.renderer.material.mainTexture = buyCashTexture;
				buyCashButton.collider.enabled = true;
				buyCashButton.GetComponent<UiStoreSlotBuyPress>().uiButtonName = "out_cash";
			}
		}
		
		image.renderer.material.mainTexture = mItem.texture;
	}
	
	/// <summary>
	/// Other code can call this to close whichever slot is expanded without holding a reference to
	/// it. It notifies the UIStoreDisplay, restores the collapse visuals and clears sSlot.
	/// </summary>
	public static void Collapse() {
		
		if (sSlot != null) {
			UIStoreDisplay manager = FindObjectOfType(typeof(UIStoreDisplay)) as UIStoreDisplay;
			manager.OnItemSlotExpand(false,sSlot);
			sSlot.expand.SetActive(false);
			sSlot.collapse.SetActive(true);
		}
		sSlot = null;
	}
	
	public static void UpdateAllSlots() {
		// Every UiStoreSlot in the scene is redrawn with its stored item, so the buttons reflect
		// the new balances after a purchase.
		foreach(UiStoreSlot slot in FindObjectsOfType(typeof(UiStoreSlot))) {
			slot.Set();
		}
	}

	/// <summary>
	/// The handler unsubscribes itself first, so each alert answer is handled once and the handler
	/// isn't left attached for later alerts. Yes and Buy Bones open the product list through
	/// UIStoreDisplay, while the other answers are only tracked.
	/// </summary>
	private void OnAlertClicked(string inButton)
	{
		AndroidBridge.onAlertButtonClicked -= OnAlertClicked;
		switch (inButton)
		{
		case "Yes":
			FlurryAnalytics.sInstance.TrackEvent("Out Of Bones Click Yes: " + mItem.name);
			UIStoreDisplay manager = FindObjectOfType(typeof(UIStoreDisplay)) as UIStoreDisplay;
			manager.ShowProducts();
			break;
		case "No":
			FlurryAnalytics.sInstance.TrackEvent("Out Of Bones Click No: " + mItem.name);
			break;
		case "Cancel":
			FlurryAnalytics.sInstance.TrackEvent("Out Of Coins Click Cancel: " + mItem.name);
			break;
		case "Buy Bones":
			FlurryAnalytics.sInstance.TrackEvent("Out Of Coins Click Buy Bones: " + mItem.name);
			manager = FindObjectOfType(typeof(UIStoreDisplay)) as UIStoreDisplay;
			manager.ShowProducts();
			break;
		}
	}
	
	public void OnPress(string inName) {
		switch (inName) {
		case "out_coins":
			FlurryAnalytics.sInstance.TrackEvent("Out Of Coins: " + mItem.name);
			// The handler is subscribed before the alert is shown so that the answer reaches
			// OnAlertClicked.
			AndroidBridge.onAlertButtonClicked += OnAlertClicked;
			AndroidBridge.ShowAlert("Not enough Coins", "Play to get more Coins or buy with Bones?", "Buy Bones", "Cancel");
			break;
		case "out_cash":
			FlurryAnalytics.sInstance.TrackEvent("Out Of Cash: " + mItem.name);
			AndroidBridge.onAlertButtonClicked += OnAlertClicked;
			AndroidBridge.ShowAlert("Not enough Bones", "Would you like to buy more?", "Yes", "No");
			break;
		case "buy_coins":
			Buy(false);
			break;
		case "buy_cash":
			Buy(true);
			break;
		case "expand":
			UIStoreDisplay manager = FindObjectOfType(typeof(UIStoreDisplay)) as UIStoreDisplay;
			manager.OnItemSlotExpand(true,this);
			expand.SetActive(true);
			collapse.SetActive(false);
			// The new slot is expanded before the previous one is collapsed. Pressing expand on
			// the slot that is already expanded skips this step, because sSlot equals this.
			if (sSlot != null && sSlot != this) {
				manager = FindObjectOfType(typeof(UIStoreDisplay)) as UIStoreDisplay;
				manager.OnItemSlotExpand(false,sSlot);
				sSlot.expand.SetActive(false);
				sSlot.collapse.SetActive(true);
			}
			sSlot = this;
			break;
		case "collapse":
			manager = FindObjectOfType(typeof(UIStoreDisplay)) as UIStoreDisplay;
			manager.OnItemSlotExpand(false,this);
			expand.SetActive(false);
			collapse.SetActive(true);
			sSlot = null;
			break;
		}
	}
	
	/// <summary>
	/// The price is subtracted as it stands. The affordability check happened in Set, which assigns
	/// buy_coins or buy_cash only when the balance covers the price.
	/// </summary>
	private void Buy(bool inIsCash) {
		Dictionary<string, string> data = new Dictionary<string, string>();
		// The analytics name joins the item name and its amount. For example, item X with amount 5
		// gives "X_5".
		data["name"] = mItem.name + "_" + mItem.amount;
		data["category"] = Item.kItemCategoryNames[(int)mItem.category];
		
		int upgrade = 0;
		
		// Single-use and character items add their amount to the count and keep upgrade at 0, so
		// they are charged the index-0 price. Upgrades raise the level by one instead.
		if (mItem.category == Item.Category.kSingleUse || mItem.category == Item.Category.kCharacter) {
			int count = User.sInstance.GetItemCount(mItem.name);
			count += mItem.amount;
			User.sInstance.SetItemCount(mItem.name,count);
		} else {
			// The level read before the increment is the one charged. For example, buying from
			// level 1 to level 2 costs the entry at index 1.
			upgrade = User.sInstance.GetItemUpgrade(mItem.name);
			User.sInstance.SetItemUpgrade(mItem.name,upgrade+1);
		}
		
		int money;
		if (inIsCash) {
			money = mItem.upgradeCostsCash[upgrade];
			data["cash"] = money.ToString();
			User.sInstance.SetCash(User.sInstance.GetCash() - money);
		} else {
			money = mItem.upgradeCosts[upgrade];
			data["coin"] = money.ToString();
			User.sInstance.SetGems(User.sInstance.GetGems() - money);
		}
		
		// All slots are redrawn right after the purchase, because each slot's affordability
		// depends on the balance that just changed.
		UpdateAllSlots();
		FlurryAnalytics.sInstance.TrackEvent("BuyItemClick", false, data);
		Chartbooster.TrackEvent("BuyItemClick", new Hashtable(data));
		
		inventoryAnim.Play();
	}
}
