// Chooses the family badge; the text badge is typed on InputFamilyIconStringUI.
public class HeadIconChoosingUI : BaseUI
{
    public void ButtonInputStringOnClick()
    {
        UISystem.Instance.inputFamilyIconStringUI.SetPageVisible(true);
    }
}
