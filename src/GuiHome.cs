/*
 * Runs the home menu screen. Start caches ads, logs analytics, disables the world bender, raises
 * grenades to at least 50, spawns the home UI prefab, starts menu music and makes sure the options
 * screen exists. sIsInput gates OnPress: it is set on Start and Activate and cleared on Deactivate
 * or when play is pressed. A character unlock goes from OnPress to a native alert, and the answer
 * comes back through OnAlertClicked, which either pays in coins via UnlockCharacter or starts an
 * in-app purchase.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiHome : UiScreen
{
    private GameObject mHome = null;
    /// <summary>
    /// Static flag shared with other scripts.
    /// </summary>
    public static bool sIsInput = false;
    /// <summary>
    /// The character waiting for an alert answer. It is cleared after a coin unlock or a cancel.
    /// </summary>
    private Item mUnlockItem;

    void Start()
    {
        Chartbooster.CacheAds();
        
        FlurryAnalytics.sInstance.TrackEvent(name + ":Start");
        ErWorldBender wb = FindObjectOfType(typeof(ErWorldBender)) as ErWorldBender;
        if (wb)
        {
            wb.enabled = false;
        }

        // A count of 12 becomes 50, and a count of 80 stays as it is.
        if (User.sInstance.GetItemCount("Grenade") < 50)
        {
            User.sInstance.SetItemCount("Grenade", 50);
        }

        mHome = Instantiate(Resources.Load("UI/GuiHome")) as GameObject;

        if (MusicTrackManager.sInstance && !MusicTrackManager.sInstance.IsPlaying("Menu"))
        {
            MusicTrackManager.sInstance.FadeIn("Menu");
        }
        sIsInput = true;

        if (!UiManager.HasScreen("GuiOptions")) UiManager.AddScreen("GuiOptions", string.Empty, false, false);
    }

    public override void Activate()
    {
        sIsInput = true;
    }

    public override void Deactivate()
    {
        sIsInput = false;
    }

    /// <summary>
    /// Turns the world bender back on and destroys the spawned home UI.
    /// </summary>
    void OnDestroy()
    {
        ErWorldBender wb = FindObjectOfType(typeof(ErWorldBender)) as ErWorldBender;
        if (wb)
        {
            wb.enabled = true;
        }
        Destroy(mHome);
        mHome = null;
    }

    private void OnAlertClicked(string inButton)
    {
        // The handler unsubscribes itself, so each alert answer is handled once. Pressing unlock
        // again subscribes it again.
        AndroidBridge.onAlertButtonClicked -= OnAlertClicked;
        // The answer is matched on button text: text containing "coins" pays with coins, any text
        // other than Cancel buys the product whose ID equals the item name, and Cancel logs and
        // clears the pending item.
        if (inButton.Contains("coins"))
        {
            UnlockCharacter();
        }
        else if (!inButton.Contains("Cancel"))
        {
            Debug.Log(mUnlockItem.name);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            GemProduct product = GemProductManager.sInstance.GetProductByID(mUnlockItem.name);

            dictionary["name"] = product.ID;
            FlurryAnalytics.sInstance.TrackEvent("Buy character IAP Click", false, dictionary);

            GemProductManager.sInstance.Purchase(product);
        }
        else
        {
            FlurryAnalytics.sInstance.TrackEvent(string.Concat("Character Unlock Cancel: ", mUnlockItem.name));
            mUnlockItem = null;
        }
    }

    private void UnlockCharacter()
    {
        FlurryAnalytics.sInstance.TrackEvent(string.Concat("Character Unlocked Coins: ", mUnlockItem.name));
        User.sInstance.SetItemCount(mUnlockItem.name, 1);
        // Subtracts the first upgrade cost from gems: 5000 gems and a cost of 1200 leave 3800.
        User.sInstance.SetGems(User.sInstance.GetGems() - mUnlockItem.upgradeCosts[0]);
        mUnlockItem = null;
    }

    public void OnPress(string inName)
    {
        if (!sIsInput)
        {
            return;
        }
        switch (inName)
        {
            case "unlock":
                {
                    // The current character's item name is built from its id, so id 3 looks up
                    // "Character3".
                    mUnlockItem = ItemManager.sInstance.GetItem(Item.Category.kCharacter, "Character" + User.sInstance.GetCharacterId());
                    GemProduct product = GemProductManager.sInstance.GetProductByID(mUnlockItem.name);
                    FlurryAnalytics.sInstance.TrackEvent("Unlock Character Click: " + mUnlockItem.name);

                    // In the editor the unlock happens directly with no alert. On a device, a
                    // missing product means no alert is shown.
                    if (Application.isEditor)
                    {
                        UnlockCharacter();
                    }
                    else if (product != null)
                    {
                        AndroidBridge.onAlertButtonClicked += OnAlertClicked;
                        // The coin option is offered only when the player can afford it. Otherwise
                        // the alert's third button is empty.
                        if (mUnlockItem.upgradeCosts[0] <= User.sInstance.GetGems())
                        {
                            AndroidBridge.ShowAlert("Purchase", "How would you like to pay?", "BUY for " + product.price, "Cancel", "BUY for " + mUnlockItem.upgradeCosts[0] + " coins");
                        }
                        else
                        {
                            AndroidBridge.ShowAlert("Not enough coins", "You need " + mUnlockItem.upgradeCosts[0] + " coins to buy this.", "BUY for " + product.price, "Cancel", string.Empty);
                        }
                    }
                    break;
                }
            case "shop":
                {
                    FlurryAnalytics.sInstance.TrackEvent(name + ":Click-GuiShop");
                    UiManager.AddScreen("GuiShop", string.Empty, true, false);
                    break;
                }
            case "play":
                {
                    Dictionary<string, string> dictionary =
                        new Dictionary<string, string> {{"characterId", User.sInstance.GetCharacterId().ToString()}};
                    FlurryAnalytics.sInstance.TrackEvent(name + ":Click-Play", false, dictionary);
                    
                    // Holder teardown is skipped when bIsIpodTouch4 is set.
                    if (!UiManager.sInstance.bIsIpodTouch4)
                    {
                        ErChunkManager.sInstance.DestroyChunk(GameObject.Find("Chunk_A"));
                        ErChunkManager.sInstance.DestroyChunk(GameObject.Find("Chunk_B"));
                    }
                    AndroidBridge.ShowLoading("Loading...", string.Empty);
                    sIsInput = false;

                    Object[] objs = FindObjectsOfType(typeof(UiHomeCharacter));
                    foreach (UiHomeCharacter obj in objs)
                    {
                        obj.OnPlay();
                    }
                    // The delay gives each UiHomeCharacter's OnPlay 1.33 s before LoadLevel
                    // switches to InGame.
                    Invoke("LoadLevel", 1.33f);
                    break;
                }
            case "stats":
                {
                    FlurryAnalytics.sInstance.TrackEvent(name + ":Click-GuiStats");
                    UiManager.AddScreen("GuiStats", string.Empty, true, false);
                    break;
                }
        }
    }

    private void LoadLevel()
    {
        MountManager.sInstance.OnGameLevelExit();
        Application.LoadLevel("InGame");
    }
}
