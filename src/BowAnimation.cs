/*
 * Replays a bow effect every three seconds: it plays the light particle, restarts the position
 * tween with ease-in, and replays the panel alpha tween from its start.
 */
using UnityEngine;

public class BowAnimation : MonoBehaviour
{
    public ParticleSystem lightParticle;
    public TweenAlpha panelTweenAlpha;
    public TweenPosition controlTweenPosition;

    float timer;

    private void Start()
    {
        // The particle plays only when DoAnimation calls Play.
        lightParticle.playOnAwake = false;
    }

    private void Update()
    {
        timer += RealTime.deltaTime;

        if(timer > 3)
        {
            DoAnimation();
            // Resetting to 0 rather than subtracting 3 drops any overshoot, so each cycle runs
            // slightly longer than 3 seconds.
            timer = 0;
        }
    }

    private void DoAnimation()
    {
        lightParticle.Play();

        controlTweenPosition.ResetToBeginning();
        controlTweenPosition.method = UITweener.Method.EaseIn;
        controlTweenPosition.PlayForward();

        panelTweenAlpha.ResetToBeginning();
        panelTweenAlpha.PlayForward();
    }
}
