/// <summary>
/// A page with no behaviour beyond what BaseUI gives every page.
/// </summary>
public class ArmyAcademyUI : BaseUI
{
}
