/// <summary>
/// A page type that adds nothing to BaseUI beyond its own name.
/// </summary>
public class VipUI : BaseUI
{
}
