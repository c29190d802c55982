/// <summary>
/// Declares no members, so it works entirely as an AutoDialog.
/// </summary>
public class RewardHeroSoulDialog : AutoDialog
{
}
