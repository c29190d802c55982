// Stands in for NGUI's tweens (UITweener, TweenPosition, TweenAlpha), NGUITools.AddChild and RealTime.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, BounceOut, EaseInBack }

    public Method method = Method.Linear;
    public float duration = 1f;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float elapsed;

    public void ResetToBeginning()
    {
        elapsed = 0;
        OnUpdate(Ease(0));
    }

    public void PlayForward()
    {
        enabled = true;
    }

    void Update()
    {
        // NGUI's tweens ignore the time scale by default; this one always uses scaled
        // Time.deltaTime and only plays once, with no loop or ping-pong style.
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        float f = duration > 0 ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
        OnUpdate(Ease(f));
        if (f >= 1f)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    float Ease(float f)
    {
        switch (method)
        {
            case Method.EaseIn: return f * f;
            case Method.BounceOut: return Bounce(f);
            case Method.EaseInBack: return f * f * (2.70158f * f - 1.70158f);
            default: return f;
        }
    }

    static float Bounce(float f)
    {
        if (f < 1 / 2.75f)
        {
            return 7.5625f * f * f;
        }
        if (f < 2 / 2.75f)
        {
            f -= 1.5f / 2.75f;
            return 7.5625f * f * f + 0.75f;
        }
        if (f < 2.5f / 2.75f)
        {
            f -= 2.25f / 2.75f;
            return 7.5625f * f * f + 0.9375f;
        }
        f -= 2.625f / 2.75f;
        return 7.5625f * f * f + 0.984375f;
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f)
    {
        transform.localPosition = new Vector3(from.x + (to.x - from.x) * f, from.y + (to.y - from.y) * f, from.z + (to.z - from.z) * f);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = go.GetComponent<TweenPosition>();
        if (tween == null)
        {
            tween = go.AddComponent<TweenPosition>();
        }
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.duration = duration;
        tween.ResetToBeginning();
        tween.PlayForward();
        return tween;
    }
}

// Nothing sets its from/to, so it runs its time and changes nothing.
public class TweenAlpha : UITweener
{
    /// <summary>
    /// NGUI's TweenAlpha sets its widget's alpha on each update.
    /// </summary>
    protected override void OnUpdate(float f)
    {
    }
}

public static class NGUITools
{
    // A fresh object with the prefab's component types (their fields filled anew); children are not copied.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = new GameObject(prefab.name + "(Clone)");
        foreach (Component c in prefab.components)
        {
            if (!(c is Transform))
            {
                go.AddComponent(c.GetType());
            }
        }
        go.transform.parent = parent.transform;
        return go;
    }
}

public class RealTime : MonoBehaviour
{
    public static float deltaTime
    {
        // NGUI's RealTime gives time unaffected by the time scale; this returns the scaled
        // Time.deltaTime.
        get { return Time.deltaTime; }
    }
}
