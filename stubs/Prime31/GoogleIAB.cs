// Stand-in for the Google Play in-app billing plug-in (GoogleIAB / GoogleIABManager) that the
// game calls. This is a plain stand-in written from the game's calls, not that product's code.
// It behaves like a store where nothing is paid: billing reports as supported (on the next frame,
// as the device's service answers later), the inventory lists the products below with their
// prices and no purchases (nothing is owned), and every purchase is refused.

using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
    public string productId;
    public string developerPayload;
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
}

public static class GoogleIAB
{
    sealed class LaterAnswer : MonoBehaviour
    {
        void Update()
        {
            Destroy(gameObject);
            GoogleIABManager.raiseBillingSupported();
        }
    }

    public static void init(string publicKey)
    {
        GameObject answer = new GameObject("GoogleIAB");
        UnityEngine.Object.DontDestroyOnLoad(answer);
        answer.AddComponent<LaterAnswer>();
    }

    // The store's listing of this app's products: id (in the store's form) and price.
    static readonly Dictionary<string, string> sListing = new Dictionary<string, string>
    {
        { "ammo_01", "$0.99" },
        { "medpack_01", "$0.99" },
        { "cash_01", "$1.99" },
        { "cash_02", "$4.99" },
        { "character1", "$0.99" },
        { "character2", "$1.99" },
    };

    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> listed = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            if (sListing.ContainsKey(sku))
            {
                listed.Add(new GoogleSkuInfo { productId = sku, price = sListing[sku] });
            }
        }
        GoogleIABManager.raiseQueryInventorySucceeded(new List<GooglePurchase>(), listed);
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        GoogleIABManager.raisePurchaseFailed("the payment for " + sku + " was not made (unpaid)");
    }

    public static void consumeProduct(string sku)
    {
    }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;

    internal static void raiseBillingSupported()
    {
        Action handler = billingSupportedEvent;
        if (handler != null)
        {
            handler();
        }
    }

    internal static void raiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Action<List<GooglePurchase>, List<GoogleSkuInfo>> handler = queryInventorySucceededEvent;
        if (handler != null)
        {
            handler(purchases, skus);
        }
    }

    internal static void raisePurchaseFailed(string error)
    {
        Action<string> handler = purchaseFailedEvent;
        if (handler != null)
        {
            handler(error);
        }
    }
}
