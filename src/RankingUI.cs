/// <summary>
/// Adds no fields or methods, so the page relies wholly on BaseUI.
/// </summary>
public class RankingUI : BaseUI
{
}
