/*
 * Drives the battle entry menus of a Unity NGUI scene: choosing offline or online play, picking a
 * server channel, creating a room or joining one by numeric key, and picking one of three units.
 * Button handlers send a request through the NetworkManager singleton and raise a loading bar that
 * also switches the UI camera's event mask. Server replies return through ReceiveDone, which
 * dispatches on the reply command, and failures return through ErrorDone. Panels close by playing
 * a named clip, and the End...CloseAni handlers then either change scene or run one of the public
 * Action callbacks. Progress between these steps is carried in boolean flags and in login state
 * held on GlobalInstance.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using LanneBex.Global;
using LanneBex.Manager;

namespace LanneBex.BattleMenu
{
    public class BattleSubMenu : MonoBehaviour
    {
        private enum BattleSubMenuText
        {
            INPUT_PASSWORD = 0,
        }

        //----- 배틀 관련 오브젝트 -----\\
        //--- 대표메뉴 ---\\
        public GameObject m_Mode;

        //--- 채널 선택 ---\\
        public GameObject m_Channel;
        /// <summary>
        /// Fixed pool of channel rows, filled by index from the server's channel list, so it needs
        /// at least as many entries as the server reports channels.
        /// </summary>
        public Lorvovan.Login.ChannelList[] m_ChannelList;
        public UIScrollView m_ScrollView;

        //--- 방만들기 ---\\
        public GameObject m_CreateRoom;
        public GameObject m_Password;
        public GameObject m_SelectLorvovan;
        public UILabel m_RoomKeyLabel;
        public GameObject m_ScrollBar;

        //--- 전투기능 > 탱크 정보 ---\\
        public UILabel tigerAttackLabel;
        public UILabel tigerDefenseLabel;
        public UILabel tigerTpLabel;
        public UILabel tigerHpLabel;

        //--- 전투기능 > 로아 정보 ---\\
        public UILabel rhinoAttackLabel;
        public UILabel rhinoDefenseLabel;
        public UILabel rhinoTpLabel;
        public UILabel rhinoHpLabel;

        //--- 전투기능 > 울프 정보 ---\\
        public UILabel wolfAttackLabel;
        public UILabel wolfDefenseLabel;
        public UILabel wolfTpLabel;
        public UILabel wolfHpLabel;

        //----- 로딩바 -----\\
        private GameObject m_LoadingBar;

        //----- Transform -----\\
        private Transform trUiRoot;

        /// <summary>
        /// Camera whose event mask CreateLoadingBar and DestroyLoadingBar switch and restore, and
        /// which is passed to every popup.
        /// </summary>
        private UICamera uiCamera;

        #region 접근하기 쉽게하기

        /// <summary>
        /// Looked up by object name in Start, so a scene without a "Load Manager" object makes
        /// Start throw before anything else is set up.
        /// </summary>
        private LoadSceneManager sceneManager = null;

        private TextAsset textAsset;

        /// <summary>
        /// Run when the mode panel finishes closing without a scene change, i.e. after the player
        /// backs out of the battle mode menu.
        /// </summary>
        public Action DestroyAction;
        /// <summary>
        /// Run once a room has been created and a unit is set, either from EndRoomCloseAni or from
        /// ChangeDroneReceiveDone.
        /// </summary>
        public Action m_CreateRoomAction;
        public Action m_EnterRoomAction;
        /// <summary>
        /// Run after a unit is chosen when neither a room creation nor a room join is pending, and
        /// always on the offline path of the Select methods.
        /// </summary>
        public Action m_SelectLorvovanAction;

        private StringManager textManager;

        #endregion

        //---------- 변수 ----------\\
        private SceneLevel m_SceneLevel;
        /// <summary>
        /// Zero-based index into m_ChannelList; -1 means no channel is highlighted. SetChannelList
        /// resets it to -1, and ChannelLoginReceiveDone sets it to 0 when only one channel exists.
        /// </summary>
        private int nSelectChannelNum;
        /// <summary>
        /// Login state captured once the string data has loaded. It lets ButtonBattleModeCancel
        /// tell a login that was lost since then from one that never existed.
        /// </summary>
        private bool isAlreadyLogin;
        /// <summary>
        /// Set when the next close animation should move to the BattleMenu scene instead of only
        /// hiding the panel.
        /// </summary>
        private bool isGotoRoom;
        /// <summary>
        /// Marks a re-login started from ButtonBattleModeCancel, so GameLoginReceiveDone only
        /// restores login and closes the mode panel, without entering a room.
        /// </summary>
        private bool isLoginRollBack;
        /// <summary>
        /// Set once the server accepts a room creation. It routes the unit-charter reply and
        /// EndRoomCloseAni to m_CreateRoomAction.
        /// </summary>
        private bool isJoinCreatRoom;
        /// <summary>
        /// Set once the server accepts a room join. It routes the unit-charter reply and
        /// EndPasswordCloseAni to m_EnterRoomAction.
        /// </summary>
        private bool isJoinRoomIn;
        private bool isPopupReEnter;

        /// <summary>
        /// True while LoadStringData is fetching the bundle. WaitLoadScene polls it.
        /// </summary>
        private bool isDataLoading;

        void Start()
        {
            // Handles from the scene are resolved here rather than through the inspector, so every
            // later handler depends on Start having run.
            sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();

            trUiRoot = GameObject.Find("UI Root").transform;
            uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();

            textManager = GetComponent<StringManager>();

            // Order matters: a coroutine runs synchronously up to its first yield, so
            // LoadStringData has already set isDataLoading to true when WaitLoadScene first checks
            // it.
            StartCoroutine(LoadStringData());

            StartCoroutine(WaitLoadScene());

            // Callbacks are re-registered only for an existing connection. A fresh connection
            // receives them through CreateConnect in ConnectChannelServer or ConnectGameServer.
            if (GlobalInstance.Instance.IsLogin)
            {
                Network.NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
            }
        }

        public void ButtonBattleModeCancel()
        {
            // Login was present when the scene opened but has since been cleared, for example by
            // ButtonOnline switching channels. The code logs back in through the channel server
            // instead of closing the panel.
            if (!GlobalInstance.Instance.IsLogin && isAlreadyLogin)
            {
                isLoginRollBack = true;

                CreateLoadingBar();

                // An open link is told to disconnect, and TryLoginChannelServer waits until it
                // reports closed before reconnecting. With no link, the channel login starts at
                // once.
                if (Network.NetworkManager.instance.IsConnect())
                {
                    Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_CLIENT_DISCONNECT);
                    StartCoroutine(TryLoginChannelServer());
                }
                else
                {
                    ConnectChannelServer();
                }
            }
            else
            {
                // Without a pending room move, EndBattleModeCloseAni ends up calling
                // DestroyAction.
                m_Mode.GetComponent<Animation>().Play("BattleMode_close");
            }
        }

        public void SelectChannel(string channelName)
        {
            // Strips the first five characters and reads the rest as a 1-based number. For
            // example, "Chan_12" becomes "12", which gives index 11. A name shorter than five
            // characters, or one with a non-numeric remainder, makes Remove or Convert.ToInt32
            // throw.
            StringBuilder sbName = new StringBuilder();

            sbName.Append(channelName);
            sbName.Remove(0, 5);

            int nSelect = Convert.ToInt32(sbName.ToString());
            nSelect--;

            // Clicking the highlighted row again does nothing. Otherwise the previous row loses
            // its highlight, unless nothing was selected (-1).
            if (nSelectChannelNum != nSelect)
            {
                if (nSelectChannelNum >= 0)
                    m_ChannelList[nSelectChannelNum].DisableHighlightBar();

                nSelectChannelNum = nSelect;

                m_ChannelList[nSelectChannelNum].EnableHighlightBar();
            }
        }

        public void ButtonChannelListCancel()
        {
            m_Channel.GetComponent<Animation>().Play("Channel_close");

            // Re-shows the mode panel alongside the closing channel panel; EndChannelCloseAni
            // hides the channel panel when the clip ends.
            m_Mode.SetActive(true);
        }

        public void ButtonChannelListOK()
        {
            // Ignored until a channel is highlighted, and while a request is already in flight,
            // which the presence of the loading bar indicates.
            if (nSelectChannelNum == -1 || m_LoadingBar != null)
                return;

            CreateLoadingBar();

            // Drops the channel-server link first; TryLoginGameServer opens the game-server login
            // only once IsConnect reports false.
            Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_CLIENT_DISCONNECT);

            StartCoroutine(TryLoginGameServer());
        }

        public void ButtonCreateRoom()
        {
            // The reply arrives as PSC_ROOM_CREATE and is handled by CreateRoomReceiveDone, which
            // also removes this loading bar.
            CreateLoadingBar();

            Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_ROOM_CREATE);
        }

        public void ButtonEnterRoom()
        {
            // Only swaps the panels; the join request itself is sent from ButtonRoomKeyOK.
            m_CreateRoom.SetActive(false);

            m_Password.SetActive(true);
        }

        public void ButtonOffline()
        {
            // Battle needs a paired device that is not in one of the two FPV modes; both checks
            // are repeated in ButtonOnline.
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
            {
                PopupManager.instance.CreatePopup(PopupMessage.PleasePairing, uiCamera, trUiRoot);
                return;
            }
            else if(PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.FlightFPV || PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.DriveFPV)
            {
                PopupManager.instance.CreatePopup(PopupMessage.CantUseBattleInFPV, uiCamera, trUiRoot);
                return;
            }

            isGotoRoom = true;

            // Offline mode makes the Select methods store the unit locally instead of sending a
            // charter request.
            GlobalInstance.Instance.IsBattleOnline = false;

            m_Mode.GetComponent<Animation>().Play("BattleMode_close");
        }

        public void ButtonOnline()
        {
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
            {
                PopupManager.instance.CreatePopup(PopupMessage.PleasePairing, uiCamera, trUiRoot);
                return;
            }
            else if (PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.FlightFPV || PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.DriveFPV)
            {
                PopupManager.instance.CreatePopup(PopupMessage.CantUseBattleInFPV, uiCamera, trUiRoot);
                return;
            }

            if (GlobalInstance.Instance.IsLogin)
            {
                // With a single channel there is nothing to choose, so the player goes straight to
                // the room scene on the current login.
                if (GlobalInstance.Instance.ChannelCount == 1)
                {
                    isGotoRoom = true;

                    GlobalInstance.Instance.IsBattleOnline = true;

                    m_Mode.GetComponent<Animation>().Play("BattleMode_close");
                }
                else                                    // 채널이 2개 이상이면 채널 선택창으로 넘어간다.
                {
                    CreateLoadingBar();
                    // Login is cleared because the channel login that follows replaces the
                    // game-server session. GameLoginReceiveDone sets it back to true on success.
                    GlobalInstance.Instance.IsLogin = false;
                    if (Network.NetworkManager.instance.IsConnect())
                    {
                        Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_CLIENT_DISCONNECT);
                        StartCoroutine(TryLoginChannelServer());
                    }
                    else
                    {
                        ConnectChannelServer();
                    }
                }
            }
            else
            {
                PopupManager.instance.CreatePopup(PopupMessage.PleaseLogin, uiCamera, trUiRoot);
            }
        }

        public void ButtonRoomCancel()
        {
            m_CreateRoom.GetComponent<Animation>().Play("CreateRoom_close");
        }

        public void ButtonRoomKeyCancel()
        {
            m_Password.SetActive(false);

            m_CreateRoom.SetActive(true);
        }

        public void ButtonRoomKeyOK()
        {
            // An empty key is ignored. Any other text must parse as an unsigned 32-bit number, or
            // Convert.ToUInt32 throws before the loading bar appears.
            if (m_RoomKeyLabel.text.Length < 1)
                return;

            UInt32 roomkey = Convert.ToUInt32(m_RoomKeyLabel.text);

            CreateLoadingBar();

            // The reply arrives as PSC_ROOM_IN and is handled by EnterRoomReceiveDone.
            Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_ROOM_IN, roomkey);
        }

        public void SelectTiger()
        {
            m_SelectLorvovan.GetComponent<Animation>().Play("SelectUnit_close");

            // Online, the choice is sent to the server, and ChangeDroneReceiveDone picks the
            // follow-up callback from the join flags. Offline, the unit type is written to the
            // login data and m_SelectLorvovanAction runs at once.
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                CreateLoadingBar();

                Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_DRON_CHARTERS, (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER);
            }
            else
            {
                GlobalInstance.Instance.m_Login.DroneType = (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER;

                // m_SelectLorvovanAction has no null check here, so it must be assigned before any
                // unit button can be pressed offline.
                m_SelectLorvovanAction();
            }
        }

        public void SelectRhino()
        {
            m_SelectLorvovan.GetComponent<Animation>().Play("SelectUnit_close");

            if (GlobalInstance.Instance.IsBattleOnline)
            {
                CreateLoadingBar();

                Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_DRON_CHARTERS, (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO);
            }
            else
            {
                GlobalInstance.Instance.m_Login.DroneType = (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO;

                m_SelectLorvovanAction();
            }
        }

        public void SelectWolf()
        {
            m_SelectLorvovan.GetComponent<Animation>().Play("SelectUnit_close");

            if (GlobalInstance.Instance.IsBattleOnline)
            {
                CreateLoadingBar();

                Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_DRON_CHARTERS, (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_WOOLF);
            }
            else
            {
                GlobalInstance.Instance.m_Login.DroneType = (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_WOOLF;

                m_SelectLorvovanAction();

                // Unlike the tiger and rhino paths, the offline wolf path also restores the UI
                // camera's event mask after the callback.
                GlobalInstance.Instance.RollBackEventMask(uiCamera);
            }
        }

        #region 로그인 함수들

        void ConnectChannelServer()
        {
            Debug.Log("1.ConnectChannelServer");

            // The reply to this login is PSC_CH_SERVER_LIST, which ReceiveDone sends to
            // ChannelLoginReceiveDone.
            Network.NetworkManager.instance.CreateConnect(ReceiveDone, ErrorDone, Network.DorreniaPacket.CS_Packet.PCS_CH_USER_LOGIN);
        }

        /// <summary>
        /// Logs in to the only channel: like ButtonChannelListOK, the channel-server link is dropped
        /// first and the game-server login follows once it is gone. The loading bar is still up.
        /// </summary>
        void ButtonGameLogin()
        {
            Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_CLIENT_DISCONNECT);

            StartCoroutine(TryLoginGameServer());
        }

        void ConnectGameServer()
        {
            Debug.Log("1.ConnectGameLogin : " + nSelectChannelNum);

            // Logs in directly with the stored user index and key and the zero-based channel
            // index; the reply is PSC_DIRECT_LOGIN.
            Network.NetworkManager.instance.CreateConnect(ReceiveDone, ErrorDone, Network.DorreniaPacket.CS_Packet.PCS_DIRECT_LOGIN, GlobalInstance.Instance.m_Login.UserIndex, GlobalInstance.Instance.m_Login.UserKey, Convert.ToInt32(nSelectChannelNum));
        }

        public void GameLoginReceiveDone()
        {
            // The reply code is read from the NetworkManager's last result, so this has to run
            // from ReceiveDone while that result is still current.
            Network.DorreniaPacket.TYPE_PSC_DIRECT_LOGIN result = (Network.DorreniaPacket.TYPE_PSC_DIRECT_LOGIN)Network.NetworkManager.instance.m_nResult;

            DestroyLoadingBar();

            if (result == Network.DorreniaPacket.TYPE_PSC_DIRECT_LOGIN.TYPE_PSC_DIRECT_LOGIN_OK)
            {
                // On a re-login, the player stays out of the room and the mode panel closes. With
                // isGotoRoom left false, EndBattleModeCloseAni then runs DestroyAction.
                if (isLoginRollBack)
                {
                    m_Mode.GetComponent<Animation>().Play("BattleMode_close");

                    GlobalInstance.Instance.IsLogin = true;
                }
                else
                {
                    isGotoRoom = true;

                    GlobalInstance.Instance.IsLogin = true;

                    GlobalInstance.Instance.IsBattleOnline = true;

                    // EndChannelCloseAni sees isGotoRoom and loads the BattleMenu scene.
                    m_Channel.GetComponent<Animation>().Play("Channel_close");
                }

                // Recorded only on success, so a failed login leaves the previous channel in
                // place.
                GlobalInstance.Instance.LoginChannel = nSelectChannelNum;
            }
            else
            {
                GlobalInstance.Instance.IsLogin = false;
                
                PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot);
            }
        }

        /// <summary>
        /// Polls about every 10 ms with no timeout: it keeps waiting for as long as the old link
        /// reports connected, then opens the channel-server connection exactly once.
        /// </summary>
        IEnumerator TryLoginChannelServer()
        {
            bool isEnd = false;

            while (!isEnd)
            {
                yield return new WaitForSeconds(0.01f);

                if (!Network.NetworkManager.instance.IsConnect())
                {
                    Debug.Log("2.TryLoginChannelServer");

                    isEnd = true;

                    ConnectChannelServer();
                }
            }
        }

        /// <summary>
        /// Same polling as TryLoginChannelServer, but it then opens the game-server connection for
        /// nSelectChannelNum.
        /// </summary>
        IEnumerator TryLoginGameServer()
        {
            bool isEnd = false;

            while (!isEnd)
            {
                yield return new WaitForSeconds(0.01f);

                if (!Network.NetworkManager.instance.IsConnect())
                {
                    isEnd = true;

                    ConnectGameServer();
                }
            }
        }

        public void ChannelLoginReceiveDone()
        {
            Network.DorreniaPacket.TYPE_PSC_CH_USER_LOGIN result = (Network.DorreniaPacket.TYPE_PSC_CH_USER_LOGIN)Network.NetworkManager.instance.m_nResult;

            // The count is reset first, so a failed or empty reply leaves ChannelCount at 0.
            // ButtonOnline then takes the multi-channel path next time.
            GlobalInstance.Instance.ChannelCount = 0;

            // An empty channel list counts as a failure even when the result code is OK. The link
            // is dropped and the loading bar removed.
            if (Network.NetworkManager.instance.m_ChannelList.Count <= 0)
            {
                Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_CLIENT_DISCONNECT);

                DestroyLoadingBar();

                PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot);

                return;
            }

            if (result == Network.DorreniaPacket.TYPE_PSC_CH_USER_LOGIN.TYPE_PSC_CH_USER_LOGIN_OK)
            {
                GlobalInstance.Instance.ChannelCount = Network.NetworkManager.instance.m_ChannelList.Count;

                if (Network.NetworkManager.instance.m_ChannelList.Count == 1)
                {
                    nSelectChannelNum = 0;

                    // The single channel is chosen automatically after a one-second delay.
                    Invoke("ButtonGameLogin", 1f);
                }
                else
                {
                    // With two or more channels the loading bar is removed and the player picks a
                    // row. ButtonChannelListOK then continues the login.
                    DestroyLoadingBar();

                    m_Mode.SetActive(false);

                    m_Channel.SetActive(true);

                    SetChannelList();
                }
            }
            else
            {
                DestroyLoadingBar();

                PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot);
            }
        }
        #endregion

        #region 로딩바 함수
        void CreateLoadingBar()
        {
            // At most one bar exists at a time. This guard keeps ChangeEventMask and the
            // RollBackEventMask in DestroyLoadingBar paired one to one.
            if (m_LoadingBar != null)
                return;

            m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;

            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

            // Parented under this object, at unit scale and a z offset of -700 relative to it.
            m_LoadingBar.transform.parent = transform;

            m_LoadingBar.transform.localScale = new Vector3(1, 1, 1);

            m_LoadingBar.transform.localPosition = new Vector3(0, 0, -700);
        }

        void DestroyLoadingBar()
        {
            // Safe to call with no bar present; the event mask is restored only when a bar was
            // actually removed.
            if (m_LoadingBar != null)
            {
                Destroy(m_LoadingBar);

                m_LoadingBar = null;

                GlobalInstance.Instance.RollBackEventMask(uiCamera);
            }
        }
        #endregion

        #region 서버 응답 처리부
        public void ReceiveDone()
        {
            // Dispatches on the reply command. Replies not listed here only remove the loading
            // bar.
            switch (Network.NetworkManager.instance.m_ResultCommand)
            {
                case Network.DorreniaPacket.SC_Packet.PSC_CH_SERVER_LIST:              // 로그인 응답
                    ChannelLoginReceiveDone();
                    break;

                case Network.DorreniaPacket.SC_Packet.PSC_DIRECT_LOGIN:                 // 게임서버 로그인
                    GameLoginReceiveDone();
                    break;

                case Network.DorreniaPacket.SC_Packet.PSC_ROOM_CREATE:
                    CreateRoomReceiveDone();
                    break;

                case Network.DorreniaPacket.SC_Packet.PSC_ROOM_IN:
                    EnterRoomReceiveDone();
                    break;

                case Network.DorreniaPacket.SC_Packet.PSC_ROOM_OUT:
                    RoomOutReceiveDone();
                    break;

                case Network.DorreniaPacket.SC_Packet.PSC_DRON_CHARTERS:
                    ChangeDroneReceiveDone();
                    break;

                default:
                    DestroyLoadingBar();
                    break;
            }
        }

        public void ErrorDone()
        {
            DestroyLoadingBar();

            // Failures during channel login, channel list or direct login show ServerConnectFail;
            // any other command shows ServerDisconnected. Every popup runs LoginFailAction when
            // dismissed.
            if (Network.NetworkManager.instance.m_CurrentCommand == Network.DorreniaPacket.CS_Packet.PCS_CH_USER_LOGIN ||
                Network.NetworkManager.instance.m_CurrentCommand == Network.DorreniaPacket.CS_Packet.PCS_CH_SERVER_LIST)
            {
                PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot, LoginFailAction);
            }
            else if (Network.NetworkManager.instance.m_CurrentCommand == Network.DorreniaPacket.CS_Packet.PCS_DIRECT_LOGIN)
            {
                PopupManager.instance.CreatePopup(PopupMessage.ServerConnectFail, uiCamera, trUiRoot, LoginFailAction);
            }
            else
            {
                PopupManager.instance.CreatePopup(PopupMessage.ServerDisconnected, uiCamera, trUiRoot, LoginFailAction);
            }
        }
        #endregion

        #region 닫기 애니메이션 이벤트 넘어오는곳
        public void EndBattleModeCloseAni()
        {
            // Called when the BattleMode_close clip ends. Paths that go to a scene also clear the
            // event mask before loading BattleMenu.
            GlobalInstance.Instance.RollBackEventMask(uiCamera);

            if (isGotoRoom)
            {
                m_Mode.SetActive(false);

                GlobalInstance.Instance.ClearEventMask();

                sceneManager.MoveScene("BattleMenu");
            }
            else
                DestroyAction();
        }

        public void EndChannelCloseAni()
        {
            // The channel panel is always hidden. A scene change follows only after a successful
            // game login or a single-channel online start.
            m_Channel.SetActive(false);

            if (isGotoRoom)
            {
                sceneManager.MoveScene("BattleMenu");
            }
        }

        public void EndRoomCloseAni()
        {
            m_CreateRoom.SetActive(false);

            // Reached after ButtonRoomCancel or a successful creation. Without a pending creation,
            // battle data is destroyed and the main menu loads.
            if (isJoinCreatRoom && m_CreateRoomAction != null)
                m_CreateRoomAction();
            else
            {
                GlobalBattle.instance.DestroyObject();
                sceneManager.MoveScene("MainMenu");
            }
        }

        public void EndPasswordCloseAni()
        {
            m_Password.SetActive(false);

            // After a successful join, m_EnterRoomAction runs; otherwise the create-room panel is
            // shown again.
            if (isJoinRoomIn && m_EnterRoomAction != null)
                m_EnterRoomAction();
            else
                m_CreateRoom.SetActive(true);
        }

        public void EndSelectLorvovanCloseAni()
        {
            Debug.Log("1.EndSelectLorvovanCloseAni");
            m_SelectLorvovan.SetActive(false);
        }
        #endregion

        //--------- 디파인 함수부 -----------\\
        public void EnableBattleMode()
        {
            m_Mode.SetActive(true);
        }

        //--------- 디파인 함수부 -----------\\
        public void EnableCreateRoom()
        {
            m_CreateRoom.SetActive(true);
        }

        public void EnableSelectLorvovan()
        {
            m_SelectLorvovan.SetActive(true);

            // Fills the three units' ATK, DEF, TP and HP labels from the online status tables or
            // the offline ones, based on IsBattleOnline.
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                tigerAttackLabel.text = GlobalInstance.Instance.onlineTigerStatus.ATK.ToString();
                tigerDefenseLabel.text = GlobalInstance.Instance.onlineTigerStatus.DEF.ToString();
                tigerTpLabel.text = GlobalInstance.Instance.onlineTigerStatus.TP.ToString();
                tigerHpLabel.text = GlobalInstance.Instance.onlineTigerStatus.HP.ToString();

                rhinoAttackLabel.text = GlobalInstance.Instance.onlineRhinoStatus.ATK.ToString();
                rhinoDefenseLabel.text = GlobalInstance.Instance.onlineRhinoStatus.DEF.ToString();
                rhinoTpLabel.text = GlobalInstance.Instance.onlineRhinoStatus.TP.ToString();
                rhinoHpLabel.text = GlobalInstance.Instance.onlineRhinoStatus.HP.ToString();

                wolfAttackLabel.text = GlobalInstance.Instance.onlineWolfStatus.ATK.ToString();
                wolfDefenseLabel.text = GlobalInstance.Instance.onlineWolfStatus.DEF.ToString();
                wolfTpLabel.text = GlobalInstance.Instance.onlineWolfStatus.TP.ToString();
                wolfHpLabel.text = GlobalInstance.Instance.onlineWolfStatus.HP.ToString();
            }
            else
            {
                tigerAttackLabel.text = GlobalInstance.Instance.offlineTigerStatus.ATK.ToString();
                tigerDefenseLabel.text = GlobalInstance.Instance.offlineTigerStatus.DEF.ToString();
                tigerTpLabel.text = GlobalInstance.Instance.offlineTigerStatus.TP.ToString();
                tigerHpLabel.text = GlobalInstance.Instance.offlineTigerStatus.HP.ToString();

                rhinoAttackLabel.text = GlobalInstance.Instance.offlineRhinoStatus.ATK.ToString();
                rhinoDefenseLabel.text = GlobalInstance.Instance.offlineRhinoStatus.DEF.ToString();
                rhinoTpLabel.text = GlobalInstance.Instance.offlineRhinoStatus.TP.ToString();
                rhinoHpLabel.text = GlobalInstance.Instance.offlineRhinoStatus.HP.ToString();

                wolfAttackLabel.text = GlobalInstance.Instance.offlineWolfStatus.ATK.ToString();
                wolfDefenseLabel.text = GlobalInstance.Instance.offlineWolfStatus.DEF.ToString();
                wolfTpLabel.text = GlobalInstance.Instance.offlineWolfStatus.TP.ToString();
                wolfHpLabel.text = GlobalInstance.Instance.offlineWolfStatus.HP.ToString();
            }
        }

        void SetTransform(Transform trans)
        {
            trans.parent = trUiRoot;

            trans.localScale = new Vector3(1, 1, 1);
            trans.localPosition = new Vector3(0, 0, -700);
        }

        void SetChannelList()
        {
            // Clears the selection before rebuilding, so ButtonChannelListOK refuses until a row
            // is picked. Row names get a 1-based suffix, so a channel named "Ch" at index 0 shows
            // as "Ch1".
            nSelectChannelNum = -1;

            for (int i = 0; i < Network.NetworkManager.instance.m_ChannelList.Count; i++)
            {
                m_ChannelList[i].gameObject.SetActive(true);
                m_ChannelList[i].SetName(Network.NetworkManager.instance.m_ChannelList[i].name + (i + 1));
                m_ChannelList[i].SetUserIcon(Network.NetworkManager.instance.m_ChannelList[i].userCount);
                m_ChannelList[i].DisableHighlightBar();
            }

            // With five or fewer channels, the scroll view and its bar are turned off.
            if (Network.NetworkManager.instance.m_ChannelList.Count < 6)
            {
                m_ScrollView.GetComponent<UIScrollView>().enabled = false;
                m_ScrollBar.SetActive(false);
            }
        }
        void ChangeDroneReceiveDone()
        {
            DestroyLoadingBar();

            // The order gives creation priority over joining. When neither flag is set, the plain
            // unit-selection callback runs.
            if (isJoinCreatRoom)
                m_CreateRoomAction();
            else if (isJoinRoomIn)
                m_EnterRoomAction();
            else
                m_SelectLorvovanAction();
        }

        void CreateRoomReceiveDone()
        {
            Network.DorreniaPacket.TYPE_PSC_ROOM_CREATE createResult = (Network.DorreniaPacket.TYPE_PSC_ROOM_CREATE)Network.NetworkManager.instance.m_nResult;

            if (createResult == Network.DorreniaPacket.TYPE_PSC_ROOM_CREATE.TYPE_PSC_ROOM_CREATE_OK)
            {
                DestroyLoadingBar();

                isJoinCreatRoom = true;

                // With no unit chosen yet, unit selection opens first; its charter reply later
                // reaches m_CreateRoomAction because isJoinCreatRoom is now set. With a unit
                // already chosen, the panel closes and EndRoomCloseAni takes over.
                if (GlobalInstance.Instance.m_Login.DroneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_NOT)
                {
                    m_CreateRoom.SetActive(false);

                    m_SelectLorvovan.SetActive(true);

                    EnableSelectLorvovan();
                }
                else
                    m_CreateRoom.GetComponent<Animation>().Play("CreateRoom_close");

            }
            else if (createResult == Network.DorreniaPacket.TYPE_PSC_ROOM_CREATE.TYPE_PSC_ROOM_CREATE_IN)
            {
                // The server reports the player already in a room: a room-out request is sent and
                // the loading bar stays up until RoomOutReceiveDone handles the reply.
                Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_ROOM_OUT);
            }
            else
            {
                DestroyLoadingBar();

                PopupManager.instance.CreatePopup(PopupMessage.Create_Fail, uiCamera, trUiRoot);
            }
        }

        public void EnterRoomReceiveDone()
        {
            Network.DorreniaPacket.TYPE_PSC_ROOM_IN joinResult = (Network.DorreniaPacket.TYPE_PSC_ROOM_IN)Network.NetworkManager.instance.m_nResult;

            if (joinResult == Network.DorreniaPacket.TYPE_PSC_ROOM_IN.TYPE_PSC_ROOM_IN_OK)
            {
                isJoinRoomIn = true;

                DestroyLoadingBar();

                // Same branching as CreateRoomReceiveDone. EndPasswordCloseAni or
                // ChangeDroneReceiveDone then runs m_EnterRoomAction via isJoinRoomIn.
                if (GlobalInstance.Instance.m_Login.DroneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_NOT)
                {
                    m_Password.SetActive(false);

                    m_SelectLorvovan.SetActive(true);

                    EnableSelectLorvovan();
                }
                else
                    m_Password.GetComponent<Animation>().Play("InputPassword_close");
            }
            else if (joinResult == Network.DorreniaPacket.TYPE_PSC_ROOM_IN.TYPE_PSC_ROOM_IN_ROOM)
            {
                Network.NetworkManager.instance.KeepConnect(Network.DorreniaPacket.CS_Packet.PCS_ROOM_OUT);
            }
            else
            {
                DestroyLoadingBar();

                PopupManager.instance.CreatePopup(PopupMessage.Not_allowed, uiCamera, trUiRoot);
            }
        }

        void RoomOutReceiveDone()
        {
            DestroyLoadingBar();

            // Both team lists are emptied and the battle object torn down before the player is
            // asked to retry the create or join.
            GlobalBattle.instance.m_RedTeam.Clear();
            GlobalBattle.instance.m_BlueTeam.Clear();
            GlobalBattle.instance.DestroyObject();

            PopupManager.instance.CreatePopup(PopupMessage.Please_Retry, uiCamera, trUiRoot);
        }

        public void ChannelDisconnectDone()
        {
            Invoke("ConnectGameServer", 1f);
        }

        void GameDisconnectDone()
        {
            Debug.Log("1.GameDisconnectDone");

            Invoke("ConnectChannelServer", 1f);
        }

        void LoginFailAction()
        {
            // m_SceneLevel is only set once WaitLoadScene finishes. On the main menu scene itself
            // no move happens and the popup is simply dismissed.
            if (m_SceneLevel != SceneLevel.SCENE_MAINMENU)
            {
                GlobalInstance.Instance.ClearEventMask();

                sceneManager.MoveScene("MainMenu");
            }
        }

        IEnumerator LoadStringData()
        {
            isDataLoading = true;

            // The string table comes from an asset bundle under GlobalInstance.BundlePath.
            string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/BattleSubMenu.unity3d");

            WWW wData = new WWW(stpath);
            yield return wData;

            // On a download error no text asset is handed to StringManager. isDataLoading is still
            // cleared below, so WaitLoadScene does not wait forever.
            if (wData.error == null)
            {
                textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
                // Unloading with false frees the bundle but keeps loaded objects, so the
                // instantiated copy passed to textManager stays valid.
                wData.assetBundle.Unload(false);

                textManager.SetTextAsset(textAsset);
            }

            wData.Dispose();

            isDataLoading = false;
        }

        IEnumerator WaitLoadScene()
        {
            while (isDataLoading)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // The loaded scene's build index is cast straight to SceneLevel, so the enum values
            // must match the build order.
            m_SceneLevel = (SceneLevel)Application.loadedLevel;

            isAlreadyLogin = GlobalInstance.Instance.IsLogin;
        }
    }
}
