/// <summary>
/// Tracks tutorial progress as step numbers 1 to 6. SetIndex raises anything below 1 to 1 and marks
/// the tutorial finished past 6: SetIndex(0) gives 1, and NextStep from 6 gives 7 with
/// TutorialFinish true.
/// </summary>
public static class TutorialManager
{
    public const int Index_EnterName = 1;
    public const int Index_ViewCityLevelUp = 2;
    public const int Index_CloseCityLevelUp = 3;
    public const int Index_GotoZhuanJia = 4;
    public const int Index_ViewCityLevelUpAgain = 5;
    public const int Index_CloseCityLevelUpAgain = 6;
    private const int LastIndex = Index_CloseCityLevelUpAgain;

    public static int CurrentIndex = Index_EnterName;
    public static bool TutorialFinish;

    // The login reply sets the player's step.
    public static void SetIndex(int index)
    {
        CurrentIndex = index < Index_EnterName ? Index_EnterName : index;
        TutorialFinish = CurrentIndex > LastIndex;
    }

    public static void NextStep()
    {
        SetIndex(CurrentIndex + 1);
    }
}
