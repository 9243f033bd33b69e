// Stand-in for NGUI (Tasharen's UI kit): UIProgressBar, UISlider and UIScrollBar hold a 0..1 value.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] private float m_Value;

    /// <summary>The bar's value, kept within 0..1.</summary>
    public float value
    {
        get { return m_Value; }
        set { m_Value = Mathf.Clamp01(value); }
    }

    /// <summary>Redraws the bar from its value; nothing is drawn here.</summary>
    public void ForceUpdate()
    {
    }
}

public class UISlider : UIProgressBar
{
    /// <summary>
    /// This product's addition to NGUI: the largest parameter the slider stands for (a trim or
    /// colour maximum), set per slider in the scene.
    /// </summary>
    public float parameterMaxValue = 100f;
}

public class UIScrollBar : UIProgressBar
{
}
