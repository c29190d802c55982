/// <summary>
/// Adds nothing to AutoDialog and uses only the inherited dialog behaviour.
/// </summary>
public class PropDialog : AutoDialog
{
}
