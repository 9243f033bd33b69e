// Stand-in for NGUI (Tasharen's UI kit): UISpriteAnimation keeps whether it plays and its frame.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField] private bool m_Active = true;
    private int m_Index;

    public void Play()
    {
        m_Active = true;
    }

    /// <summary>Goes back to the first frame.</summary>
    public void ResetToBeginning()
    {
        m_Index = 0;
    }
}
