using UnityEngine;

// A help tip with a pointer placed on the widget it explains.
public class HelpTipOnceDialog : AutoDialog
{
    public GameObject pointer;

    public void SetContent(string title, string content, Transform toTransform)
    {
        SetContent(title, content, ConfirmStyle.NoButton);
        anyTouchClose = true;
        pointer.SetActive(toTransform != null);
        if (toTransform != null)
        {
            pointer.transform.localPosition = toTransform.localPosition;
        }
    }
}
