/*
 * Plays a particle burst and fades the glow from full alpha to 0 over DURATION seconds after Play,
 * then hides both; a timer below 0 means idle.
 */
using UnityEngine;

// The burst over a building that has just levelled up: shown for DURATION, then hidden again.
public class BuildingLevelUpVFX : MonoBehaviour
{
    public const float DURATION = 1.5f;
    public ParticleSystem particle;
    public UISprite glow;

    float timer = -1f;

    void Start()
    {
        // Start hides the effects only if Play has not already run, so a Play called before Start
        // is not cut short.
        if (timer < 0f)
        {
            particle.gameObject.SetActive(false);
            glow.gameObject.SetActive(false);
        }
    }

    public void Play()
    {
        timer = 0f;
        particle.gameObject.SetActive(true);
        particle.Play();
        glow.gameObject.SetActive(true);
        glow.alpha = 1f;
    }

    void Update()
    {
        if (timer < 0f)
        {
            return;
        }
        timer += Time.deltaTime;
        glow.alpha = 1f - timer / DURATION;
        if (timer >= DURATION)
        {
            timer = -1f;
            particle.gameObject.SetActive(false);
            glow.gameObject.SetActive(false);
        }
    }
}
