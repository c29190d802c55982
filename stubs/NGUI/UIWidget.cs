// Stands in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture) and its atlas and font assets.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { Center, Left }

    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;
    public Pivot pivot;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Outline }
    public enum Overflow { ShrinkContent, ResizeFreely }

    public string text = "";
    public int fontSize = 16;
    public Overflow overflowMethod;
    public Effect effectStyle;
    public Color effectColor;
    public int spacingX;
}

public class UISprite : UIWidget
{
    public string spriteName;

    // A property, not a field, so the engine's scene fill leaves it unset.
    public UIAtlas atlas { get; set; }

    // The stand-in atlases carry no art: every sprite is blank, as big as a default widget.
    public UISpriteData GetAtlasSprite()
    {
        return atlas == null || string.IsNullOrEmpty(spriteName) ? null : new UISpriteData { width = 100, height = 100 };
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
}

public class UIFont : MonoBehaviour
{
    public UIFont replacement { get; set; }
}
