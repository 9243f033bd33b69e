// Stand-in for NGUI (Tasharen's UI kit): UIPanel holds alpha and clip offset; UIRoot marks the UI's top object.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField] private float m_Alpha = 1f;

    /// <summary>How far the clipped contents are scrolled.</summary>
    public Vector2 clipOffset;

    /// <summary>The panel's alpha, kept within 0..1.</summary>
    public float alpha
    {
        get { return m_Alpha; }
        set { m_Alpha = Mathf.Clamp01(value); }
    }
}

public class UIRoot : MonoBehaviour
{
}
