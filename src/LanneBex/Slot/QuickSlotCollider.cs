/*
 * Holds collision enter and exit callbacks and a QuickSlot reference; nothing here raises them.
 */
using UnityEngine;

namespace LanneBex.Slot
{
    public class QuickSlotCollider : MonoBehaviour
    {
        public System.Action<string> m_CollisionEnterAction;
        public System.Action<string> m_CollisionExitAction;

        public QuickSlot m_QuickSlot;

        void Start()
        {
        }
    }
}
