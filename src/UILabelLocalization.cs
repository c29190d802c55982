using UnityEngine;

// Puts the text of localizeKey into the label on the same object.
public class UILabelLocalization : MonoBehaviour
{
    public string localizeKey;

    public void BindText()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(localizeKey))
        {
            label.text = LocalizationTool.GetText(localizeKey);
        }
    }
}
