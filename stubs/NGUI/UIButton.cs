// Stand-in for NGUI (Tasharen's UI kit): UIButtonColor and UIButton hold their state and sprite names.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    [SerializeField] protected State m_State = State.Normal;

    /// <summary>Puts the button into a state; with nothing drawn, instant and eased are the same.</summary>
    public virtual void SetState(State state, bool instant)
    {
        m_State = state;
    }
}

public class UIButton : UIButtonColor
{
    [SerializeField] private bool m_IsEnabled = true;
    [SerializeField] private string m_NormalSprite;

    /// <summary>Whether the button takes clicks; turning it off shows the Disabled state.</summary>
    public bool isEnabled
    {
        get { return enabled && m_IsEnabled; }
        set
        {
            m_IsEnabled = value;
            SetState(value ? State.Normal : State.Disabled, true);
        }
    }

    /// <summary>The sprite shown in the Normal state; the button's own UISprite takes it at once when Normal.</summary>
    public string normalSprite
    {
        get { return m_NormalSprite; }
        set
        {
            m_NormalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null && m_State == State.Normal)
            {
                sprite.spriteName = value;
            }
        }
    }
}
