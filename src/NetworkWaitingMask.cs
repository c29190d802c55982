using System.Collections.Generic;
using UnityEngine;

public class NetworkWaitingMask : MonoBehaviour
{
    public GameObject mask;

    private static NetworkWaitingMask instance;
    private static readonly HashSet<string> heldKeys = new HashSet<string>();

    public static NetworkWaitingMask Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        mask.SetActive(heldKeys.Count > 0);
    }

    // Each caller holds the mask under its own key; it stays up while any key is held.
    public static void ShowMask(bool show, string key)
    {
        if (show)
            heldKeys.Add(key);
        else
            heldKeys.Remove(key);
        if (instance != null)
            instance.mask.SetActive(heldKeys.Count > 0);
    }

    public bool IsShowing()
    {
        return heldKeys.Count > 0;
    }
}
