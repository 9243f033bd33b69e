/*
 * Drives a Unity login screen. It loads localized text bundles, may ask for Bluetooth permission,
 * then takes an account through a chain of server requests before loading the MainMenu scene. A
 * typed login or an auto-login connects to the channel server with PCS_CH_USER_LOGIN. ReceiveDone
 * routes each reply by its result command to the next step, and ErrorDone handles failed requests.
 * The chain runs channel list, disconnect, game-server PCS_DIRECT_LOGIN, optional nickname
 * creation, item list and slot list, and ends in GoToNextScene. CreateLoadingBar and
 * DestroyLoadingBar change the loading bar and the camera event mask together, and
 * m_nSelectItemNum carries the chosen channel between steps.
 */
using LanneBex.Etc;
using LanneBex.Global;
using LanneBex.Manager;
using Network;
using static Network.DorreniaPacket;
using LanneBex.Security;
using LanneBex.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Facebook.Unity;
using UnityEngine;

namespace Lorvovan.Login
{
public class Login : MonoBehaviour
{
    /// <summary>
    /// ButtonNickname compares these limits with the UTF-16 byte count, not the character count, so
    /// they allow 2 to 7 ordinary characters.
    /// </summary>
    private const int nicknameMinLen = 4;
    private const int nicknameMaxLen = 14;

    /// <summary>
    /// StartScene writes one of these into GlobalInstance.LoginType: login_ID when the system
    /// language is Korean, login_Email otherwise.
    /// </summary>
    private const byte login_ID = 0;
    private const byte login_Email = 1;

    public GameObject viewDefault;
    public GameObject viewRegister;
    public GameObject viewResetPassword;
    public GameObject viewNickname;

    public GameObject m_DefaultLogin;
    public GameObject m_Channel;
    public GameObject m_Nickname;

    public UIInput m_InputLoginEmail;
    public UIInput m_InputLoginPwd;
    public UIInput m_InputNickname;

    public GameObject m_EmailInputOn;
    public GameObject m_EmailInputOff;
    public GameObject m_PasswordInputOn;
    public GameObject m_PasswordInputOff;

    public GameObject m_EmailText;
    public GameObject m_PasswordText;

    /// <summary>
    /// Row widgets of the channel popup. SetChannelList and SelectChannel index them by channel
    /// position, so the array needs at least as many entries as the server sends channels.
    /// </summary>
    public ChannelList[] m_ChannelList;

    private List<byte> m_DeleteQuickSlotNum = new List<byte>();

    public Color m_FontColor;

    public UILabel m_InputEmail;
    public UILabel m_InputPwd;
    public UILabel verLabel = null;

    public UIScrollView m_Scroll;

    public UIButton btnAcceptRightRegarding;

    /// <summary>
    /// CreateLoadingBar sets this and DestroyLoadingBar clears it. While it is non-null, the camera
    /// event mask is switched to the "Loading" layer and still has to be rolled back.
    /// </summary>
    private GameObject m_LoadingBar;
    /// <summary>
    /// Shown while the native Bluetooth permission request is pending; OnRequestPermissionsResult
    /// destroys it.
    /// </summary>
    private GameObject bluetoothPermissionPopup = null;

    //게임 카메라 포커스 잡기용
    private Transform trUiRoot;

    private UICamera uiCamera;

    //EmailInput Cursor 관련
    private UIInput m_EmailCursor;

    private UIInput m_PwdCursor;

    private LanneBex.Manager.LoadSceneManager sceneManager;

    private LanneBex.Common.FadeScreen m_FadeScreen;

    private WWW wNotice;

    private StringManager textManager;

    private string m_sEmailText;
    private string m_sPwdText;

    private float m_fCursorMax;
    private float m_fCursorMin;
    private float m_fTextMove;

    private float m_fClickEnableTime = 0.0f;
    private float m_fPrevCursor = 0f;

    private int m_nEmailLen = 0;
    private int m_nEmailPrevWidth = 0;
    private int m_nLanguage;

    private byte m_bLoginType;

    /// <summary>
    /// Zero-based index of the chosen channel, or -1 when none is chosen. ButtonGameLogin stops at
    /// -1, and GoToNextScene stores the value as the login channel.
    /// </summary>
    private int m_nSelectItemNum;
    private int m_nCurrentDeleteSlotNum;
    private int[] m_nEmailWidth = new int[64];

    /// <summary>
    /// ReceiveDone sets this when the server sends PSC_DO_CREATE_NICKNAME, and CheckCreateNickname
    /// reads it. Each login attempt resets it to false before connecting.
    /// </summary>
    private bool isCreateNickname;
    /// <summary>
    /// Becomes true at the end of StartScene; until then the Escape key in Update does nothing.
    /// </summary>
    private bool isStartScene;

    private enum LoginNum
    {
        LOGIN_EMAIL_KO = 0,     //한글 이메일
        LOGIN_EMAIL_EN = 1,     //영문 이메일
        LOGIN_ID_KO = 2,        //한글 아이디
        LOGIN_ID_EN = 3,        //영문 아이디
        LOGIN_PASSWORD_KO = 4,  //한글 패스워드
        LOGIN_PASSWORD_EN = 5   //영문 패스워드
    }

    /// <summary>
    /// 이용약관 텍스트를 담는 배열
    /// </summary>
    private string[] policyText = new string[5];


    /// <summary>
    /// Loads the stored extra preferences before Start runs, or writes a fresh set when none exist
    /// yet.
    /// </summary>
    private void Awake()
    {
        if (!SecurityPlayerPrefs.Instance.IsExistEtc())
        {
            SecurityPlayerPrefs.Instance.SaveEtc();
        }
        else
        {
            SecurityPlayerPrefs.Instance.LoadEtc();
        }
    }

    // Use this for initialization
    private void Start()
    {
        // No channel is selected until a channel list arrives.
        m_nSelectItemNum = -1;

        // Start needs objects named "Load Manager" and "UI Root", the latter with "Camera" and
        // "FadeScreen" children; if one is missing, the GetComponent calls that follow fail.
        sceneManager = GameObject.Find("Load Manager").GetComponent<LanneBex.Manager.LoadSceneManager>();

        trUiRoot = GameObject.Find("UI Root").transform;
        uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();
        m_FadeScreen = trUiRoot.FindChild("FadeScreen").GetComponent<FadeScreen>();
        // StartScene is handed to the fade screen as a callback, so the login flow begins when
        // that component invokes it, not here.
        m_FadeScreen.m_StartScene = StartScene;

        textManager = GetComponent<StringManager>();

        verLabel.text = "Ver  " + GlobalInstance.Instance.AppVersion;

        // The GlobalInstance flag makes the permission check run once per GlobalInstance lifetime,
        // even if this scene is entered again.
        if (!GlobalInstance.Instance.CheckBluetoothPermission)
        {
            GlobalInstance.Instance.CheckBluetoothPermission = true;
            if (!NativeMainBridge.Instance.CheckBluetoothPermission() )
            {
                // WaitLoadScene keeps waiting while this flag is true; OnRequestPermissionsResult
                // clears it.
                GlobalInstance.Instance.ShowBluetoothPermissionPopup = true;
                bluetoothPermissionPopup = Instantiate(Resources.Load("Common/Popup_BluetoothPermission")) as GameObject;
                bluetoothPermissionPopup.transform.parent = trUiRoot;
                bluetoothPermissionPopup.transform.localScale = new Vector3(1, 1, 1);
                bluetoothPermissionPopup.transform.localPosition = new Vector3(0, 0, 0);
                // The native request runs 0.2 seconds later through Invoke by method name, so the
                // string must match BluetoothRequestPermissions exactly.
                Invoke("BluetoothRequestPermissions", 0.2f);
            }
        }

        // Each coroutine increments GlobalInstance.InitScriptCurrentCount once when it finishes.
        StartCoroutine(LoadSceneBundle());
        StartCoroutine(WaitLoadScene());
    }

    // Update is called once per frame
    private void Update()
    {
        //게임 종료
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The quit prompt appears only after StartScene has run and while no other popup is
            // open; confirming it calls GameExit.
            if (isStartScene && !PopupManager.instance.IsShow())
                PopupManager.instance.CreatePopup(PopupMessage.WouldQuit, uiCamera, trUiRoot, null, GameExit, null);
        }
    }

    private void StartScene()
    {
        // Korean systems log in by ID, all others by email.
        GlobalInstance.Instance.LoginType = Application.systemLanguage == SystemLanguage.Korean ? login_ID : login_Email;

        GlobalInstance.Instance.Serial = "12345";

        // Registers this component's handlers so later replies and failures reach ReceiveDone and
        // ErrorDone.
        NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
        // On the first run, an auto-login happens whenever an account is stored. On later entries
        // it happens only when the user did not log out, is not logged in, and the stored auto
        // flag equals 99, the value GoToNextScene writes after a full login.
        if (GlobalInstance.Instance.IsFirstRun)
        {
            if (SecurityPlayerPrefs.Instance.IsExistAccount())
            {
                SecurityPlayerPrefs.Instance.LoadAccount();
                AutoLogin();
            }
        }
        else
        {
            if (!GlobalInstance.Instance.Logout)
            {
                if (!GlobalInstance.Instance.IsLogin)
                {
                    if (SecurityPlayerPrefs.Instance.saveAccount.auto.Value == 99)
                    {
                        AutoLogin();
                    }
                }
            }
        }

        // Both input fields start in their inactive look.
        m_EmailInputOn.SetActive(false);
        m_EmailInputOff.SetActive(true);
        m_PasswordInputOn.SetActive(false);
        m_PasswordInputOff.SetActive(true);
        isStartScene = true;
    }

    //자동 로그인
    private void AutoLogin()
    {
        // Uses the credentials saved by GoToNextScene. An empty email or password ends the attempt
        // silently, before the loading bar appears.
        string email = SecurityPlayerPrefs.Instance.saveAccount.email.Value;
        string password = SecurityPlayerPrefs.Instance.saveAccount.password.Value;

        if (email.Length <= 0 || password.Length <= 0)
        {
            return;
        }

        CreateLoadingBar();

        // Clears the old channel list and selection so the reply to this login fills them fresh.
        NetworkManager.instance.m_ChannelList.Clear();

        m_nSelectItemNum = -1;

        GlobalInstance.Instance.Email = email;
        GlobalInstance.Instance.Password = password;

        isCreateNickname = false;
        // Opens the channel-server connection and sends PCS_CH_USER_LOGIN; the answer arrives
        // through ReceiveDone or ErrorDone.
        NetworkManager.instance.CreateConnect(ReceiveDone, ErrorDone, CS_Packet.PCS_CH_USER_LOGIN);
    }

    //닉네임 생성을 확인해 바르게 로그인 하도록 수정
    private void CheckCreateNickname()
    {
        // Runs 1.5 seconds after a successful game-server login (see GameLoginReceiveDone), which
        // gives a PSC_DO_CREATE_NICKNAME reply time to set isCreateNickname. If the flag is set,
        // the loading bar goes and the nickname popup opens; otherwise the item list is requested
        // at once.
        if (isCreateNickname)
        {
            DestroyLoadingBar();
            PopupManager.instance.CreatePopup(PopupMessage.PleaseNickname, uiCamera, trUiRoot, CreateNicknameAction);
        }
        else
        {
            NetworkManager.instance.KeepConnect(CS_Packet.PCS_INV_ITEM);
        }
    }

    //채널 로그인
    public void ButtonChannelLogin()
    {
        // Same steps as AutoLogin but with the typed credentials; if either field is empty, it
        // returns before any state changes.
        string email = m_InputLoginEmail.value;
        string password = m_InputLoginPwd.value;

        int byTempEmailLen = Encoding.Unicode.GetByteCount(email);

        if (email.Length <= 0 || password.Length <= 0)
        {
            return;
        }

        CreateLoadingBar();

        NetworkManager.instance.m_ChannelList.Clear();

        m_nSelectItemNum = -1;

        GlobalInstance.Instance.Email = email;
        GlobalInstance.Instance.Password = password;

        isCreateNickname = false;
        NetworkManager.instance.CreateConnect(ReceiveDone, ErrorDone, CS_Packet.PCS_CH_USER_LOGIN);
    }

    //페이스북 로그인
    public void ButtonFacebookLogin()
    {
        // The Facebook, Google, register and password-reset buttons only show a "coming soon"
        // popup.
        PopupManager.instance.CreatePopup(PopupMessage.ComingSoon, uiCamera, trUiRoot);
    }

    //구글 로그인
    public void ButtonGoogleLogin()
    {
        PopupManager.instance.CreatePopup(PopupMessage.ComingSoon, uiCamera, trUiRoot);
    }

    //로그인 창 로그인
    public void ButtonLogin()
    {
    }

    //등록하기
    public void ButtonRegister()
    {
        PopupManager.instance.CreatePopup(PopupMessage.ComingSoon, uiCamera, trUiRoot);
    }

    //채널 로그인
    public void ButtonGameLogin()
    {
        // Needs a channel picked with SelectChannel. The channel server is disconnected first, and
        // TryLoginGameServer waits for that before it connects to the game server.
        if (m_nSelectItemNum == -1)
        {
            return;
        }
        CreateLoadingBar();
        NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT);

        StartCoroutine(TryLoginGameServer());
    }

    //채널 로그인 취소
    public void ButtonChannelCancel()
    {
        // Sets clicks straight back to the Default layer, then drops the channel list and
        // disconnects from the channel server.
        uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");

        m_Channel.SetActive(false);
        m_nSelectItemNum = -1;
        NetworkManager.instance.m_ChannelList.Clear();

        NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT);
    }

    //액티브모드로 전화
    public void ButtonInputEmail()
    {
        // Hides the placeholder text and swaps the field to its active look. ReleaseInputEmail
        // swaps the look back but does not show the placeholder again.
        m_EmailText.SetActive(false);
        m_EmailInputOff.SetActive(false);
        m_EmailInputOn.SetActive(true);
    }

    public void ButtonInputPassword()
    {
        m_PasswordText.SetActive(false);
        m_PasswordInputOff.SetActive(false);
        m_PasswordInputOn.SetActive(true);
    }

    //닉네임을 입력
    public void ButtonNickname()
    {
        string nickname = m_InputNickname.GetComponent<UIInput>().value;
        // Encoding.Unicode counts two bytes per ordinary character. With the 4 to 14 byte range,
        // "abc" (6 bytes) passes, while "a" (2 bytes) or an 8-character name (16 bytes) makes the
        // method return with no message.
        int byTempTextLen = Encoding.Unicode.GetByteCount(nickname);
        if (byTempTextLen > nicknameMaxLen || byTempTextLen < nicknameMinLen)
        {
            return;
        }

        CreateLoadingBar();

        // The nickname reaches the request through GlobalInstance, and CreateNicknameReceiveDone
        // handles the answer.
        GlobalInstance.Instance.NickName = nickname;
        NetworkManager.instance.KeepConnect(CS_Packet.PCS_NICKNAME_UPDATE);
    }

    public void ButtonNicknameCancel()
    {
        // Cancelling clears the nickname and drops the server connection, so the user has to log
        // in again.
        GlobalInstance.Instance.RollBackEventMask(uiCamera);

        m_Nickname.SetActive(false);
        GlobalInstance.Instance.NickName = string.Empty;
        NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT);
    }

    public void ButtonResetPassword()
    {
        PopupManager.instance.CreatePopup(PopupMessage.ComingSoon, uiCamera, trUiRoot);
    }

    public void ButtonRegardingAccept()
    {
        viewRegister.SetActive(true);
    }

    public void ButtonRegardingReject()
    {
        viewDefault.SetActive(true);
    }

    //SKIP (문의)를 눌렀을때 나오는 팝업창
    public void ButtonSkip()
    {
        viewRegister.GetComponent<MemberRegistration>().DestroyCountryList();

        // Removing the network delegates means late replies no longer reach this component.
        // Confirming the popup calls PopupOkSkip, which loads MainMenu.
        NetworkManager.instance.SetDoneDelegate(null, null);
        PopupManager.instance.CreatePopup(PopupMessage.LoginSkipMessage, uiCamera, trUiRoot, PopupOkSkip);
    }

    //이메일을 입력 (텍스트)
    private void ChangeEmailText(string sText)
    {
        m_sEmailText = sText;

        m_InputLoginEmail.value = m_sEmailText;
        m_InputEmail.color = m_FontColor;
    }

    public void ChannelListReceiveDone()
    {
        // Handles PSC_CH_SERVER_LIST. ChannelCount is reset first so each failure branch leaves it
        // at 0.
        TYPE_PSC_CH_USER_LOGIN e_Login_Result = (TYPE_PSC_CH_USER_LOGIN) NetworkManager.instance.m_nResult;

        GlobalInstance.Instance.ChannelCount = 0;

        // 채널이 없을 경우
        if (NetworkManager.instance.m_ChannelList.Count <= 0)
        {
            DestroyLoadingBar();
            NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT);

            PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot);
        }
        else
        {
            // A list that arrives with a non-OK result still counts as a failure: the bar is
            // removed, the channel server dropped and a popup shown.
            if (e_Login_Result == TYPE_PSC_CH_USER_LOGIN.TYPE_PSC_CH_USER_LOGIN_OK)
            {
                GlobalInstance.Instance.ChannelCount = NetworkManager.instance.m_ChannelList.Count;

                // 채널 갯수가 한개면 바로 게임 서버로 접속 해서 로그인
                if (NetworkManager.instance.m_ChannelList.Count == 1)
                {
                    // With exactly one channel the list is skipped. Index 0 is chosen, and the
                    // game-server login follows the disconnect while the loading bar stays up.
                    m_nSelectItemNum = 0;

                    NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT);

                    StartCoroutine(TryLoginGameServer());
                }
                else
                {
                    // With two or more channels the loading bar is removed and clicks are limited
                    // to the "SubMenu1" layer while the list is shown.
                    DestroyLoadingBar();

                    GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");

                    m_Channel.SetActive(true);
                    SetChannelList();
                }
            }
            else
            {
                DestroyLoadingBar();
                NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT);

                PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot);
            }
        }
    }

    private void ChannelLoginReceiveDone()
    {
        // Handles a PSC_CH_USER_LOGIN reply. Each branch first drops the channel server and the
        // loading bar, then picks a popup by result code.
        TYPE_PSC_CH_USER_LOGIN e_Login_Result = (TYPE_PSC_CH_USER_LOGIN) NetworkManager.instance.m_nResult;

        // 채널 서버 링크 해제
        NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT);
        DestroyLoadingBar();

        if (e_Login_Result == TYPE_PSC_CH_USER_LOGIN.TYPE_PSC_CH_USER_LOGIN_CLIENT_VERSION
            || e_Login_Result == TYPE_PSC_CH_USER_LOGIN.TYPE_PSC_CH_USER_LOGIN_SVR_VERSION)
        {
            PopupManager.instance.CreatePopup(PopupMessage.ClientVersion_Different, uiCamera, trUiRoot);
        }
        else if (e_Login_Result == TYPE_PSC_CH_USER_LOGIN.TYPE_PSC_CH_USER_LOGIN_CONNECT)
        {
            // 서버에 접속중임
            PopupManager.instance.CreatePopup(PopupMessage.AlreadyLogin, uiCamera, trUiRoot);
        }
        else if (e_Login_Result == TYPE_PSC_CH_USER_LOGIN.TYPE_PSC_CH_USER_LOGIN_FAIL_EMAIL)
        {
            // 가입한적 없는 계정임
            SecurityPlayerPrefs.Instance.saveAccount.auto.Value = 0;
            // Setting the auto flag to 0 stops StartScene from auto-logging in with these
            // credentials next time, since it checks for 99.
            PopupManager.instance.CreatePopup(PopupMessage.AccountOrPasswordIsNotValid, uiCamera, trUiRoot);
        }
        else
        {
            PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot);
        }
    }

    //최초 등록하기를 눌렀을때 넘어가는 창
    public void ClickRegister()
    {
        Debug.Log("1.ClickRegister");
        viewDefault.SetActive(false);
        viewRegister.SetActive(true);
    }

    //"연결실패" 메시지박스에 확인을 누른 액션
    private void ConnectFailAction()
    {
        // Returns to the default login view once a failure popup is confirmed.
        m_DefaultLogin.SetActive(true);
        m_Channel.SetActive(false);
        m_Nickname.SetActive(false);

        GlobalInstance.Instance.RollBackEventMask(uiCamera);
    }

    private void CreateLoadingBar()
    {
        // The guard keeps one bar at a time, so repeated calls change the event mask only once and
        // a single DestroyLoadingBar undoes it.
        if (m_LoadingBar != null)
            return;

        m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar_Normal")) as GameObject;

        GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

        m_LoadingBar.transform.parent = trUiRoot;
        m_LoadingBar.transform.localScale = new Vector3(1, 1, 1);
        // Placed at the UI root's origin with a z of -700.
        m_LoadingBar.transform.localPosition = new Vector3(0, 0, -700);
    }

    //닉네임을 생성하는 액션
    private void CreateNicknameAction()
    {
        // Called when the nickname popup is confirmed. It limits clicks to "SubMenu1" and swaps
        // the channel view for the nickname form.
        GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");
        // 채널을 선택하는 창 비활성화 및 닉네임 생성창 활성화

        m_Channel.SetActive(false);
        m_Nickname.SetActive(true);
    }

    //닉네임 생성을 한 값을 서버에 던지고 응답이 온 걸 처리 하는 부분   응답에 따라 결과값 처리
    private void CreateNicknameReceiveDone()
    {
        // On OK the login goes on with the item list request, as CheckCreateNickname does when no
        // nickname is needed.
        TYPE_PSC_NICKNAME_UPDATE e_Nickname_Result = (TYPE_PSC_NICKNAME_UPDATE) NetworkManager.instance.m_nResult;

        if (e_Nickname_Result == TYPE_PSC_NICKNAME_UPDATE.TYPE_NICKNAME_UPDATE_OK)
        {
            NetworkManager.instance.KeepConnect(CS_Packet.PCS_INV_ITEM);
        }
        else if (e_Nickname_Result == TYPE_PSC_NICKNAME_UPDATE.TYPE_NICKNAME_UPDATE_IN_USE)
        {
            DestroyLoadingBar();
            PopupManager.instance.CreatePopup(PopupMessage.AlreadyNickname, uiCamera, trUiRoot);
            // 이미 있는 닉네임입니다.
            // 다른 닉네임을 물색 하세요.
        }
        else if (e_Nickname_Result >= TYPE_PSC_NICKNAME_UPDATE.TYPE_NICKNAME_UPDATE_CAN_NOT_USE ||
                 e_Nickname_Result == TYPE_PSC_NICKNAME_UPDATE.TYPE_NICKNAME_UPDATE_GM_1 ||
                 e_Nickname_Result == TYPE_PSC_NICKNAME_UPDATE.TYPE_NICKNAME_UPDATE_GM_2 ||
                 e_Nickname_Result == TYPE_PSC_NICKNAME_UPDATE.TYPE_NICKNAME_UPDATE_GM_3)
        {
            // The >= test covers TYPE_NICKNAME_UPDATE_CAN_NOT_USE and every code numerically above
            // it, plus the three GM codes. Any other non-OK code ends in Create_Fail.
            DestroyLoadingBar();
            PopupManager.instance.CreatePopup(PopupMessage.NicknameNotavailable, uiCamera, trUiRoot);
            // 사용할 수 없는 문자가 포함되어 있습니다.
        }
        else
        {
            DestroyLoadingBar();
            PopupManager.instance.CreatePopup(PopupMessage.Create_Fail, uiCamera, trUiRoot);
        }
    }

    //로딩바 제거 및 이벤트 마스크 롤백
    private void DestroyLoadingBar()
    {
        // Returns early when no bar exists, so the event mask is rolled back only as often as
        // CreateLoadingBar changed it.
        if (m_LoadingBar == null)
            return;

        Destroy(m_LoadingBar);
        m_LoadingBar = null;

        GlobalInstance.Instance.RollBackEventMask(uiCamera);
    }

    //서버 통신 실패했을 경우
    public void ErrorDone()
    {
        //의도적 연결 끊기
        if (NetworkManager.instance.m_CurrentCommand == CS_Packet.PCS_CLIENT_DISCONNECT)
        {
            // Failures of a disconnect this component asked for are ignored. Many paths send
            // PCS_CLIENT_DISCONNECT on purpose, and each would otherwise raise a popup.
            return;
        }

        DestroyLoadingBar();

        //일반적인 실패
        if (NetworkManager.instance.m_CurrentCommand == CS_Packet.PCS_CH_USER_LOGIN
            || NetworkManager.instance.m_CurrentCommand == CS_Packet.PCS_CH_SERVER_LIST)
        {
            PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot, ConnectFailAction);
        }
        //게임 진입중 통신실패
        else if (NetworkManager.instance.m_CurrentCommand == CS_Packet.PCS_DIRECT_LOGIN)
        {
            PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot, ConnectFailAction);
        }
        //아이템 정보 진입중 통신실패
        else if (NetworkManager.instance.m_CurrentCommand == CS_Packet.PCS_INV_ITEM || NetworkManager.instance.m_CurrentCommand == CS_Packet.PCS_ITEM_SLOT_LIST)
        {
            // Only a failure during the item or slot list request also drops the connection here.
            // Every branch's popup calls ConnectFailAction when confirmed.
            NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT);
            PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot, ConnectFailAction);
        }
        else
        {
            PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot, ConnectFailAction);
        }
    }

    //페이스북 초기화 후 처리
    private void FBInitComplete()
    {
        Debug.Log("1.FBInitComplete IsLoggedIn : " + FB.IsLoggedIn + ",  IsInitialized : " + FB.IsInitialized);

        if (AccessToken.CurrentAccessToken != null)
        {
            int nIndex = 0;
            foreach (string sKey in AccessToken.CurrentAccessToken.Permissions)
            {
                Debug.Log("[" + nIndex + "]FBInitComplete Permissions : " + sKey);
                nIndex++;
            }
        }
    }

    private void FBApiResult(IResult result)
    {
        Debug.Log("2.FBApiResult");

        if (result == null)
            return;

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("3.FBApiResult");
            return;
        }

        if (result.Cancelled)
        {
            Debug.Log("4.FBApiResult");
            return;
        }

        if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("5.FBApiResult : " + result.RawResult);
        }
        else
        {
            Debug.Log("6.FBApiResult");
            return;
        }

        string sName = "None";
        string sID = "None";
        string sCountry = "None";
        string sEmail = "None";

        foreach (KeyValuePair<string, object> item in result.ResultDictionary)
        {
            if (item.Key.Contains(@"email"))
            {
                sEmail = item.Value.ToString();
            }
            else if (item.Key.Contains(@"name"))
            {
                sName = item.Value.ToString();
            }
            else if (item.Key.Contains(@"id"))
            {
                sID = item.Value.ToString();
            }
            else if (item.Key.Contains(@"locale"))
            {
                sCountry = viewRegister.GetComponent<MemberRegistration>().GetCountryName(item.Value.ToString());
            }
        }

        StringBuilder sbResult = new StringBuilder();
        sbResult.Append("ID : ");
        sbResult.Append(sID);
        sbResult.Append("\n");
        sbResult.Append("Email : ");
        sbResult.Append(sEmail);
        sbResult.Append("\n");
        sbResult.Append("이름 : ");
        sbResult.Append(sName);
        sbResult.Append("\n");
        sbResult.Append("국가 : ");
        sbResult.Append(sCountry);

        PopupManager.instance.CreatePopup(sbResult.ToString(), PopupMessage.PopupMessage_NONE, uiCamera, trUiRoot.transform);
    }

    private void FBHideUnity(bool isGameShown)
    {
        Debug.Log("1.FBHideUnity : " + isGameShown);
    }

    private void FBLoginResult(IResult result)
    {
        if (result == null)
            return;

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("3.FBLoginResult");
            return;
        }

        if (result.Cancelled)
        {
            Debug.Log("4.FBLoginResult");
            return;
        }

        if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("5.FBLoginResult");

            FB.API("/me?fields=name,email,locale", HttpMethod.GET, FBApiResult);
        }
        else
        {
            Debug.Log("6.FBLoginResult");
            return;
        }
    }

    private void GameExit()
    {
        Application.Quit();
    }

    public void GameLoginReceiveDone()
    {
        // Handles PSC_DIRECT_LOGIN from the game server.
        TYPE_PSC_DIRECT_LOGIN e_Login_Result = (TYPE_PSC_DIRECT_LOGIN) NetworkManager.instance.m_nResult;

        if (e_Login_Result == TYPE_PSC_DIRECT_LOGIN.TYPE_PSC_DIRECT_LOGIN_OK)
        {
            //login success

            GlobalInstance.Instance.IsLogin = true;
            GlobalInstance.Instance.IsItemListRequest = true;
            // Invoked by method name, so the string must match CheckCreateNickname; the loading
            // bar stays up through the delay.
            Invoke("CheckCreateNickname", 1.5f);
        }
        else
        {
            DestroyLoadingBar();

            NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT); // 채널 서버 링크 해제
            PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot);
        }
    }

    //구글 로그인 처리
    private void GoogleLoginAction(string[] sAccount)
    {
        Debug.Log("1.GoogleLoginAction : " + sAccount.Length);

        for (int nIndex = 0; nIndex < sAccount.Length; nIndex++)
        {
            Debug.Log("2.[" + nIndex + "] : " + sAccount[nIndex]);
        }

        if (sAccount[0].Equals("none"))
            return;

        StringBuilder sbResult = new StringBuilder();
        sbResult.Append("ID : ");
        sbResult.Append(sAccount[0]);
        sbResult.Append("\n");
        sbResult.Append("Email : ");
        sbResult.Append(sAccount[1]);
        sbResult.Append("\n");
        sbResult.Append("이름 : ");
        sbResult.Append(sAccount[2]);
        sbResult.Append("\n");
        sbResult.Append("국가 : ");
        sbResult.Append(sAccount[3]);

        PopupManager.instance.CreatePopup(sbResult.ToString(), PopupMessage.PopupMessage_NONE, uiCamera, trUiRoot);
    }

    //다음 씬으로 넘어감
    private void GoToNextScene()
    {
        // Runs once the slot list arrives, as the last step of a login.
        GlobalInstance.Instance.Logout = false;

        QuickSlotManager.instance.ApplySlot();
        SecurityPlayerPrefs.Instance.SaveSlot();

        // Stores the channel index for later scenes; after the single-channel shortcut it is 0.
        GlobalInstance.Instance.LoginChannel = m_nSelectItemNum;

        // The credentials are copied into saved preferences before the GlobalInstance copies are
        // cleared. The value 99 is what StartScene checks for auto-login.
        SecurityPlayerPrefs.Instance.saveAccount.auto.Value = 99;
        SecurityPlayerPrefs.Instance.saveAccount.email.Value = GlobalInstance.Instance.Email;
        SecurityPlayerPrefs.Instance.saveAccount.password.Value = GlobalInstance.Instance.Password;

        GlobalInstance.Instance.Email = string.Empty;
        GlobalInstance.Instance.Password = string.Empty;
        // Written only after all three account values are set.
        SecurityPlayerPrefs.Instance.SaveAccount();

        GlobalInstance.Instance.InitOnlineCharacterStatus();
        GlobalInstance.Instance.SaveCharacterStatus();
        // Clears the event mask state before the scene change.
        GlobalInstance.Instance.ClearEventMask();

        viewRegister.GetComponent<MemberRegistration>().DestroyCountryList();
        sceneManager.MoveScene("MainMenu");
    }

    //Login에서 쓰는 번들 로드한다
    private IEnumerator LoadSceneBundle()
    {
        // Reads the register table bundle from the local bundle path. If loading fails, the table
        // step is skipped and only Dispose runs.
        string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Register.unity3d");

        WWW wData = new WWW(stpath);

        yield return wData;

        if (wData.error == null)
        {
            TextAsset _levelAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
            wData.assetBundle.Unload(false);

            ExcelReader tempExcelReader = new ExcelReader();

            if (tempExcelReader.LoadAsset(_levelAsset))
            {
                // The column depends on the system language: 0 for Korean, 2 for French, 1 for
                // everything else. The same five rows are read in each case.
                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    policyText[0] = tempExcelReader.GetString(1, 0);
                    policyText[1] = tempExcelReader.GetString(2, 0);
                    policyText[2] = tempExcelReader.GetString(3, 0);
                    policyText[3] = tempExcelReader.GetString(16, 0);
                    policyText[4] = tempExcelReader.GetString(17, 0);
                }
                else if (Application.systemLanguage == SystemLanguage.French)
                {
                    policyText[0] = tempExcelReader.GetString(1, 2);
                    policyText[1] = tempExcelReader.GetString(2, 2);
                    policyText[2] = tempExcelReader.GetString(3, 2);
                    policyText[3] = tempExcelReader.GetString(16, 2);
                    policyText[4] = tempExcelReader.GetString(17, 2);
                }
                else
                {
                    policyText[0] = tempExcelReader.GetString(1, 1);
                    policyText[1] = tempExcelReader.GetString(2, 1);
                    policyText[2] = tempExcelReader.GetString(3, 1);
                    policyText[3] = tempExcelReader.GetString(16, 1);
                    policyText[4] = tempExcelReader.GetString(17, 1);
                }
            }
        }
        wData.Dispose();
        wData = null;

        // Waits one frame between the two bundle loads.
        yield return 0;

        // The second bundle's text asset feeds the StringManager that supplies this scene's
        // strings.
        stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Login.unity3d");

        wData = new WWW(stpath);

        yield return wData;

        if (wData.error == null)
        {
            TextAsset tempTextAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
            wData.assetBundle.Unload(false);

            textManager.SetTextAsset(tempTextAsset);
        }
        wData.Dispose();

        // Counted even when a bundle failed to load, because the increment sits outside the error
        // checks.
        GlobalInstance.Instance.InitScriptCurrentCount++;
    }

    //구글 로그인
    private void LoginGPGSAction(bool result)
    {
        Debug.Log("1.LoginGPGSAction : " + result);
    }

    private void OnRequestPermissionsResult(string sResult)
    {
        // Whatever the result string is, the popup is removed and the flag cleared, which lets
        // WaitLoadScene finish.
        Destroy(bluetoothPermissionPopup);
        bluetoothPermissionPopup = null;

        GlobalInstance.Instance.ShowBluetoothPermissionPopup = false;
    }

    //우측상단에 skip을 눌러서 로그인 씬을 넘어갈때 나오는 팝업창의 스킵을 누를때
    private void PopupOkSkip()
    {
        sceneManager.MoveScene("MainMenu");
    }

    //응답을 당신께
    public void ReceiveDone()
    {
        // Central reply dispatcher. The result command selects the next step, and most steps send
        // the next request, so the login moves forward one reply at a time.
        switch (NetworkManager.instance.m_ResultCommand)
        {
            // Only sets a flag; CheckCreateNickname reads it later.
            case SC_Packet.PSC_DO_CREATE_NICKNAME:
                // 기존에 캐릭터를 만들지 않은 계정
                isCreateNickname = true;
                break;

            case SC_Packet.PSC_CH_SERVER_LIST:
                ChannelListReceiveDone();
                break;

            case SC_Packet.PSC_DIRECT_LOGIN:
                GameLoginReceiveDone();
                break;

            case SC_Packet.PSC_INV_ITEM:
                // Stores bought items, then asks for the slot list, whose reply leads to
                // GoToNextScene.
                SecurityPlayerPrefs.Instance.SaveBuyItem();
                NetworkManager.instance.KeepConnect(CS_Packet.PCS_ITEM_SLOT_LIST);
                break;

            case SC_Packet.PSC_ITEM_SLOT_LIST:
                DestroyLoadingBar();
                GoToNextScene();
                break;

            case SC_Packet.PSC_NICKNAME_UPDATE:
                CreateNicknameReceiveDone();
                break;

            case SC_Packet.PSC_CH_USER_LOGIN:
                ChannelLoginReceiveDone();
                break;

            case SC_Packet.PSC_OVERLAP_CONNECT:
                // Shows the duplicate-login notice; unlike the default branch, it does not
                // disconnect.
                DestroyLoadingBar();
                PopupManager.instance.CreatePopup(PopupMessage.OutInDuplicateLogin, uiCamera, trUiRoot);
                break;

            default:
                // Any other reply ends the attempt: the bar is removed, the channel server dropped
                // and a failure popup shown.
                DestroyLoadingBar();

                NetworkManager.instance.KeepConnect(CS_Packet.PCS_CLIENT_DISCONNECT);		// 채널 서버 링크 해제

                //팝업창 "연결실패"
                PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot, ConnectFailAction);
                break;
        }
    }

    //E-mail 텍스트 비활성화
    public void ReleaseInputEmail()
    {
        // Returns the email field to its inactive look.
        m_EmailInputOn.SetActive(false);
        m_EmailInputOff.SetActive(true);
    }

    // Password 텍스트 비활성화
    public void ReleaseInputPassword()
    {
        m_PasswordInputOn.SetActive(false);
        m_PasswordInputOff.SetActive(true);
    }

    private void BluetoothRequestPermissions()
    {
        // Called through Invoke from Start; the result arrives in OnRequestPermissionsResult.
        NativeMainBridge.Instance.BluetoothRequestPermissions(OnRequestPermissionsResult);
    }

    //로그인 관련 파일 저장
    private void SaveLoginFile()
    {
        //로그인 정보 저장
        StringBuilder sbFileName = new StringBuilder();
        sbFileName.Append(GlobalInstance.Instance.BundlePath);
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            sbFileName.Append("Data\\sdata_1.dat");
        }
        else
        {
            sbFileName.Append("Data/sdata_1.dat");
        }

        FileStream tempFS;
        if (File.Exists(sbFileName.ToString()))
        {
            tempFS = new FileStream(sbFileName.ToString(), FileMode.Open);
            byte[] tempRead = new byte[tempFS.Length];
        }
        else
        {
            tempFS = new FileStream(sbFileName.ToString(), FileMode.Create);
        }
    }

    //채널을 선택하는 버튼
    public void SelectChannel(string channelName)
    {
        // The channel number is read after the first five characters of the button name; for
        // example, a name ending in "3" after the five-character prefix gives index 2. A name
        // shorter than five characters makes Remove throw, and a non-numeric remainder makes
        // Convert.ToInt32 throw a FormatException.
        StringBuilder sbTemp = new StringBuilder();

        sbTemp.Append(channelName);
        sbTemp.Remove(0, 5);

        int tempNum = Convert.ToInt32(sbTemp.ToString());
        tempNum--;

        // Clicking the channel that is already selected changes nothing. Otherwise the old
        // highlight is cleared (skipped when nothing was selected) and the new one is set.
        if (m_nSelectItemNum != tempNum)
        {
            if (m_nSelectItemNum >= 0)
            {
                m_ChannelList[m_nSelectItemNum].DisableHighlightBar();
            }
            m_nSelectItemNum = tempNum;
            m_ChannelList[m_nSelectItemNum].EnableHighlightBar();
        }
    }

    //채널 리스트의 갯수만큼 리스트 형태로 보여줌
    private void SetChannelList()
    {
        // Shows one row per channel, named with the server's name followed by its 1-based
        // position; index 0 of a channel named "Ch" becomes "Ch1". Rows past the count keep their
        // previous active state.
        for (int index = 0; index < NetworkManager.instance.m_ChannelList.Count; index++)
        {
            m_ChannelList[index].gameObject.SetActive(true);

            StringBuilder sbChannelName = new StringBuilder();
            sbChannelName.Append(NetworkManager.instance.m_ChannelList[index].name);
            sbChannelName.Append(index + 1);
            m_ChannelList[index].SetName(sbChannelName.ToString());
            m_ChannelList[index].SetUserIcon(NetworkManager.instance.m_ChannelList[index].userCount);
            m_ChannelList[index].DisableHighlightBar();
        }

        // Scrolling is turned off when there are fewer than six channels, and nothing here turns
        // it back on.
        if (NetworkManager.instance.m_ChannelList.Count < 6)
        {
            m_Scroll.GetComponent<UIScrollView>().enabled = false;
        }
    }

    private void SetTransform(Transform trans)
    {
        trans.parent = trUiRoot;
        trans.localScale = new Vector3(1, 1, 1);
        trans.localPosition = new Vector3(0, 0, -700);
    }

    //게임 서버로 로그인
    private IEnumerator TryLoginGameServer()
    {
        // Polls every 0.01 seconds until the channel connection has closed. It then connects once
        // to the game server with the stored user index, user key and selected channel, and
        // GameLoginReceiveDone handles the reply.
        bool isEnd = false;
        while (!isEnd)
        {
            yield return new WaitForSeconds(0.01f);

            //채널 연결 끊어진 상태면 게임 서버로 커넥션
            if (!NetworkManager.instance.IsConnect())
            {
                isEnd = true;
                NetworkManager.instance.CreateConnect(ReceiveDone, ErrorDone, CS_Packet.PCS_DIRECT_LOGIN,
                                                      GlobalInstance.Instance.m_Login.UserIndex,
                                                      GlobalInstance.Instance.m_Login.UserKey,
                                                      m_nSelectItemNum);
            }
        }
    }

    private IEnumerator LoadRegisterTable()
    {
        string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Register.unity3d");

        WWW wData = new WWW(stpath);

        yield return wData;

        if (wData.error == null)
        {
            TextAsset _levelAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
            wData.assetBundle.Unload(false);

            ExcelReader tempExcelReader = new ExcelReader();

            if (tempExcelReader.LoadAsset(_levelAsset))
            {
                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    policyText[0] = tempExcelReader.GetString(1, 0);
                    policyText[1] = tempExcelReader.GetString(2, 0);
                    policyText[2] = tempExcelReader.GetString(3, 0);
                    policyText[3] = tempExcelReader.GetString(16, 0);
                    policyText[4] = tempExcelReader.GetString(17, 0);
                }
                else
                {
                    policyText[0] = tempExcelReader.GetString(1, 1);
                    policyText[1] = tempExcelReader.GetString(2, 1);
                    policyText[2] = tempExcelReader.GetString(3, 1);
                    policyText[3] = tempExcelReader.GetString(16, 1);
                    policyText[4] = tempExcelReader.GetString(17, 1);
                }
            }
        }
        wData.Dispose();

        GlobalInstance.Instance.InitScriptCurrentCount++;
    }

    //씬로드가 완료 되었는지 확인하고 넘어감
    private IEnumerator WaitLoadScene()
    {
        // Polls every 0.1 seconds until the scene load is complete and no Bluetooth permission
        // popup is pending.
        bool isEnd = false;
        while (!isEnd)
        {
            yield return new WaitForSeconds(0.1f);

            if (GlobalInstance.Instance.IsSceneLoadComplete && !GlobalInstance.Instance.ShowBluetoothPermissionPopup)
            {
                isEnd = true;
                break;
            }
        }

        // The register view is hidden only after that wait, and then this coroutine's init count
        // is added.
        viewRegister.SetActive(false);

        GlobalInstance.Instance.InitScriptCurrentCount++;
    }
}
}
