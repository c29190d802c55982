/// <summary>
/// An AutoDialog whose content also sets an icon sprite sized to its image; the Resource overload
/// ignores its resource and forwards the rest.
/// </summary>
public class DescDialog : AutoDialog
{
    public UISprite iconSprite;

    public void SetContent(Resource resource, string spriteName, string name, string description, ConfirmStyle confirmStyle)
    {
        SetContent(spriteName, name, description, confirmStyle);
    }

    public void SetContent(string spriteName, string name, string description, ConfirmStyle confirmStyle)
    {
        iconSprite.spriteName = spriteName;
        iconSprite.MakePixelPerfect();
        SetContent(name, description, confirmStyle);
    }
}
