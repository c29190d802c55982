/// <summary>
/// Carries no code of its own beyond what BaseUI gives it.
/// </summary>
public class TaskUI : BaseUI
{
}
