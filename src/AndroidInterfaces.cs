/*
 * Forwards game requests to the Android side by calling the same-named static Java methods on the
 * bridge class. Each call makes a fresh AndroidJavaClass and passes its arguments through
 * unchanged.
 */
using UnityEngine;

public static class AndroidInterfaces
{
    const string BridgeClass = "com.game.sdk.Bridge";

    static void Call(string method, params object[] args)
    {
        new AndroidJavaClass(BridgeClass).CallStatic(method, args);
    }

    public static void CallStartSplashActivity()
    {
        Call("StartSplashActivity");
    }

    public static void CallSdkLogout()
    {
        Call("SdkLogout");
    }

    public static void CallReStartGame()
    {
        Call("ReStartGame");
    }

    public static void CallSdkPay(string uid, string name, int price, string orderGo, string productId)
    {
        Call("SdkPay", uid, name, price, orderGo, productId);
    }
}
