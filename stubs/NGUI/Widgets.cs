// Stand-in for NGUI 2.x widgets: UIWidget, UILabel, UISprite, UIFilledSprite and UIAtlas hold the values the game sets.
using UnityEngine;

/// <summary>Base of everything NGUI draws: holds colour (alpha is color.a) and depth.</summary>
[Placeholder]
public class UIWidget : MonoBehaviour
{
    Color mColor = new Color(1f, 1f, 1f, 1f);

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { mColor = new Color(mColor.r, mColor.g, mColor.b, value); }
    }

    public int depth { get; set; }

    /// <summary>Sizes the widget to its art; there is no art here, so nothing changes.</summary>
    public virtual void MakePixelPerfect()
    {
    }
}

/// <summary>A text widget.</summary>
[Placeholder]
public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}

/// <summary>A widget showing one sprite of an atlas, by name.</summary>
[Placeholder]
public class UISprite : UIWidget
{
    public string spriteName { get; set; } = "";

    public UIAtlas atlas { get; set; }
}

/// <summary>A sprite drawn partly filled (health bars).</summary>
[Placeholder]
public class UIFilledSprite : UISprite
{
}

/// <summary>A sprite sheet that sprites name their art from.</summary>
public class UIAtlas : MonoBehaviour
{
}
