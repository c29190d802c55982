/// <summary>
/// Fills the inherited title, content and style, then prints the cost beside them.
/// </summary>
public class ResourceCostDialog : AutoDialog
{
    public UILabel costLabel;

    public void SetContent(string title, string content, int cost, ConfirmStyle confirmStyle)
    {
        SetContent(title, content, confirmStyle);
        costLabel.text = cost.ToString();
    }
}
