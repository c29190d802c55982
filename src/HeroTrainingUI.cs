/// <summary>
/// A BaseUI page that declares no members; everything comes from BaseUI.
/// </summary>
public class HeroTrainingUI : BaseUI
{
}
