/// <summary>
/// Its body is empty, so the page behaves just as BaseUI does.
/// </summary>
public class VassalsUI : BaseUI
{
}
