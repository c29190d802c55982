/// <summary>
/// Declares nothing of its own, so it acts as a plain BaseUI.
/// </summary>
public class PopulationUI : BaseUI
{
}
