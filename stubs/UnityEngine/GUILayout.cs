// Stands in for the Unity engine: GUILayout (immediate-mode layout); nothing is drawn, so spacing only has to be accepted.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void Space(float pixels)
        {
        }
    }
}
