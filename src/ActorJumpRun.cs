/*
 * Bobs a sprite between its starting local position and JUMP_Y_MAX above it, leaning sideways as
 * it goes. The first Reset, or else the first Update, records the origin. Each frame while Run is
 * true, offsetY moves by JUMP_SPEED units per second and turns around at either end.
 */
using UnityEngine;

// One soldier figure of a marching army: while Run it hops up and down and sways sideways.
public class ActorJumpRun : MonoBehaviour
{
    public const float JUMP_Y_MAX = 10f;
    public const float JUMP_SPEED = 40f;
    public const float SWAY_X = 2f;

    public UISprite sprite;

    bool run = true;
    int offsetFactor = 1;
    float offsetY;
    Vector3 origin;
    bool originSet;

    public bool Run
    {
        set { run = value; }
    }

    public string SpriteName
    {
        set
        {
            sprite.spriteName = value;
            sprite.MakePixelPerfect();
        }
    }

    // +1 starts going up, -1 going down.
    public int OffsetFactor
    {
        set { offsetFactor = value; }
    }

    public float OffsetY
    {
        set { offsetY = value; }
    }

    public void Reset()
    {
        // The origin is captured only once, so later resets go back to the first recorded position
        // even if the object has been moved since.
        if (!originSet)
        {
            origin = transform.localPosition;
            originSet = true;
        }
        offsetY = 0f;
        offsetFactor = 1;
        transform.localPosition = origin;
    }

    void Update()
    {
        if (!originSet)
        {
            Reset();
        }
        if (!run)
        {
            return;
        }
        offsetY += offsetFactor * JUMP_SPEED * Time.deltaTime;
        if (offsetY >= JUMP_Y_MAX)
        {
            offsetY = JUMP_Y_MAX;
            offsetFactor = -1;
        }
        else if (offsetY <= 0f)
        {
            offsetY = 0f;
            offsetFactor = 1;
        }
        // The lean follows the direction of travel: rising through offsetY 5 puts x at origin.x +
        // 1, and falling from the top at 10 puts it at origin.x - 2.
        transform.localPosition = new Vector3(origin.x + SWAY_X * offsetY / JUMP_Y_MAX * offsetFactor, origin.y + offsetY, origin.z);
    }
}
