/*
 * Fills one mail attachment's widgets from ItemIcon by type and id; showName false hides the name
 * label, and a count of 3 reads x3.
 */
using UnityEngine;

// One attachment of a mail: icon, name and count.
public class MailAttachmentItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel nameLabel;
    public UILabel countLabel;

    public void Reset(int id, ItemType type, int count, bool showName)
    {
        icon.spriteName = ItemIcon.SpriteName(type, id);
        nameLabel.text = ItemIcon.NameText(type, id);
        nameLabel.gameObject.SetActive(showName);
        countLabel.text = string.Format("x{0}", count);
    }
}
