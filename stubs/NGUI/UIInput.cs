// Stand-in for NGUI (Tasharen's UI kit): UIInput holds the typed text.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    [SerializeField] private string m_Value = "";

    public string value
    {
        get { return m_Value; }
        set { m_Value = value ?? ""; }
    }
}
