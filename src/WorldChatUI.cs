/// <summary>
/// An empty class whose every behaviour is inherited from BaseUI.
/// </summary>
public class WorldChatUI : BaseUI
{
}
