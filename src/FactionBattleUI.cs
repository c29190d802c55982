/// <summary>
/// A page that adds nothing to the inherited BaseUI behaviour.
/// </summary>
public class FactionBattleUI : BaseUI
{
}
