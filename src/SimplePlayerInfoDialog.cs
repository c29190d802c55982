/// <summary>
/// Shows the name as title and the city level name as content, with no buttons, and closes on any
/// touch.
/// </summary>
public class SimplePlayerInfoDialog : AutoDialog
{
    public UILabel vipLabel;

    public void SetContent(PlayerInfo playerInfo)
    {
        SetContent(playerInfo.name, City.GetCityLevelNameText(playerInfo.cityLevel), ConfirmStyle.NoButton);
        vipLabel.text = "VIP" + playerInfo.vip;
        anyTouchClose = true;
    }
}
