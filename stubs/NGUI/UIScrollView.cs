// Stand-in for NGUI (Tasharen's UI kit): UIScrollView with this product's IsForceMoveScroll flag.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    /// <summary>This product's addition to NGUI: set while the code moves the list itself.</summary>
    public bool IsForceMoveScroll;

    /// <summary>Sets the scroll bars from the content bounds; with nothing laid out there is nothing to set.</summary>
    public void UpdateScrollbars()
    {
    }
}
