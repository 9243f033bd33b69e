// Stand-in for NGUI (Tasharen's UI kit): UIWidget, UILabel and UISprite hold their values; nothing renders.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);
    [SerializeField] private int m_Width = 100;
    [SerializeField] private int m_Height = 100;

    public Color color
    {
        get { return m_Color; }
        set { m_Color = value; }
    }

    /// <summary>The alpha of the widget's colour.</summary>
    public float alpha
    {
        get { return m_Color.a; }
        set { m_Color.a = value; }
    }

    /// <summary>
    /// Width and height keep any value given, even zero or negative, while NGUI's own setters raise
    /// a value below the widget's minimum size up to that minimum.
    /// </summary>
    public int width
    {
        get { return m_Width; }
        set { m_Width = value; }
    }

    public int height
    {
        get { return m_Height; }
        set { m_Height = value; }
    }
}

public class UILabel : UIWidget
{
    [SerializeField] private string m_Text = "";
    [SerializeField] private int m_FontSize = 16;
    [SerializeField] private int m_SpacingX;
    [SerializeField] private int m_SpacingY;

    public string text
    {
        get { return m_Text; }
        set { m_Text = value; }
    }

    public int fontSize
    {
        get { return m_FontSize; }
        set { m_FontSize = value; }
    }

    public int spacingX
    {
        get { return m_SpacingX; }
        set { m_SpacingX = value; }
    }

    public int spacingY
    {
        get { return m_SpacingY; }
        set { m_SpacingY = value; }
    }
}

public class UISprite : UIWidget
{
    [SerializeField] private string m_SpriteName;
    [SerializeField] private float m_FillAmount = 1f;

    public string spriteName
    {
        get { return m_SpriteName; }
        set { m_SpriteName = value; }
    }

    /// <summary>How much of a filled sprite shows, kept within 0..1.</summary>
    public float fillAmount
    {
        get { return m_FillAmount; }
        set { m_FillAmount = Mathf.Clamp01(value); }
    }
}
