using UnityEngine;

// A soldier type unlocked by a city level: picture and name.
public class SimpleSoldierItem : MonoBehaviour
{
    public UISprite image;
    public UILabel nameLabel;

    public Soldier Soldier
    {
        set
        {
            image.spriteName = value.SpriteNameText;
            nameLabel.text = value.SimpleNameText;
        }
    }
}
