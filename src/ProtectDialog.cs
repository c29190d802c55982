/// <summary>
/// Sets the inherited content label and button style, and leaves the title as it was.
/// </summary>
public class ProtectDialog : AutoDialog
{
    public void SetContent(string content, ConfirmStyle confirmStyle)
    {
        contentLabel.text = content;
        SetConfirmStyle(confirmStyle);
    }
}
