/// <summary>
/// No members are declared here, so BaseUI supplies all of its behaviour.
/// </summary>
public class RechargeUI : BaseUI
{
}
