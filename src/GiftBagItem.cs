using UnityEngine;

// One content of a gift bag or month card: icon, name and count.
public class GiftBagItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel nameLabel;
    public UILabel countLabel;

    public void Init(int id, ItemType type, int count)
    {
        icon.spriteName = ItemIcon.SpriteName(type, id);
        icon.MakePixelPerfect();
        nameLabel.text = ItemIcon.NameText(type, id);
        countLabel.text = string.Format("x{0}", count);
    }
}
