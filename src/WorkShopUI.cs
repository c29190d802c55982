/// <summary>
/// Contains no members, so all behaviour is that of the BaseUI base.
/// </summary>
public class WorkShopUI : BaseUI
{
}
