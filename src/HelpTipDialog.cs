/// <summary>
/// A dialog without buttons that closes on any touch.
/// </summary>
public class HelpTipDialog : AutoDialog
{
    public void SetContent(string title, string content)
    {
        SetContent(title, content, ConfirmStyle.NoButton);
        anyTouchClose = true;
    }
}
