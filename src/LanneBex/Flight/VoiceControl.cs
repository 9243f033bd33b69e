/*
 * Runs a voice control screen for a paired vehicle. Recognized phrases are matched against
 * per-command phrase lists, which set a command state, and Update then streams control packets
 * built from that state, the speeds and the trims while a 2-second window is open. Start finds UI
 * objects and launches three coroutines; two of them load asset bundles and each bump
 * currentLoadAssetCount, and WaitLoadScene waits for that count before it creates m_Control and
 * m_LorvovanState. StartScene, handed to the fade screen as its start callback, wires the status
 * handler, resets trims and speeds, and then either shows an unavailable popup, starts first-time
 * phrase registration or merges the saved phrases. Registration steps through the twelve commands
 * three inputs each, driven by recordStep, voiceInputCount and currentRecord, and then persists
 * the lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Lorvovan.Protocol;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using LanneBex.Common;
using LanneBex.Manager;
using LanneBex.Security;
using LanneBex.Etc;
using LanneBex.Global;
using Lorvovan.Menu;
using Light = Core.Lorvovan.Protocol.Light;

namespace LanneBex.Flight
{
    public class VoiceControl : MonoBehaviour
    {
        /// <summary>
        /// Indices into clipSfx used by PlaySfx: Clip_VoiceComplete after a recognized command,
        /// Clip_VoiceFail after a no-match or a timeout. Clip_Max equals the count of the two clips
        /// listed before it.
        /// </summary>
        enum VoiceSfx
        {
            Clip_VoiceComplete = 0,
            Clip_VoiceFail,     // 음성인식 실패 or TimeOut
            Clip_Max
        }

        /// <summary>
        /// Each member is cast to int and passed to textManager.GetString, so the member order
        /// selects the string; inserting or reordering members changes which text every label and
        /// prompt shows.
        /// </summary>
        enum VoiceText
        {
            Voice_Close = 0,    // 닫기
            Voice_AllClear,     // 전체 삭제
            Voice_Clear,        // 삭제
            Voice_Register,     // 등록
            Voice_NoMatch,      // 인식실패
            Voice_Timeout,      // 타임아웃
            Voice_Takeoff,      // 이륙
            Voice_Landing,      // 착륙
            Voice_Stop,         // 정지
            Voice_Hover,        // 고도유지
            Voice_Up,           // 올라가
            Voice_Down,         // 내려가
            Voice_Front,        // 앞으로
            Voice_Back,         // 뒤로
            Voice_Left,         // 왼쪽으로
            Voice_Right,        // 오른쪽으로
            Voice_TurnLeft,     // 좌회전
            Voice_TurnRight,    // 우회전
            Voice_UnAvailable,  // 음성인식 불가
            Voice_Registration_Begins,  // 등록을 시작합니다
            /// <summary>
            /// Format strings with one placeholder that GetCommandText fills with a command name.
            /// The Two variant is chosen when prompting for Stop or Hover, and the One variant for
            /// every other command.
            /// </summary>
            Voice_Say_Text_One,
            Voice_Say_Text_Two,
            Voice_End_Registration,    // 등록이 완료되었습니다.
            /// <summary>
            /// Retry prompts shown after a registration timeout, filled the same way; Two is used
            /// when Stop or Hover is being recorded.
            /// </summary>
            Voice_Retry_Speak_One,
            Voice_Retry_Speak_Two,
            Voice_Cancel,       // 취소
            Voice_Button_Stop, // 긴급정지
            Voice_Button_Landing, // 착륙
            VoiceText_Max
        }

        /// <summary>
        /// Length in seconds of the window that starts at checkApplyCommandTime. Inside it
        /// SetFlightData adds the commanded speed; after it only trim (flight modes) or zeros
        /// (other modes) are sent.
        /// </summary>
        private const float applyCommandTime = 2f;
        /// <summary>
        /// Minimum gap between control packets in Update. The check runs once per frame, so at 60
        /// frames per second (about 16.7 ms each) a packet goes out every third frame, roughly
        /// every 50 ms.
        /// </summary>
        private const float sendControlTime = 0.045f;
        private const float experiencePointTime = 60f;  // 경험치 적립 시간(60초)

        public GameObject m_IconVoice;
        public GameObject m_VoiceTouchArea;
        public GameObject buttonVoice;
        public GameObject buttonCheckCommand;
        public GameObject buttonSetting;
        public GameObject buttonHeadingReset;
        public GameObject settingMenu;
        public GameObject commandMenu;
        public GameObject checkcommandMenu;
        public GameObject helpTextCheckCommand;
        public UILabel checkCommandLabel;
        public UILabel noMatchLabel;
        public UILabel timeoutLabel;
        public UILabel applyCommandLabel;
        public UILabel voiceInputCountLabel;
        public UISlider m_SpeedThrottleSlider;
        public UISlider m_SpeedYawSlider;
        public UISlider m_SpeedPitchSlider;
        public UISlider m_SpeedRollSlider;
        public UISlider m_TrimThrottleSlider;
        public UISlider m_TrimYawSlider;
        public UISlider m_TrimPitchSlider;
        public UISlider m_TrimRollSlider;

        /// <summary>
        /// Indexed by VoiceSfx values through PlaySfx, so it needs at least the two clips in that
        /// order.
        /// </summary>
        public AudioClip[] clipSfx;
        /// <summary>
        /// WaitLoadScene waits for currentLoadAssetCount to reach this. LoadBundleVoiceCommand and
        /// LoadSceneBundle each add one when they end, so 2 lets loading finish once both are done,
        /// and a larger value keeps WaitLoadScene polling.
        /// </summary>
        public int maxLoadAssetCount;

        /// <summary>
        /// Instantiated from asset bundles in LoadSceneBundle and read for their QuickMenu and
        /// StatusBar components in StartScene.
        /// </summary>
        private GameObject quickMenuObject;
        private GameObject statusBarObject;
        private GameObject unAvailablePopup;
        /// <summary>
        /// Popup for first-time phrase registration. InitRegisterMenu caches its children and hides
        /// it when registration has already been finished.
        /// </summary>
        private GameObject CommandRegistPopup;
        private GameObject registButtonOk;
        private GameObject registButtonMic;
        private GameObject registButtonFinish;
        private GameObject registListenIcon;
        private GameObject registTextBox;
        /// <summary>
        /// The single loading-bar instance, or null. CreateLoadingBar and CreateLoadingBarPercent
        /// refuse to make a second one, and Escape is ignored while it exists.
        /// </summary>
        private GameObject m_LoadingBar;

        private LoadSceneManager sceneManager;
        private FadeScreen m_FadeScreen;
        private Transform trUiRoot;
        private UICamera uiCamera;
        private AudioSource sndSfx;

        private QuickMenu quickMenu;
        private StatusBar uiStatusBar;

        private StringManager textManager;
        private UILabel checkCommandTitleName;
        private UILabel registText;
        private InsertImage registInsertImage;
        

        /// <summary>
        /// Last status parsed in ApplyStatus. WaitLoadScene creates it with all modes None, and the
        /// voice checks, the back and emergency buttons and SetFlightData all read it.
        /// </summary>
        private State m_LorvovanState;
        /// <summary>
        /// Command chosen by voice or buttons; SetFlightData turns it into stick values and
        /// EnableApplyCommandText into the on-screen label.
        /// </summary>
        private FlightState m_FlightState;
        /// <summary>
        /// One packet object reused for every send. SetFlightData overwrites all four axes before
        /// each ToTransferDataBlock call, so no stale axis survives between packets.
        /// </summary>
        private Core.Lorvovan.Protocol.Control m_Control;

        private string sSprLanguage;
        
        private float checkApplyCommandTime;    // 명령이 인식되고 2초간 조종데이터 전송
        /// <summary>
        /// Time of the last control packet sent by Update, compared against sendControlTime.
        /// </summary>
        private float checkSendControlTime;
        private float checkExperiencePointTime; // 경험치 적립 체크 시간
        /// <summary>
        /// Time of the last one-second tick added to CurrentFlightTime in Update.
        /// </summary>
        private float checkFlightTime;
        private float flightDataInterval;  // 비행 데이터 체크 시간

        public int numTakeoff = 1;
        public int numLanding = 2;
        public int numStop = 3;
        public int numHover = 4;
        public int numUp = 5;
        public int numDown = 6;
        public int numFront = 7;
        public int numBack = 8;
        public int numLeft = 9;
        public int numRight = 10;
        public int numTurnLeft = 11;
        public int numTurnRight = 12;

        /// <summary>
        /// Phrase lists, one per command. Every match in the Available helpers and
        /// CheckDefaultCommand tests whether the stored phrase contains the spoken word: a stored
        /// "go forward" matches a spoken "forward", but a stored "forward" does not match a spoken
        /// "go forward".
        /// </summary>
        private List<string> wordTakeoff = new List<string>();
        private List<string> wordLanding = new List<string>();
        private List<string> wordUp = new List<string>();
        private List<string> wordDown = new List<string>();
        private List<string> wordForward = new List<string>();
        private List<string> wordBackward = new List<string>();
        private List<string> wordLeft = new List<string>();
        private List<string> wordRight = new List<string>();
        private List<string> wordTurnLeft = new List<string>();
        private List<string> wordTurnRight = new List<string>();
        private List<string> wordStop = new List<string>();
        private List<string> wordHover = new List<string>();

        /// <summary>
        /// Phrases accepted in this registration session; CheckRegistInputWord compares against
        /// them with exact equality.
        /// </summary>
        private List<string> registInputWord = new List<string>();

        /// <summary>
        /// Values 1 to 12 line up with the data rows read in ReadDefaultCommand (row i fills
        /// command i) and with the registration order, which always records currentRecord + 1.
        /// Cmd_None and Cmd_Max select no list.
        /// </summary>
        enum VoiceCommand
        {
            Cmd_None = 0,
            Cmd_Takeoff,
            Cmd_Landing,
            Cmd_Stop,
            Cmd_Hover,
            Cmd_Up,
            Cmd_Down,
            Cmd_Forward,
            Cmd_Backward,
            Cmd_Left,
            Cmd_Right,
            Cmd_TurnLeft,
            Cmd_TurnRight,
            Cmd_Max
        }

        /// <summary>
        /// Last command whose three registration inputs are complete. New phrases go to
        /// currentRecord + 1, so Cmd_None means Takeoff is being recorded and Cmd_TurnLeft means
        /// TurnRight is.
        /// </summary>
        VoiceCommand currentRecord = VoiceCommand.Cmd_None;
        /// <summary>
        /// Counts finished loading coroutines; compared with maxLoadAssetCount in WaitLoadScene.
        /// </summary>
        int currentLoadAssetCount;
        
        /// <summary>
        /// Registration step: 1 while the intro text is shown, 2 while a prompt waits for the mic
        /// button, 3 while listening, 4 after the last command, 5 after a timeout, 6 while the
        /// cancel prompt is shown. Only ButtonRegisterCancel and ButtonRegisterNext branch on it,
        /// and only on 6.
        /// </summary>
        int recordStep;
        /// <summary>
        /// Position 1 to 3 within the current command's inputs. It reaches 4 after the third input,
        /// which makes SetRegisterText advance to the next command before it is reset to 1.
        /// </summary>
        int voiceInputCount;

        /// <summary>
        /// Movement magnitudes added to the trim while a command is applied. InitSpeed starts them
        /// at 50 (yaw 52), and the SlideSetSpeed handlers replace them.
        /// </summary>
        byte speedThrottle;
        byte speedYaw;
        byte speedPitch;
        byte speedRoll;

        /// <summary>
        /// Whole-number offsets from -50 to 50 set by the SlideSetTrim handlers. In flight modes
        /// the throttle, pitch and roll trims are sent even when no command is active.
        /// </summary>
        float trimThrottle;
        float trimYaw;
        float trimPitch;
        float trimRoll;

        /// <summary>
        /// When set, the next status packet in ApplyStatus clears it and sends a drive or flight
        /// LED command that matches the reported mode.
        /// </summary>
        bool isChangeLorvovanLed;
        /// <summary>
        /// True from ButtonStartVoice until the result is handled; it blocks a second start while
        /// listening.
        /// </summary>
        bool isVoice;
        /// <summary>
        /// True while a recognition result is pending. The first VoiceResultAction call clears it,
        /// so whichever comes second, the real result or the 10 s timeout, is ignored.
        /// </summary>
        bool isWaitResult;
        /// <summary>
        /// Turns on the packet stream in Update.
        /// </summary>
        bool isSendControlData;
        /// <summary>
        /// When set, the next status packet sends the trim data instead of any pending LED change.
        /// </summary>
        bool isSendTrimData;
        bool isRecord;
        /// <summary>
        /// ApplyStatus ignores status packets while this is set. The unavailable popup sets it and
        /// DisconnectPairingAction clears it.
        /// </summary>
        bool isEnablePopup;
        /// <summary>
        /// Mirrors whether the heading reset button is shown, so ApplyStatus only toggles the
        /// button when the wanted state changes.
        /// </summary>
        bool isHeadingReset;
        /// <summary>
        /// Set at the end of StartScene; before that, Escape is swallowed without acting.
        /// </summary>
        bool isStartScene;
        /// <summary>
        /// True once the recognizer reports it is available and has been created with
        /// VoiceResultAction as its callback.
        /// </summary>
        bool isAvailable;
        /// <summary>
        /// True while the registration popup is active. Voice results then feed registration
        /// instead of vehicle control, and ApplyStatus ignores status.
        /// </summary>
        bool isRegist;

        /// <summary>
        /// Finds scene objects by name, so each named object must exist or the lookup throws. Start
        /// does not wait for the bundles: it only launches the loaders, and StartScene runs later
        /// through the fade screen.
        /// </summary>
        void Start()
        {  
            this.sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();
            trUiRoot = GameObject.Find("UI Root").transform;
            uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();
            m_FadeScreen = trUiRoot.FindChild("FadeScreen").GetComponent<FadeScreen>();
            // StartScene reads quickMenuObject and statusBarObject, so the fade screen must not
            // call it before LoadSceneBundle has instantiated both.
            m_FadeScreen.m_StartScene = this.StartScene;

            checkCommandTitleName = GameObject.Find("Command").transform.FindChild("Check Command").FindChild("Title Command").GetComponent<UILabel>();

            unAvailablePopup = GameObject.Find("UnAvailable Popup");
            // Hidden here and shown by StartScene or OnRequestPermissionsResult when the
            // recognizer is unavailable.
            unAvailablePopup.SetActive(false);

            CommandRegistPopup = GameObject.Find("CommandRegister Popup");
            InitRegisterMenu();
            

            textManager = GetComponent<StringManager>();

            // Korean systems get "Ko"; every other system language gets "En".
            sSprLanguage = (Application.systemLanguage == SystemLanguage.Korean) ? "Ko" : "En";
            
            // A value of 1 means the command-list hint is still due. ButtonCommand stores 2, so
            // once the list has been opened the hint stays hidden here and in ButtonSettingClose.
            if (SecurityPlayerPrefs.Instance.saveGame.voiceCheckCommand.Value == 1)
            {
                helpTextCheckCommand.SetActive(true);
            }

            // Stays hidden until ApplyStatus sees takeoff or flight in a non-drive mode.
            buttonHeadingReset.SetActive(false);
            if( GlobalInstance.Instance.IsLogin )
            {
                // Only logged-in sessions get network callbacks; Update likewise sends the
                // per-minute free-flight packet only when logged in.
                Network.NetworkManager.instance.SetDoneDelegate(new Network.NetworkManager.DoneDele(ReceiveDone), new Network.NetworkManager.DoneDele(ErrorDone));
            }
            // The three coroutines run side by side. The first two load bundles and each increment
            // currentLoadAssetCount, while WaitLoadScene polls that count before it creates
            // m_Control and m_LorvovanState.
            StartCoroutine(LoadBundleVoiceCommand());
            StartCoroutine(LoadSceneBundle());
            StartCoroutine(WaitLoadScene());
        }

        /// <summary>
        /// Per frame: handles Escape, streams control packets while isSendControlData is set, and
        /// counts logged-in seconds.
        /// </summary>
        void Update()
        {
            // Escape consumes the whole frame: the return below skips sending and the time tick
            // even when the back action is refused.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (isStartScene)
                {
                    // Back is refused while the quick menu or its submenu is open, or while the
                    // loading bar exists.
                    if (quickMenu != null && !quickMenu.IsSubMenuShow() && !quickMenu.IsShow() && m_LoadingBar == null)
                    {
                        // Allowed when nothing is paired, or when paired but not in the Flight
                        // state; ButtonBackAction checks Flight again itself.
                        if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None || m_LorvovanState.modeFlight != ModeFlight.Flight)
                        {
                            ButtonBackAction();
                        }
                    }
                }
                return;
            }

            // SetFlightData rebuilds m_Control from the current state before each send. A stream
            // started by a move therefore keeps sending trim-only or zero packets after the 2 s
            // window, until Landing or Stop turns it off.
            if (isSendControlData)
            {
                if( Time.time - checkSendControlTime >= sendControlTime )
                {
                    SetFlightData();
                    PairingManager.instance.SendData(m_Control.ToTransferDataBlock());
                    checkSendControlTime = Time.time;
                }
            }

            
            // Adds one second to CurrentFlightTime for each elapsed second. Because
            // checkFlightTime is reset to the current time, a frame gap of several seconds still
            // adds only one.
            if(GlobalInstance.Instance.IsLogin)
            {
                if( Time.time - checkFlightTime >= 1f)
                {
                    checkFlightTime = Time.time;                    
                    GlobalInstance.Instance.CurrentFlightTime++;
                    if(GlobalInstance.Instance.CurrentFlightTime >= 60)
                    {
                        GlobalInstance.Instance.CurrentFlightTime -= 60;
                        // Example: 59 plus one tick gives 60, which is cut back to 0 as one
                        // PCS_FREE_FLIGHT packet is sent; ReceiveDone credits drive or flight time
                        // when it sees an OK reply of that type.
                        Network.NetworkManager.instance.KeepConnect(new object[] { Network.DorreniaPacket.CS_Packet.PCS_FREE_FLIGHT, (byte)0 });
                    }
                }
                
            }
        }

        /// <summary>
        /// Routes a phrase array to the add helper for cmd; Cmd_None, Cmd_Max and any other value
        /// add nothing. ReadDefaultCommand uses it for table rows, and VoiceResultAction uses it
        /// for newly registered phrases, where every entry of the recognizer's array is added.
        /// </summary>
        void AddDefaultCommand(string[] sCommand, VoiceCommand cmd)
        {
            if (cmd == VoiceCommand.Cmd_Takeoff) AddWordTakeoff(sCommand);
            else if (cmd == VoiceCommand.Cmd_Landing) AddWordLanding(sCommand);
            else if (cmd == VoiceCommand.Cmd_Stop) AddWordStop(sCommand);
            else if (cmd == VoiceCommand.Cmd_Hover) AddWordHover(sCommand);
            else if (cmd == VoiceCommand.Cmd_Up) AddWordUp(sCommand);
            else if (cmd == VoiceCommand.Cmd_Down) AddWordDown(sCommand);
            else if (cmd == VoiceCommand.Cmd_Forward) AddWordForward(sCommand);
            else if (cmd == VoiceCommand.Cmd_Backward) AddWordBackward(sCommand);
            else if (cmd == VoiceCommand.Cmd_Left) AddWordLeft(sCommand);
            else if (cmd == VoiceCommand.Cmd_Right) AddWordRight(sCommand);
            else if (cmd == VoiceCommand.Cmd_TurnLeft) AddwordTurnLeft(sCommand);
            else if (cmd == VoiceCommand.Cmd_TurnRight) AddwordTurnRight(sCommand);
        }

        /// <summary>
        /// Merges the phrases saved by SaveRegisterCommand into the current lists through the
        /// de-duplicating add helpers, so entries already present, such as defaults from the
        /// command table, are not added twice.
        /// </summary>
        void AddSaveCommand()
        {
            AddWordTakeoff(SecurityPlayerPrefs.Instance.saveVoiceControl.wordTakeoff.ToArray());
            AddWordLanding(SecurityPlayerPrefs.Instance.saveVoiceControl.wordLanding.ToArray());
            AddWordStop(SecurityPlayerPrefs.Instance.saveVoiceControl.wordStop.ToArray());
            AddWordHover(SecurityPlayerPrefs.Instance.saveVoiceControl.wordHover.ToArray());
            AddWordUp(SecurityPlayerPrefs.Instance.saveVoiceControl.wordUp.ToArray());
            AddWordDown(SecurityPlayerPrefs.Instance.saveVoiceControl.wordDown.ToArray());
            AddWordForward(SecurityPlayerPrefs.Instance.saveVoiceControl.wordForward.ToArray());
            AddWordBackward(SecurityPlayerPrefs.Instance.saveVoiceControl.wordBackward.ToArray());
            AddWordLeft(SecurityPlayerPrefs.Instance.saveVoiceControl.wordLeft.ToArray());
            AddWordRight(SecurityPlayerPrefs.Instance.saveVoiceControl.wordRight.ToArray());
            AddwordTurnLeft(SecurityPlayerPrefs.Instance.saveVoiceControl.wordTurnLeft.ToArray());
            AddwordTurnRight(SecurityPlayerPrefs.Instance.saveVoiceControl.wordTurnRight.ToArray());
        }

        /// <summary>
        /// Appends each word not yet in wordBackward and keeps first-seen order. Words added
        /// earlier in the same call count as present: {"a","b"} plus {"b","c","c"} gives
        /// {"a","b","c"}.
        /// </summary>
        void AddWordBackward(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                // Reset for every input word, so one duplicate does not block the words after it.
                bAdd = true;
                for (j = 0; j < wordBackward.Count; j++)
                {
                    // Exact, case-sensitive comparison: "Back" and "back" are kept as two entries.
                    if (wordBackward[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordBackward.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append as AddWordBackward, into wordDown.
        /// </summary>
        void AddWordDown(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordDown.Count; j++)
                {
                    if (wordDown[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordDown.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordForward.
        /// </summary>
        void AddWordForward(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordForward.Count; j++)
                {
                    if (wordForward[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordForward.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordHover.
        /// </summary>
        void AddWordHover(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordHover.Count; j++)
                {
                    if (wordHover[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordHover.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordLanding.
        /// </summary>
        void AddWordLanding(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordLanding.Count; j++)
                {
                    if (wordLanding[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordLanding.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordLeft.
        /// </summary>
        void AddWordLeft(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordLeft.Count; j++)
                {
                    if (wordLeft[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordLeft.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordTurnLeft.
        /// </summary>
        void AddwordTurnLeft(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordTurnLeft.Count; j++)
                {
                    if (wordTurnLeft[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordTurnLeft.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordRight.
        /// </summary>
        void AddWordRight(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordRight.Count; j++)
                {
                    if (wordRight[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordRight.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordTurnRight.
        /// </summary>
        void AddwordTurnRight(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordTurnRight.Count; j++)
                {
                    if (wordTurnRight[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordTurnRight.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordStop.
        /// </summary>
        void AddWordStop(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordStop.Count; j++)
                {
                    if (wordStop[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordStop.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordTakeoff.
        /// </summary>
        void AddWordTakeoff(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordTakeoff.Count; j++)
                {
                    if (wordTakeoff[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordTakeoff.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Same de-duplicating append, into wordUp.
        /// </summary>
        void AddWordUp(string[] word)
        {
            int i = 0, j = 0;
            bool bAdd = false;
            for (i = 0; i < word.Length; i++)
            {
                bAdd = true;
                for (j = 0; j < wordUp.Count; j++)
                {
                    if (wordUp[j].Equals(word[i]))
                    {
                        bAdd = false;
                        break;
                    }
                }
                if (bAdd)
                {
                    wordUp.Add(word[i]);
                }
            }
        }

        /// <summary>
        /// Status packet handler, registered as PairingManager's sceneReceiveData in StartScene. It
        /// keeps the heading reset button and the touch layers in step with the vehicle's reported
        /// mode, stores the state for the rest of the class, and then sends at most one pending
        /// trim or LED packet.
        /// </summary>
        void ApplyStatus(byte[] data)
        {
            // Status is dropped during a popup or registration, and before StartScene has set
            // quickMenu.
            if (isEnablePopup || isRegist) return;
            if (quickMenu == null) return;

            // GetStateData gives null for packets that are not state packets; those leave
            // everything unchanged.
            State state = GetStateData(data);
            if (state != null)
            {
                // Lorvovan Mode가 Drive일 경우 Heading Reset 제외
                if (state.modeLorvovan == ModeLorvovan.Drive || state.modeLorvovan == ModeLorvovan.DriveFPV)
                {
                    // Drive modes never show the heading reset button.
                    if (isHeadingReset)
                    {
                        isHeadingReset = false;
                        buttonHeadingReset.SetActive(false);
                    }
                }
                else
                {
                    // In non-drive modes, takeoff and flight show the reset button and every other
                    // flight state hides it.
                    if (state.modeFlight == ModeFlight.TakeOff || state.modeFlight == ModeFlight.Flight)
                    {
                        if (!isHeadingReset)
                        {
                            // 오토모드가 아닌 경우에만 Heading Reset 보임
                            if (GlobalInstance.Instance.droneSetting.flightMode != 1)
                            {
                                isHeadingReset = true;
                                buttonHeadingReset.SetActive(true);
                            }
                        }

                        // Layers switch only when the flight mode differs from the state stored by
                        // the previous packet, so repeated packets do not reset the event mask
                        // each time.
                        if (state.modeFlight != m_LorvovanState.modeFlight)
                        {
                            m_VoiceTouchArea.layer = LayerMask.NameToLayer("Flight");
                            buttonCheckCommand.layer = LayerMask.NameToLayer("Flight");

                            // With a command menu open, the mask is rolled back, set to the Flight
                            // layer, and SubMenu1 is applied again, so the open menu stays usable
                            // after the switch.
                            if (commandMenu.activeSelf || checkcommandMenu.activeSelf)
                            {
                                GlobalInstance.Instance.RollBackEventMask(uiCamera);
                                // The mask holds one bit per layer, so 1 << layer keeps only that
                                // layer; a layer index of 8, for example, gives the mask 256.
                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
                                GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");
                            }
                            else
                            {
                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
                            }
                        }
                    }
                    else
                    {
                        if (isHeadingReset)
                        {
                            isHeadingReset = false;
                            buttonHeadingReset.SetActive(false);
                        }

                        // Leaving takeoff or flight returns the touch area, the command button and
                        // the camera mask to the Default layer.
                        if (state.modeFlight != m_LorvovanState.modeFlight)
                        {
                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                            m_VoiceTouchArea.layer = LayerMask.NameToLayer("Default");
                            buttonCheckCommand.layer = LayerMask.NameToLayer("Default");
                        }
                    }
                }

                // Stored before the sends below so that the next packet is compared against this
                // one.
                m_LorvovanState = state;

                // Trim wins when both are pending; the LED change then waits for the next status
                // packet.
                if (isSendTrimData)
                {
                    isSendTrimData = false;
                    PairingManager.instance.SendTrimData();
                }
                else if (isChangeLorvovanLed)
                {
                    isChangeLorvovanLed = false;
                    if (state.modeLorvovan == ModeLorvovan.Drive || state.modeLorvovan == ModeLorvovan.DriveFPV)
                    {
                        PairingManager.instance.SendDriveLed();
                    }
                    else
                    {
                        PairingManager.instance.SendFlightLed();
                    }
                }
            }
        }

        /// <summary>
        /// True when any backward phrase contains sWord; CheckDriveVoice and CheckFlightVoice call
        /// it for each recognized word.
        /// </summary>
        bool BackwardAvailable(string sWord)
        {
            for (int i = 0; i < wordBackward.Count; i++)
            {
                if (wordBackward[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Leaves for SpecialMenu unless flying. The recognizer is stopped first when one was
        /// created, and the event mask is cleared so the next scene starts without this scene's
        /// mask changes.
        /// </summary>
        void ButtonBackAction()
        {
            if (m_LorvovanState.modeFlight == ModeFlight.Flight)
            {
                return;
            }

            if (isAvailable)
            {
                NativeMainBridge.Instance.StopVoice(true);
            }
            GlobalInstance.Instance.ClearEventMask();
            sceneManager.MoveScene("SpecialMenu");
        }

        /// <summary>
        /// cmdNum comes from the menu buttons and must be 1 to 12; other values leave the phrase
        /// label unchanged and give an empty title from GetCommandText.
        /// </summary>
        public void ButtonCheckCommand(int cmdNum)
        {
            commandMenu.SetActive(false);
            checkcommandMenu.SetActive(true);
            SetDisplayCommands((VoiceCommand)cmdNum);
            checkCommandTitleName.text = GetCommandText((VoiceCommand)cmdNum);
        }

        public void ButtonCheckCommandClose()
        {
            checkcommandMenu.SetActive(false);
            commandMenu.SetActive(true);
        }

        /// <summary>
        /// Opens the command list and stores 2 in voiceCheckCommand, so the hint that Start shows
        /// at 1 stays hidden from now on.
        /// </summary>
        public void ButtonCommand()
        {
            helpTextCheckCommand.SetActive(false);
            buttonSetting.SetActive(false);
            buttonCheckCommand.SetActive(false);
            commandMenu.SetActive(true);

            SecurityPlayerPrefs.Instance.saveGame.voiceCheckCommand.Value = 2;

            GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");
        }

        /// <summary>
        /// Reverses ButtonCommand: hides the list, shows the button again and rolls back the
        /// SubMenu1 mask.
        /// </summary>
        public void ButtonCommandClose()
        {
            commandMenu.SetActive(false);
            buttonCheckCommand.SetActive(true);
            GlobalInstance.Instance.RollBackEventMask(uiCamera);
        }

        /// <summary>
        /// Acts only in the Flight state. isSendControlData is left as it is, and since
        /// SetFlightData has no Flight_Stop case, any further packets in flight modes carry only
        /// the trim.
        /// </summary>
        public void ButtonEmergency()
        {
            if (m_LorvovanState.modeFlight == ModeFlight.Flight)
            {
                SendFlightStopCommand();
                m_FlightState = FlightState.Flight_Stop;
                NativeMainBridge.Instance.StopRepeatVoice();
            }
        }

        /// <summary>
        /// Sets hover without sending an event. SetFlightData has no Flight_Hover case, so the
        /// stream then carries no movement.
        /// </summary>
        public void ButtonHovering()
        {
            m_FlightState = FlightState.Flight_Hover;
        }

        /// <summary>
        /// Sends the landing event only in the Flight state and stops repeated voice output, like
        /// ButtonEmergency.
        /// </summary>
        public void ButtonLanding()
        {
            if (m_LorvovanState.modeFlight == ModeFlight.Flight)
            {
                SendLandingCommand();
                m_FlightState = FlightState.Flight_Landing;
                NativeMainBridge.Instance.StopRepeatVoice();
            }
        }

        /// <summary>
        /// Closing the unavailable popup leaves the scene for SpecialMenu.
        /// </summary>
        public void ButtonUnAvailableClose()
        {
            GlobalInstance.Instance.ClearEventMask();
            sceneManager.MoveScene("SpecialMenu");
        }

        /// <summary>
        /// Toggles the cancel prompt. Outside step 6 it shows the cancel text with the OK button;
        /// at step 6 it resumes. While currentRecord is still Cmd_None the intro text returns at
        /// step 1, and OK then shows the Takeoff prompt again with the current input count.
        /// </summary>
        public void ButtonRegisterCancel()
        {
            Debug.Log("1.ButtonRegisterCancel : " + recordStep);
            if (recordStep == 6)
            {
                if (currentRecord == VoiceCommand.Cmd_None)
                {
                    recordStep = 1;
                    registText.text = textManager.GetString((int)VoiceText.Voice_Registration_Begins);
                }
                else
                {
                    recordStep = 2;
                    // SetRegisterText prompts for currentRecord + 1, which is already the
                    // command in progress, so this re-shows its prompt.
                    SetRegisterText();
                    // The OK button would now confirm a cancel, so it is swapped back for the mic.
                    registButtonOk.SetActive(false);
                    registButtonMic.SetActive(true);
                }
            }
            else
            {
                recordStep = 6;
                registText.text = textManager.GetString((int)VoiceText.Voice_Cancel);
                registButtonOk.SetActive(true);
                registButtonMic.SetActive(false);
            }
        }

        /// <summary>
        /// Finishes registration: the popup closes, and the back button returns to Default. It then
        /// stores 9 as the done marker that InitRegisterMenu and StartScene check, and
        /// SaveRegisterCommand persists the lists before the mask is rolled back.
        /// </summary>
        public void ButtonRegisterFinish()
        {
            isRegist = false;
            CommandRegistPopup.SetActive(false);
            buttonVoice.SetActive(true);
            uiStatusBar.buttonBack.layer  = LayerMask.NameToLayer("Default");

            // Any other value makes the next StartScene begin registration again.
            SecurityPlayerPrefs.Instance.saveVoiceControl.voiceRegist.Value = 9;
            SaveRegisterCommand();
            GlobalInstance.Instance.RollBackEventMask(uiCamera);
        }

        /// <summary>
        /// OK button handler. At step 6 it confirms the cancel: the popup closes without saving and
        /// without storing 9, so registration begins again on the next StartScene, while phrases
        /// already added stay in memory for this session. Otherwise it starts the Takeoff prompt at
        /// step 2.
        /// </summary>
        public void ButtonRegisterNext()
        {
            if (recordStep == 6)
            {
                isRegist = false;
                CommandRegistPopup.SetActive(false);
                buttonVoice.SetActive(true);
                uiStatusBar.buttonBack.layer = LayerMask.NameToLayer("Default");
                GlobalInstance.Instance.RollBackEventMask(uiCamera);
            }
            else
            {
                recordStep = 2;
                registInsertImage.EnableImage();
                // Position 1 is Cmd_Takeoff's value, matching SetRegisterText, which passes
                // currentRecord + 1.
                registInsertImage.SetPosition(1);
                registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(VoiceCommand.Cmd_Takeoff));
                registButtonMic.SetActive(true);
                registButtonOk.SetActive(false);
                // On a fresh start voiceInputCount is 1, so the label reads "1  /  3".
                voiceInputCountLabel.text = voiceInputCount + "  /  3";
            }
        }

        /// <summary>
        /// Sends one packet that carries both a violet LED event and the ResetHeading command.
        /// </summary>
        public void ButtonResetHeading()
        {
            LedEventCommand ledCmd = new LedEventCommand();
            ledCmd.ledEvent.ledEvent = Light.Mode.ArmFlickerDouble;
            ledCmd.ledEvent.color = Light.Colors.Violet;
            ledCmd.ledEvent.interval = 200;
            ledCmd.ledEvent.repeat = 2;
            ledCmd.command.commandType = CommandType.ResetHeading;
            ledCmd.command.option = 0;
            PairingManager.instance.SendData(ledCmd.ToTransferDataBlock());
        }

        /// <summary>
        /// Starts one listen with a 10 s fallback. In registration it switches the popup to its
        /// listening look at step 3. Otherwise it needs pairing, hides the voice button and applies
        /// the Popup mask, which EnableTextSpeak rolls back after the result.
        /// </summary>
        public void ButtonStartVoice()
        {
            // isVoice blocks a second start while listening; isAvailable stays false when the
            // recognizer could not be created.
            if (isVoice || !isAvailable)
            {
                return;
            }

            isVoice = true;
            isWaitResult = true;
            // StopVoice delivers a TIME_OUT result if none arrives within 10 s; VoiceResultAction
            // cancels this Invoke when a real result comes first.
            Invoke("StopVoice", 10f);
            if (isRegist)
            {
                recordStep = 3;
                registInsertImage.DisableImage();
                registListenIcon.SetActive(true);
                registText.enabled = false;
                registButtonMic.SetActive(false);
                registTextBox.SetActive(false);
                NativeMainBridge.Instance.StartVoice();
            }
            else
            {
                if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
                {
                    return;
                }
                NativeMainBridge.Instance.StartVoice();

                buttonVoice.SetActive(false);
                m_IconVoice.SetActive(true);
                noMatchLabel.gameObject.SetActive(false);
                timeoutLabel.gameObject.SetActive(false);

                GlobalInstance.Instance.ChangeEventMask(uiCamera, "Popup");
            }
            
        }

        /// <summary>
        /// Opens the settings menu and hides the buttons that overlap it; ButtonSettingClose
        /// reverses each step.
        /// </summary>
        public void ButtonSetting()
        {
            buttonSetting.SetActive(false);
            buttonCheckCommand.SetActive(false);
            helpTextCheckCommand.SetActive(false);
            settingMenu.SetActive(true);

            GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");
        }

        public void ButtonSettingClose()
        {
            settingMenu.SetActive(false);
            buttonCheckCommand.SetActive(true);
            // Shows the hint again only while voiceCheckCommand is still 1.
            if (SecurityPlayerPrefs.Instance.saveGame.voiceCheckCommand.Value == 1)
            {
                helpTextCheckCommand.SetActive(true);
            }

            GlobalInstance.Instance.RollBackEventMask(uiCamera);
        }

        /// <summary>
        /// Applies the SubMenu1 mask for a submenu opened elsewhere; ButtonSubMenuClose rolls it
        /// back.
        /// </summary>
        public void ButtonSubMenu()
        {
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");
        }

        public void ButtonSubMenuClose()
        {
            GlobalInstance.Instance.RollBackEventMask(uiCamera);
        }

        /// <summary>
        /// True when the spoken word is a substring of any phrase in the list for cmd; Cmd_None,
        /// Cmd_Max and other values return false. Registration calls it for all twelve commands to
        /// refuse a word that would already trigger some command.
        /// </summary>
        bool CheckDefaultCommand(string word, VoiceCommand cmd)
        {
            bool bResult = false;
            int i = 0;
            if (cmd == VoiceCommand.Cmd_Takeoff)
            {
                for (i = 0; i < wordTakeoff.Count; i++)
                {
                    if (wordTakeoff[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_Landing)
            {
                for (i = 0; i < wordLanding.Count; i++)
                {
                    if (wordLanding[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_Forward)
            {
                for (i = 0; i < wordForward.Count; i++)
                {
                    if (wordForward[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_Backward)
            {
                for (i = 0; i < wordBackward.Count; i++)
                {
                    if (wordBackward[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_Left)
            {
                for (i = 0; i < wordLeft.Count; i++)
                {
                    if (wordLeft[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_Right)
            {
                for (i = 0; i < wordRight.Count; i++)
                {
                    if (wordRight[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_Up)
            {
                for (i = 0; i < wordUp.Count; i++)
                {
                    if (wordUp[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_Down)
            {
                for (i = 0; i < wordDown.Count; i++)
                {
                    if (wordDown[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_Stop)
            {
                for (i = 0; i < wordStop.Count; i++)
                {
                    if (wordStop[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_Hover)
            {
                for (i = 0; i < wordHover.Count; i++)
                {
                    if (wordHover[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_TurnLeft)
            {
                for (i = 0; i < wordTurnLeft.Count; i++)
                {
                    if (wordTurnLeft[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            else if (cmd == VoiceCommand.Cmd_TurnRight)
            {
                for (i = 0; i < wordTurnRight.Count; i++)
                {
                    if (wordTurnRight[i].Contains(word))
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Drive-mode matcher. Words are tried in array order, and each word is checked against
        /// forward, backward, stop, left turn and right turn in that order; the first hit decides.
        /// Drive mode has no up, down, side, takeoff or landing commands. Moves start the packet
        /// stream here, and VoiceResultAction then opens the 2 s window.
        /// </summary>
        bool CheckDriveVoice(string[] sWord)
        {
            for (int i = 0; i < sWord.Length; i++)
            {
                if (ForwardAvailable(sWord[i]))
                {
                    // SetFlightData's drive branch turns Go and Back into throttle and the two
                    // turns into roll.
                    m_FlightState = FlightState.Flight_Go;
                    isSendControlData = true;
                    checkExperiencePointTime = Time.time;
                    return true;

                }
                else if (BackwardAvailable(sWord[i]))
                {
                    m_FlightState = FlightState.Flight_Back;
                    isSendControlData = true;
                    checkExperiencePointTime = Time.time;
                    return true;

                }
                else if (StopAvailable(sWord[i]))
                {
                    // In drive mode, Stop sends one all-zero control packet and halts the
                    // control stream. No stop event is sent.
                    m_FlightState = FlightState.Flight_Stop;
                    SetFlightData();
                    PairingManager.instance.SendData(m_Control.ToTransferDataBlock());
                    isSendControlData = false;
                    return true;
                }
                else if (LeftYawAvailable(sWord[i]))
                {
                    m_FlightState = FlightState.Flight_LeftYaw;
                    isSendControlData = true;
                    checkExperiencePointTime = Time.time;
                    return true;

                }
                else if (RightYawAvailable(sWord[i]))
                {
                    m_FlightState = FlightState.Flight_RightYaw;
                    isSendControlData = true;
                    checkExperiencePointTime = Time.time;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Flight-mode matcher. In Flight, each word is checked against eleven commands in a fixed
        /// order, forward first and the turns last, and the first hit decides. In Ready only
        /// takeoff is accepted. Any other flight state matches nothing, so the phrase is reported
        /// as no match.
        /// </summary>
        bool CheckFlightVoice(string[] sWord)
        {
            if (m_LorvovanState.modeFlight == ModeFlight.Flight)
            {
                for (int i = 0; i < sWord.Length; i++)
                {
                    // Order matters when a word sits in several lists: a word contained in both a
                    // forward and a landing phrase selects forward.
                    if (ForwardAvailable(sWord[i]))
                    {
                        m_FlightState = FlightState.Flight_Go;
                        return true;

                    }
                    else if (BackwardAvailable(sWord[i]))
                    {
                        m_FlightState = FlightState.Flight_Back;
                        return true;
                    }
                    else if (LeftAvailable(sWord[i]))
                    {
                        m_FlightState = FlightState.Flight_Left;
                        return true;
                    }
                    else if (RightAvailable(sWord[i]))
                    {
                        m_FlightState = FlightState.Flight_Right;
                        return true;
                    }
                    else if (UpAvailable(sWord[i]))
                    {
                        m_FlightState = FlightState.Flight_Up;
                        return true;
                    }
                    else if (DownAvailable(sWord[i]))
                    {
                        m_FlightState = FlightState.Flight_Down;
                        return true;
                    }
                    else if (LandingAvailable(sWord[i]))
                    {
                        // The landing event is sent once; saying landing again while already
                        // landing sends nothing but still counts as recognized.
                        if (m_LorvovanState.modeFlight == ModeFlight.Flight)
                        {
                            if (m_FlightState != FlightState.Flight_Landing)
                            {
                                SendLandingCommand();
                                m_FlightState = FlightState.Flight_Landing;
                            }
                        }
                        return true;
                    }
                    else if (HoverAvailable(sWord[i]))
                    {
                        m_FlightState = FlightState.Flight_Hover;
                        return true;
                    }
                    else if (StopAvailable(sWord[i]))
                    {
                        // Sends the force-stop event; VoiceResultAction then turns the stream off
                        // because the state is Flight_Stop.
                        SendFlightStopCommand();
                        m_FlightState = FlightState.Flight_Stop;
                        return true;
                    }
                    else if (LeftYawAvailable(sWord[i]))    // 반시계 회전
                    {
                        m_FlightState = FlightState.Flight_LeftYaw;
                        return true;
                    }
                    else if (RightYawAvailable(sWord[i]))   // 시계 회전
                    {
                        m_FlightState = FlightState.Flight_RightYaw;
                        return true;
                    }
                }
            }
            else if (m_LorvovanState.modeFlight == ModeFlight.Ready)
            {
                // Before takeoff only the takeoff phrases are checked, and every other word falls
                // through to false.
                for (int i = 0; i < sWord.Length; i++)
                {
                    if (TakeoffAvailable(sWord[i]))
                    {
                        if (m_LorvovanState.modeFlight == ModeFlight.Ready)
                        {
                            // Repeating takeoff while already in Flight_Takeoff sends nothing new.
                            if (m_FlightState != FlightState.Flight_Takeoff)
                            {
                                SendTakeoffCommand();
                                m_FlightState = FlightState.Flight_Takeoff;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match against this session's registered phrases, unlike the
        /// substring tests used for commands.
        /// </summary>
        bool CheckRegistInputWord(string inputWord)
        {
            bool bResult = false;
            for (int i = 0; i < registInputWord.Count; i++)
            {
                if (inputWord.Equals(registInputWord[i]))
                {
                    bResult = true;
                    break;
                }
            }
            return bResult;
        }

        /// <summary>
        /// After pairing completes, it removes the loading bar, resets the stored vehicle mode to
        /// None until the next status packet replaces the state, resets the quick menu's mode and
        /// shows the voice button again.
        /// </summary>
        void CompletePairingAction()
        {
            Debug.Log("1.CompletePairingAction");
            DestroyLoadingBar();

            m_LorvovanState.modeLorvovan = ModeLorvovan.None;
            quickMenu.ResetLorvovanMode();

            buttonVoice.SetActive(true);
        }

        /// <summary>
        /// Receives a numeric string, where 1 means granted; Convert.ToInt32 throws on text that is
        /// not a number. When permission is granted and the recognizer is usable, it follows the
        /// same path as StartScene: first-time registration when voiceRegist is not 9, otherwise
        /// the saved phrases are merged.
        /// </summary>
        void OnRequestPermissionsResult(string sResult)
        {
            int result = System.Convert.ToInt32(sResult);
            if (result != 1)
            {
                isAvailable = false;
                isEnablePopup = true;
                // Denied: the registration popup is hidden, the unavailable popup is shown, and
                // isEnablePopup stops ApplyStatus from changing layers under it.
                CommandRegistPopup.SetActive(false);
                unAvailablePopup.SetActive(true);
                GlobalInstance.Instance.ChangeEventMask(uiCamera, "Popup");
            }
            else
            {
                if (!NativeMainBridge.Instance.IsVoiceAvailable())
                {
                    isAvailable = false;
                    isEnablePopup = true;
                    CommandRegistPopup.SetActive(false);
                    unAvailablePopup.SetActive(true);
                    GlobalInstance.Instance.ChangeEventMask(uiCamera, "Popup");
                }
                else
                {
                    isAvailable = true;
                    NativeMainBridge.Instance.CreateVoice(VoiceResultAction);
                    if (SecurityPlayerPrefs.Instance.saveVoiceControl.voiceRegist.Value != 9)
                    {
                        // 음성 명령어 등록이 처음이면 등록 팝업 호출
                        GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");
                        buttonVoice.SetActive(false);

                        registButtonOk.SetActive(true);
                        registText.enabled = true;
                        isRegist = true;
                        recordStep = 1;
                        voiceInputCount = 1;
                        currentRecord = VoiceCommand.Cmd_None;
                        registText.text = textManager.GetString((int)VoiceText.Voice_Registration_Begins);
                        // The back button moves to the SubMenu1 layer to match the SubMenu1 mask
                        // applied above, so it keeps receiving taps during registration.
                        uiStatusBar.buttonBack.layer = LayerMask.NameToLayer("SubMenu1");
                    }
                    else
                    {
                        AddSaveCommand();
                    }
                }
            }
        }

        /// <summary>
        /// Pairing failure: closes the loading bar and shows a popup.
        /// </summary>
        void PairingFailAction()
        {
            DestroyLoadingBar();
            PopupManager.instance.CreatePopup(PopupMessage.Pairing_Fail, uiCamera, trUiRoot, null, null, null);
        }

        /// <summary>
        /// Creates the loading bar only if none exists, so the Loading mask change happens once per
        /// bar and DestroyLoadingBar's single rollback matches it.
        /// </summary>
        public void CreateLoadingBar()
        {
            if (m_LoadingBar != null)
            {
                return;
            }
            m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");
            m_LoadingBar.transform.parent = transform;
            m_LoadingBar.transform.localScale = new Vector3(1f, 1f, 1f);
            m_LoadingBar.transform.localPosition = new Vector3(0f, 0f, -700);
        }

        /// <summary>
        /// Same as CreateLoadingBar with the percent prefab; both share m_LoadingBar, so only one
        /// of the two can exist at a time.
        /// </summary>
        private void CreateLoadingBarPercent()
        {
            if (m_LoadingBar != null)
            {
                return;
            }
            m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar_Percent")) as GameObject;
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");
            m_LoadingBar.transform.parent = transform;
            m_LoadingBar.transform.localScale = new Vector3(1f, 1f, 1f);
            m_LoadingBar.transform.localPosition = new Vector3(0f, 0f, -700);
        }

        /// <summary>
        /// Rolls back the mask only when a bar existed, so extra calls from ReceiveDone or the
        /// failure handlers do not undo an unrelated change.
        /// </summary>
        private void DestroyLoadingBar()
        {
            if (m_LoadingBar != null)
            {
                Destroy(m_LoadingBar);
                m_LoadingBar = null;
                GlobalInstance.Instance.RollBackEventMask(uiCamera);
            }
        }

        /// <summary>
        /// Invoked one second after EnableApplyCommandText.
        /// </summary>
        void DisableApplyCommandLabel()
        {
            applyCommandLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Closes settings by setting the mask straight to Default instead of rolling it back.
        /// </summary>
        public void DisableSetting()
        {
            Debug.Log("1.DisableSetting");
            settingMenu.SetActive(false);
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        /// <summary>
        /// Status bar callback on disconnect: resets the command state, hides heading reset and
        /// lets ApplyStatus process packets again.
        /// </summary>
        void DisconnectPairingAction()
        {
            m_FlightState = FlightState.Flight_Ready;
            isEnablePopup = false;
            isHeadingReset = false;
            buttonHeadingReset.SetActive(false);
        }

        /// <summary>
        /// True when any down phrase contains sWord.
        /// </summary>
        bool DownAvailable(string sWord)
        {
            for (int i = 0; i < wordDown.Count; i++)
            {
                if (wordDown[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the localized name of m_FlightState for one second; Ready and any other state
        /// without a case keep the previous text.
        /// </summary>
        void EnableApplyCommandText()
        {
            applyCommandLabel.gameObject.SetActive(true);
            switch (m_FlightState)
            {
                case FlightState.Flight_Takeoff:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Takeoff);
                    break;
                case FlightState.Flight_Landing:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Landing);
                    break;
                case FlightState.Flight_Stop:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Stop);
                    break;
                case FlightState.Flight_Hover:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Hover);
                    break;
                case FlightState.Flight_Up:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Up);
                    break;
                case FlightState.Flight_Down:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Down);
                    break;
                case FlightState.Flight_Go:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Front);
                    break;
                case FlightState.Flight_Back:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Back);
                    break;
                case FlightState.Flight_Left:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Left);
                    break;
                case FlightState.Flight_Right:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_Right);
                    break;
                case FlightState.Flight_LeftYaw:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_TurnLeft);
                    break;
                case FlightState.Flight_RightYaw:
                    applyCommandLabel.text = textManager.GetString((int)VoiceText.Voice_TurnRight);
                    break;
                default:
                    break;
            }
            Invoke("DisableApplyCommandLabel", 1f);
        }

        /// <summary>
        /// Ends a non-registration listen: hides the listening icon, restores the voice button,
        /// allows the next start and rolls back the Popup mask from ButtonStartVoice.
        /// </summary>
        void EnableTextSpeak()
        {
            m_IconVoice.SetActive(false);
            buttonVoice.SetActive(true);
            isVoice = false;

            GlobalInstance.Instance.RollBackEventMask(uiCamera);
        }

        /// <summary>
        /// Network error callback: logs out and resets the login data, which also stops Update's
        /// flight-time counting.
        /// </summary>
        void ErrorDone()
        {
            GlobalInstance.Instance.IsLogin = false;
            GlobalInstance.Instance.m_Login.Init();
            PopupManager.instance.CreatePopup(PopupMessage.ServerDisconnected, uiCamera, trUiRoot, null, null, null);
        }

        /// <summary>
        /// True when any forward phrase contains sWord; both matchers test it first.
        /// </summary>
        bool ForwardAvailable(string sWord)
        {
            for (int i = 0; i < wordForward.Count; i++)
            {
                if (wordForward[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lays out phrases two per line. Index 0 and every even index are followed by ",  " unless
        /// they are last, and odd indexes by a newline. Example: {a,b,c,d,e} gives "a,  b\nc,
        /// d\ne"; {a,b} gives "a,  b\n" with a trailing newline; an empty list gives an empty
        /// string.
        /// </summary>
        string GetCheckCommandLabel(List<string> commandList)
        {
            StringBuilder sbResult = new StringBuilder();
            for (int i = 0; i < commandList.Count; i++)
            {
                sbResult.Append(commandList[i]);
                if (i == 0)
                {
                    if (i != commandList.Count - 1)
                    {
                        sbResult.Append(",  ");
                    }
                }
                else
                {
                    if (i % 2 == 0)
                    {
                        if (i != commandList.Count - 1)
                        {
                            sbResult.Append(",  ");
                        }
                    }
                    else
                    {
                        sbResult.Append("\n");
                    }
                }
            }
            return sbResult.ToString();
        }

        /// <summary>
        /// Localized name of a command for labels and prompts; Cmd_None, Cmd_Max and any other
        /// value give string.Empty.
        /// </summary>
        string GetCommandText(VoiceCommand cmd)
        {
            string sResult = string.Empty;

            if (cmd == VoiceCommand.Cmd_Takeoff)
                sResult = textManager.GetString((int)VoiceText.Voice_Takeoff);
            else if (cmd == VoiceCommand.Cmd_Landing)
                sResult = textManager.GetString((int)VoiceText.Voice_Landing);
            else if (cmd == VoiceCommand.Cmd_Stop)
                sResult = textManager.GetString((int)VoiceText.Voice_Stop);
            else if (cmd == VoiceCommand.Cmd_Hover)
                sResult = textManager.GetString((int)VoiceText.Voice_Hover);
            else if (cmd == VoiceCommand.Cmd_Up)
                sResult = textManager.GetString((int)VoiceText.Voice_Up);
            else if (cmd == VoiceCommand.Cmd_Down)
                sResult = textManager.GetString((int)VoiceText.Voice_Down);
            else if (cmd == VoiceCommand.Cmd_Forward)
                sResult = textManager.GetString((int)VoiceText.Voice_Front);
            else if (cmd == VoiceCommand.Cmd_Backward)
                sResult = textManager.GetString((int)VoiceText.Voice_Back);
            else if (cmd == VoiceCommand.Cmd_Left)
                sResult = textManager.GetString((int)VoiceText.Voice_Left);
            else if (cmd == VoiceCommand.Cmd_Right)
                sResult = textManager.GetString((int)VoiceText.Voice_Right);
            else if (cmd == VoiceCommand.Cmd_TurnLeft)
                sResult = textManager.GetString((int)VoiceText.Voice_TurnLeft);
            else if (cmd == VoiceCommand.Cmd_TurnRight)
                sResult = textManager.GetString((int)VoiceText.Voice_TurnRight);

            return sResult;
        }

        /// <summary>
        /// Strips the one-byte packet type and parses the rest as a State: a packet {State tag, s1,
        /// s2, ...} reaches State.parse as {s1, s2, ...}. Null and non-state packets give null, and
        /// a zero-length array would throw at data[0].
        /// </summary>
        State GetStateData(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            if ((DataType)data[0] != DataType.State)
            {
                return null;
            }
            byte[] data2 = new byte[data.Length - 1];
            System.Array.ConstrainedCopy(data, 1, data2, 0, data.Length - 1);
            return State.parse(data2);
        }

        

        /// <summary>
        /// True when any hover phrase contains sWord.
        /// </summary>
        bool HoverAvailable(string sWord)
        {
            for (int i = 0; i < wordHover.Count; i++)
            {
                if (wordHover[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Caches the registration popup's children by name and hides all its controls; StartScene
        /// later turns on the text and the OK button when registration is needed. With voiceRegist
        /// at 9 the whole popup is hidden.
        /// </summary>
        void InitRegisterMenu()
        {
            registButtonOk = CommandRegistPopup.transform.FindChild("Button Ok").gameObject;
            registButtonFinish = CommandRegistPopup.transform.FindChild("Button Finish").gameObject;
            registButtonMic = CommandRegistPopup.transform.FindChild("Mic").gameObject;
            registListenIcon = CommandRegistPopup.transform.FindChild("Icon Listen").gameObject;
            registTextBox = CommandRegistPopup.transform.FindChild("TextBox").gameObject;
            registText = CommandRegistPopup.transform.FindChild("Text").GetComponent<UILabel>();
            registInsertImage = CommandRegistPopup.transform.FindChild("Text Icon").GetComponent<InsertImage>();

            registButtonOk.SetActive(false);
            registButtonFinish.SetActive(false);
            registButtonMic.SetActive(false);
            registListenIcon.SetActive(false);
            registText.enabled = false;

            if (SecurityPlayerPrefs.Instance.saveVoiceControl.voiceRegist.Value == 9)
            {
                CommandRegistPopup.SetActive(false);
                return;
            }
        }

        /// <summary>
        /// Resets the speeds and their sliders; each slider value is the speed divided by 100, so
        /// 0.5 stands for 50 and 0.52 for 52.
        /// </summary>
        void InitSpeed()
        {
            speedThrottle = 50;
            speedYaw = 52;
            speedPitch = 50;
            speedRoll = 50;

            m_SpeedThrottleSlider.value = 0.5f;
            m_SpeedYawSlider.value = 0.52f;
            m_SpeedPitchSlider.value = 0.5f;
            m_SpeedRollSlider.value = 0.5f;

            m_SpeedThrottleSlider.ForceUpdate();
            m_SpeedYawSlider.ForceUpdate();
            m_SpeedPitchSlider.ForceUpdate();
            m_SpeedRollSlider.ForceUpdate();
        }

        /// <summary>
        /// Checks for the encrypted phrase file that SaveVoiceWord writes under persistentDataPath.
        /// </summary>
        bool IsExistVoiceFile()
        {
            string path = Path.Combine(Application.persistentDataPath, "sdata_voice.dat");
            return NativeMainBridge.Instance.IsFileExist(path) > 0;
        }

        /// <summary>
        /// True when any landing phrase contains sWord.
        /// </summary>
        bool LandingAvailable(string sWord)
        {
            for (int i = 0; i < wordLanding.Count; i++)
            {
                if (wordLanding[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any left phrase contains sWord; only the flight matcher uses side moves.
        /// </summary>
        bool LeftAvailable(string sWord)
        {
            for (int i = 0; i < wordLeft.Count; i++)
            {
                if (wordLeft[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any left-turn phrase contains sWord.
        /// </summary>
        bool LeftYawAvailable(string sWord)
        {
            for (int i = 0; i < wordTurnLeft.Count; i++)
            {
                if (wordTurnLeft[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads three bundles one after another: the quick menu, the status bar, then the string
        /// table for textManager. A failed load is skipped and leaves its object null. The counter
        /// goes up once, after all three, whether they succeeded or not.
        /// </summary>
        IEnumerator LoadSceneBundle()
        {
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
            WWW wSubMenu = new WWW(stpath);
            yield return wSubMenu;
            if (wSubMenu.error == null)
            {
                quickMenuObject = Instantiate(wSubMenu.assetBundle.mainAsset) as GameObject;
                SetTransform(quickMenuObject.transform);
                // Unload(false) frees the bundle but keeps the instantiated copy.
                wSubMenu.assetBundle.Unload(false);
            }
            wSubMenu.Dispose();
            wSubMenu = null;
            // Waits one frame before the next load.
            yield return 0;
            
            
            stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "StatusBar.unity3d");
            wSubMenu = new WWW(stpath);
            yield return wSubMenu;
            if (wSubMenu.error == null)
            {
                statusBarObject = Instantiate(wSubMenu.assetBundle.mainAsset) as GameObject;
                SetTransform(statusBarObject.transform);
                wSubMenu.assetBundle.Unload(false);
            }
            wSubMenu.Dispose();
            wSubMenu = null;
            yield return 0;

            stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/VoiceControl.unity3d");
            WWW wData = new WWW(stpath);

            yield return wData;

            if (wData.error == null)
            {
                // Releases unused assets before the text table is instantiated.
                Resources.UnloadUnusedAssets();
                TextAsset textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
                wData.assetBundle.Unload(false);
                textManager.SetTextAsset(textAsset);
            }
            wData.Dispose();
            currentLoadAssetCount++;
        }

        

        /// <summary>
        /// Loads the default command table and fills the word lists through ReadDefaultCommand. The
        /// counter goes up even when loading fails, so the scene still starts, with empty default
        /// lists.
        /// </summary>
        IEnumerator LoadBundleVoiceCommand()
        {
            
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Voice_Command.unity3d");
            WWW wAsset = new WWW(stpath);
            yield return wAsset;
            TextAsset asset = null;
            if (wAsset.error == null)
            {
                asset = Instantiate(wAsset.assetBundle.mainAsset) as TextAsset;
                wAsset.assetBundle.Unload(false);
            }
            wAsset.Dispose();
            if(asset != null)
            {
                ReadDefaultCommand(asset);
                asset = null;
            }
            
            currentLoadAssetCount++;
        }

        /// <summary>
        /// Loads the same string table as the last step of LoadSceneBundle, but leaves
        /// currentLoadAssetCount unchanged.
        /// </summary>
        IEnumerator LoadStringData()
        {
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/VoiceControl.unity3d");
            WWW wData = new WWW(stpath);
            yield return wData;
            if (wData.error == null)
            {
                Resources.UnloadUnusedAssets();
                TextAsset textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
                wData.assetBundle.Unload(false);
                textManager.SetTextAsset(textAsset);
            }
            wData.Dispose();
        }

        /// <summary>
        /// Replaces the word lists with the contents of the encrypted phrase file, if it exists.
        /// The file is a series of blocks, each a count line followed by that many phrase lines, in
        /// the order takeoff, landing, stop, up, down, forward, backward, left, right, turn left,
        /// turn right, hover. SaveVoiceWord writes the same order, and the two must change
        /// together.
        /// </summary>
        void LoadVoiceWord()
        {
            Debug.Log("1.LoadVoiceWord");
            if (IsExistVoiceFile() == false)
            {
                Debug.Log("2.LoadVoiceWord");
                return;
            }

            // Must be the same key and IV bytes as in SaveVoiceWord, or decryption fails.
            byte[] IVKey = Encoding.UTF8.GetBytes("YOUR_IV_16_BYTES");
            byte[] secretKey = Encoding.UTF8.GetBytes("YOUR_SECRET_KEY_32_BYTES_HERE_00");

            byte[] data = null;
            string path = Path.Combine(Application.persistentDataPath, "sdata_voice.dat");
            data = NativeMainBridge.Instance.LoadFile(path);


            // Rijndael.Create uses 128-bit blocks, CBC and PKCS7 padding by default, and
            // SaveVoiceWord's identical setup relies on the same defaults.
            using (Rijndael rijAlg = Rijndael.Create())
            {
                rijAlg.Key = secretKey;
                rijAlg.IV = IVKey;

                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
                using (MemoryStream msDecrypt = new MemoryStream(data))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // A missing count line reads as null, which Convert.ToInt32 turns into
                            // 0, so that list is left empty.
                            int commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            // Lists are cleared rather than merged, so defaults loaded from the
                            // bundle are replaced.
                            if (wordTakeoff.Count > 0) wordTakeoff.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordTakeoff.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordLanding.Count > 0) wordLanding.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordLanding.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordStop.Count > 0) wordStop.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordStop.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordUp.Count > 0) wordUp.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordUp.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordDown.Count > 0) wordDown.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordDown.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordForward.Count > 0) wordForward.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordForward.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordBackward.Count > 0) wordBackward.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordBackward.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordLeft.Count > 0) wordLeft.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordLeft.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordRight.Count > 0) wordRight.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordRight.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordTurnLeft.Count > 0) wordTurnLeft.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordTurnLeft.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordTurnRight.Count > 0) wordTurnRight.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordTurnRight.Add(srDecrypt.ReadLine());
                            }

                            commandCount = Convert.ToInt32(srDecrypt.ReadLine());
                            if (wordHover.Count > 0) wordHover.Clear();
                            for (int i = 0; i < commandCount; i++)
                            {
                                wordHover.Add(srDecrypt.ReadLine());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the clip on the single SFX source, so a new sound cuts off the one that is
        /// playing. sndSfx is found in WaitLoadScene, so this must not run before loading ends.
        /// </summary>
        void PlaySfx(int clipIndex, bool isLoop)
        {
            sndSfx.clip = clipSfx[clipIndex];
            sndSfx.loop = isLoop;
            sndSfx.Play();
        }

        /// <summary>
        /// Reads the default command table. Row 0 is skipped and row i fills VoiceCommand i; column
        /// 0 holds Korean phrases and column 1 those for every other system language. Each cell
        /// lists phrases separated by '/'.
        /// </summary>
        void ReadDefaultCommand(TextAsset txtAsset)
        {
            ExcelReader reader = new ExcelReader();
            if (!reader.LoadAsset(txtAsset))
            {
                return;
            }

            int language = 0;
            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                language = 0;
            }
            else
            {
                language = 1;
            }

            // Example: a row 2 cell "a/b" adds "a" and "b" to the landing list. Rows past 12 map
            // to Cmd_Max or values outside the enum, which AddDefaultCommand ignores.
            for (int i = 1; i < reader.RowsCount; i++)
            {
                string s = reader.GetString(i, language);
                string[] sCommand = s.Split('/');
                AddDefaultCommand(sCommand, (VoiceCommand)i);
            }
        }

        /// <summary>
        /// Network done callback registered in Start. It removes any loading bar and, on an OK
        /// free-flight reply, refreshes the level after a level-up and adds one to drive or flight
        /// time depending on the current vehicle mode.
        /// </summary>
        void ReceiveDone()
        {
            DestroyLoadingBar();
            if(Network.NetworkManager.instance.m_ResultCommand == Network.DorreniaPacket.SC_Packet.PSC_FREE_FLIGHT && Network.NetworkManager.instance.m_nResult == (int)Network.DorreniaPacket.TYPE_PSC_FREE_FLIGHT.TYPE_PSC_FREE_FLIGHT_OK)
            {
                if(GlobalInstance.Instance.IsLevelUP)
                {
                    uiStatusBar.SetLevel(GlobalInstance.Instance.m_Login.UserLv);
                }

                if( m_LorvovanState.modeLorvovan == ModeLorvovan.Drive || m_LorvovanState.modeLorvovan == ModeLorvovan.DriveFPV )
                {
                    GlobalInstance.Instance.m_Login.DriveTime++;
                }
                else
                {
                    GlobalInstance.Instance.m_Login.FlightTime++;
                }
            }
        }

        /// <summary>
        /// Like ReceiveDone, but it always counts flight time and leaves the loading bar alone.
        /// </summary>
        void FlightExperienceReceiveDone()
        {
            if (Network.NetworkManager.instance.m_ResultCommand == Network.DorreniaPacket.SC_Packet.PSC_FREE_FLIGHT && Network.NetworkManager.instance.m_nResult == (int)Network.DorreniaPacket.TYPE_PSC_FREE_FLIGHT.TYPE_PSC_FREE_FLIGHT_OK)
            {
                if (GlobalInstance.Instance.IsLevelUP)
                {
                    uiStatusBar.SetLevel(GlobalInstance.Instance.m_Login.UserLv);
                }
                GlobalInstance.Instance.m_Login.FlightTime++;
            }
        }

        bool RightAvailable(string sWord)
        {
            for (int i = 0; i < wordRight.Count; i++)
            {
                if (wordRight[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        bool RightYawAvailable(string sWord)
        {
            for (int i = 0; i < wordTurnRight.Count; i++)
            {
                if (wordTurnRight[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends every phrase in the current lists, defaults included, to the saved lists and
        /// writes them with SaveVoiceControl; AddSaveCommand later merges them back with
        /// de-duplication.
        /// </summary>
        void SaveRegisterCommand()
        {
            int i = 0;
            for (i = 0; i < wordTakeoff.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordTakeoff.Add(wordTakeoff[i]);
            }

            for (i = 0; i < wordLanding.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordLanding.Add(wordLanding[i]);
            }

            for (i = 0; i < wordStop.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordStop.Add(wordStop[i]);
            }

            for (i = 0; i < wordHover.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordHover.Add(wordHover[i]);
            }

            for (i = 0; i < wordUp.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordUp.Add(wordUp[i]);
            }

            for (i = 0; i < wordDown.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordDown.Add(wordDown[i]);
            }

            for (i = 0; i < wordForward.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordForward.Add(wordForward[i]);
            }

            for (i = 0; i < wordBackward.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordBackward.Add(wordBackward[i]);
            }

            for (i = 0; i < wordLeft.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordLeft.Add(wordLeft[i]);
            }

            for (i = 0; i < wordRight.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordRight.Add(wordRight[i]);
            }

            for (i = 0; i < wordTurnLeft.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordTurnLeft.Add(wordTurnLeft[i]);
            }

            for (i = 0; i < wordTurnRight.Count; i++)
            {
                SecurityPlayerPrefs.Instance.saveVoiceControl.wordTurnRight.Add(wordTurnRight[i]);
            }

            SecurityPlayerPrefs.Instance.SaveVoiceControl();
        }

        /// <summary>
        /// Writes the word lists to the encrypted phrase file in the block layout that
        /// LoadVoiceWord reads.
        /// </summary>
        public void SaveVoiceWord()
        {
            byte[] encrypted;
            byte[] IVKey = Encoding.UTF8.GetBytes("YOUR_IV_16_BYTES");
            byte[] secretKey = Encoding.UTF8.GetBytes("YOUR_SECRET_KEY_32_BYTES_HERE_00");

            using (Rijndael rijAlg = Rijndael.Create())
            {
                rijAlg.Key = secretKey;
                rijAlg.IV = IVKey;

                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            int i = 0;

                            swEncrypt.WriteLine(wordTakeoff.Count);
                            for (i = 0; i < wordTakeoff.Count; i++)
                            {
                                swEncrypt.WriteLine(wordTakeoff[i]);
                            }

                            swEncrypt.WriteLine(wordLanding.Count);
                            for (i = 0; i < wordLanding.Count; i++)
                            {
                                swEncrypt.WriteLine(wordLanding[i]);
                            }

                            swEncrypt.WriteLine(wordStop.Count);
                            for (i = 0; i < wordStop.Count; i++)
                            {
                                swEncrypt.WriteLine(wordStop[i]);
                            }

                            swEncrypt.WriteLine(wordUp.Count);
                            for (i = 0; i < wordUp.Count; i++)
                            {
                                swEncrypt.WriteLine(wordUp[i]);
                            }

                            swEncrypt.WriteLine(wordDown.Count);
                            for (i = 0; i < wordDown.Count; i++)
                            {
                                swEncrypt.WriteLine(wordDown[i]);
                            }

                            swEncrypt.WriteLine(wordForward.Count);
                            for (i = 0; i < wordForward.Count; i++)
                            {
                                swEncrypt.WriteLine(wordForward[i]);
                            }

                            swEncrypt.WriteLine(wordBackward.Count);
                            for (i = 0; i < wordBackward.Count; i++)
                            {
                                swEncrypt.WriteLine(wordBackward[i]);
                            }

                            swEncrypt.WriteLine(wordLeft.Count);
                            for (i = 0; i < wordLeft.Count; i++)
                            {
                                swEncrypt.WriteLine(wordLeft[i]);
                            }

                            swEncrypt.WriteLine(wordRight.Count);
                            for (i = 0; i < wordRight.Count; i++)
                            {
                                swEncrypt.WriteLine(wordRight[i]);
                            }

                            swEncrypt.WriteLine(wordTurnLeft.Count);
                            for (i = 0; i < wordTurnLeft.Count; i++)
                            {
                                swEncrypt.WriteLine(wordTurnLeft[i]);
                            }

                            swEncrypt.WriteLine(wordTurnRight.Count);
                            for (i = 0; i < wordTurnRight.Count; i++)
                            {
                                swEncrypt.WriteLine(wordTurnRight[i]);
                            }

                            swEncrypt.WriteLine(wordHover.Count);
                            for (i = 0; i < wordHover.Count; i++)
                            {
                                swEncrypt.WriteLine(wordHover[i]);
                            }
                        }
                        // Taken after the StreamWriter's block: disposing the writer closes the
                        // CryptoStream, which writes the padded final block, and ToArray still
                        // works on the closed MemoryStream.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            string path = Path.Combine(Application.persistentDataPath, "sdata_voice.dat");
            NativeMainBridge.Instance.SaveFile(path, encrypted);
        }
    
        /// <summary>
        /// Search failure: closes the loading bar and shows a popup.
        /// </summary>
        void SearchFailAction()
        {
            DestroyLoadingBar();
            PopupManager.instance.CreatePopup(PopupMessage.NoSearchLanneBex, uiCamera, trUiRoot, null, null, null);
        }

        /// <summary>
        /// One packet carries a red hold LED event and the force-stop flight event.
        /// </summary>
        void SendFlightStopCommand()
        {
            LedEventCommand ledEvent = new LedEventCommand();
            ledEvent.ledEvent.ledEvent = Light.Mode.ArmHold;
            ledEvent.ledEvent.color = Light.Colors.Red;
            ledEvent.ledEvent.interval = 0;
            ledEvent.ledEvent.repeat = 0;
            ledEvent.command.commandType = CommandType.FlightEvent;
            ledEvent.command.option = (byte)FlightEvent.ForceStop;

            PairingManager.instance.SendData(ledEvent.ToTransferDataBlock());
        }

        /// <summary>
        /// Landing event. The LED colour is red when PairingManager reports Flight mode and blue
        /// otherwise.
        /// </summary>
        void SendLandingCommand()
        {
            LedEventCommand ledEvent = new LedEventCommand();
            ledEvent.ledEvent.ledEvent = Light.Mode.ArmHold;
            ledEvent.ledEvent.color = (PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Flight) ? Light.Colors.Red : Light.Colors.Blue;
            ledEvent.ledEvent.interval = 0;
            ledEvent.ledEvent.repeat = 0;
            ledEvent.command.commandType = CommandType.FlightEvent;
            ledEvent.command.option = (byte)FlightEvent.Landing;

            PairingManager.instance.SendData(ledEvent.ToTransferDataBlock());
        }

        /// <summary>
        /// Takeoff event with the red hold LED, sent only from the Ready state by CheckFlightVoice.
        /// </summary>
        void SendTakeoffCommand()
        {
            LedEventCommand ledEvent = new LedEventCommand();
            ledEvent.ledEvent.ledEvent = Light.Mode.ArmHold;
            ledEvent.ledEvent.color = Light.Colors.Red;
            ledEvent.ledEvent.interval = 0;
            ledEvent.ledEvent.repeat = 0;
            ledEvent.command.commandType = CommandType.FlightEvent;
            ledEvent.command.option = (byte)FlightEvent.TakeOff;

            PairingManager.instance.SendData(ledEvent.ToTransferDataBlock());
        }

        /// <summary>
        /// Fills the check-command label with the phrases for cmd, two per line; other values leave
        /// it unchanged.
        /// </summary>
        void SetDisplayCommands(VoiceCommand cmd)
        {
            if (cmd == VoiceCommand.Cmd_Takeoff)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordTakeoff);
            }
            else if (cmd == VoiceCommand.Cmd_Landing)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordLanding);
            }
            else if (cmd == VoiceCommand.Cmd_Stop)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordStop);
            }
            else if (cmd == VoiceCommand.Cmd_Hover)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordHover);
            }
            else if (cmd == VoiceCommand.Cmd_Up)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordUp);
            }
            else if (cmd == VoiceCommand.Cmd_Down)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordDown);
            }
            else if (cmd == VoiceCommand.Cmd_Forward)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordForward);
            }
            else if (cmd == VoiceCommand.Cmd_Backward)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordBackward);
            }
            else if (cmd == VoiceCommand.Cmd_Left)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordLeft);
            }
            else if (cmd == VoiceCommand.Cmd_Right)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordRight);
            }
            else if (cmd == VoiceCommand.Cmd_TurnLeft)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordTurnLeft);
            }
            else if (cmd == VoiceCommand.Cmd_TurnRight)
            {
                checkCommandLabel.text = GetCheckCommandLabel(wordTurnRight);
            }
        }

        /// <summary>
        /// Builds the four axes of m_Control for the current command. In Flight, FlightFPV and
        /// FlightNoGuard the base is the trim with yaw 0, and within 2 s of checkApplyCommandTime a
        /// move adds its speed to its trim, clamped at 0 so it never points the other way. In every
        /// other mode the base is zero, Go and Back drive throttle and the two turns drive roll,
        /// with no clamp.
        /// </summary>
        void SetFlightData()
        {
            if (m_LorvovanState.modeLorvovan == ModeLorvovan.Flight
                || m_LorvovanState.modeLorvovan == ModeLorvovan.FlightFPV
                || m_LorvovanState.modeLorvovan == ModeLorvovan.FlightNoGuard)
            {
                m_Control.throttle = (sbyte)trimThrottle;
                m_Control.yaw = 0;
                m_Control.pitch = (sbyte)trimPitch;
                m_Control.roll = (sbyte)trimRoll;

                // Example: speedPitch 50 and trimPitch -10 give pitch 40 for Flight_Go; with
                // trimPitch -50 and speedPitch 30 the sum -20 is clamped to 0. Flight_Back with 50
                // and -10 gives -60.
                if (Time.time - checkApplyCommandTime < applyCommandTime)
                {
                    switch (m_FlightState)
                    {
                        case FlightState.Flight_Go:
                            m_Control.pitch = (speedPitch + trimPitch < 0) ? (sbyte)0 : (sbyte)(speedPitch + trimPitch);
                            break;
                        case FlightState.Flight_Back:
                            m_Control.pitch = (-speedPitch + trimPitch > 0) ? (sbyte)0 : (sbyte)(-speedPitch + trimPitch);
                            break;
                        case FlightState.Flight_Left:
                            m_Control.roll = (-speedRoll + trimRoll > 0) ? (sbyte)0 : (sbyte)(-speedRoll + trimRoll);
                            break;
                        case FlightState.Flight_Right:
                            m_Control.roll = (speedRoll + trimRoll < 0) ? (sbyte)0 : (sbyte)(speedRoll + trimRoll);
                            break;
                        case FlightState.Flight_Up:
                            m_Control.throttle = (speedThrottle + trimThrottle < 0) ? (sbyte)0 : (sbyte)(speedThrottle + trimThrottle);
                            break;
                        case FlightState.Flight_Down:
                            m_Control.throttle = (-speedThrottle + trimThrottle > 0) ? (sbyte)0 : (sbyte)(-speedThrottle + trimThrottle);
                            break;
                        // Turns are not clamped and are the only place trimYaw is used: speedYaw
                        // 52 with trimYaw 0 gives -52 for a left turn and 52 for a right turn.
                        case FlightState.Flight_LeftYaw:
                            m_Control.yaw = (sbyte)(-speedYaw + trimYaw);
                            break;
                        case FlightState.Flight_RightYaw:
                            m_Control.yaw = (sbyte)(speedYaw + trimYaw);
                            break;
                    }
                }
            }
            else
            {
                m_Control.throttle = 0;
                m_Control.yaw = 0;
                m_Control.pitch = 0;
                m_Control.roll = 0;
                // Example: Flight_Back with speedThrottle 50 and trimThrottle 5 gives throttle
                // -45; after 2 s all four axes are 0.
                if (Time.time - checkApplyCommandTime < applyCommandTime)
                {
                    switch (m_FlightState)
                    {
                        case FlightState.Flight_Go:
                            m_Control.throttle = (sbyte)(speedThrottle + trimThrottle);
                            break;
                        case FlightState.Flight_Back:
                            m_Control.throttle = (sbyte)(-speedThrottle + trimThrottle);
                            break;
                        case FlightState.Flight_LeftYaw:
                            m_Control.roll = (sbyte)(-speedRoll + trimRoll);
                            break;
                        case FlightState.Flight_RightYaw:
                            m_Control.roll = (sbyte)(speedRoll + trimRoll);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the registration prompt for currentRecord + 1, first moving currentRecord on by one
        /// when voiceInputCount has passed 3. Example: currentRecord Takeoff with voiceInputCount 4
        /// becomes Landing, and the prompt asks for Stop with the Two text and image position 3.
        /// </summary>
        void SetRegisterText()
        {
            if (voiceInputCount > 3)
            {
                currentRecord += 1;
            }
            int commandNum = (int)currentRecord + 1;
            registInsertImage.EnableImage();
            switch (currentRecord)
            {
                case VoiceCommand.Cmd_None:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Takeoff:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Landing:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_Two), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Stop:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_Two), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Hover:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Up:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Down:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Forward:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Backward:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Left:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_Right:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
                case VoiceCommand.Cmd_TurnLeft:
                    registText.text = string.Format(textManager.GetString((int)VoiceText.Voice_Say_Text_One), GetCommandText(currentRecord + 1));
                    break;
            }
            // The image position equals the command being recorded, 1 for Takeoff up to 12 for
            // TurnRight.
            registInsertImage.SetPosition(commandNum);
        }

        /// <summary>
        /// Parents bundle objects under the UI root with unit scale at its origin.
        /// </summary>
        void SetTransform(Transform trans)
        {
            trans.parent = trUiRoot;
            trans.localScale = new Vector3(1f, 1f, 1f);
            trans.localPosition = new Vector3(0f, 0f, 0f);
        }

        /// <summary>
        /// Sets the mask straight to SubMenu1 rather than through ChangeEventMask.
        /// </summary>
        public void ShowSpeedSetting()
        {
            Debug.Log("1.ShowSpeedSetting");
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("SubMenu1");
        }

        /// <summary>
        /// Same direct SubMenu1 mask as ShowSpeedSetting.
        /// </summary>
        public void ShowTrimSetting()
        {
            Debug.Log("1.ShowTrimSetting");
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("SubMenu1");
        }

        /// <summary>
        /// Receives the slider's value as a string; Convert.ToInt32 throws on text that is not a
        /// number.
        /// </summary>
        public void SlideSetSpeedPitch(string sValue)
        {
            speedPitch = (byte)Convert.ToInt32(sValue);
        }

        public void SlideSetSpeedRoll(string sValue)
        {
            speedRoll = (byte)Convert.ToInt32(sValue);
        }

        public void SlideSetSpeedThrottle(string sValue)
        {
            speedThrottle = (byte)Convert.ToInt32(sValue);
        }

        public void SlideSetSpeedYaw(string sValue)
        {
            speedYaw = (byte)Convert.ToInt32(sValue);
        }

        /// <summary>
        /// Maps the slider to a whole-number trim, value * 100 - 50, and rounds half away from
        /// zero. 0.563 gives 6.3, then 6.8, truncated to 6; 0.437 gives -6.3, then -6.8, truncated
        /// to -6; 0.567 gives 7.
        /// </summary>
        public void SlideSetTrimPitch()
        {
            float fValue = m_TrimPitchSlider.value * 100 - 50;
            trimPitch = (fValue >= 0f) ? (sbyte)(fValue + 0.5f) : (sbyte)(fValue - 0.5f);
        }

        /// <summary>
        /// Same mapping and rounding for roll.
        /// </summary>
        public void SlideSetTrimRoll()
        {
            float fValue = m_TrimRollSlider.value * 100 - 50;
            trimRoll = (fValue >= 0f) ? (sbyte)(fValue + 0.5f) : (sbyte)(fValue - 0.5f);
        }

        /// <summary>
        /// Same mapping and rounding for throttle.
        /// </summary>
        public void SlideSetTrimThrottle()
        {
            float fValue = m_TrimThrottleSlider.value * 100 - 50;
            trimThrottle = (fValue >= 0f) ? (sbyte)(fValue + 0.5f) : (sbyte)(fValue - 0.5f);
        }

        /// <summary>
        /// Same mapping and rounding for yaw.
        /// </summary>
        public void SlideSetTrimYaw()
        {
            float fValue = m_TrimYawSlider.value * 100 - 50;
            trimYaw = (fValue >= 0f) ? (sbyte)(fValue + 0.5f) : (sbyte)(fValue - 0.5f);
        }

        /// <summary>
        /// Runs as the fade screen's start callback. It wires the status bar callbacks and
        /// ApplyStatus, resets the trims to 0 with their sliders in the middle, and resets the
        /// speeds. It then shows the unavailable popup, opens first-time registration, or merges
        /// the saved phrases. isStartScene is set last, so Escape acts only after this setup.
        /// </summary>
        void StartScene()
        {
            
            quickMenu = quickMenuObject.GetComponent<QuickMenu>();
            uiStatusBar = statusBarObject.GetComponent<StatusBar>();
            uiStatusBar.buttonBackAction = ButtonBackAction;
            uiStatusBar.battleMainDisconnectPairingAction = DisconnectPairingAction;
            uiStatusBar.StartScene();

            PairingManager.instance.sceneReceiveData = ApplyStatus;

            m_FlightState = FlightState.Flight_Ready;

            trimThrottle = 0f;
            trimYaw = 0f;
            trimPitch = 0f;
            trimRoll = 0f;

            // 0.5 is the slider position that the SlideSetTrim formula maps to 0.
            m_TrimThrottleSlider.value = 0.5f;
            m_TrimYawSlider.value = 0.5f;
            m_TrimPitchSlider.value = 0.5f;
            m_TrimRollSlider.value = 0.5f;

            InitSpeed();

            if (!NativeMainBridge.Instance.IsVoiceAvailable())
            {
                isAvailable = false;
                isEnablePopup = true;
                CommandRegistPopup.SetActive(false);
                unAvailablePopup.SetActive(true);
                GlobalInstance.Instance.ChangeEventMask(uiCamera, "Popup");
            }
            else
            {
                isAvailable = true;
                NativeMainBridge.Instance.CreateVoice(VoiceResultAction);
                // 9 is the marker stored by ButtonRegisterFinish; any other value starts
                // registration at step 1 with voiceInputCount 1 and currentRecord Cmd_None.
                if (SecurityPlayerPrefs.Instance.saveVoiceControl.voiceRegist.Value != 9)
                {
                    // 음성 명령어 등록이 처음이면 등록 팝업 호출
                    GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");
                    buttonVoice.SetActive(false);

                    registButtonOk.SetActive(true);
                    registText.enabled = true;
                    isRegist = true;
                    recordStep = 1;
                    voiceInputCount = 1;
                    currentRecord = VoiceCommand.Cmd_None;
                    registText.text = textManager.GetString((int)VoiceText.Voice_Registration_Begins);
                    uiStatusBar.buttonBack.layer = LayerMask.NameToLayer("SubMenu1");
                }
                else
                {
                    AddSaveCommand();
                }
            }
            isStartScene = true;
        }

        /// <summary>
        /// True when any stop phrase contains sWord.
        /// </summary>
        bool StopAvailable(string sWord)
        {
            for (int i = 0; i < wordStop.Count; i++)
            {
                if (wordStop[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Invoked 10 s after ButtonStartVoice. When no result has arrived it feeds the TIME_OUT
        /// marker into VoiceResultAction as the first word, then stops the recognizer.
        /// </summary>
        void StopVoice()
        {
            if (isWaitResult)
            {
                Debug.Log("1.StopVoice");
                string[] sSpeech = { "TIME_OUT" };
                VoiceResultAction(sSpeech);
            }
            NativeMainBridge.Instance.StopVoice(false);
        }

        /// <summary>
        /// True when any takeoff phrase contains sWord.
        /// </summary>
        bool TakeoffAvailable(string sWord)
        {
            for (int i = 0; i < wordTakeoff.Count; i++)
            {
                if (wordTakeoff[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any up phrase contains sWord.
        /// </summary>
        bool UpAvailable(string sWord)
        {
            for (int i = 0; i < wordUp.Count; i++)
            {
                if (wordUp[i].Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles each recognizer result and the TIME_OUT marker, and isWaitResult lets only the
        /// first one per listen count. In registration it records the phrase for currentRecord + 1
        /// or shows a retry prompt. Otherwise it matches the words against the drive or flight
        /// commands, starts or stops the packet stream, plays a sound and restores the voice
        /// button.
        /// </summary>
        void VoiceResultAction(string[] sSpeech)
        {
            if (!isWaitResult)
            {
                return;
            }

            isWaitResult = false;
            CancelInvoke("StopVoice");
            // Registration never applied the Popup mask, so this branch resets isVoice itself
            // instead of calling EnableTextSpeak.
            if (isRegist)
            {
                isVoice = false;
                recordStep = 2;
                registListenIcon.SetActive(false);
                registText.enabled = true;
                registButtonMic.SetActive(true);
                registTextBox.SetActive(true);

                if (!sSpeech[0].Equals("TIME_OUT"))
                {
                    VoiceCommand commandNum = currentRecord + 1;
                    bool bAdd = true;
                    // A phrase that some existing phrase of any command already contains is
                    // refused, including phrases added earlier this session; refused inputs still
                    // count toward the three.
                    for (int i = (int)VoiceCommand.Cmd_Takeoff; i < (int)VoiceCommand.Cmd_Max; i++)
                    {
                        if (CheckDefaultCommand(sSpeech[0], (VoiceCommand)i))
                        {
                            bAdd = false;
                            break;
                        }
                    }
                    if (bAdd)
                    {
                        if (CheckRegistInputWord(sSpeech[0]))
                        {
                            bAdd = false;
                        }
                    }

                    if (bAdd)
                    {
                        registInputWord.Add(sSpeech[0]);
                        AddDefaultCommand(sSpeech, commandNum);
                    }

                    voiceInputCount++;
                    // Registration ends after TurnRight's third input, when currentRecord is
                    // TurnLeft and voiceInputCount reaches 4. For Takeoff the inputs raise the
                    // count from 1 to 2, 3 and 4; at 4, SetRegisterText moves currentRecord to
                    // Takeoff, prompts for Landing, and the count resets to 1.
                    if (currentRecord >= VoiceCommand.Cmd_TurnLeft && voiceInputCount > 3)
                    {
                        recordStep = 4;
                        registButtonFinish.SetActive(true);
                        registButtonMic.SetActive(false);
                        registText.text = textManager.GetString((int)VoiceText.Voice_End_Registration);
                        voiceInputCountLabel.enabled = false;
                    }
                    else
                    {
                        SetRegisterText();
                        if (voiceInputCount > 3)
                        {
                            voiceInputCount = 1;
                        }
                        voiceInputCountLabel.text = voiceInputCount + "  /  3";
                    }
                }
                else
                {
                    // A timeout does not count as an input. The prompt changes to a retry text,
                    // and the image moves 12 positions past the prompt images: 14 while Landing is
                    // recorded (currentRecord Takeoff).
                    recordStep = 5;
                    string sText = string.Empty;
                    VoiceCommand commandNum = currentRecord + 1;
                    if (commandNum == VoiceCommand.Cmd_Stop || commandNum == VoiceCommand.Cmd_Hover)
                    {
                        sText = string.Format(textManager.GetString((int)VoiceText.Voice_Retry_Speak_Two), GetCommandText(commandNum));
                    }
                    else
                    {
                        sText = string.Format(textManager.GetString((int)VoiceText.Voice_Retry_Speak_One), GetCommandText(commandNum));
                    }

                    registText.text = sText;
                    registInsertImage.EnableImage();
                    registInsertImage.SetPosition((int)currentRecord + 1 + (int)VoiceCommand.Cmd_TurnRight);
                }
            }
            else
            {
                if (!isRecord)
                {
                    // Drive modes use CheckDriveVoice; every other mode uses CheckFlightVoice.
                    if (m_LorvovanState.modeLorvovan == ModeLorvovan.Drive || m_LorvovanState.modeLorvovan == ModeLorvovan.DriveFPV)
                    {
                        if (CheckDriveVoice(sSpeech))
                        {
                            // Starts the 2 s apply window. A move has turned the stream on in
                            // CheckDriveVoice; Stop has turned it off.
                            checkExperiencePointTime = Time.time;
                            checkApplyCommandTime = Time.time;
                            EnableApplyCommandText();
                            PlaySfx((int)VoiceSfx.Clip_VoiceComplete, false);
                        }
                        else
                        {
                            // The TIME_OUT marker shows the timeout label, and any other unmatched
                            // phrase shows the no-match label.
                            if (sSpeech[0].Equals("TIME_OUT"))
                            {
                                timeoutLabel.gameObject.SetActive(true);
                                timeoutLabel.text = textManager.GetString((int)VoiceText.Voice_Timeout);
                            }
                            else
                            {
                                noMatchLabel.gameObject.SetActive(true);
                                noMatchLabel.text = textManager.GetString((int)VoiceText.Voice_NoMatch);
                            }
                            PlaySfx((int)VoiceSfx.Clip_VoiceFail, false);
                        }
                    }
                    else
                    {
                        if (CheckFlightVoice(sSpeech))
                        {
                            // Landing and Stop end the stream. Any other recognized command,
                            // takeoff included, starts it and opens the 2 s window; takeoff and
                            // hover have no case in SetFlightData, so their packets carry no
                            // movement.
                            if (m_FlightState == FlightState.Flight_Landing || m_FlightState == FlightState.Flight_Stop)
                            {
                                isSendControlData = false;
                            }
                            else
                            {
                                isSendControlData = true;
                                checkExperiencePointTime = Time.time;
                                checkApplyCommandTime = Time.time;
                            }
                            EnableApplyCommandText();
                            PlaySfx((int)VoiceSfx.Clip_VoiceComplete, false);
                        }
                        else
                        {
                            if (sSpeech[0].Equals("TIME_OUT"))
                            {
                                timeoutLabel.gameObject.SetActive(true);
                                timeoutLabel.text = textManager.GetString((int)VoiceText.Voice_Timeout);
                            }
                            else
                            {
                                noMatchLabel.gameObject.SetActive(true);
                                noMatchLabel.text = textManager.GetString((int)VoiceText.Voice_NoMatch);
                            }
                            PlaySfx((int)VoiceSfx.Clip_VoiceFail, false);
                        }
                    }
                }
                // Runs for matches, misses and timeouts alike, so the voice button always returns
                // after a non-registration listen.
                EnableTextSpeak();
            }
        }

        /// <summary>
        /// Sets the global load flag itself, then polls every 0.1 s until both loaders have counted
        /// in. Afterwards it finds the SFX source, creates the control packet and an all-None
        /// state, and increments the global count of initialized scripts.
        /// </summary>
        IEnumerator WaitLoadScene()
        {
            GlobalInstance.Instance.IsSceneLoadComplete = true;
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                if (GlobalInstance.Instance.IsSceneLoadComplete)
                {
                    if (currentLoadAssetCount >= maxLoadAssetCount)
                    {
                        break;
                    }
                }
            }
            sndSfx = GameObject.Find("SFX").GetComponent<AudioSource>();
            m_Control = new Core.Lorvovan.Protocol.Control();
            // m_Control and m_LorvovanState are created only here. Update and ApplyStatus use them,
            // so they must not run their sending paths before this point.
            m_LorvovanState = new State();
            m_LorvovanState.modeLorvovan = ModeLorvovan.None;
            m_LorvovanState.modeFlight = ModeFlight.None;
            m_LorvovanState.modeDrive = ModeDrive.None;

            GlobalInstance.Instance.InitScriptCurrentCount++;
        }

        /// <summary>
        /// Command state set by voice and buttons; SetFlightData switches on it for stick values
        /// and EnableApplyCommandText for labels. Ready, Takeoff, Landing, Stop and Hover have no
        /// movement case in SetFlightData.
        /// </summary>
        enum FlightState
        {
            Flight_Ready = 0, // 비행 준비
            Flight_Takeoff,   // 이륙
            Flight_Landing,   // 착륙
            Flight_Stop,      // 긴급정지
            Flight_Go,        // 전진
            Flight_Back,      // 후진
            Flight_Left,      // 좌
            Flight_Right,     // 우
            Flight_Up,        // 위
            Flight_Down,      // 아래
            Flight_LeftYaw,   // 좌측회전(반시계)
            Flight_RightYaw,  // 우측회전(시계)
            Flight_Hover,     // 고도유지
            FlightState_Max
        }
    }
}
