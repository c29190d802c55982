/*
 * Shows a resource's icon and signed change, then animates itself each frame. SetChangeData
 * restarts the popup, and Update raises and fades it over DURATION before hiding it.
 */
using UnityEngine;

// The "+n" popup of a resource change: it rises and fades for DURATION, then hides itself for reuse.
public class ResourceChangeItem : MonoBehaviour
{
    public const float DURATION = 1.5f;
    public const float RISE = 60f;

    public UISprite icon;
    public UILabel changeNumberLabel;

    float timer;
    Vector3 origin;

    public void SetChangeData(Resource resource, int changeNumber)
    {
        icon.spriteName = resource.SpriteNameText;
        // Positive changes get a plus sign. Negative ones already carry a minus from ToString, and
        // zero shows as 0.
        changeNumberLabel.text = changeNumber > 0 ? string.Format("+{0}", changeNumber) : changeNumber.ToString();
        // A popup that is still running snaps back to its start, so the new change rises from the
        // same spot.
        if (timer > 0f)
        {
            transform.localPosition = origin;
            timer = 0f;
        }
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (timer == 0f)
        {
            origin = transform.localPosition;
        }
        timer += Time.deltaTime;
        // At timer 0.75, f is 0.5, so the label has risen 30 units and is half faded.
        float f = timer / DURATION;
        transform.localPosition = new Vector3(origin.x, origin.y + RISE * f, origin.z);
        changeNumberLabel.alpha = 1f - f;
        if (timer >= DURATION)
        {
            timer = 0f;
            transform.localPosition = origin;
            changeNumberLabel.alpha = 1f;
            gameObject.SetActive(false);
        }
    }
}
