namespace LanneBex.Tutorial
{
    /// <summary>
    /// The arrow HeliPadGuide shows to steer the drone to a pad. GUIDE_NONE means none is shown;
    /// GUIDE_STOP is set when the drone leaves the pad area.
    /// </summary>
    public enum HeliPadGuideType
    {
        GUIDE_NONE,
        GUIDE_UP,
        GUIDE_DOWN,
        GUIDE_FRONT,
        GUIDE_BACK,
        GUIDE_LEFT,
        GUIDE_RIGHT,
        GUIDE_STOP
    }

    /// <summary>
    /// Quadrant of a pad seen from the camera on the XZ plane: left/right, front/back.
    /// </summary>
    public enum HeliPadDirection
    {
        DIR_LF,
        DIR_LB,
        DIR_RF,
        DIR_RB
    }
}
