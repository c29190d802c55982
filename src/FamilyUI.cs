public class FamilyUI : BaseUI
{
    public UISprite familyIconSprite;
    public UILabel familyIconLabel;

    public string SelectedFamilyIconString
    {
        set { familyIconLabel.text = value; }
    }

    // Id 999999 means the badge is the typed text instead of an icon.
    public int SelectedFamilyIconId
    {
        set
        {
            familyIconSprite.gameObject.SetActive(value != 999999);
            familyIconSprite.spriteName = "family_icon_" + value;
        }
    }

    public void ButtonFamilyIconOnClick()
    {
        UISystem.Instance.headIconChoosingUI.SetPageVisible(true);
    }
}
