/*
 * Bridges in-app purchases between the game and the iOS native interface. StartPurchase and
 * RequestProducts reach iOSInterfaces only on iPhone and do nothing elsewhere. The private
 * handlers taking strings or JsonObject are not called within this class; they hide the network
 * wait masks and act on purchase results. A successful purchase sends the transaction id and
 * receipt to the server, and the server reply decides whether the receipt goes back to the native
 * side. A failed purchase looks up a pending order in iapIdToOrderGoDict and cancels it on the
 * server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class IAPManager : MonoBehaviour
{
    private static IAPManager instance;
    private bool crackerChecked;

    /// <summary>
    /// Recharge ids to store product ids, filled in Awake; being static, a second Awake rewrites
    /// the same keys.
    /// </summary>
    public static Dictionary<string, string> Recharge2IAPMap = new Dictionary<string, string>();
    /// <summary>
    /// Store product id to server order id; an entry is removed only after PayCancel returns
    /// CODE_OK.
    /// </summary>
    public static Dictionary<string, string> iapIdToOrderGoDict = new Dictionary<string, string>();
    public static IAPManager GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;

        Recharge2IAPMap["1001"] = "com.quatevia.tkd.diamond1";
        Recharge2IAPMap["1002"] = "com.quatevia.tkd.diamond2";
        Recharge2IAPMap["1003"] = "com.quatevia.tkd.diamond3";
        Recharge2IAPMap["1004"] = "com.quatevia.tkd.diamond4";
        Recharge2IAPMap["1005"] = "com.quatevia.tkd.diamond5";
        Recharge2IAPMap["1006"] = "com.quatevia.tkd.diamond6";
        Recharge2IAPMap["3001"] = "com.quatevia.tkd.diamond9";
        Recharge2IAPMap["3002"] = "com.quatevia.tkd.diamond10";
        Recharge2IAPMap["3003"] = "com.quatevia.tkd.diamond11";
        Recharge2IAPMap["2001"] = "com.quatevia.tkd.diamond7";
        Recharge2IAPMap["2002"] = "com.quatevia.tkd.diamond8";
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RequestProducts()
    {
        // A shop refresh is requested only on iPhone and only when recharge data exists and is
        // marked updated.
        if (DataManager.GetNewRechargeDatas() != null && DataManager.GetNewRechargeDatas().isDataUpdated)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                iOSInterfaces.CallStartRefreshShopData();
            }
        }
    }

    public void StartPurchase(NewRechargeData rechargeData)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The mask is shown only on iPhone, so other platforms return with no visible change.
            NetworkWaitingMask.ShowMask(true, "StartPurchase");
            NetworkManager.Instance.EnableAutoReconnect = true;
            string productId = rechargeData.ProductId;
            iOSInterfaces.CallBuyShopItem(productId);
        }
    }

    private void ProductsResponse(string param)
    {
        NetworkWaitingMask.ShowMask(false, "ProductsResponse");
        // param is parsed as an integer; zero or negative shows the localized error, and a
        // non-numeric string throws in Convert.ToInt32.
        int code = Convert.ToInt32(param);
        if (code <= 0)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("request_product_id_error"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        }
    }

    private void PurchaseResult(string result)
    {
        Debug.Log("PurchaseResult:" + result);
        NetworkWaitingMask.ShowMask(false, "PurchaseResult");
    }

    private void PurchaseSuccess(string transaction)
    {
        Debug.Log("PurchaseSuccess:" + transaction);
        // The transaction string must be a JSON object with transactionID and transactionReceipt
        // keys; the server reply is handled by PayAppstoreDoneCallback.
        JsonObject data = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(transaction);
        string transactionId = data["transactionID"].ToString();
        string receipt = data["transactionReceipt"].ToString();
        Debug.Log("transactionID:" + transactionId + "|receipt:" + receipt);

        NetworkWaitingMask.ShowMask(false, "PurchaseSuccess");

        NetworkManager.Instance.PayAppstoreDone(transactionId, receipt, PayAppstoreDoneCallback);
    }

    private void PurchaseFailed(string result)
    {
        Debug.Log("PurchaseFailed:" + result);
        NetworkWaitingMask.ShowMask(false, "PurchaseFailed");
        UISystem.ShowDialog("购买失败", string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        // The second comma-separated field is used as the store product id, e.g. "x,com.id" looks
        // up "com.id"; the dialog shows before any cancel.
        string[] infos = result.Split(',');
        if (iapIdToOrderGoDict.ContainsKey(infos[1]))
        {
            NetworkManager.Instance.PayCancel(iapIdToOrderGoDict[infos[1]], delegate(JsonObject data)
            {
                var code = Convert.ToInt32(data["code"]);
                Debug.Log(string.Format("PurchaseFailed-PayCancel----- with code:{0} data:{1}", code, data));
                if (NetworkManager.CODE_OK == code)
                {
                    iapIdToOrderGoDict.Remove(infos[1]);
                }
            });
        }
    }

    private void PayAppstoreDoneCallback(JsonObject data)
    {
        NetworkWaitingMask.ShowMask(false, "PayAppstoreDoneCallback");
        var code = Convert.ToInt32(data["code"]);
        var receipt = data["receipt"].ToString();
        Debug.Log(string.Format("PayAppstoreDoneCallbacks with code:{0}", code));
        // The receipt goes back to native code for any reply except CODE_NO_RESPONSE, so server
        // error codes still pass it on.
        if (code != NetworkManager.CODE_NO_RESPONSE)
        {
            iOSInterfaces.CallRecieveProduct(receipt);
        }

        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
    }

    private void RechargeFinished(JsonObject data)
    {
        NetworkWaitingMask.ShowMask(false, "RechargeFinished");
        var code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RechargeFinished with code:{0}", code));

        if (NetworkManager.CODE_OK == code)
        {
            UISystem.ShowDialog("TODO:RechargeFinished", string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        }
        else
        {
            // On failure the raw code value itself is shown as the dialog text.
            UISystem.ShowDialog(data["code"].ToString(), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        }
    }
}
