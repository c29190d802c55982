/// <summary>
/// Writes the four stat numbers to their labels, then passes the sprite, title, description and
/// style to the inherited DescDialog SetContent.
/// </summary>
public class SoldierDescDialog : DescDialog
{
    public UILabel hpLabel;
    public UILabel attackLabel;
    public UILabel defenceLabel;
    public UILabel speedLabel;

    public void SetContent(string spriteName, int hp, int attack, int defence, int speed, string title, string description, ConfirmStyle confirmStyle)
    {
        hpLabel.text = hp.ToString();
        attackLabel.text = attack.ToString();
        defenceLabel.text = defence.ToString();
        speedLabel.text = speed.ToString();
        SetContent(spriteName, title, description, confirmStyle);
    }
}
