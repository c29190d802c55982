/// <summary>
/// Forwards shop refresh, purchase and receipt calls unchanged to StoreKitPlugin, one method per
/// call.
/// </summary>
public static class iOSInterfaces
{
    public static void CallStartRefreshShopData()
    {
        StoreKitPlugin.CallStartRefreshShopData();
    }

    public static void CallBuyShopItem(string productId)
    {
        StoreKitPlugin.CallBuyShopItem(productId);
    }

    public static void CallRecieveProduct(string receipt)
    {
        StoreKitPlugin.CallRecieveProduct(receipt);
    }
}
