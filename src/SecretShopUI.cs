/// <summary>
/// An empty BaseUI page type with nothing added to the base.
/// </summary>
public class SecretShopUI : BaseUI
{
}
