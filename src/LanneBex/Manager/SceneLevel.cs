namespace LanneBex.Manager
{
    /// <summary>
    /// Scenes by build index (Application.loadedLevel is cast to this). 0 is Init and 1 is Intro;
    /// NetworkManager's 2, 3, 4, 8 and 7/10/11 and StatusBar's 8 and 11 pin the rest.
    /// </summary>
    public enum SceneLevel
    {
        None = -1,
        SCENE_LOGIN = 2,
        SCENE_MAINMENU = 3,
        SCENE_BATTLEMENU = 4,
        SCENE_SPECIALMENU = 5,
        SCENE_SIMULATORMENU = 6,
        SCENE_SINGLE = 7,
        SCENE_BATTLE = 8,
        SCENE_TUTORIAL = 9,
        SCENE_VOICECONTROL = 10,
        SCENE_FOLLOWME = 11,
        SCENE_PATTERN = 12,
        SCENE_TEST = 13,
        SCENE_DRONE = 14,
        SCENE_LEADERBOARDS = 15,
        SCENE_RESULT = 16,
        UIPairingSuccess = 17,
    }
}
