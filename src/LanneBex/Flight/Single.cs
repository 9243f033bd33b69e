/*
 * Runs the solo control screen for a paired device that can fly or drive. Start finds the scene UI
 * and starts two coroutines: one loads the quick menu, status bar and text bundles, and the other
 * waits for the scene load and builds the first State. StartScene then wires callbacks into the
 * four controllers and shows the one that matches the paired mode and the chosen control type.
 * Each packet from PairingManager reaches ApplyStatus, which parses a State, swaps between the
 * flight and drive controllers through CheckController, and passes flight states to the joystick
 * or motion handler. Update counts logged-in flight or drive seconds, reports each full minute to
 * the server (ReceiveDone tallies the replies), and retries the DroneFighter link from time to
 * time. m_LorvovanState holds the last stored State, and isChangeUI blocks status handling while a
 * controller swap animates.
 */
using UnityEngine;
using System;
using System.Collections;
using Core.Lorvovan.Protocol;
using static Network.DorreniaPacket;

using LanneBex.Control;
using LanneBex.Global;
using LanneBex.Common;
using LanneBex.Manager;
using LanneBex.Security;
using Lorvovan.Menu;

using Light = Core.Lorvovan.Protocol.Light;

namespace LanneBex.Flight
{
    public class Single : MonoBehaviour
    {
        /// <summary>
        /// Indexes into clipSfx: Clip_Prepare is element 0 and Clip_TurtleTurn is element 1, so the
        /// inspector array must keep that order and hold at least two clips. Clip_Max equals the
        /// number of entries before it.
        /// </summary>
        private enum SingleSfx
        {
            Clip_Prepare,
            Clip_TurtleTurn,

            Clip_Max
        }

        /// <summary>
        /// Update retries the DroneFighter link once Time.time is this many seconds past
        /// checkDroneFighterSearchTime. A successful start or a disconnect pushes that base ten
        /// seconds ahead, which gives a fifteen-second wait.
        /// </summary>
        private const float dronefighterSearchTime = 5f;          //The duration of Drone fighter search

        public FlightController flightControl;
        public DriveController driveControl;
        public MotionDriveController motionDriveControl;
        public MotionFlightController motionFlightControl;
        public FPVController fpvControl;
        public GameObject particleSystem;
        /// <summary>
        /// Clips played through the single sndSfx source, indexed by SingleSfx.
        /// </summary>
        public AudioClip[] clipSfx;
        /// <summary>
        /// The status handlers switch this object's layer, and the layers of its direct children,
        /// between 20 and Default to allow or block photo taps. StartScene shows it only for Wi-Fi
        /// pairing.
        /// </summary>
        public GameObject photoUI;
        /// <summary>
        /// Visible exactly while isVideoRecord is true; ButtonVideo toggles both together.
        /// </summary>
        public GameObject buttonVideoOn;

        GameObject quickMenuObject;                     // Quick Menu 객체
        GameObject statusBarObject;                     // Status Bar 객체
        Transform trUiRoot;                             // UI Root 객체
        UICamera uiCamera;                              // UI Camera
        FadeScreen m_FadeScreen;                        // 페이드 인/아웃 컴포넌트
        GameObject m_LoadingBar;                        // Loading Bar 객체
        GameObject dronefighterAlarm;                   // Dronefighter Alarm object
        GameObject changeControlAlarm;                  // Change Control Alarm object
        GameObject textDroneFighterConnected;           // ondronefighterconnected object
        GameObject textDroneFighterDisconnected;        // Dronefighter linkdetachment Object
        AudioSource sndSfx;                             // SFx 오디오 소스
        LoadSceneManager sceneManager;                  // Scene Load Manager
        QuickMenu quickMenu;                            // Quick Menu
        StatusBar uiStatusBar;                          // Status Bar
        State m_LorvovanState;                           // 페트론상태
        FlightEvent m_CurrentFlightMode;                // 비행 상태
        StringManager textManager;                      // Text Manager

        /// <summary>
        /// Control types that were in effect when settings were last applied. SettingResultAction
        /// compares them with droneSetting to decide whether to swap controllers, then refreshes
        /// them.
        /// </summary>
        private uint currentDriveControlType;           // Current Drive Control Type
        private uint currentFlightControlType;          // Current Flight Control Type
        /// <summary>
        /// Time.time of the last counted flight or drive second. It starts at 0, so the first
        /// qualifying frame counts at once.
        /// </summary>
        private float checkFlightTime;                  // Check Flight Time
        /// <summary>
        /// Base time for DroneFighter searches: a search runs when Time.time reaches this value
        /// plus dronefighterSearchTime. Setting it into the future delays the next try.
        /// </summary>
        private float checkDroneFighterSearchTime;      // Check Dronfighter Search Time
        /// <summary>
        /// Set by CheckController when it starts hiding one controller. While it is set,
        /// ApplyStatus discards packets without storing them, until EndHideAniAction clears it.
        /// </summary>
        private bool isChangeUI;                        // UI 교체중이다.
        private bool isDrive;                           // 주행중이다.
        /// <summary>
        /// While true, ApplyStatus ignores every packet; DisconnectPairingAction resets it.
        /// </summary>
        private bool isEnablePopup;                     // 팝업이 열려있다.
        /// <summary>
        /// Set last in StartScene. Update and ApplyStatus do nothing before then, so nothing
        /// touches the controllers or the quick menu before they are wired.
        /// </summary>
        private bool isStartScene;                      // Scene이 시작했다.
        /// <summary>
        /// Tracks whether ButtonVideo started a recording; the next press ends it.
        /// </summary>
        private bool isVideoRecord;                     // FPV Video Record

        /// <summary>
        /// Gamepad mapping wizard instance. It exists only between StartScene creating it and
        /// EndGamePadSetting destroying it.
        /// </summary>
        GameObject gamepadSetting;

        void Start()
        {
            sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();
            trUiRoot = GameObject.Find("UI Root").transform;
            uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();
            // eventReceiverMask is a bitmask with one bit per layer, so 1 << index lets only that
            // layer's widgets receive events; if Ready were layer 9 the mask would be 512. Until a
            // flight status changes it, only Ready-layer widgets respond.
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Ready");
            fpvControl = GameObject.Find("FPVController").GetComponent<FPVController>();
            particleSystem = trUiRoot.FindChild("SpaceStars").gameObject;
            dronefighterAlarm = transform.FindChild("DroneFighter Alarm").gameObject;
            textDroneFighterConnected = dronefighterAlarm.transform.FindChild("Text 1").gameObject;
            textDroneFighterDisconnected = dronefighterAlarm.transform.FindChild("Text 2").gameObject;
            changeControlAlarm = transform.FindChild("ChangeControl Alarm").gameObject;
            // The alarms and both DroneFighter texts start hidden; StartScene and the DroneFighter
            // callbacks show them later.
            changeControlAlarm.SetActive(false);
            dronefighterAlarm.SetActive(false);
            textDroneFighterConnected.SetActive(false);
            textDroneFighterDisconnected.SetActive(false);
            textManager = GetComponent<StringManager>();
            m_FadeScreen = trUiRoot.FindChild("FadeScreen").GetComponent<FadeScreen>();
            // FadeScreen keeps StartScene as its start callback; this class never calls StartScene
            // directly.
            m_FadeScreen.m_StartScene = StartScene;

            // Snapshot used by SettingResultAction to detect a changed control type after the
            // settings menu closes.
            currentDriveControlType = GlobalInstance.Instance.droneSetting.driveControlType;
            currentFlightControlType = GlobalInstance.Instance.droneSetting.flightControlType;

            if (GlobalInstance.Instance.IsLogin)
            {
                // Server replies go to ReceiveDone and failures to ErrorDone. These are registered
                // only when logged in, which matches Update sending minute reports only when
                // logged in.
                Network.NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
            }

            //별 파티클 비활성화
            if (particleSystem != null)
            {
                particleSystem.SetActive(false);
            }

            // Delays the first DroneFighter search: Update waits until Time.time reaches this
            // value plus 5, which is 12 seconds after Start. StartScene later overrides it.
            checkDroneFighterSearchTime = Time.time + 7f;

            //Bundle 데이터 로드
            StartCoroutine(LoadSceneBundle());

            // StartScene cannot run until WaitLoadScene has created m_LorvovanState and sndSfx, and
            // LoadSceneBundle has instantiated quickMenuObject and statusBarObject. Each coroutine
            // increments InitScriptCurrentCount once when it finishes.
            StartCoroutine(WaitLoadScene());
        }

        /// <summary>
        /// Acts only once StartScene has finished. Escape handling comes first and ends the frame;
        /// otherwise the method counts one-second ticks of active flight or drive time and, while
        /// no DroneFighter is enabled, retries the native DroneFighter link.
        /// </summary>
        void Update()
        {
            // Scene 이동 대기중
            if (isStartScene == false)
                return;

            // Any Escape press returns early, even when the back action is refused.
            if (Input.GetKeyDown(KeyCode.Escape) == true)
            {
                // Back is refused while the quick menu or its submenu is open or a loading bar is
                // up. Otherwise Bluetooth pairing may leave at any time, and other pairings only
                // when not flying.
                if (isStartScene && quickMenu.IsSubMenuShow() == false && quickMenu.IsShow() == false && m_LoadingBar == null)
                {
                    if (PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingBluetooth || m_LorvovanState.modeFlight != ModeFlight.Flight)
                    {
                        ButtonBackAction();
                    }
                }
                return;
            }

            if (m_LorvovanState != null)
            {
                // Drive modes count time while modeDrive is Drive, and flight modes while
                // modeFlight is Flight. The report's trailing byte is 0x01 for drive and 0x00 for
                // flight.
                if (m_LorvovanState.modeLorvovan == ModeLorvovan.Drive || m_LorvovanState.modeLorvovan == ModeLorvovan.DriveFPV)
                {
                    if (GlobalInstance.Instance.IsLogin && m_LorvovanState.modeDrive == ModeDrive.Drive && (Time.time - checkFlightTime) >= 1.0f)
                    {
                        // Setting checkFlightTime to now, rather than adding one, keeps ticks at
                        // least one second apart, and time spent not flying or driving is never
                        // counted.
                        checkFlightTime = Time.time;
                        GlobalInstance.Instance.CurrentFlightTime++;
                        // Example: at 59 the next tick makes 60, which is reduced to 0 and one
                        // report is sent; the server's answer arrives in ReceiveDone.
                        if (GlobalInstance.Instance.CurrentFlightTime >= 60)
                        {
                            GlobalInstance.Instance.CurrentFlightTime -= 60;
                            Network.NetworkManager.instance.KeepConnect(new object[] { CS_Packet.PCS_FREE_FLIGHT, (byte)0x01 });
                        }
                    }
                }
                else
                {
                    if (GlobalInstance.Instance.IsLogin && m_LorvovanState.modeFlight == ModeFlight.Flight && (Time.time - checkFlightTime) >= 1.0f)
                    {
                        checkFlightTime = Time.time;
                        GlobalInstance.Instance.CurrentFlightTime++;
                        if (GlobalInstance.Instance.CurrentFlightTime >= 60)
                        {
                            GlobalInstance.Instance.CurrentFlightTime -= 60;
                            Network.NetworkManager.instance.KeepConnect(new object[] { CS_Packet.PCS_FREE_FLIGHT, (byte)0x00 });
                        }
                    }
                }
            }

            // Dronefighter가 연결되지 않으면 주기적으로 검색
            if (flightControl.IsEnabledDroneFighter() == false && (Time.time - checkDroneFighterSearchTime) >= dronefighterSearchTime)
            {
                // If a DroneFighter is found, the base moves to now plus 10, so the next try comes
                // 15 seconds later and the link has time to come up. If none is found, the base is
                // now and the next try comes 5 seconds later.
                if (Etc.NativeMainBridge.Instance.IsDroneFighterAvailable() == true)
                {
                    checkDroneFighterSearchTime = Time.time + (dronefighterSearchTime * 2);
                    // Serial data from the device goes to flightControl.ReceiveSerialDataAction.
                    Etc.NativeMainBridge.Instance.StartDroneFighterControl(new Action<string[]>(flightControl.ReceiveSerialDataAction));
                }
                else
                {
                    checkDroneFighterSearchTime = Time.time;
                }
            }
        }

        /// <summary>
        /// UI 호출 및 비행 제어방법 설정
        /// </summary>
        void StartScene()
        {
            // 퀵메뉴 버튼 설정
            quickMenu = quickMenuObject.GetComponent<QuickMenu>();
            // Closing the settings menu calls SettingResultAction, which swaps controllers if a
            // control type changed.
            quickMenu.settingCloseAction = SettingResultAction;

            // 상태바 설정
            uiStatusBar = statusBarObject.GetComponent<StatusBar>();
            // The status bar's back button uses ButtonBackAction, the same method Escape calls in
            // Update, but without Update's conditions.
            uiStatusBar.buttonBackAction = ButtonBackAction;
            uiStatusBar.StartScene();

            // 페어링 콜백 데이터 받을 함수 등록
            PairingManager.instance.sceneReceiveData = ApplyStatus;

            // 드론파이터 제어모드 설정
            flightControl.landingAction = LandingAction;
            // The joystick and motion flight controllers report takeoff, landing and stop through
            // the same handlers, which send command packets. Every controller reports the end of
            // its hide animation to EndHideAniAction, which clears isChangeUI.
            flightControl.stopAction = FlightStopAction;
            flightControl.hideAction = EndHideAniAction;
            flightControl.takeoffAction = TakeoffAction;
            // In this class only the joystick flight controller reports DroneFighter connect and
            // disconnect.
            flightControl.connectedDroneFighterAction = ConnectedDroneFighterAction;
            flightControl.disconnectedDroneFighterAction = DisconnectDroneFighterAction;
            driveControl.m_HideAction = EndHideAniAction;
            // Drive start and stop only toggle the quick menu's open button.
            driveControl.m_PressDriveAction = DriveAction;
            driveControl.m_PressDriveStopAction = DriveStopAction;

            // 모션제어 비행 제어방법 설정
            motionFlightControl.landingAction = LandingAction;
            motionFlightControl.stopAction = FlightStopAction;
            motionFlightControl.hideAction = EndHideAniAction;
            motionFlightControl.takeoffAction = TakeoffAction;

            // 모션제어 주행 제어방법 설정
            motionDriveControl.m_HideAction = EndHideAniAction;
            motionDriveControl.m_PressDriveAction = DriveAction;
            motionDriveControl.m_PressDriveStopAction = DriveStopAction;

            // Change Control Alarm
            if (SecurityPlayerPrefs.Instance.saveEtc.changeControlAlarm.Value == 0 )
            {
                // The saved flag makes the change-control alarm appear only on the first visit. It
                // is stored at once, and the alarm closes after five seconds.
                SecurityPlayerPrefs.Instance.saveEtc.changeControlAlarm.Value = 1;
                SecurityPlayerPrefs.Instance.SaveEtc();
                changeControlAlarm.SetActive(true);
                // Invoke looks the method up by its string name, so renaming
                // CloseChangeControlAlarm without updating this string silently stops the call.
                Invoke("CloseChangeControlAlarm", 5.0f);
            }

            // 제어컨트롤러 호출
            if (PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Flight || 
                PairingManager.instance.m_ModeLorvovan == ModeLorvovan.FlightFPV || 
                PairingManager.instance.m_ModeLorvovan == ModeLorvovan.FlightNoGuard)
            {
                // Exactly one of the four controller objects is left active. For flight modes,
                // type 1 selects the motion controller and any other value the joystick one.
                if(GlobalInstance.Instance.droneSetting.flightControlType == 1)
                {
                    motionFlightControl.gameObject.SetActive(true);
                    flightControl.gameObject.SetActive(false);
                }
                else
                {
                    flightControl.gameObject.SetActive(true);
                    motionFlightControl.gameObject.SetActive(false);
                }

                driveControl.gameObject.SetActive(false);
                motionDriveControl.gameObject.SetActive(false);
            }
            else
            {
                // For drive modes, Type1 selects motion driving; otherwise the joystick drive
                // controller is shown and ChangeLever is applied to it.
                if (GlobalInstance.Instance.droneSetting.driveControlType == (uint)Etc.NativeMainBridge.DriveControlType.Type1)
                {
                    motionDriveControl.gameObject.SetActive(true);
                    driveControl.gameObject.SetActive(false);
                }
                else
                {
                    motionDriveControl.gameObject.SetActive(false);
                    driveControl.gameObject.SetActive(true);
                    driveControl.ChangeLever();
                }

                flightControl.gameObject.SetActive(false);
                motionFlightControl.gameObject.SetActive(false);
            }

            // WIFI 연결이면 FPV 카메라
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingWifi)
            {
                // Wi-Fi pairing opens the FPV video if it is not connected and shows the photo and
                // video buttons. Other pairings show the star particles, close any open video and
                // hide those buttons.
                if (fpvControl != null && fpvControl.IsConnected == false)
                {
                    fpvControl.OpenVideo();
                }

                photoUI.SetActive(true);
            }
            else
            {
                if (particleSystem != null)
                {
                    // 별 파티클 활성화
                    particleSystem.SetActive(true);
                }
                if (fpvControl != null && fpvControl.IsConnected == true)
                {
                    fpvControl.CloseVideo();
                }

                photoUI.SetActive(false);
            }

            // 자이로 센서 활성화
            Input.gyro.enabled = true;

            // 시작 사운드 재생
            PlaySfx((int)SingleSfx.Clip_Prepare, false);

            // 드론파이터 사용중이면 연결해주기
            if (Etc.NativeMainBridge.Instance.IsDroneFighterAvailable() == true)
            {
                // A DroneFighter takes precedence: the gamepad wizard opens only when no
                // DroneFighter is available and a joystick is connected.
                Etc.NativeMainBridge.Instance.StartDroneFighterControl(new Action<string[]>(flightControl.ReceiveSerialDataAction));
            }
            // With a gamepad instead, its mapping wizard opens; UI input waits until it ends.
            else if (Input.GetJoystickNames().Length > 0)
            {
                gamepadSetting = Instantiate(Resources.Load("Common/GamePadSetting")) as GameObject;
                gamepadSetting.GetComponent<GamePadSetting>().endSetting = EndGamePadSetting;
                // Switches UI events to the Loading layer while the wizard is open;
                // EndGamePadSetting rolls the mask back.
                GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");
                SetTransform(gamepadSetting.transform);
            }
            // Whichever branch ran, the next periodic search waits 15 seconds.
            checkDroneFighterSearchTime = Time.time + (dronefighterSearchTime * 2);

            // Set last, so Update and ApplyStatus start only once every callback above is wired.
            isStartScene = true;
        }

        /// <summary>
        /// Apply a drone status by joystick mode
        /// </summary>
        /// <param name="lorvovanState">state from bluetooth communication.</param>
        void ApplyJoystickStatus(State lorvovanState)
        {
            // Only flight modes are handled here. Each case checks the controller's current flags,
            // so repeated identical packets mostly skip the enabling steps.
            if (lorvovanState.modeLorvovan == ModeLorvovan.Flight || lorvovanState.modeLorvovan == ModeLorvovan.FlightNoGuard || lorvovanState.modeLorvovan == ModeLorvovan.FlightFPV)
            {
                switch (lorvovanState.modeFlight)
                {
                    case ModeFlight.TakeOff:
                    case ModeFlight.Flight:
                        // The first TakeOff or Flight packet enables the controller and opens the
                        // photo buttons and the Flight-layer UI to events. Later packets only stop
                        // the turn-over clip if it is still playing.
                        if (flightControl.IsEnabled() == false)
                        {
                            flightControl.EnableControl();

                            // Photo 버튼,UI 이벤트 활성화
                            photoUI.layer = 20;
                            // Only direct children move to layer 20; deeper descendants keep their
                            // own layer, unlike with ChangeLayersRecursively.
                            foreach (Transform child in photoUI.transform)
                            {
                                if (child != null)
                                    child.gameObject.layer = 20;
                            }

                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
                        }
                        else
                        {
                            if (sndSfx.isPlaying)
                            {
                                sndSfx.Stop();
                            }
                        }
                        // Runs for every TakeOff or Flight packet, not only the first.
                        flightControl.ChangeLayerStopButton("Flight");
                        break;
                    case ModeFlight.Landing:
                        // Checking the mask first means Landing is set only by the first landing
                        // packet.
                        if (uiCamera.eventReceiverMask != (1 << LayerMask.NameToLayer("Landing")))
                        {
                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Landing");
                            flightControl.ChangeLayerStopButton("Landing");
                        }
                        break;
                    case ModeFlight.Ready:
                        // A non-Normal sensorOrientation in Ready enters the turn-over state,
                        // which blocks the controls and loops the TurtleTurn clip. The quick-menu
                        // check keeps this from starting over an open menu.
                        if (lorvovanState.sensorOrientation != SensorOrientation.Normal)
                        {
                            if (flightControl.IsEnabledTurnOver() == false && quickMenu.IsShow() == false && quickMenu.IsSubMenuShow() == false)
                            {
                                flightControl.EnableTurnOver();

                                // Photo 버튼 이벤트 해지
                                photoUI.layer = LayerMask.NameToLayer("Default");
                                foreach (Transform child in photoUI.transform)
                                {
                                    if (child != null)
                                        child.gameObject.layer = LayerMask.NameToLayer("Default");
                                }

                                // FlightUI를 Default로 변경해서 이벤트 사용 금지
                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                            }

                            // The loop starts only if the source is idle. If the Prepare clip is
                            // still playing, the loop starts on a later packet.
                            if (sndSfx.isPlaying == false)
                            {
                                PlaySfx((int)SingleSfx.Clip_TurtleTurn, true);
                            }
                        }
                        else
                        {
                            // Back upright in Ready, an active controller is disabled and UI
                            // events are blocked. If it was already disabled, events are blocked
                            // only when not blocked already and no menu is open, so an open menu
                            // keeps working.
                            if (flightControl.IsEnabled() == true)
                            {
                                flightControl.DisableControl();
                                flightControl.ChangeLayerStopButton("Flight");

                                // Photo 버튼 이벤트 해지
                                photoUI.layer = LayerMask.NameToLayer("Default");
                                foreach (Transform child in photoUI.transform)
                                {
                                    if (child != null)
                                        child.gameObject.layer = LayerMask.NameToLayer("Default");
                                }

                                // FlightUI를 Default로 변경해서 이벤트 사용 금지
                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                            }
                            else
                            {
                                if (uiCamera.eventReceiverMask != (1 << LayerMask.NameToLayer("Default")) && quickMenu.IsShow() == false && quickMenu.IsSubMenuShow() == false && uiStatusBar.IsShowSubMenu == false)
                                {
                                    // Photo 버튼 이벤트 해지
                                    photoUI.layer = LayerMask.NameToLayer("Default");
                                    foreach (Transform child in photoUI.transform)
                                    {
                                        if (child != null)
                                            child.gameObject.layer = LayerMask.NameToLayer("Default");
                                    }

                                    // FlightUI를 Default로 변경해서 이벤트 사용 금지
                                    uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                                }
                            }

                            // Leaving the turn-over state stops the looping clip and clears the
                            // controller's turn-over flag.
                            if (flightControl.IsEnabledTurnOver() == true)
                            {
                                sndSfx.Stop();
                                flightControl.DisableTurnOver();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Apply a drone status by motion sensor mode
        /// </summary>
        /// <param name="lorvovanState">state from bluetooth communication.</param>
        void ApplyMotionStatus(State lorvovanState)
        {
            // Drive states are ignored; ApplyStatus calls this only for flight modes.
            if (lorvovanState.modeLorvovan == ModeLorvovan.Drive || lorvovanState.modeLorvovan == ModeLorvovan.DriveFPV)
            {
                
            }
            else
            {
                switch (lorvovanState.modeFlight)
                {
                    // Unlike the joystick handler, TakeOff is not handled, so motion control is
                    // enabled only on Flight, and the stop button's layer is never changed.
                    case ModeFlight.Flight:

                        if (motionFlightControl.IsEnabled() == false)
                        {
                            motionFlightControl.EnableControl();
                            // The yaw reference is the z Euler angle of the gyro's attitude at the
                            // moment control is enabled; StartScene turns the gyro on.
                            motionFlightControl.SetYaw(Input.gyro.attitude.eulerAngles.z);

                            // Photo 버튼 이벤트 활성화
                            photoUI.layer = 20;
                            foreach (Transform child in photoUI.transform)
                            {
                                if (child != null)
                                    child.gameObject.layer = 20;
                            }

                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
                        }
                        else
                        {
                            if (sndSfx.isPlaying)
                            {
                                sndSfx.Stop();
                            }
                        }
                        break;
                    case ModeFlight.Landing:
                        if (uiCamera.eventReceiverMask != (1 << LayerMask.NameToLayer("Landing")))
                        {
                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Landing");
                        }
                        break;
                    case ModeFlight.Ready:
                        if (lorvovanState.sensorOrientation != SensorOrientation.Normal)
                        {
                            if (motionFlightControl.IsEnabledTurnOver() == false && quickMenu.IsShow() == false && quickMenu.IsSubMenuShow() == false)
                            {
                                motionFlightControl.EnableTurnOver();

                                // Photo 버튼 이벤트 해지
                                photoUI.layer = LayerMask.NameToLayer("Default");
                                foreach (Transform child in photoUI.transform)
                                {
                                    if (child != null)
                                        child.gameObject.layer = LayerMask.NameToLayer("Default");
                                }

                                // FlightUI를 Default로 변경해서 이벤트 사용 금지
                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                            }

                            if (sndSfx.isPlaying == false)
                            {
                                PlaySfx((int)SingleSfx.Clip_TurtleTurn, true);
                            }
                        }
                        else
                        {
                            if (motionFlightControl.IsEnabled() == true)
                            {
                                motionFlightControl.DisableControl();

                                // Photo 버튼 이벤트 해지
                                photoUI.layer = LayerMask.NameToLayer("Default");
                                foreach (Transform child in photoUI.transform)
                                {
                                    if (child != null)
                                        child.gameObject.layer = LayerMask.NameToLayer("Default");
                                }

                                // FlightUI를 Default로 변경해서 이벤트 사용 금지
                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                            }
                            else
                            {
                                // Unlike the joystick path, the status bar's submenu is not
                                // checked here.
                                if (uiCamera.eventReceiverMask != (1 << LayerMask.NameToLayer("Default")) && quickMenu.IsShow() == false && quickMenu.IsSubMenuShow() == false)
                                {
                                    // Photo 버튼 이벤트 해지
                                    photoUI.layer = LayerMask.NameToLayer("Default");
                                    foreach (Transform child in photoUI.transform)
                                    {
                                        if (child != null)
                                            child.gameObject.layer = LayerMask.NameToLayer("Default");
                                    }

                                    // FlightUI를 Default로 변경해서 이벤트 사용 금지
                                    uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                                }
                            }

                            if (motionFlightControl.IsEnabledTurnOver() == true)
                            {
                                sndSfx.Stop();
                                motionFlightControl.DisableTurnOver();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 페어링 매니져에서 콜백데이터를 받는 함수
        /// </summary>
        /// <param name="data">Received data</param>
        void ApplyStatus(byte[] data)
        {
            // Packets are dropped while a popup is open, before the quick menu exists, or before
            // StartScene has run; m_LorvovanState stays unchanged.
            if (isEnablePopup || quickMenu == null || PopupManager.instance.IsShow() || isStartScene == false)
            {
                return;
            }

            // Non-State packets, such as Ack, give null and are ignored.
            State state = GetStateData(data);
            if (state != null)
            {
                // While a controller swap is animating, states are discarded without being stored.
                if (isChangeUI == true)
                {
                    return;
                }

                // 모드가 드라이브인지 비행모드인지 구분해서 모드를 변경한다
                if (state.modeLorvovan == ModeLorvovan.Drive || state.modeLorvovan == ModeLorvovan.DriveFPV)
                {
                    // CheckController compares the new mode with m_LorvovanState, the previous
                    // state, so the assignment below must stay after these calls.
                    CheckController(state.modeLorvovan);
                }
                else
                {
                    CheckController(state.modeLorvovan);
                    // If this packet has just started a swap, it is not applied to a controller.
                    // Its state is still stored, so the next comparison sees the new mode.
                    if (isChangeUI == false)
                    {
                        // flightControlType 1 routes to the motion handler, and any other value to
                        // the joystick handler.
                        if (GlobalInstance.Instance.droneSetting.flightControlType == 1)
                        {
                            ApplyMotionStatus(state);
                        }
                        else
                        {
                            ApplyJoystickStatus(state);
                        }
                    }
                }

                m_LorvovanState = state;
            }
        }

        void ButtonBackAction()
        {
            // Stops the native DroneFighter link before leaving for the MainMenu scene.
            Etc.NativeMainBridge.Instance.StopDroneFighterControl();
            sceneManager.MoveScene("MainMenu");
        }

        public void ButtonPhoto()
        {
            FPVController.Instance.PressTakePhoto();
        }

        public void ButtonVideo()
        {
            // isVideoRecord and buttonVideoOn change together, so the indicator matches the
            // recording call made next.
            if (isVideoRecord == true)
            {
                isVideoRecord = false;
                buttonVideoOn.SetActive(false);

                FPVController.Instance.PressRecordingEnd();
            }
            else
            {
                isVideoRecord = true;
                buttonVideoOn.SetActive(true);
                FPVController.Instance.PressRecordingStart();
            }
        }

        /// <summary>
        /// 모든 자식들에게 Layer를 적용한다.
        /// </summary>
        /// <param name="trans">최상위 부모</param>
        /// <param name="name">적용할 이름</param>
        void ChangeLayersRecursively(Transform trans, string name)
        {
            // Depth-first: sets the given transform's layer, then recurses into each child's
            // subtree, so every descendant ends on the same layer.
            trans.gameObject.layer = LayerMask.NameToLayer(name);
            foreach (Transform child in trans)
            {
                ChangeLayersRecursively(child, name);
            }
        }

        void ChangeLorvovanModeAction()
        {
            if (PairingManager.instance.pairingMode != PairingManager.PairingMode.PairingBluetooth && m_LorvovanState.modeFlight != ModeFlight.Flight)
            {

            }
        }

        /// <summary>
        /// Check the pet current mode or not
        /// </summary>
        /// <param name="_mode"></param>
        void CheckController(ModeLorvovan _mode)
        {
            // Swaps controllers only when the mode moves between the drive family (Drive,
            // DriveFPV) and the flight family, judged against the previous m_LorvovanState; a move
            // within one family does nothing. The old controller is hidden now, and the new one is
            // enabled 0.3 seconds later through Invoke by method name.
            if (_mode == ModeLorvovan.Drive || _mode == ModeLorvovan.DriveFPV)
            {
                if (m_LorvovanState.modeLorvovan != ModeLorvovan.Drive && m_LorvovanState.modeLorvovan != ModeLorvovan.DriveFPV)
                {
                    // Blocks ApplyStatus until EndHideAniAction runs.
                    isChangeUI = true;
                    // hide the flight control
                    if (GlobalInstance.Instance.droneSetting.flightControlType == 1)
                    {
                        motionFlightControl.HideControl();
                    }
                    else
                    {
                        flightControl.HideControl();
                    }
                    
                    if (GlobalInstance.Instance.droneSetting.driveControlType == (uint)Etc.NativeMainBridge.DriveControlType.Type1)
                    {
                        Invoke("EnableMotionDriveControl", 0.3f);
                    }
                    else
                    {
                        Invoke("EnableDriveControl", 0.3f);
                    }
                }
            }
            else if (m_LorvovanState.modeLorvovan != ModeLorvovan.Flight &&
                m_LorvovanState.modeLorvovan != ModeLorvovan.FlightNoGuard &&
                m_LorvovanState.modeLorvovan != ModeLorvovan.FlightFPV)
            {
                // Reached when the new mode is outside the drive family and the previous mode is
                // outside the flight family, for example Drive followed by Flight.
                isChangeUI = true;
                // hide the drive control
                if (GlobalInstance.Instance.droneSetting.driveControlType == (uint)Etc.NativeMainBridge.DriveControlType.Type1)
                {
                    motionDriveControl.HideControl();
                }
                else
                {
                    driveControl.HideControl();
                }

                if (GlobalInstance.Instance.droneSetting.flightControlType == 1)
                {
                    Invoke("EnableMotionFlightControl", 0.3f);
                }
                else
                {
                    Invoke("EnableFlightControl", 0.3f);
                }
            }
        }

        /// <summary>
        /// Polls every 0.1 seconds until GlobalInstance reports the scene load complete. It then
        /// builds the initial state with PairingManager's paired mode and None for flight and
        /// drive, so a first packet in the same mode family causes no swap.
        /// </summary>
        IEnumerator WaitLoadScene()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                if (GlobalInstance.Instance.IsSceneLoadComplete == true)
                {
                    break;
                }
            }

            // sndSfx stays null until this line, and PlaySfx needs it.
            sndSfx = trUiRoot.FindChild("SFX").GetComponent<AudioSource>();

            m_LorvovanState = new State();
            m_LorvovanState.modeLorvovan = PairingManager.instance.m_ModeLorvovan;
            m_LorvovanState.modeFlight = ModeFlight.None;
            m_LorvovanState.modeDrive = ModeDrive.None;
            GlobalInstance.Instance.InitScriptCurrentCount++;
        }

        void CloseChangeControlAlarm()
        {
            // Only plays the closing animation; DisableChangeControlAlarm does the deactivation.
            changeControlAlarm.GetComponent<Animation>().Play("Camera_sign_close");
        }

        void CloseDroneFighterAlarm()
        {
            dronefighterAlarm.GetComponent<Animation>().Play("Camera_sign_close");
        }

        void ConnectedDroneFighterAction()
        {
            // Shows the alarm with the connected text and schedules its closing animation three
            // seconds later.
            dronefighterAlarm.SetActive(true);
            textDroneFighterConnected.SetActive(true);
            textDroneFighterDisconnected.SetActive(false);
            dronefighterAlarm.GetComponent<Animation>().Play("Camera_sign_open");
            Invoke("CloseDroneFighterAlarm", 3.0f);
        }

        void CreateLoadingBar()
        {
            // At most one loading bar exists. A second call does nothing, so the event mask is not
            // switched twice.
            if (m_LoadingBar != null)
            {
                return;
            }

            m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");
            m_LoadingBar.transform.parent = transform;
            m_LoadingBar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // Placed as a child of this object with unit scale, at z -700.
            m_LoadingBar.transform.localPosition = new Vector3(0.0f, 0.0f, -700.0f);
        }
        void CreateLoadingBarPercent()
        {
            // Same as CreateLoadingBar but with the percentage prefab. Both share m_LoadingBar, so
            // whichever is created first blocks the other.
            if (m_LoadingBar != null)
            {
                return;
            }

            m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar_Percent")) as GameObject;
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");
            m_LoadingBar.transform.parent = transform;
            m_LoadingBar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            m_LoadingBar.transform.localPosition = new Vector3(0.0f, 0.0f, -700.0f);
        }

        void DestroyLoadingBar()
        {
            // The event mask is rolled back only when a bar existed, which keeps ChangeEventMask
            // and RollBackEventMask paired.
            if (m_LoadingBar != null)
            {
                Destroy(m_LoadingBar);
                m_LoadingBar = null;
                GlobalInstance.Instance.RollBackEventMask(uiCamera);
            }
        }

        public void DisableChangeControlAlarm()
        {
            changeControlAlarm.SetActive(false);
        }

        public void DisableDroneFighterAlarm()
        {
            dronefighterAlarm.SetActive(false);
        }

        void DisconnectDroneFighterAction()
        {
            dronefighterAlarm.SetActive(true);
            textDroneFighterConnected.SetActive(false);
            textDroneFighterDisconnected.SetActive(true);
            dronefighterAlarm.GetComponent<Animation>().Play("Camera_sign_open");
            Invoke("CloseDroneFighterAlarm", 3.0f);
            // Pushes the next automatic search 15 seconds out, then stops the native link.
            checkDroneFighterSearchTime = Time.time + (dronefighterSearchTime * 2);
            Etc.NativeMainBridge.Instance.StopDroneFighterControl();
        }

        void DisconnectPairingAction()
        {
            // Stops whichever controller's object is active, tested in the order joystick flight,
            // joystick drive, motion flight; if none of those three is active, motion drive is
            // stopped.
            if (flightControl.gameObject.activeSelf == true)
            {
                flightControl.DisableControl();
            }
            else if(driveControl.gameObject.activeSelf == true)
            {
                driveControl.PressDriveStop();
            }
            else if (motionFlightControl.gameObject.activeSelf == true)
            {
                motionFlightControl.DisableControl();
            }
            else
            {
                motionDriveControl.PressDriveStop();
            }

            // Also clears isEnablePopup so ApplyStatus resumes, and stops any playing clip.
            isEnablePopup = false;
            if (sndSfx.isPlaying)
            {
                sndSfx.Stop();
            }
        }

        void DriveAction()
        {
            // While driving, the quick menu cannot be opened; DriveStopAction enables it again.
            quickMenu.DisableOpenButton();
            isDrive = true;
        }

        void DriveStopAction()
        {
            quickMenu.EnableOpenButton();
            isDrive = false;
        }

        /// <summary>
        /// Enable Drive control for Joystick(There are slots in the lever.)
        /// </summary>
        void EnableDriveControl()
        {
            // Only activates driveControl; the other controller objects keep their active state,
            // unlike the motion variants, which deactivate the rest.
            driveControl.gameObject.SetActive(true);
            driveControl.ChangeLever();
            PlaySfx((int)SingleSfx.Clip_Prepare, false);
        }

        /// <summary>
        /// Enable Flight control(There is no Slot in Lever.)
        /// </summary>
        void EnableFlightControl()
        {
            flightControl.gameObject.SetActive(true);
            PlaySfx((int)SingleSfx.Clip_Prepare, false);
        }

        /// <summary>
        /// Enable Drive by Motion sensor
        /// </summary>
        void EnableMotionDriveControl()
        {
            // Deactivates the other three controllers before activating this one, so one
            // controller object remains active.
            driveControl.gameObject.SetActive(false);
            flightControl.gameObject.SetActive(false);
            motionFlightControl.gameObject.SetActive(false);

            motionDriveControl.gameObject.SetActive(true);
            PlaySfx((int)SingleSfx.Clip_Prepare, false);
        }

        /// <summary>
        /// Enable Flight by Motion sensor
        /// </summary>
        void EnableMotionFlightControl()
        {
            driveControl.gameObject.SetActive(false);
            flightControl.gameObject.SetActive(false);
            motionDriveControl.gameObject.SetActive(false);

            motionFlightControl.gameObject.SetActive(true);
            PlaySfx((int)SingleSfx.Clip_Prepare, false);
        }

        void EndHideAniAction()
        {
            // Ends the swap lock set by CheckController. StartScene registers this as every
            // controller's hide callback.
            isChangeUI = false;
        }

        void ErrorDone()
        {
            // A server error logs the user out, so Update stops counting and reporting time, and a
            // disconnection popup is shown.
            GlobalInstance.Instance.IsLogin = false;
            GlobalInstance.Instance.m_Login.Init();
            PopupManager.instance.CreatePopup(PopupMessage.ServerDisconnected, uiCamera, trUiRoot, null, null, null);
        }

        void FlightStopAction()
        {
            // A force-stop command is sent only when the last stored state is not Ready.
            if (m_LorvovanState.modeFlight != ModeFlight.Ready)
            {
                SendFlightStopCommand();
            }
        }

        /// <summary>
        /// Get Ack data
        /// </summary>
        /// <param name="data">data from bluetooth communication.</param>
        /// <returns>Ack data</returns>
        Ack GetAckData(byte[] data)
        {
            // The first byte is the packet type, and only Ack packets are parsed. The log also
            // reads byte 5, so the buffer needs at least six bytes.
            DataType dataType = (DataType)data[0];
            Debug.Log("1.GetAckData : " + dataType + ", type : " + (Core.Lorvovan.Protocol.DataType)data[5]);
            if (dataType != DataType.Ack)
            {
                return null;
            }

            // Drops the type byte: a 10-byte packet gives a 9-byte payload for Ack.parse.
            byte[] newData = new byte[data.Length - 1];
            Array.ConstrainedCopy(data, 1, newData, 0, data.Length - 1);

            return Ack.parse(newData);
        }

        /// <summary>
        /// Get State data
        /// </summary>
        /// <param name="data">data from bluetooth communication.</param>
        /// <returns>State data</returns>
        State GetStateData(byte[] data)
        {
            // A null buffer returns null. Any other buffer must hold at least one byte, which is
            // the type.
            if (data == null)
                return null;

            DataType dataType = (DataType)data[0];
            if (dataType != DataType.State)
            {
                return null;
            }

            // Example: a 5-byte State packet becomes a 4-byte payload that starts at the old index
            // 1.
            byte[] newData = new byte[data.Length - 1];
            Array.ConstrainedCopy(data, 1, newData, 0, data.Length - 1);

            return State.parse(newData);
        }

        void PlaySfx(int clipIndex, bool isLoop)
        {
            // One shared AudioSource: a new clip replaces whatever is playing, including the
            // looping turtle clip.
            sndSfx.clip = clipSfx[clipIndex]; 
            sndSfx.loop = isLoop;
            sndSfx.Play();
        }

        void ReceiveDone()
        {
            // Any server reply removes the loading bar. Only a successful free-flight reply
            // updates the level and adds one to DriveTime or FlightTime, one for each report sent
            // per 60 counted seconds.
            DestroyLoadingBar();

            if (Network.NetworkManager.instance.m_ResultCommand == SC_Packet.PSC_FREE_FLIGHT)
            {
                if (Network.NetworkManager.instance.m_nResult == (int)TYPE_PSC_FREE_FLIGHT.TYPE_PSC_FREE_FLIGHT_OK)
                {
                    if (GlobalInstance.Instance.IsLevelUP == true)
                    {
                        uiStatusBar.SetLevel(GlobalInstance.Instance.m_Login.UserLv);
                    }

                    // The counter is chosen from the state at reply time, not at the time the
                    // report was sent.
                    if (m_LorvovanState.modeLorvovan == ModeLorvovan.Drive || m_LorvovanState.modeLorvovan == ModeLorvovan.DriveFPV)
                    {
                        GlobalInstance.Instance.m_Login.DriveTime++;
                    }
                    else
                    {
                        GlobalInstance.Instance.m_Login.FlightTime++;
                    }
                }
            }
        }

        /// <summary>
        /// Send Drive command
        /// </summary>
        void SendDriveCommand()
        {
            // Builds a drive event with a blue arm LED. This method and SendDriveStopCommand
            // differ only in interval (255 here, 0 there) and option (0 here, 1 there).
            LedEventCommand ledEventCommand = new LedEventCommand();
            ledEventCommand.ledEvent.ledEvent = Light.Mode.ArmHold;
            ledEventCommand.ledEvent.color = Light.Colors.Blue;
            ledEventCommand.ledEvent.interval = 255;
            ledEventCommand.ledEvent.repeat = 0;
            ledEventCommand.command.commandType = CommandType.DriveEvent;
            ledEventCommand.command.option = 0;

            PairingManager.instance.SendData(ledEventCommand.ToTransferDataBlock());
        }

        /// <summary>
        /// Send Drive stop command
        /// </summary>
        void SendDriveStopCommand()
        {
            LedEventCommand ledEventCommand = new LedEventCommand();
            ledEventCommand.ledEvent.ledEvent = Light.Mode.ArmHold;
            ledEventCommand.ledEvent.color = Light.Colors.Blue;
            ledEventCommand.ledEvent.interval = 0;
            ledEventCommand.ledEvent.repeat = 0;
            ledEventCommand.command.commandType = CommandType.DriveEvent;
            ledEventCommand.command.option = 1;

            PairingManager.instance.SendData(ledEventCommand.ToTransferDataBlock());
        }

        /// <summary>
        /// Send Flight LED command
        /// </summary>
        void SendFlightLed()
        {
            Debug.Log("1.SendFlightLed");

            // Sets two LED modes in one packet, eye and arm, both red with interval 255.
            LedMode2 ledModeCommand = new LedMode2();
            ledModeCommand.ledMode1.mode = Light.Mode.EyeHold;
            ledModeCommand.ledMode1.color = Light.Colors.Red;
            ledModeCommand.ledMode1.interval = 255;
            ledModeCommand.ledMode2.mode = Light.Mode.ArmHold;
            ledModeCommand.ledMode2.color = Light.Colors.Red;
            ledModeCommand.ledMode2.interval = 255;

            PairingManager.instance.SendData(ledModeCommand.ToTransferDataBlock());
        }

        /// <summary>
        /// Send flight stop command
        /// </summary>
        void SendFlightStopCommand()
        {
            // Builds a flight event with option ForceStop; FlightStopAction sends it only outside
            // Ready.
            LedEventCommand ledEventCommand = new LedEventCommand();
            ledEventCommand.ledEvent.ledEvent = Light.Mode.ArmHold;
            ledEventCommand.ledEvent.color = Light.Colors.Red;
            ledEventCommand.ledEvent.interval = 0;
            ledEventCommand.ledEvent.repeat = 0;
            ledEventCommand.command.commandType = CommandType.FlightEvent;
            ledEventCommand.command.option = (byte)FlightEvent.ForceStop;

            PairingManager.instance.SendData(ledEventCommand.ToTransferDataBlock());
        }

        /// <summary>
        /// Send landing command
        /// </summary>
        void SendLandingCommand()
        {
            LedEventCommand ledEventCommand = new LedEventCommand();
            ledEventCommand.ledEvent.ledEvent = Light.Mode.ArmHold;
            // Red only when the paired mode is exactly Flight; FlightFPV and FlightNoGuard get
            // blue.
            ledEventCommand.ledEvent.color = PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Flight ? Light.Colors.Red : Light.Colors.Blue;
            ledEventCommand.ledEvent.interval = 0;
            ledEventCommand.ledEvent.repeat = 0;
            ledEventCommand.command.commandType = CommandType.FlightEvent;
            ledEventCommand.command.option = (byte)FlightEvent.Landing;

            PairingManager.instance.SendData(ledEventCommand.ToTransferDataBlock());
        }

        /// <summary>
        /// Send Takeoff command
        /// </summary>
        void SendTakeoffCommand()
        {
            Debug.Log("1.SendTakeoffCommand");

            LedEventCommand ledEventCommand = new LedEventCommand();
            ledEventCommand.ledEvent.ledEvent = Light.Mode.ArmHold;
            ledEventCommand.ledEvent.color = Light.Colors.Red;
            ledEventCommand.ledEvent.interval = 0;
            ledEventCommand.ledEvent.repeat = 0;
            ledEventCommand.command.commandType = CommandType.FlightEvent;
            // Option TakeOff; TakeoffAction and TurnOverAction both send this packet.
            ledEventCommand.command.option = (byte)FlightEvent.TakeOff;

            PairingManager.instance.SendData(ledEventCommand.ToTransferDataBlock());
        }

        void SettingResultAction()
        {
                    // Runs when the settings menu closes. In a flight mode, a changed
                    // flightControlType hides the current flight controller and enables the other
                    // one 0.3 seconds later, and the joystick flight controller's ChangeLever runs
                    // whether or not the type changed. In drive mode the same swap happens for
                    // driveControlType, and an unchanged joystick drive controller gets
                    // ChangeLever.
                    if (PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Flight || PairingManager.instance.m_ModeLorvovan == ModeLorvovan.FlightFPV || PairingManager.instance.m_ModeLorvovan == ModeLorvovan.FlightNoGuard)
                    {
                        // When the flight control mode is changed, change the control mode. 
                        if (currentFlightControlType != GlobalInstance.Instance.droneSetting.flightControlType)
                        {
                            if (GlobalInstance.Instance.droneSetting.flightControlType == 1)
                            {
                                flightControl.HideControl();
                                Invoke("EnableMotionFlightControl", 0.3f);
                            }
                            else
                            {
                                motionFlightControl.HideControl();
                                Invoke("EnableFlightControl", 0.3f);
                            }
                        }

                        flightControl.ChangeLever();
                    }
                    else
                    {
                        // When the drive control mode is changed, change the control mode. 
                        if (currentDriveControlType != GlobalInstance.Instance.droneSetting.driveControlType)
                        {
                            if (GlobalInstance.Instance.droneSetting.driveControlType == (uint)Etc.NativeMainBridge.DriveControlType.Type1)
                            {
                                driveControl.HideControl();
                                Invoke("EnableMotionDriveControl", 0.3f);
                            }
                            else
                            {
                                motionDriveControl.HideControl();
                                Invoke("EnableDriveControl", 0.3f);
                            }
                        }
                        else
                        {
                            if (GlobalInstance.Instance.droneSetting.driveControlType != (uint)Etc.NativeMainBridge.DriveControlType.Type1)
                                driveControl.ChangeLever();
                        }
                    }

            // Refreshing the snapshot here means a later close with no change leaves the
            // controllers alone.
            currentDriveControlType = GlobalInstance.Instance.droneSetting.driveControlType;
            currentFlightControlType = GlobalInstance.Instance.droneSetting.flightControlType;
        }

        void SetTransform(Transform trans)
        {
            // Parents the transform under the UI root with unit scale at the root's origin; used
            // for both bundle objects and the gamepad wizard.
            trans.parent = trUiRoot;
            trans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            trans.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }

        void LandingAction()
        {
            SendLandingCommand();
        }

        IEnumerator LoadSceneBundle()
        {
            // Loads three bundles one after another: the quick menu and status bar prefabs are
            // instantiated under the UI root, and the text asset goes to the StringManager. A
            // bundle with an error is skipped, and the init count is incremented at the end
            // whether or not each load succeeded.
            string stpath;
            WWW wBundle;

            //Quick Menu 로드
            stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
            wBundle = new WWW(stpath);
            yield return wBundle;
            if (wBundle.error == null)
            {
                quickMenuObject = Instantiate(wBundle.assetBundle.mainAsset) as GameObject;
                SetTransform(quickMenuObject.transform);
                // Unload(false) frees the bundle but keeps the instance just created.
                wBundle.assetBundle.Unload(false);
            }
            wBundle.Dispose();
            wBundle = null;

            // yield return 0 waits one frame before the next load.
            yield return 0;

            //Status Bar 로드
            stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "StatusBar.unity3d");
            wBundle = new WWW(stpath);
            yield return wBundle;
            if (wBundle.error == null)
            {
                statusBarObject = Instantiate(wBundle.assetBundle.mainAsset) as GameObject;
                SetTransform(statusBarObject.transform);
                wBundle.assetBundle.Unload(false);
            }
            wBundle.Dispose();
            wBundle = null;

            yield return 0;

            stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Single.unity3d");
            wBundle = new WWW(stpath);
            yield return wBundle;
            if (wBundle.error == null)
            {
                // The text asset is instantiated as a copy before the bundle is unloaded.
                TextAsset textAsset = Instantiate(wBundle.assetBundle.mainAsset) as TextAsset;
                wBundle.assetBundle.Unload(false);
                textManager.SetTextAsset(textAsset);
            }
            wBundle.Dispose();

            GlobalInstance.Instance.InitScriptCurrentCount++;
        }

        /// <summary>
        /// Takeoff Action
        /// </summary>
        void TakeoffAction()
        {
            // Resets the lever gauge of the controller for the current flightControlType before
            // sending the takeoff packet.
            if (GlobalInstance.Instance.droneSetting.flightControlType == 1)
            {
                motionFlightControl.InitLeverGaugeValue();
            }
            else
            {
                flightControl.InitLeverGaugeValue();
            }

            SendTakeoffCommand();
        }

        /// <summary>
        /// Turn over action
        /// </summary>
        void TurnOverAction()
        {
            // Sends the same packet as takeoff, without resetting any lever gauge.
            SendTakeoffCommand();
        }
        
        string GetLorvovanStateName(ModeFlight mf)
        {
            // Maps a flight mode to its display name; any value not listed, including None, gives
            // None.
            if(mf == ModeFlight.Flight){
                return "Flight";
            }
            else if(mf == ModeFlight.Error){
                return "Error";
            }
            else if(mf == ModeFlight.Landing){
                return "Landing";
            }
            else if(mf == ModeFlight.Ready){
                return "Ready";
            }
            else if(mf == ModeFlight.Reverse){
                return "Reverse";
            }
            else if(mf == ModeFlight.Stop){
                return "Stop";
            }
            else if(mf == ModeFlight.TakeOff){
                return "TakeOff";
            }
            return "None";
        }

        void EndGamePadSetting()
        {
            // Copies the six input names and four lever values chosen in the wizard into the
            // joystick flight controller only. It then destroys the wizard, restores the event
            // mask switched in StartScene, and enables gamepad input five seconds later.
            string leftLeverHorizontalKey = gamepadSetting.GetComponent<GamePadSetting>().LeftLeverHorizontalKey;
            string leftLeverVerticalKey = gamepadSetting.GetComponent<GamePadSetting>().LeftLeverVerticalKey;
            string rightLeverHorizontalKey = gamepadSetting.GetComponent<GamePadSetting>().RightLeverHorizontalKey;
            string rightLeverVerticalKey = gamepadSetting.GetComponent<GamePadSetting>().RightLeverVerticalKey;
            string firstButtonKey = gamepadSetting.GetComponent<GamePadSetting>().LOneButtonKey;
            string secondButtonKey = gamepadSetting.GetComponent<GamePadSetting>().ROneButtonKey;

            int leftLeverHorizontalValue = gamepadSetting.GetComponent<GamePadSetting>().LeftLeverHorizontalValue;
            int leftLeverVerticalValue = gamepadSetting.GetComponent<GamePadSetting>().LeftLeverVerticalValue;
            int rightLeverHorizontalValue = gamepadSetting.GetComponent<GamePadSetting>().RightLeverHorizontalValue;
            int rightLeverVerticalValue = gamepadSetting.GetComponent<GamePadSetting>().RightLeverVerticalValue;

            flightControl.SetButtonInputName(firstButtonKey, secondButtonKey);
            flightControl.SetLeverInputName(leftLeverHorizontalKey, leftLeverVerticalKey, rightLeverHorizontalKey, rightLeverVerticalKey);
            flightControl.SetLeverInputValue(leftLeverHorizontalValue, leftLeverVerticalValue, rightLeverHorizontalValue, rightLeverVerticalValue);

            Destroy(gamepadSetting);
            gamepadSetting = null;
            // after complete to set the event mask, enable gamepad
            GlobalInstance.Instance.RollBackEventMask(uiCamera);
            // The delay uses Invoke by name, so EnableGamePad must keep that name.
            Invoke("EnableGamePad", 5.0f);
        }

        void EnableGamePad()
        {
            flightControl.EnableGamePad();
        }
    }
}
