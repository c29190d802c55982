/// <summary>
/// A BaseUI subclass with no members, so only inherited behaviour applies.
/// </summary>
public class RechargeActivity2UI : BaseUI
{
}
