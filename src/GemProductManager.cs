/*
 * Runs Google Play in-app billing for the shop as a scene-persistent singleton. Awake starts
 * billing; once billing reports support, GetProducts queries the store for the product IDs
 * collected in Start, and the inventory result marks matching products available with the store
 * price while consuming owned purchases. Purchase either grants the item at once in the editor or
 * sends a store request carrying a random payload, which the success handler checks before
 * granting grenades, medpacks, a character or cash through User.sInstance. Each store handler is
 * subscribed just before its request and removes both paired handlers when either fires. Resuming
 * the app re-queries the store when more than two minutes have passed since GetProducts last
 * stored its time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GemProductManager : MonoBehaviour
{
    public static GemProductManager sInstance;

    /// <summary>
    /// Product of the purchase in flight; the purchase handlers read its ID and amount and clear it
    /// when they finish.
    /// </summary>
    private GemProduct mProduct;


    public GemProduct[] products;
    /// <summary>
    /// IDs sent in store queries, built by Start from products whose offerDescription is empty.
    /// </summary>
    private List<string> _productIds;

    /// <summary>
    /// Random payload of the current store purchase; purchaseSucceededEvent grants nothing unless
    /// the returned developer payload equals it.
    /// </summary>
    private string mGoogleIABPayload;

    //---------------------------------------------------------------------------
    // GetProducts
    //---------------------------------------------------------------------------
    private bool sIsGoogleplayIABInit;

    /// <summary>
    /// Does nothing in the editor or without network reachability. The store query runs only after
    /// billingSupportedEvent has set sIsGoogleplayIABInit, but the gpmTime timestamp is written
    /// either way, and OnApplicationPause uses it to space out refreshes.
    /// </summary>
    public void GetProducts()
    {
        if (!Application.isEditor && Application.internetReachability != NetworkReachability.NotReachable)
        {
            Debug.Log("Getting products");
            if (sIsGoogleplayIABInit)
            {
                // IDs are converted to store spelling on a copy, so _productIds keeps the
                // game-side spelling.
                string[] aProductIds = _productIds.ToArray();
                for (int i = 0; i < aProductIds.Length; ++i)
                {
                    aProductIds[i] = ProductIdToGoogleId(aProductIds[i]);
                }
                GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
                GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
                GoogleIAB.queryInventory(aProductIds);
            }

            // Stored as local-time DateTime ticks; OnApplicationPause parses it back with the
            // DateTime(long) constructor.
            PlayerPrefs.SetString("gpmTime", DateTime.Now.Ticks.ToString());
        }
    }

    //---------------------------------------------------------------------------
    // GetProductByID
    //---------------------------------------------------------------------------
    public GemProduct GetProductByID(string inId)
    {
        foreach (GemProduct prod in products)
        {
            if (prod.ID == inId)
                return prod;
        }

        return null;
    }

    //---------------------------------------------------------------------------
    // Purchase
    //---------------------------------------------------------------------------
    public void Purchase(GemProduct product)
    {
        mProduct = product;

        // The editor has no store, so the item is granted directly by matching substrings of the
        // product ID, then shop input is turned back on.
        if (Application.isEditor)
        {
            if (product.ID.Contains("ammo"))
            {
                User.sInstance.SetItemCount("Grenade", User.sInstance.GetItemCount("Grenade") + mProduct.amount);
            }
            else if (product.ID.Contains("Medpack"))
            {
                User.sInstance.SetItemCount("Medpack", User.sInstance.GetItemCount("Medpack") + mProduct.amount);
            }
            else if (product.ID.Contains("Character"))
            {
                User.sInstance.SetItemCount(product.ID, 1);
            }
            else
            {
                User.sInstance.SetCash(User.sInstance.GetCash() + mProduct.amount);
            }
            GuiShop.sIsInput = true;

            mProduct = null;
        }
        else
        {
            // Subscribed for each purchase; both handlers remove themselves, so each purchase gets
            // a single callback.
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;

            // 16 random bytes give a 24-character Base64 payload, which must come back as
            // purchase.developerPayload for the purchase to be granted.
            byte[] payloadBytes = new byte[16];
            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(payloadBytes);
            }
            mGoogleIABPayload = Convert.ToBase64String(payloadBytes);

            string id = ProductIdToGoogleId(mProduct.ID);

            GoogleIAB.purchaseProduct(id, mGoogleIABPayload);
        }
    }

    //---------------------------------------------------------------------------
    // Awake
    //---------------------------------------------------------------------------
    private void Awake()
    {
        // Kept alive across scene loads; the latest Awake to run overwrites sInstance.
        DontDestroyOnLoad(gameObject);
        sInstance = this;

        string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        // In-App Billing Version 3 and Google Play services available.
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;

        // In-App Billing Version 3 but Google Play services not available, or In-App Billing Version 2 and In-App Billing Version 3. 
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;

        // Initialize Google In-App Billing.
        GoogleIAB.init(publicKey);
    }

    //google store naming conception
    private string ProductIdToGoogleId(string productId)
    {
        // Store IDs spell this substring in lower case; Replace changes every occurrence, and
        // GoogleIdToProductId reverses it.
        if (productId.Contains("Character"))
        {
            productId = productId.Replace("Character", "character");
        }

        return productId;
    }

    private string GoogleIdToProductId(string productId)
    {
        // Inverse of ProductIdToGoogleId, applied to SKU IDs from the store before they are
        // compared with product IDs.
        if (productId.Contains("character"))
        {
            productId = productId.Replace("character", "Character");
        }

        return productId;
    }
    
    //---------------------------------------------------------------------------
    // billingSupportedEvent
    //---------------------------------------------------------------------------
    private void billingSupportedEvent()
    {
        // Both init handlers are removed on either outcome, so only the first billing result is
        // acted on.
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;

        sIsGoogleplayIABInit = true;
        GetProducts();
    }

    //---------------------------------------------------------------------------
    // billingNotSupportedEvent
    //---------------------------------------------------------------------------
    private void billingNotSupportedEvent(string error)
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
    }

    //---------------------------------------------------------------------------
    // queryInventorySucceededEvent
    //---------------------------------------------------------------------------
    private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;

        // Every owned purchase returned is consumed so it can be bought again; rewards are granted
        // only in purchaseSucceededEvent, not here.
        foreach (GooglePurchase purchase in purchases)
        {
            GoogleIAB.consumeProduct(purchase.productId);
        }

        // Products with no matching SKU keep isAvailable false from Start; a match ends the inner
        // loop for that SKU.
        foreach (GoogleSkuInfo sku in skus)
        {
            for (int i = 0; i < products.Length; i++)
            {
                string productId = GoogleIdToProductId(sku.productId);
                if (productId == products[i].ID)
                {
                    products[i].isAvailable = true;
                    // Inserts a space after each dot of the store's price text, so "0.99" becomes
                    // "0. 99".
                    products[i].price = sku.price.Replace(".", ". ");
                    break;
                }
            }
        }
    }

    //---------------------------------------------------------------------------
    // queryInventoryFailedEvent
    //---------------------------------------------------------------------------
    private void queryInventoryFailedEvent(string error)
    {
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
    }

    //---------------------------------------------------------------------------
    // purchaseSucceededEvent
    //---------------------------------------------------------------------------
    private void purchaseSucceededEvent(GooglePurchase purchase)
    {
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;

        // A payload different from the one sent grants nothing; the handlers are already removed
        // and mProduct stays set.
        if (mGoogleIABPayload != purchase.developerPayload)
        {
            FlurryAnalytics.sInstance.TrackEvent("purchaseCheater-" + mProduct.ID, false, null);

            AndroidBridge.ShowAlert("Purchase Failed", "Reason: tampering", "Continue", string.Empty, string.Empty);
            return;
        }

        FlurryAnalytics.sInstance.TrackEvent("purchaseSuccessful-" + mProduct.ID, false, null);

        // Rewards are chosen by substring of the product ID, first match winning: "ammo" adds
        // grenades, "medpack" adds medpacks, "Character" unlocks that character by setting its
        // count to 1, and anything else adds amount to cash.
        if (mProduct.ID.Contains("ammo"))
        {
            User.sInstance.SetItemCount("Grenade", User.sInstance.GetItemCount("Grenade") + mProduct.amount);
        }
        else if (mProduct.ID.Contains("medpack"))
        {
            User.sInstance.SetItemCount("Medpack", User.sInstance.GetItemCount("Medpack") + mProduct.amount);
        }
        else if (mProduct.ID.Contains("Character"))
        {
            FlurryAnalytics.sInstance.TrackEvent("Character Unlocked Cash: " + mProduct.ID, false, null);
            User.sInstance.SetItemCount(mProduct.ID, 1);
        }
        else
        {
            User.sInstance.SetCash(User.sInstance.GetCash() + mProduct.amount);
        }

        mProduct = null;
        GuiShop.sIsInput = true;

        // The refresh's success handler consumes every owned purchase the store reports, which
        // includes this one when it is listed.
        GetProducts();
    }

    //---------------------------------------------------------------------------
    // purchaseFailedEvent
    //---------------------------------------------------------------------------
    private void purchaseFailedEvent(string error)
    {
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;

        FlurryAnalytics.sInstance.TrackEvent("purchaseFailed-" + mProduct.ID, false, null);

        GuiShop.sIsInput = true;
        // A failed medpack purchase makes the in-game UI, when one is found, cancel its pending
        // medpack.
        if (mProduct.ID.Contains("medpack"))
        {
            Ui_in_game ui = FindObjectOfType(typeof(Ui_in_game)) as Ui_in_game;
            if (ui)
            {
                ui.CancelMedpack();
            }
        }

        mProduct = null;

        // Error code -1005 ends silently; any other error shows an alert and refreshes the product
        // list.
        if (!error.Contains("-1005"))     // cancelled by user
        {
            AndroidBridge.ShowAlert("Purchase Failed", "Reason: " + error, "Continue", string.Empty, string.Empty);
            GetProducts();
        }
    }

    //---------------------------------------------------------------------------
    // Start
    //---------------------------------------------------------------------------
    void Start()
    {
        // Only IDs with an empty offerDescription are queried, and every product, queried or not,
        // starts unavailable until a store SKU matches it.
        _productIds = new List<string>();

        for (int i = 0; i < products.Length; i++)
        {
            if (products[i].offerDescription == string.Empty)
                _productIds.Add(products[i].ID);

            products[i].isAvailable = false;
        }
    }

    //---------------------------------------------------------------------------
    // OnApplicationPause
    //---------------------------------------------------------------------------
    void OnApplicationPause(bool inIsPaused)
    {
        // Only on resume. A missing gpmTime key triggers a refresh at once. Example: a time stored
        // at 10:00 and a resume at 10:03 gives 3 minutes, more than 2, so products are queried
        // again.
        if (inIsPaused == false)
        {
            if (PlayerPrefs.HasKey("gpmTime"))
            {
                DateTime oldTime = new DateTime(long.Parse(PlayerPrefs.GetString("gpmTime")));
                TimeSpan ts = DateTime.Now.Subtract(oldTime);
                if (ts.TotalMinutes > 2)
                {
                    GetProducts();
                }
            }
            else
            {
                GetProducts();
            }
        }
    }
}
