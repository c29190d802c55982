using UnityEngine;

// A building unlocked by a city level: picture and name.
public class SimpleBuildingItem : MonoBehaviour
{
    public UISprite image;
    public UILabel nameLabel;

    public Building Building
    {
        set
        {
            image.spriteName = value.BuildingData.Image;
            nameLabel.text = value.NameText;
        }
    }
}
