using UnityEngine;

public class NetworkWaitingMask : MonoBehaviour
{
    public GameObject mask;

    private static NetworkWaitingMask instance;
    private static bool showing;

    public static NetworkWaitingMask Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        mask.SetActive(showing);
    }

    // The key only names the caller: the purchase callbacks hide the mask StartPurchase showed.
    public static void ShowMask(bool show, string key)
    {
        showing = show;
        if (instance != null)
            instance.mask.SetActive(show);
    }

    public bool IsShowing()
    {
        return showing;
    }
}
