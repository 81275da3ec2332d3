// Stand-in for the in-app billing plug-in (IAP, IAPProduct, GooglePurchase, GoogleIAB). It answers
// unpaid: prices come from the session's `price` lines, purchases fail and nothing is owned. Only
// a test may set purchasesSucceed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IAPProduct
{
    public string productId;
    public string price;
}

public class GooglePurchase
{
    public string productId;
}

public class IAP
{
    public static bool billingReachable = true;
    public static Dictionary<string, string> prices = new Dictionary<string, string>();
    public static bool purchasesSucceed;
    public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

    public static void init(string androidPublicKey)
    {
        Host.UnitySendMessage("Main Camera", billingReachable ? "BillingSupported" : "NoBilling", "");
    }

    public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
    {
        // Answers at once from the static prices table instead of asking the store, and leaves out
        // any SKU that table lacks.
        completionHandler(androidSkus.Where(prices.ContainsKey).Select(id => new IAPProduct { productId = id, price = prices[id] }).ToList());
    }

    public static void purchaseNonconsumableProduct(string productId, Action<bool, string, string> completionHandler)
    {
        if (purchasesSucceed)
        {
            completionHandler(true, "signature-" + productId, "{\"productId\":\"" + productId + "\",\"purchaseState\":0}");
        }
        else
        {
            completionHandler(false, "Purchase of " + productId + " failed: the store did not take payment", null);
        }
    }
}

public class GoogleIAB
{
    public static void init(string publicKey)
    {
        IAP.init(publicKey);
    }
}
