/// <summary>
/// An AutoDialog subclass with an empty body and no additions.
/// </summary>
public class ProvicyDialog : AutoDialog
{
}
