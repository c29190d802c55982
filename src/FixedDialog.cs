// A dialog that stays until its close button is pressed (no tap-anywhere close).
public class FixedDialog : BaseUI
{
    public void CloseButtonOnClick()
    {
        SetPageVisible(false);
    }
}
