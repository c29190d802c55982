/// <summary>
/// A page with no behaviour beyond the BaseUI it inherits.
/// </summary>
public class ExclusiveShopUI : BaseUI
{
}
