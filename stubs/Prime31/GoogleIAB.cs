// Stand-in for the Google Play in-app billing plug-in (GoogleIAB / GoogleIABManager) that the
// game calls. This is a plain stand-in written from the game's calls, not that product's code.
// It behaves like a device without a store: billing reports as supported, the inventory is empty
// and every purchase fails. Only a test can make a purchase succeed, through
// GoogleIABManager.purchaseSucceeded.

using System;
using System.Collections.Generic;

public class GooglePurchase
{
    public string productId;
    public string developerPayload;
    public string orderId;
    public string purchaseToken;

    public override string ToString()
    {
        return "GooglePurchase(" + productId + ", order " + orderId + ")";
    }
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
    public string title;
    public string description;

    public override string ToString()
    {
        return "GoogleSkuInfo(" + productId + ", " + price + ")";
    }
}

public static class GoogleIAB
{
    public const string NoStoreError = "Billing unavailable: this device has no store (response: 3)";

    public static void init(string publicKey)
    {
        GoogleIABManager.raiseBillingSupported();
    }

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.raiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        GoogleIABManager.raisePurchaseFailed(NoStoreError);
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

    // The store's answer that a purchase went through. Nothing in the stand-in calls this: it is
    // for a test to call.
    public static void purchaseSucceeded(GooglePurchase purchase)
    {
        Action<GooglePurchase> handler = purchaseSucceededEvent;
        if (handler != null)
        {
            handler(purchase);
        }
    }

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
