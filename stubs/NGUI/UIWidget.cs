// Stands in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture) and its atlas and font assets.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;
    public Pivot pivot = Pivot.Center;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    public string text = "";
    public int fontSize = 16;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public Effect effectStyle = Effect.None;
    public Color effectColor;
    public int spacingX;
}

public class UISprite : UIWidget
{
    public string spriteName;

    // A property, not a field, so the engine's scene fill leaves it unset.
    public UIAtlas atlas { get; set; }

    public UISpriteData GetAtlasSprite()
    {
        return atlas == null || string.IsNullOrEmpty(spriteName) ? null : atlas.GetSprite(spriteName);
    }

    public void MakePixelPerfect()
    {
        UISpriteData sp = GetAtlasSprite();
        if (sp != null)
        {
            width = sp.width;
            height = sp.height;
        }
    }
}

public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
    Material material;

    public UIAtlas replacement { get; set; }

    public Material spriteMaterial
    {
        get
        {
            if (replacement != null)
            {
                return replacement.spriteMaterial;
            }
            return material ?? (material = new Material((Shader)null));
        }
    }

    // The stand-in atlases carry no art: every sprite is blank, as big as a default widget.
    public UISpriteData GetSprite(string name)
    {
        if (replacement != null)
        {
            return replacement.GetSprite(name);
        }
        return new UISpriteData { name = name, width = 100, height = 100 };
    }
}

public class UIFont : MonoBehaviour
{
    public UIFont replacement { get; set; }
}
