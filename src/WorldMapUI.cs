/// <summary>
/// A BaseUI subclass with no additions, so it has inherited behaviour only.
/// </summary>
public class WorldMapUI : BaseUI
{
}
