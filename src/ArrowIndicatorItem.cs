using UnityEngine;

// The left/right arrows telling that a list scrolls further.
public class ArrowIndicatorItem : MonoBehaviour
{
    public GameObject leftArrow;
    public GameObject rightArrow;

    public void UpdateArrow(bool showLeft, bool showRight)
    {
        leftArrow.SetActive(showLeft);
        rightArrow.SetActive(showRight);
    }
}
