// Stand-in for the Google Play in-app billing plug-in (GoogleIAB / GoogleIABManager) that the
// game calls. This is a plain stand-in written from the game's calls, not that product's code.
// It behaves like a device without a store: billing reports as supported (on the next frame, as
// the device's service answers later), the inventory is empty and every purchase fails.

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

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.raiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        GoogleIABManager.raisePurchaseFailed("Billing unavailable: this device has no store (response: 3)");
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
