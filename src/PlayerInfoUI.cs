/// <summary>
/// Empty BaseUI subclass, so every behaviour of this page comes from BaseUI.
/// </summary>
public class PlayerInfoUI : BaseUI
{
}
