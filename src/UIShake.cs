using UnityEngine;

// Rocks its object left and right around where it stood when the shake began.
public class UIShake : MonoBehaviour
{
    public float amplitude = 6f;
    public float period = 0.12f;
    public float burstTime = 0.6f;
    public float pauseTime = 1f;

    bool shaking;
    bool once;
    float timer;
    Vector3 origin;

    // once: a single burst; otherwise bursts repeat with a pause between them until StopShake.
    public void StartShake(bool once)
    {
        if (!shaking)
        {
            origin = transform.localPosition;
        }
        this.once = once;
        shaking = true;
        timer = 0f;
    }

    public void StopShake()
    {
        if (shaking)
        {
            shaking = false;
            transform.localPosition = origin;
        }
    }

    void Update()
    {
        if (!shaking)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer >= burstTime)
        {
            transform.localPosition = origin;
            if (once)
            {
                shaking = false;
            }
            else if (timer >= burstTime + pauseTime)
            {
                timer = 0f;
            }
            return;
        }
        int step = (int)(timer / period);
        float x = step % 2 == 0 ? amplitude : -amplitude;
        transform.localPosition = new Vector3(origin.x + x, origin.y, origin.z);
    }
}
