/// <summary>
/// A page with no behaviour beyond BaseUI.
/// </summary>
public class ArmyTrainChoosingUI : BaseUI
{
}
