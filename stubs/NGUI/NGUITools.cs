// Stand-in for NGUI (Tasharen's UI kit): the NGUITools helpers that are called.
using UnityEngine;

public static class NGUITools
{
    /// <summary>The first live camera whose culling mask draws the layer, or null.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int layerMask = 1 << layer;
        foreach (Camera cam in Object.FindObjectsOfType<Camera>())
        {
            if ((cam.cullingMask & layerMask) != 0)
            {
                return cam;
            }
        }
        return null;
    }
}
