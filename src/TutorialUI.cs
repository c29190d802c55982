/// <summary>
/// Declares no members, so it works only through inherited BaseUI code.
/// </summary>
public class TutorialUI : BaseUI
{
}
