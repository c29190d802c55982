/*
 * Drives the stamp from PlayAnimation through Update with a single timer. Over ANIMATION_TIME the
 * stamp shrinks from triple size to normal while fading in, then hides and raises OnFinished;
 * after a further BUFFER_TIME the timer resets and OnBufferTimeFinished is raised.
 */
using System;
using UnityEngine;

// The "got it" stamp on a claimed mail: it drops in over ANIMATION_TIME, then a short buffer runs
// before the mail page may go back to the list.
public class HasGotVFX : MonoBehaviour
{
    public const float ANIMATION_TIME = 0.6f;
    public const float BUFFER_TIME = 0.4f;

    public UISprite stamp;
    public event Action OnFinished;
    public event Action OnBufferTimeFinished;

    /// <summary>
    /// -1 means idle; Update does nothing until PlayAnimation sets it to 0.
    /// </summary>
    float timer = -1f;
    bool isPlaying;

    public bool IsPlaying
    {
        get { return isPlaying; }
    }

    void Start()
    {
        // Keeps the stamp showing if PlayAnimation already ran before Start.
        if (!isPlaying)
        {
            stamp.gameObject.SetActive(false);
        }
    }

    public void PlayAnimation()
    {
        isPlaying = true;
        timer = 0f;
        stamp.gameObject.SetActive(true);
        SetFactor(0f);
    }

    void SetFactor(float f)
    {
        // f = 0 gives scale 3 and alpha 0, f = 0.5 gives 2 and 0.5, and f = 1 gives 1 and full
        // alpha.
        float scale = 3f - 2f * f;
        stamp.transform.localScale = new Vector3(scale, scale, 1f);
        stamp.alpha = f;
    }

    void Update()
    {
        if (timer < 0f)
        {
            return;
        }
        timer += Time.deltaTime;
        if (isPlaying)
        {
            SetFactor(Math.Min(1f, timer / ANIMATION_TIME));
            if (timer >= ANIMATION_TIME)
            {
                isPlaying = false;
                stamp.gameObject.SetActive(false);
                if (OnFinished != null)
                {
                    OnFinished();
                }
            }
        }
        else if (timer >= ANIMATION_TIME + BUFFER_TIME)
        {
            // Reached 1.0 s after PlayAnimation: 0.6 s of animation plus 0.4 s of buffer.
            timer = -1f;
            if (OnBufferTimeFinished != null)
            {
                OnBufferTimeFinished();
            }
        }
    }
}
