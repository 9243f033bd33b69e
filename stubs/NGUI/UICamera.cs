// Stand-in for NGUI (Tasharen's UI kit): UICamera holds which layers receive UI events.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The layers whose colliders get touch and click events; all layers by default.</summary>
    public LayerMask eventReceiverMask = -1;
}
