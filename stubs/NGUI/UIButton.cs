// Stands in for NGUI's input side: UIInput, UIButton, EventDelegate.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public int characterLimit;
    string text = "";

    public string value
    {
        get { return text; }
        set
        {
            text = value ?? "";
            if (characterLimit > 0 && text.Length > characterLimit)
            {
                text = text.Substring(0, characterLimit);
            }
        }
    }
}

public class UIButton : MonoBehaviour
{
    // A property, not a field, so the engine's scene fill leaves it unset.
    public GameObject tweenTarget { get; set; }
    public List<EventDelegate> onClick = new List<EventDelegate>();

    // What a touch on the button does.
    public void OnClick()
    {
        // Unlike NGUI's UIButton, this stub runs onClick without checking whether the button is
        // enabled.
        EventDelegate.Execute(onClick);
    }
}

public class EventDelegate
{
    public delegate void Callback();

    public Callback callback;
    public bool oneShot;

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        foreach (EventDelegate d in list)
        {
            if (d.callback == callback)
            {
                return d;
            }
        }
        EventDelegate del = new EventDelegate { callback = callback, oneShot = oneShot };
        list.Add(del);
        return del;
    }

    public static void Execute(List<EventDelegate> list)
    {
        // A null list throws here, while NGUI's EventDelegate.Execute skips it.
        foreach (EventDelegate d in list.ToArray())
        {
            if (d.oneShot)
            {
                list.Remove(d);
            }
            d.callback();
        }
    }
}
