// Stands in for the iOS native StoreKit plugin: answers through UnitySendMessage to the IAPManager object.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class StoreKitPlugin
{
    // Set by tests only: the next purchase succeeds instead of failing.
    public static bool PayNextPurchase;
    static readonly HashSet<string> unfinished = new HashSet<string>();
    static int lastTransaction;

    static void UnitySendMessage(string objectName, string method, string message)
    {
        GameObject target = GameObject.Find(objectName);
        if (target != null)
            target.SendMessage(method, message);
    }

    // The stand-in store sells nothing: the product request answers with zero products.
    public static void CallStartRefreshShopData()
    {
        UnitySendMessage("IAPManager", "ProductsResponse", "0");
    }

    public static void CallBuyShopItem(string productId)
    {
        if (!PayNextPurchase)
        {
            // "error code,product id"; 2 is StoreKit's payment-cancelled error.
            UnitySendMessage("IAPManager", "PurchaseFailed", "2," + productId);
            return;
        }
        PayNextPurchase = false;
        string transactionId = (++lastTransaction).ToString();
        string receipt = Convert.ToBase64String(Encoding.UTF8.GetBytes(productId + ":" + transactionId));
        unfinished.Add(receipt);
        UnitySendMessage("IAPManager", "PurchaseSuccess", "{\"transactionID\":\"" + transactionId + "\",\"transactionReceipt\":\"" + receipt + "\"}");
    }

    // Finishes the transaction the receipt belongs to.
    public static void CallRecieveProduct(string receipt)
    {
        if (unfinished.Remove(receipt))
            Debug.Log("StoreKit: finished transaction " + receipt);
    }
}
