/// <summary>
/// Has an empty body, so everything it does is inherited from BaseUI.
/// </summary>
public class RechargeActivityUI : BaseUI
{
}
