/*
 * Highlights a slot while a collider tagged "Drag and Drop Root" touches it. It reports this
 * slot's number to m_SelectAction on entry and calls m_DeselectAction on exit; either callback may
 * be null.
 */
using UnityEngine;

public class NotifyQuickSlot : MonoBehaviour
{
    public System.Action<int> m_SelectAction;
    public System.Action m_DeselectAction;

    public GameObject m_SelectOn;

    public int m_SlotNum;

    void OnCollisionEnter2D(Collision2D collision) {
        if(collision.collider.tag == "Drag and Drop Root") {
            m_SelectOn.SetActive(true);
            if(null != m_SelectAction) m_SelectAction(m_SlotNum);
        }
    }
    void OnCollisionStay2D(Collision2D collision) {
    }
    void OnCollisionExit2D(Collision2D collision) {
        if(collision.collider.tag == "Drag and Drop Root") {
            m_SelectOn.SetActive(false);
            if(null != m_DeselectAction) m_DeselectAction();
        }
    }
}
