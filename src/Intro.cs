/*
 * Prepares global state before the Login scene. On first run it forces the screen to 16:9 from the
 * current width, loads each stored settings group or saves defaults when it is missing, and resets
 * character status and user level to 1. Every launch it sets the app version, web version code and
 * version-check flags, and can append a test suffix. Start plays the intro movie full screen, and
 * Update then loads Login.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Intro : MonoBehaviour 
{
    const float readVersionWaitTime = 10f;

    public bool addTestVersion = false;
    public string offlineVersion;
    public string testVersion;
    
    float checkIntroPlayTime;

    void Awake()
    {
        if (LanneBex.Global.GlobalInstance.Instance.IsFirstRun)
        {
            // Screen.width / 16 is integer division, applied before the float multiply. Width 1080
            // gives 67 * 9 = 603, not 607.5.
            float fHeight = Screen.width / 16;
            fHeight *= 9;
            Screen.SetResolution(Screen.width, (int)(fHeight), true);

            #region 드론 구성정보파일 로딩 
            
            if (!LanneBex.Security.SecurityPlayerPrefs.Instance.IsExistDroneSetting())
            {
                // 드론 구성정보파일이 없으면, 기본값을 저장한다.
                LanneBex.Security.SecurityPlayerPrefs.Instance.SaveDroneSetting();
            }
            else
            {
                LanneBex.Security.SecurityPlayerPrefs.Instance.LoadDroneSetting();
            }
            
           
            // 로드한 드론 구성정보를 순환한다.
            //드론 정보를 셋팅한다.
            LanneBex.Global.GlobalInstance.Instance.ApplyDroneSetting();

            #endregion

            #region 튜토리얼 구성정보파일 로딩 
            if (!LanneBex.Security.SecurityPlayerPrefs.Instance.IsExistTutorial())
            {
                LanneBex.Security.SecurityPlayerPrefs.Instance.SaveTutorial();
            }
            else
            {
                LanneBex.Security.SecurityPlayerPrefs.Instance.LoadTutorial();
            }
            #endregion
            #region Voice Control 구성정보파일 로딩 
            if (!LanneBex.Security.SecurityPlayerPrefs.Instance.IsExistVoiceControl())
            {
                LanneBex.Security.SecurityPlayerPrefs.Instance.SaveVoiceControl();
            }
            else
            {
                LanneBex.Security.SecurityPlayerPrefs.Instance.LoadVoiceControl();
            }
            #endregion
            
            // 초기에는 모두 1렙으로 놓는다.
            LanneBex.Global.GlobalInstance.Instance.InitDefaultCharacterStatus();
            LanneBex.Global.GlobalInstance.Instance.m_Login.UserLv = 1;
        }

        // Reset on every launch, not only on first run, so IsReadVersion starts false each time.
        LanneBex.Global.GlobalInstance.Instance.AppVersion = offlineVersion;
        LanneBex.Global.GlobalInstance.Instance.WebVersionCode = 1;
        LanneBex.Global.GlobalInstance.Instance.IsReadVersion = false;
        LanneBex.Global.GlobalInstance.Instance.IsCheckUpdateVersion = true;

        if (addTestVersion)
            AddTestVersion();
    }
    
    // Use this for initialization
    void Start()
    {
        GetComponent<Renderer>().material.color = Color.black;
        // On handheld platforms Unity pauses during playback, so the scene change in Update
        // follows the end or cancellation of the movie.
        Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
    }

    //여전히 앱갣이 바뀌지 않고 있을 경우를 방지한다.
    void Update()
    {
        GetComponent<Renderer>().material.color = Color.black;
        // Loads Login on the first frame Update runs.
        Application.LoadLevel("Login");
    }

    void AddTestVersion()
    {
        // For example, offlineVersion "1.0" with testVersion "3" becomes "1.0.3". This must run
        // after AppVersion is set in Awake.
        string version = LanneBex.Global.GlobalInstance.Instance.AppVersion;

        LanneBex.Global.GlobalInstance.Instance.AppVersion = version + "." + testVersion;
    }
}
