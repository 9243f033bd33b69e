/*
 * Runs one battle round on the phone for a paired drone or car. It loads the menu bundles, waits
 * for the scene and the audio sources, and then wires the flight and drive controllers, the status
 * bar and the pairing link to its own callbacks in StartScene. Device packets arrive through
 * CheckLorvovanDataType. State packets decide which NGUI layer the UI camera accepts. IR packets
 * become hits that lower HP, start LED, sound and vibration feedback and, when online, are
 * reported to the server. Shots and item uses go the other way as a 4-byte IR word, while
 * LateUpdate steps the round through countdown, play and end, and ReceiveDone applies server
 * replies to the shared GlobalBattle state and the member rows.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Network;
using LanneBex.Manager;
using LanneBex.Battle;
using LanneBex.Common;
using LanneBex.Menu;
using LanneBex.Item;
using LanneBex.Control;
using LanneBex.Global;
using LanneBex.Etc;

namespace LanneBex.Battle
{
    /// <summary>
    /// Sits on the battle UI object. Its Animation component must hold the clips
    /// BattleText_Victory, BattleText_Defeat, BattleText_Draw, BattleText_Gameover, and
    /// DroneFighter Alarm must have a Camera_sign_open and Camera_sign_close clip, because the end
    /// and alarm paths play them by name.
    /// </summary>
    public class BattleMain : MonoBehaviour
    {
        /* BattleSfx - 
         * Clip_Prepare : 배틀 준비 시 (NPC 인사음성)
         * Clip_Laser_Red : 레드팀 발사음
         * Clip_Battle_Count : 카운트 다운 시
         * Clip_Battle_Start : 게임 스타트!!!!!!!!!!!
         * Clip_UseItem : 아이템 사용 시
         * Clip_DisabledItem : 아이템 사용 불가능 시
         * Clip_Battle_End : 게임 종료!!!!!!!!
         * Clip_TurtleTurn : 거북이 뒤집혔을 때 
         */
        enum BattleSfx
        {
            /// <summary>
            /// Each value is used directly as an index into clipSfx, so the inspector array must
            /// list its clips in exactly this order for PlaySfxOne, PlaySfxTwo and
            /// PlaySfxTurtleTurn to play the intended sound.
            /// </summary>
            Clip_Prepare,
            Clip_Damage,
            Clip_Laser_Blue,
            Clip_Laser_Red,
            Clip_Battle_Count,
            Clip_Battle_Start,
            Clip_UseItem,
            Clip_DisabledItem,
            Clip_Battle_End,
            Clip_HP_Alert,
            Clip_TurtleTurn,
            Clip_Drive_Laser_Blue,
            Clip_Drive_Laser_Red,
            Clip_Laser_Item,
            Clip_ItemDamage,
            /// <summary>
            /// Equals the number of clips above, 15, so clipSfx needs at least this many entries
            /// for every value to be playable.
            /// </summary>
            Clip_Max
        };

        /// <summary>
        /// Seconds between Dronefighter searches in LateUpdate. After a search starts control, the
        /// reference is moved two periods ahead, so at least 15 s pass before the next try.
        /// </summary>
        const float dronefighterSearchTime = 5.0f;
        const int maxRepeatShotCount = 5;
        /// <summary>
        /// Used as a plain 0.3 fraction in two places. It is the alpha of a dimmed item slot in
        /// CheckDisableSlot, and the share of full HP at which CheckHPAlert sounds, so changing it
        /// changes both.
        /// </summary>
        const float TPRecoveryTime = 0.3f;
        /// <summary>
        /// Used as a count of one-second steps: after 10 idle steps ProcStatusGauge takes
        /// StopDecreaseHP. DisconnectDroneFighterAction also uses it as a 10 s push of the search
        /// reference.
        /// </summary>
        const float HPDecreaseTime = 10.0f;
        /// <summary>
        /// Used only as the 0.1 s polling interval in WaitLoadScene.
        /// </summary>
        const float repeatShotTime = 0.1f;
        /// <summary>
        /// Seconds after a hit during which ApplyIrMessage ignores enemy IR and IsPossibleAttack
        /// refuses shots and items; OffInvincibility ends the window.
        /// </summary>
        const float InvincibilityTime = 2.0f;
        /// <summary>
        /// HP taken each time ProcStatusGauge's idle counter reaches HPDecreaseTime, for example 50
        /// HP for every 10 s spent landed in a Normal battle.
        /// </summary>
        uint StopDecreaseHP = 50;

        /// <summary>
        /// Shown online from StartScene until PSC_LOADING_END starts the countdown in
        /// StartBattlePrepareTime.
        /// </summary>
        public GameObject m_TextWait;
        public GameObject m_TextReady;
        public GameObject m_TextStart;
        public GameObject m_TextVictory;
        public GameObject m_TextDefeat;
        public GameObject m_TextDraw;
        /// <summary>
        /// Shown by UpdateOfflinePlayer when offline HP reaches zero, together with the game-over
        /// animation.
        /// </summary>
        public GameObject textGameOver;
        public GameObject memberUIObject;
        public GameObject useItemEffect;
        /// <summary>
        /// Indexed by slot number; EndItemCooltime hides the entry for the slot it is given.
        /// </summary>
        public Cooltime[] m_ItemCooltime;
        /// <summary>
        /// Rows indexed in step with GlobalBattle.instance.m_BlueTeam and m_RedTeam. OutMember
        /// walks four rows of each, so both arrays need at least four entries.
        /// </summary>
        public Member[] m_BlueTeam;
        public Member[] m_RedTeam;
        public UISprite m_UseIconSprite;
        public UISprite m_TimeMinSprite;
        /// <summary>
        /// Two digit sprites, tens first and units second. The battle clock and the ready countdown
        /// both draw into them.
        /// </summary>
        public UISprite[] m_TimeSecSprite;
        public GameObject itemSlotObject;
        /// <summary>
        /// Four slot backgrounds. Their layer decides whether touches reach them, and
        /// CheckDisableSlot dims them when a slot cannot be used.
        /// </summary>
        public UISprite[] itemSlotBG;
        public GameObject[] itemSlotOff;
        public UISprite[] m_ItemSlotIcon;
        public GameObject m_SlotOneDisableIcon;
        public GameObject m_SlotTwoDisableIcon;
        public GameObject m_SlotThreeDisableIcon;
        public GameObject m_SlotFourDisableIcon;
        public GameObject m_DamageEffect;

        public BattleFlightController flightControl;
        public BattleDriveController driveControl;
        public ItemEffectManager itemEffect;
        public UISprite iconDebuffSprite;
        public UISprite HPBarSprite;
        public UISprite TPBarSprite;
        public UILabel HPLabel;
        public UILabel TPLabel;

        public AudioClip[] clipSfx;
        /// <summary>
        /// WaitLoadScene waits until currentLoadAssetCount reaches this value. Only LoadSceneBundle
        /// raises that counter, by one, so this must be 0 or 1 for the wait to finish.
        /// </summary>
        public int maxLoadAssetCount;

        /// <summary>
        /// Instantiated by LoadSceneBundle. StartScene reads the QuickMenu and StatusBar components
        /// from these objects, so both must exist before the fade screen calls StartScene.
        /// </summary>
        GameObject quickMenuObject;
        GameObject statusBarObject;
        /// <summary>
        /// Filled by LoadBundleResult when the result screen is created.
        /// </summary>
        GameObject battleResult;
        /// <summary>
        /// Hidden in Start. ConnectedDroneFighterAction shows it with its connected text and closes
        /// it again after 3 s.
        /// </summary>
        GameObject dronefighterAlarm;
        GameObject textDroneFighterConnected;
        GameObject textDroneFighterDisconnected;

        LanneBex.Manager.LoadSceneManager sceneManager;
        Transform trUiRoot;
        UICamera uiCamera;
        /// <summary>
        /// There are three separate sources, so a shot or UI sound does not cut off a damage,
        /// countdown or end sound, and the looped turn-over sound can play beside both. All three
        /// are assigned in WaitLoadScene.
        /// </summary>
        AudioSource sndSfxOne;
        AudioSource sndSfxTwo;
        AudioSource sndTurtleTurn;

        /// <summary>
        /// Own member row, set only by SetMemberList. The offline shot paths write 0 into the place
        /// nibble and never read it.
        /// </summary>
        Member m_MyInfo;
        #region Fade Screen

        private FadeScreen m_FadeScreen;

        #endregion

        #region UI Panel
        private Lorvovan.Menu.QuickMenu quickMenu;
        private Lorvovan.Menu.StatusBar uiStatusBar;
        #endregion
        /// <summary>
        /// Own team. Online, SetMemberList sets it; offline, StartScene copies OFFLineTeam. It
        /// selects laser sounds, LED colours and the victory or defeat text.
        /// </summary>
        DorreniaPacket.TYPE_TEAM m_Team;
        /// <summary>
        /// Reference time for the Dronefighter search in LateUpdate. Moving it into the future
        /// delays the next attempt by that much.
        /// </summary>
        float checkDroneFighterSearchTime = 0.0f;
        /// <summary>
        /// HP actually removed by the latest OnlineUnderAttack, capped at what was left. It is sent
        /// in the PCS_WAR_ATTACK packet right afterwards, so that call must come first.
        /// </summary>
        uint nUnderAttackDecreaseHP;
        /// <summary>
        /// Vibration step for DamageVibrate; callers reset it to 0 when a hit lands.
        /// </summary>
        int nDamageVibrateCount;
        /// <summary>
        /// Own index in its team list from FindMyPlace, compared with the place nibble in
        /// AllyIrData. It stays 0 if the user is in neither list.
        /// </summary>
        int nMyPlace;
        int battleMode;
        int currentLoadAssetCount = 0;
        /// <summary>
        /// Step of the yellow and magenta debuff LED sequence. SendDebuffItemLed resets it to 0 and
        /// stops once it passes 5.
        /// </summary>
        int debuffItemLedCount;
        int joystickCount;

        /// <summary>
        /// Time of the last whole-second tick of the battle clock. ProcStatusGauge reads it too, so
        /// TP recovery and idle HP loss follow the same one-second cadence.
        /// </summary>
        float m_fCheckPlayTime = 0f;
        /// <summary>
        /// Time of the last countdown tick; ReadyTimeCount steps once each time a full second has
        /// passed since it.
        /// </summary>
        float checkReadyTime = 0f;
        float checkTpRecoveryTime = 0f;
        /// <summary>
        /// Number of one-second gauge steps spent not flying (Normal) or not driving (Drive). It is
        /// a float but only ever holds whole numbers.
        /// </summary>
        float checkDecreaseTime = 0f;
        /// <summary>
        /// Time of the last counted flight second in LateUpdate.
        /// </summary>
        float checkFlightTime = 0f;

        /// <summary>
        /// True from StartScene until StartBattle. While set, CheckOnlineStatus leaves an enabled
        /// flight control alone when the device reports Ready.
        /// </summary>
        bool isDoNotChangeLayer = false;
        /// <summary>
        /// Round phases. isReady holds during the countdown, isStart during play, and isEnd after
        /// PSC_WAR_END. LateUpdate runs the countdown and the deferred result check only while
        /// isStart is false.
        /// </summary>
        bool isReady = false;
        bool isStart = false;
        bool isEnd = false;
        /// <summary>
        /// Set as soon as the result bundle load begins, so LateUpdate, CheckOnlineStatus and
        /// BattleEndReceiveDone start it only once.
        /// </summary>
        bool isEnabledResult = false;
        /// <summary>
        /// Blocks a second room-out request from ButtonBackAction until RoomOutReceiveDone clears
        /// it.
        /// </summary>
        bool isBattleOutWork = false;
        /// <summary>
        /// Both flags are set on every hit and cleared together by OffInvincibility. The first
        /// blocks enemy IR in ApplyIrMessage; isUnderAttack blocks own shots and items in
        /// IsPossibleAttack.
        /// </summary>
        bool isInvincibility = false;
        /// <summary>
        /// While true, CheckLorvovanDataType drops every device packet.
        /// </summary>
        bool isEnablePopup = false;
        /// <summary>
        /// Set at the end of StartScene. Until then Escape in LateUpdate does nothing.
        /// </summary>
        bool isStartScene = false;
        /// <summary>
        /// Set and cleared by the drive controller's press and stop callbacks. In Drive battles it
        /// gates IR hits, idle HP loss and the input layer chosen at start.
        /// </summary>
        bool isDrive;
        bool isEnabledJoystick = false;
        bool isUnderAttack = false;
        bool isUseBuffItem;

        /// <summary>
        /// Prefix of the digit sprite names; a digit is appended, so 7 gives Num_7.
        /// </summary>
        string m_sNumSpriteName = "Num_";
        /// <summary>
        /// Per-slot flag that lets CheckDisableSlot restore a slot exactly once after dimming it.
        /// </summary>
        bool[] isItemSlotDisabled = new bool[4];

        string[] joystickKey = new string[12];

        /// <summary>
        /// Looks up scene objects by name, so Load Manager, UI Root with its Camera, FadeScreen and
        /// the DroneFighter Alarm children with Text 1 and Text 2 must exist. The two coroutines
        /// run side by side. One instantiates the menu bundles, and the other waits for that and
        /// for the scene before it sets up audio.
        /// </summary>
        void Start()
        {
            sceneManager = GameObject.Find("Load Manager").GetComponent<LanneBex.Manager.LoadSceneManager>();
            trUiRoot = GameObject.Find("UI Root").transform;
            uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();
            dronefighterAlarm = transform.FindChild("DroneFighter Alarm").gameObject;
            textDroneFighterConnected = dronefighterAlarm.transform.FindChild("Text 1").gameObject;
            textDroneFighterDisconnected = dronefighterAlarm.transform.FindChild("Text 2").gameObject;
            dronefighterAlarm.SetActive(false);
            textDroneFighterConnected.SetActive(false);
            textDroneFighterDisconnected.SetActive(false);
            m_FadeScreen = GameObject.Find("FadeScreen").GetComponent<FadeScreen>();
            // StartScene is handed to the fade screen as a callback rather than called here. It
            // uses quickMenuObject, statusBarObject and sndSfxOne, so it relies on both coroutines
            // having finished first.
            m_FadeScreen.m_StartScene = StartScene;
            GlobalInstance.Instance.IsReturnBattleMenu = true;
            // Server replies are routed here only when logged in; otherwise ReceiveDone and
            // ErrorDone never run in this scene.
            if (GlobalInstance.Instance.IsLogin)
            {
                NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
            }
            // Drive battles use no item slots and no TP, so those widgets are hidden; UpdateTPBar
            // also returns early in Drive mode.
            if (GlobalBattle.instance.battleMode == (int)BattleType.Drive)
            {
                itemSlotObject.SetActive(false);
                TPBarSprite.transform.parent.gameObject.SetActive(false);
            }
            StartCoroutine(LoadSceneBundle());
            StartCoroutine(WaitLoadScene());
        }
        /// <summary>
        /// Second stage of setup, run when the fade screen calls back. It binds the menu, status
        /// bar, pairing and controller callbacks and activates the controller for the mode. Online,
        /// it then waits for the server; offline, it starts a local five-second countdown.
        /// </summary>
        void StartScene()
        {
            quickMenu = quickMenuObject.GetComponent<Lorvovan.Menu.QuickMenu>();
            quickMenu.settingCloseAction = SettingResultAction;
            uiStatusBar = statusBarObject.GetComponent<Lorvovan.Menu.StatusBar>();
            uiStatusBar.buttonBackAction = ButtonBackAction;
            uiStatusBar.battleMainDisconnectPairingAction = DisconnectPairingAction;
            uiStatusBar.battleMainPairingSuccessAction = PairingSuccessAction;
            uiStatusBar.StartScene();
            // From here on, every packet from the paired device goes to CheckLorvovanDataType.
            PairingManager.instance.sceneReceiveData = CheckLorvovanDataType;
            // Keeps CheckOnlineStatus from tearing down flight control before the round begins;
            // StartBattle clears it.
            isDoNotChangeLayer = true;

            flightControl.stopAction = StopAction;
            flightControl.landingAction = LandingAction;
            flightControl.shootAction = OnShootAction;
            driveControl.m_PressDriveAction = DriveAction;
            driveControl.m_PressDriveStopAction = DriveStopAction;
            driveControl.m_ShootAction = OnShootAction;
            driveControl.connectedDroneFighterAction = ConnectedDroneFighterAction;
            driveControl.disconnectedDroneFighterAction = DisconnectDroneFighterAction;
            // Only one controller is active at a time: Normal battles get the flight controls and
            // every other mode gets the drive controls.
            if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
            {
                flightControl.gameObject.SetActive(true);
                driveControl.gameObject.SetActive(false);
            }
            else
            {
                driveControl.gameObject.SetActive(true);
                flightControl.gameObject.SetActive(false);
            }
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                flightControl.takeoffAction = OnlineTakeoffAction;
                // Tells the server this client has finished loading. The PSC_LOADING_END reply
                // reaches StartBattlePrepareTime through ReceiveDone.
                NetworkManager.instance.KeepConnect(DorreniaPacket.CS_Packet.PCS_LOADING_END);
                FindMyPlace();
                m_TextWait.SetActive(true);
                memberUIObject.SetActive(true);
            }
            else
            {
                flightControl.takeoffAction = OfflineTakeoffAction;

                // Offline there is no server handshake, so the countdown starts at once.
                // ReadyTimeCount lowers battleReadyTime from 5 each second and calls StartBattle
                // at 0.
                isReady = true;
                checkReadyTime = Time.time;
                GlobalBattle.instance.battleReadyTime = 5;
                m_TextReady.SetActive(true);
                if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
                {
                    // Copies the quick-slot item numbers into both player records; this call is
                    // made only in Normal battles.
                    SetOfflinePlayerItem();
                }
                m_Team = (DorreniaPacket.TYPE_TEAM)GlobalBattle.instance.OFFLineTeam;
            }
            if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
            {
                SetItemSlotIcon();
            }
            // Resets the round's shared state before SetPlayerStatus. Online, the clock counts
            // down from DefaultBattleTime; offline, it counts up from 0.
            GlobalBattle.instance.m_AttackUser = 99;
            GlobalBattle.instance.m_UnderAttackUser = 99;
            GlobalBattle.instance.isDead = false;
            GlobalBattle.instance.isBattleEnd = false;
            GlobalBattle.instance.m_BattleTime = GlobalInstance.Instance.IsBattleOnline ? GlobalBattle.instance.DefaultBattleTime : (ushort)0;
            GlobalBattle.instance.SetPlayerStatus();
            battleMode = GlobalBattle.instance.battleMode;
            // HP, TP 값 표시
            HPLabel.text = GlobalBattle.instance.m_OriginalPlayer.hp.ToString();
            TPLabel.text = GlobalBattle.instance.m_OriginalPlayer.tp.ToString();

            itemEffect.removeDebuffAction = RemoveDebuffItemAction;

            // Needs sndSfxOne from WaitLoadScene; playing it also marks the end of setup.
            PlaySfxOne((int)BattleSfx.Clip_Prepare, false);
            isStartScene = true;
        }
        /// <summary>
        /// Per-frame driver in a fixed order: Escape, flight-time accounting, Dronefighter search,
        /// then either the countdown and deferred result before play, or gauges, slot states and
        /// the clock during play. The Escape branch returns, so a frame with Escape skips
        /// everything else.
        /// </summary>
        void LateUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (isStartScene)
                {
                    // Escape goes back only when no menu is open and, if a device is paired, only
                    // while it does not report Flight, so Escape never leaves the scene while the
                    // paired device is flying.
                    if (quickMenu != null && !quickMenu.IsSubMenuShow() && !quickMenu.IsShow())
                    {
                        if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
                        {
                            ButtonBackAction();
                        }
                        else
                        {
                            if (PairingManager.instance.m_LorvovanState.modeFlight != Core.Lorvovan.Protocol.ModeFlight.Flight)
                            {
                                ButtonBackAction();
                            }
                        }
                    }
                }
                return;
            }
            // Counts whole seconds in flight while logged in. Every 60 of them sends one
            // PCS_FREE_FLIGHT packet and subtracts 60, so at 59 the next tick makes 60, sends, and
            // leaves 0. The counter lives on GlobalInstance and is not reset by this scene.
            if (PairingManager.instance.m_LorvovanState != null && GlobalInstance.Instance.IsLogin && PairingManager.instance.m_LorvovanState.modeFlight == Core.Lorvovan.Protocol.ModeFlight.Flight)
            {
                if (Time.time - checkFlightTime >= 1.0f)
                {
                    checkFlightTime = Time.time;
                    GlobalInstance.Instance.CurrentFlightTime++;
                    if (GlobalInstance.Instance.CurrentFlightTime >= 60)
                    {
                        GlobalInstance.Instance.CurrentFlightTime -= 60;
                        NetworkManager.instance.KeepConnect(DorreniaPacket.CS_Packet.PCS_FREE_FLIGHT, (byte)0);
                    }
                }
            }
            // While no Dronefighter is connected, search for one every 5 s, as Single does; only the
            // drive controller takes its reports.
            if (battleMode != (int)BattleType.Normal && !driveControl.IsEnabledDroneFighter() && (Time.time - checkDroneFighterSearchTime) >= dronefighterSearchTime)
            {
                // If a Dronefighter is available, control starts and the reference moves 10 s
                // ahead, so with the 5 s test the next try comes 15 s later (start at 100 s, next
                // check at 115 s). If none is available, the next try comes 5 s later.
                if (NativeMainBridge.Instance.IsDroneFighterAvailable())
                {
                    checkDroneFighterSearchTime = Time.time + (dronefighterSearchTime * 2);
                    NativeMainBridge.Instance.StartDroneFighterControl(driveControl.ReceiveSerialDataAction);
                }
                else
                {
                    checkDroneFighterSearchTime = Time.time;
                }
            }
            // Before play only the countdown runs. After an end packet, the result screen is
            // created here once no menu is open and the device no longer reports Flight; this
            // covers ends that BattleEndReceiveDone could not show at once.
            if (!isStart)
            {
                ReadyTimeCount();
                if (isEnd && !isEnabledResult)
                {
                    if (!quickMenu.IsShow() && !quickMenu.IsSubMenuShow())
                    {
                        if (PairingManager.instance.m_LorvovanState.modeFlight != Core.Lorvovan.Protocol.ModeFlight.Flight)
                        {
                            CreateResult();
                        }
                    }
                }
                return;
            }

            // Runs before the clock step, so both see the same elapsed second before the clock
            // resets m_fCheckPlayTime.
            ProcStatusGauge();
            CheckDisableSlot();

            if (GlobalInstance.Instance.IsBattleOnline)
            {
                OnlineTimeCount();
            }
            else
            {
                OfflineTimeCount();
            }
        }

#region Load Scene Bundle
        /// <summary>
        /// Downloads the result bundle from BundlePath and parents its main asset under UI Root.
        /// Unload(false) frees the bundle but keeps the instantiated copy. Afterwards the UI camera
        /// accepts only the SubMenu2 layer, whether or not the load worked, so battle controls stop
        /// taking touches.
        /// </summary>
        IEnumerator LoadBundleResult()
        {
            string stpath = System.IO.Path.Combine(LanneBex.Global.GlobalInstance.Instance.BundlePath, "BattleResult.unity3d");
            WWW wResult = new WWW(stpath);
            yield return wResult;

            if (wResult.error == null)
            {
                battleResult = MonoBehaviour.Instantiate(wResult.assetBundle.mainAsset) as GameObject;
                SetTransform(battleResult.transform);
                wResult.assetBundle.Unload(false);
            }
            wResult.Dispose();
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("SubMenu2");
        }
        /// <summary>
        /// Loads QuickMenu and then StatusBar, one after the other. A failed download leaves its
        /// object null and is not retried. The load counter still rises by one at the end, after
        /// both attempts.
        /// </summary>
        IEnumerator LoadSceneBundle()
        {
            string stpath = System.IO.Path.Combine(LanneBex.Global.GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
            WWW wsubMenu = new WWW(stpath);
            yield return wsubMenu;

            if (wsubMenu.error == null)
            {
                quickMenuObject = MonoBehaviour.Instantiate(wsubMenu.assetBundle.mainAsset) as GameObject;
                SetTransform(quickMenuObject.transform);
                wsubMenu.assetBundle.Unload(false);
            }
            wsubMenu.Dispose();
            wsubMenu = null;
            // Waits one frame before starting the second download.
            yield return 0;

            stpath = System.IO.Path.Combine(LanneBex.Global.GlobalInstance.Instance.BundlePath, "StatusBar.unity3d");
            wsubMenu = new WWW(stpath);
            yield return wsubMenu;

            if (wsubMenu.error == null)
            {
                statusBarObject = MonoBehaviour.Instantiate(wsubMenu.assetBundle.mainAsset) as GameObject;
                SetTransform(statusBarObject.transform);
                wsubMenu.assetBundle.Unload(false);
            }
            wsubMenu.Dispose();
            currentLoadAssetCount++;
        }
#endregion

#region Function
        void AllyIrData(int nTeam, int nPlace, uint nItemNum)
        {
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                if (GlobalBattle.instance.isDead || isEnd) // 사망시, 배틀 끝나면 점수 안나옴.
                {
                    return;
                }
            }
            else
            {
                if (GlobalBattle.instance.isDead)
                {
                    return;
                }
            }
            if (nItemNum == 99) // 아이템 99는 없는 아이템
            {
                return;
            }

            if (nPlace == nMyPlace)
            {
                return;
            }
        }
        /// <summary>
        /// Decodes a received IR word and splits it into ally and enemy hits. BitConverter.GetBytes
        /// mirrors the ToUInt32 packing in OnShootAction, so byte 0 holds team in the high nibble
        /// and place in the low one. For example, 0x13 gives team 1, place 3.
        /// </summary>
        private void ApplyIrMessage(Core.Lorvovan.Protocol.IrMessage irMessage)
        {
            Core.Lorvovan.Protocol.Direction irDirection = irMessage.direction;
            byte[] irData = BitConverter.GetBytes(irMessage.irData);
            byte nTeam = (byte)(irData[0] >> 4);
            int nPlace = irData[0] & 0x0F;
            byte groupKey = irData[1];
            byte drone_type = irData[2];
            byte nItemNum = irData[3];

            // Shots carrying another group key are dropped before any other check.
            if (groupKey != GlobalBattle.instance.GroupKey)
            {
                return;
            }

            bool isMyTeam = false;
            // The team is compared with the buffed player record, not with m_Team.
            isMyTeam = (nTeam == GlobalBattle.instance.m_BuffPlayer.team) ? true : false;
            if (isMyTeam)
            {
                AllyIrData(nTeam, nPlace, nItemNum);
            }
            else
            {
                if (isInvincibility) //무적.
                {
                    return;
                }
                if (GlobalBattle.instance.isDead) //사망중에 공격 안당함.
                {
                    return;
                }
                if (GlobalBattle.instance.m_BuffPlayer.itemEffect.Invincible)
                {
                    return;
                }

                // Hits only count while the device reports Flight, and this check is made in every
                // battle mode.
                if (PairingManager.instance.m_LorvovanState.modeFlight != Core.Lorvovan.Protocol.ModeFlight.Flight)
                {
                    return;
                }
                // While a debuff item is active, an item hit is reduced to a plain shot by forcing
                // item 0.
                if (itemEffect.GetApplyDebuffItem() != null)
                {
                    nItemNum = 0;
                }

                if (GlobalInstance.Instance.IsBattleOnline) // 배틀 온라인일 경우.
                {
                    // 같은 그룹 번호를 갖는 데이터만.
                    if (groupKey == GlobalBattle.instance.GroupKey)
                    {
                        if (GlobalInstance.Instance.IsLogin)
                        {
                            OnlineEnermyIrData(nTeam, nPlace, nItemNum);
                        }
                    }
                }
                else // 배틀 오프라인 일 경우.
                {
                    OfflineEnermyIrData(nTeam, nPlace, drone_type, nItemNum);
                }
            }
        }
        /// <summary>
        /// Applies the effect of the item carried by a hit or server attack; 0 means a plain shot
        /// and does nothing. Control items go to ApplyControlItem and attack items to
        /// ProcessEnermyAttack. Other effect types only reach the debuff icon check.
        /// </summary>
        void ApplyUnderAttackItem(uint itemNum)
        {
            if (itemNum == 0)
            {
                return;
            }
            ItemStatus item = ItemManager.Instance.GetItem(itemNum);
            if (item.effectType == EffectType.Effect_Control)
            {
                itemEffect.ApplyControlItem(item);
            }
            else if (item.effectType == EffectType.Effect_Attack)
            {
                itemEffect.ProcessEnermyAttack(item);
            }
            // When the effect manager flags a newly applied debuff, the flag is cleared and the
            // item's icon is shown; RemoveDebuffItemAction hides it again.
            if (itemEffect.IsApplyDebuffItem())
            {
                itemEffect.SetDebuffApplyState(false);
                iconDebuffSprite.enabled = true;
                iconDebuffSprite.spriteName = ItemManager.Instance.GetSpriteName(itemNum);
            }
        }
        /// <summary>
        /// Uses one quick-slot item. It refuses while attacks are blocked or an HP condition fails,
        /// then branches on the processing mode. Server items do nothing here, instant items run
        /// locally with a green arm flicker, and the rest are fired as IR carrying the item number.
        /// The effect and the TP cost follow only when the item counts as used.
        /// </summary>
        void ApplyUseItem(ItemStatus item)
        {
            if (!IsPossibleAttack() || !IsPossibleHPItem(item))
            {
                return;
            }
            bool isUsable = true;

            if (item.processMode == ProcessingMode.Process_Server)
            {
            }
            else if (item.processMode == ProcessingMode.Process_Instant)
            {
                // ProcessInstantly decides whether the item was really used; a false result skips
                // the effect and the TP cost below.
                isUsable = itemEffect.ProcessInstantly(item);
                Core.Lorvovan.Protocol.LedEvent ledEvent = new Core.Lorvovan.Protocol.LedEvent();
                ledEvent.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmFlicker;
                ledEvent.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Green;
                ledEvent.ledEvent.interval = 255;
                ledEvent.ledEvent.repeat = 4;
                PairingManager.instance.SendData(ledEvent.ToTransferDataBlock());
            }
            else
            {
                // A DisabledAttack effect blocks fired items just as it blocks normal shots, and
                // it returns before any TP is spent.
                if (GlobalBattle.instance.m_BuffPlayer.itemEffect.DisabledAttack)
                {
                    return;
                }
                OnShootItem(item);
            }

            if (!isUsable)
            {
                return;
            }
            UseItemEffect(item);
            GlobalBattle.instance.m_BuffPlayer.tp -= item.UseTP;
            UpdateTPBar();
            UpdateHPBar();
        }
        /// <summary>
        /// Moves the shoot lever (the left one in Mode1, otherwise the right one) and all four item
        /// slots onto the Ready layer. While the camera accepts only Flight during the countdown,
        /// the other lever still works but shooting and items do not; StartBattle moves them back.
        /// </summary>
        void AttackUiDisable()
        {
            if (GlobalInstance.Instance.droneSetting.flightControlMode == (uint)NativeMainBridge.FlightControlMode.Mode1)
            {
                flightControl.m_LeftLeverArea.layer = LayerMask.NameToLayer("Ready");
            }
            else
            {
                flightControl.m_RightLeverArea.layer = LayerMask.NameToLayer("Ready");
            }
            for (int i = 0; i < 4; ++i)
            {
                itemSlotBG[i].gameObject.layer = LayerMask.NameToLayer("Ready");
            }
        }
        /// <summary>
        /// Invoked by name InvincibilityTime after each hit, ending both the ignore-IR window and
        /// the no-attack window.
        /// </summary>
        void OffInvincibility()
        {
            isInvincibility = false;
            isUnderAttack = false;
        }
        /// <summary>
        /// Maps device state packets to UI input layers offline. Only the two flight device modes
        /// are handled; any other device mode leaves the UI unchanged.
        /// </summary>
        void CheckOfflineStatus(Core.Lorvovan.Protocol.State stateData)
        {
            if (quickMenu == null)
                return;

            if (stateData.modeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.Flight || stateData.modeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.FlightNoGuard)
            {
                switch (stateData.modeFlight)
                {
                    case Core.Lorvovan.Protocol.ModeFlight.TakeOff:
                    case Core.Lorvovan.Protocol.ModeFlight.Flight:
                        // The first TakeOff or Flight packet enables the controls and limits
                        // touches to the Flight layer; during the countdown the shoot parts are
                        // then moved to Ready. Later packets only silence the turn-over sound,
                        // because the drone is flying again.
                        if (!flightControl.IsEnabled())
                        {
                            flightControl.EnableControl();
                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
                            if (isReady)
                            {
                                AttackUiDisable();   // shoot
                            }
                        }
                        else
                        {
                            if (sndTurtleTurn.isPlaying)
                            {
                                sndTurtleTurn.Stop();
                            }
                        }
                        flightControl.ChangeLayerStopButton("Flight");
                        break;
                    // During landing only the Landing layer takes touches. The mask is written
                    // only when it differs.
                    case Core.Lorvovan.Protocol.ModeFlight.Landing:
                        if (uiCamera.eventReceiverMask != 1 << LayerMask.NameToLayer("Landing"))
                        {
                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Landing");
                        }
                        break;
                    case Core.Lorvovan.Protocol.ModeFlight.Ready:
                        // A Ready report with a non-normal sensor orientation means the drone lies
                        // upside down. The turn-over UI opens unless a menu is showing, and the
                        // turtle sound loops until the drone is righted.
                        if (stateData.sensorOrientation != Core.Lorvovan.Protocol.SensorOrientation.Normal)
                        {
                            if (!flightControl.IsEnabledTurnOver())
                            {
                                if (!quickMenu.IsShow() && !quickMenu.IsSubMenuShow())
                                {
                                    flightControl.EnableTurnOver();
                                    uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                                }
                            }
                            if (!sndTurtleTurn.isPlaying)
                            {
                                PlaySfxTurtleTurn((int)BattleSfx.Clip_TurtleTurn, true);
                            }
                        }
                        else
                        {
                            // Upright and landed: a dead player loses all controls, and otherwise
                            // an enabled flight control is shut and the Default layer restored.
                            if (GlobalBattle.instance.isDead)
                            {
                                flightControl.AllDisable();
                            }
                            else
                            {
                                if (flightControl.IsEnabled())
                                {
                                    DisabledControl();
                                    uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                                }
                            }
                            // If touches are still limited to another layer, they go back to
                            // Default only when no menu or popup is open and no countdown is
                            // running. If the layer is already Default, a leftover turn-over UI is
                            // closed.
                            if (uiCamera.eventReceiverMask != 1 << LayerMask.NameToLayer("Default"))
                            {
                                Debug.Log("7.ApplyStatus");
                                if (!quickMenu.IsShow() && !quickMenu.IsSubMenuShow() && !isReady && !PopupManager.instance.IsShow())
                                {
                                    uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default"); // NGUI On
                                }
                            }
                            else
                            {
                                if (flightControl.IsEnabledTurnOver())
                                {
                                    sndTurtleTurn.Stop();
                                    flightControl.DisableTurnOver();
                                }
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Offline hit. Damage is computed locally from the shooter's drone type and applied. Then
        /// come the item effect, LEDs, sound, the number popup and 2 s of invincibility, and
        /// DamageVibrate runs from 0.2 s every 1.1 s for two vibrations.
        /// </summary>
        void OfflineEnermyIrData(int nTeam, int nPlace, byte bDrone, uint nItemNum)
        {
            uint damage = GetOfflineDamage(bDrone, nItemNum);
            OfflineUnderAttack(damage);
            ApplyUnderAttackItem(nItemNum);
            UpdateOfflinePlayer(damage);
            // Reset before SendUnderAttackCommand, so the debuff LED sequence starts from its
            // first step.
            debuffItemLedCount = 0;
            nDamageVibrateCount = 0;
            isInvincibility = true;
            isUnderAttack = true;
            int sfxIndex = (int)BattleSfx.Clip_Damage;
            if (nItemNum != 0)
            {
                SendUnderAttackCommand(true);
                sfxIndex = (int)BattleSfx.Clip_ItemDamage;
                // Sent once directly, on top of the repeating schedule that SendUnderAttackCommand
                // starts. With the counter at 1 this sends magenta; the 0.4 s repeats then send
                // yellow, magenta, yellow and magenta, and stop once the counter passes 5.
                SendDebuffItemLed();
            }
            else
            {
                SendUnderAttackCommand(false);
            }
            PlaySfxTwo(sfxIndex, false);
            CreateDamageValueEffect(damage);
            if (!m_DamageEffect.activeSelf)
            {
                m_DamageEffect.SetActive(true);
            }

            // Invoke and InvokeRepeating find methods by name, so renaming OffInvincibility or
            // DamageVibrate would stop them without a compile error.
            Invoke("OffInvincibility", InvincibilityTime);
            InvokeRepeating("DamageVibrate", 0.2f, 1.1f);
        }
        /// <summary>
        /// Online counterpart of CheckOfflineStatus. It ignores data once the result screen is up,
        /// and it reacts to the flight mode alone, without checking the device mode.
        /// </summary>
        void CheckOnlineStatus(Core.Lorvovan.Protocol.State stateData)
        {
            if (isEnabledResult || quickMenu == null)
                return;
            switch (stateData.modeFlight)
            {
                case Core.Lorvovan.Protocol.ModeFlight.Flight:
                    if (!flightControl.IsEnabled())
                    {
                        flightControl.EnableControl();
                        // During the countdown the camera accepts only the Ready layer and the
                        // left lever area joins it. Outside the countdown, touches go to the
                        // Flight layer.
                        if (isReady)
                        {
                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Ready");
                            flightControl.m_LeftLeverArea.layer = LayerMask.NameToLayer("Ready");   // shoot
                        }
                        else
                        {
                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
                        }
                    }
                    else
                    {
                        if (sndTurtleTurn.isPlaying)
                        {
                            sndTurtleTurn.Stop();
                        }
                    }
                    flightControl.ChangeLayerStopButton("Flight");
                    break;
                case Core.Lorvovan.Protocol.ModeFlight.Landing:
                    if (uiCamera.eventReceiverMask != 1 << LayerMask.NameToLayer("Landing"))
                    {
                        uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Landing");
                    }
                    break;
                case Core.Lorvovan.Protocol.ModeFlight.Ready:
                    if (stateData.sensorOrientation != Core.Lorvovan.Protocol.SensorOrientation.Normal)
                    {
                        if (!flightControl.IsEnabledTurnOver())
                        {
                            flightControl.EnableTurnOver();
                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                        }
                        if (!sndTurtleTurn.isPlaying)
                        {
                            PlaySfxTurtleTurn((int)BattleSfx.Clip_TurtleTurn, true);
                        }
                    }
                    else
                    {
                        // Landed and upright: an enabled control is shut unless isDoNotChangeLayer
                        // still holds from StartScene. During the countdown the left lever goes
                        // back to the Flight layer instead of the mask being reset.
                        if (flightControl.IsEnabled() && !isDoNotChangeLayer)
                        {
                            DisabledControl();
                            if (!isReady)
                            {
                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                            }
                            else
                            {
                                flightControl.m_LeftLeverArea.layer = LayerMask.NameToLayer("Flight"); // shoot
                            }
                        }
                        else if (uiCamera.eventReceiverMask != 1 << LayerMask.NameToLayer("Default"))
                        {
                            if (!quickMenu.IsShow() && !quickMenu.IsSubMenuShow() && !isReady)
                            {
                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default"); // NGUI On
                            }
                        }
                        else
                        {
                            if (flightControl.IsEnabledTurnOver())
                            {
                                sndTurtleTurn.Stop();
                                flightControl.DisableTurnOver();
                            }
                        }

                        // An ended round shows its result here once the device is landed and
                        // upright.
                        if (isEnd && !isEnabledResult)
                        {
                            CreateResult();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Online hit. The shooter is looked up from team and place, damage is computed from its
        /// attack stat, and HP is lowered locally. The actual HP loss is then reported with
        /// PCS_WAR_ATTACK, naming the attacker and the item. The phone vibrates at once, and
        /// DamageVibrate adds two more vibrations at 1.1 s and 2.2 s.
        /// </summary>
        void OnlineEnermyIrData(int nTeam, int nPlace, uint nItemNum)
        {
            uint attackUser = 0;
            uint damage = 0;
            // attackUser stays 0 when no member of that team has the place.
            attackUser = GetAttackEnemy((DorreniaPacket.TYPE_TEAM)nTeam, nPlace);
            damage = GetOnlineDamage((DorreniaPacket.TYPE_TEAM)nTeam, attackUser, nItemNum);
            ApplyUnderAttackItem(nItemNum);
            OnlineUnderAttack(damage);
            // Must follow OnlineUnderAttack, which fills nUnderAttackDecreaseHP with this hit's
            // actual loss.
            NetworkManager.instance.KeepConnect(DorreniaPacket.CS_Packet.PCS_WAR_ATTACK, nUnderAttackDecreaseHP, attackUser, (ushort)nItemNum);
            bool isItem = nItemNum == 0 ? false : true;
            SendUnderAttackCommand(isItem);
            int sfxIndex = isItem == true ? (int)BattleSfx.Clip_ItemDamage : (int)BattleSfx.Clip_Damage;
            PlaySfxTwo(sfxIndex, false);
            Handheld.Vibrate();
            nDamageVibrateCount = 0;
            isInvincibility = true;
            isUnderAttack = true;
            CreateDamageValueEffect(damage);
            if (!m_DamageEffect.activeSelf)
            {
                m_DamageEffect.SetActive(true);
            }
            Invoke("OffInvincibility", InvincibilityTime);
            InvokeRepeating("DamageVibrate", 1.1f, 1.1f);
        }

        /// <summary>
        /// Handles PSC_WAR_END. m_nResult names the winning side and is compared with m_Team to
        /// show victory or defeat; a draw or any unknown value shows draw. The result screen
        /// appears now only when no device is paired and no menu is open; otherwise LateUpdate or
        /// CheckOnlineStatus creates it later.
        /// </summary>
        void BattleEndReceiveDone()
        {
            DorreniaPacket.TYPE_PSC_WAR_END endTeam = (DorreniaPacket.TYPE_PSC_WAR_END)NetworkManager.instance.m_nResult;
            GlobalBattle.instance.winTeam = (byte)NetworkManager.instance.m_nResult;
            string clipName = string.Empty;
            if (endTeam == DorreniaPacket.TYPE_PSC_WAR_END.TYPE_PSC_WAR_END_BLUE)
            {
                if (m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE)
                {
                    m_TextVictory.SetActive(true);
                    clipName = "BattleText_Victory";
                }
                else
                {
                    m_TextDefeat.SetActive(true);
                    clipName = "BattleText_Defeat";
                }
            }
            else if (endTeam == DorreniaPacket.TYPE_PSC_WAR_END.TYPE_PSC_WAR_END_RED)
            {
                if (m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_RED)
                {
                    m_TextVictory.SetActive(true);
                    clipName = "BattleText_Victory";
                }
                else
                {
                    m_TextDefeat.SetActive(true);
                    clipName = "BattleText_Defeat";
                }
            }
            else if (endTeam == DorreniaPacket.TYPE_PSC_WAR_END.TYPE_PSC_WAR_END_DRAW)
            {
                m_TextDraw.SetActive(true);
                clipName = "BattleText_Draw";
            }
            else
            {
                m_TextDraw.SetActive(true);
                clipName = "BattleText_Draw";
            }
            isStart = false;
            isEnd = true;
            GlobalBattle.instance.isBattleEnd = true;
            m_TextReady.SetActive(false);
            m_TextWait.SetActive(false);
            // The clip name must exist on this object's Animation component.
            GetComponent<Animation>().Play(clipName);
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
            {
                if (!quickMenu.IsShow() && !quickMenu.IsSubMenuShow())
                {
                    CreateResult();
                }
            }
            PlaySfxTwo((int)BattleSfx.Clip_Battle_End, false);
        }
        /// <summary>
        /// Leaves the battle. Offline it goes straight to BattleMenu, and online without login to
        /// MainMenu. Online with login it asks the server for room-out and waits for PSC_ROOM_OUT,
        /// ignoring repeated presses in the meantime.
        /// </summary>
        void ButtonBackAction()
        {
            if (isBattleOutWork)
            {
                return;
            }
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                if (!GlobalInstance.Instance.IsLogin)
                {
                    sceneManager.MoveScene("MainMenu");
                    return;
                }
                isBattleOutWork = true;
                NetworkManager.instance.KeepConnect(DorreniaPacket.CS_Packet.PCS_ROOM_OUT);
            }
            else
            {
                sceneManager.MoveScene("BattleMenu");
                return;
            }
        }
        /// <summary>
        /// Room-out request without the isBattleOutWork guard; it is refused while flight control
        /// is enabled.
        /// </summary>
        public void ButtonMenu()
        {
            if (flightControl.IsEnabled())
            {
                return;
            }
            NetworkManager.instance.KeepConnect(DorreniaPacket.CS_Packet.PCS_ROOM_OUT);
        }
        /// <summary>
        /// The slot buttons map to quick-slot indexes 0 to 3 of the current battle mode. An empty
        /// or unavailable slot only plays the disabled sound.
        /// </summary>
        public void ButtonSlotFour()
        {
            if (!QuickSlotManager.instance.IsItemExists(battleMode, 3) || !QuickSlotManager.instance.IsAvailable(battleMode, 3))
            {
                PlaySfxOne((int)BattleSfx.Clip_DisabledItem, false);
                return;
            }
            ItemStatus item = QuickSlotManager.instance.GetItem(battleMode, 3);
            ApplyUseItem(item);
        }
        /// <summary>
        /// Same as ButtonSlotFour, for index 0.
        /// </summary>
        public void ButtonSlotOne()
        {
            if (!QuickSlotManager.instance.IsItemExists(battleMode, 0) || !QuickSlotManager.instance.IsAvailable(battleMode, 0))
            {
                PlaySfxOne((int)BattleSfx.Clip_DisabledItem, false);
                return;
            }
            ItemStatus item = QuickSlotManager.instance.GetItem(battleMode, 0);
            ApplyUseItem(item);
        }
        public void ButtonSlotThree()
        {
            if (!QuickSlotManager.instance.IsItemExists(battleMode, 2) || !QuickSlotManager.instance.IsAvailable(battleMode, 2))
            {
                PlaySfxOne((int)BattleSfx.Clip_DisabledItem, false);
                return;
            }
            ItemStatus item = QuickSlotManager.instance.GetItem(battleMode, 2);
            ApplyUseItem(item);
        }
        public void ButtonSlotTwo()
        {
            if (!QuickSlotManager.instance.IsItemExists(battleMode, 1) || !QuickSlotManager.instance.IsAvailable(battleMode, 1))
            {
                PlaySfxOne((int)BattleSfx.Clip_DisabledItem, false);
                return;
            }
            ItemStatus item = QuickSlotManager.instance.GetItem(battleMode, 1);
            ApplyUseItem(item);
        }
        /// <summary>
        /// Runs every frame during play. A filled slot that QuickSlotManager reports unavailable is
        /// dimmed to alpha 0.3 with its off overlay shown, and the alpha test makes this happen
        /// once. When the slot becomes available again, the flag restores full alpha and hides the
        /// overlay. Empty slots are left untouched.
        /// </summary>
        void CheckDisableSlot()
        {
            for (int i = 0; i < 4; ++i)
            {
                if (QuickSlotManager.instance.IsItemExists(battleMode, i))
                {
                    if (!QuickSlotManager.instance.IsAvailable(battleMode, i))
                    {
                        if (itemSlotBG[i].alpha != TPRecoveryTime)
                        {
                            isItemSlotDisabled[i] = true;
                            itemSlotBG[i].alpha = TPRecoveryTime;
                            m_ItemSlotIcon[i].alpha = TPRecoveryTime;
                            itemSlotOff[i].SetActive(true);
                        }
                    }
                    else
                    {
                        if (isItemSlotDisabled[i])
                        {
                            isItemSlotDisabled[i] = false;
                            itemSlotBG[i].alpha = 1.0f;
                            m_ItemSlotIcon[i].alpha = 1.0f;
                            itemSlotOff[i].SetActive(false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Plays the alert once, as HP crosses down to 30% of full HP. With full HP 1000 the line
        /// is 300, so 320 to 280 sounds, but 280 to 250 does not because HP was already below.
        /// </summary>
        void CheckHPAlert(uint prevHP, uint currentHP)
        {
            float alertHP = (float)GlobalBattle.instance.m_OriginalPlayer.hp * TPRecoveryTime;
            bool isHpHigher = (float)prevHP > alertHP ? true : false;
            if (isHpHigher)
            {
                if ((float)currentHP <= alertHP)
                {
                    PlaySfxTwo((int)BattleSfx.Clip_HP_Alert, false);
                }
            }
        }
        /// <summary>
        /// Depth-first: sets the named layer on the object and on every descendant.
        /// </summary>
        void ChangeLayersRecursively(Transform trans, string name)
        {
            trans.gameObject.layer = LayerMask.NameToLayer(name);
            foreach (Transform child in trans)
            {
                ChangeLayersRecursively(child, name);
            }
        }
        /// <summary>
        /// Entry point for every packet from the paired device. Data is dropped when no device is
        /// paired, while isEnablePopup is set, or while the quick menu is shown. Byte 0 is the data
        /// type, and the remaining bytes are copied out as the payload for the parser.
        /// </summary>
        void CheckLorvovanDataType(byte[] data)
        {
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None || isEnablePopup)
            {
                return;
            }
            if (quickMenu.IsShow())
            {
                return;
            }
            Core.Lorvovan.Protocol.DataType dataType = (Core.Lorvovan.Protocol.DataType)data[0];
            byte[] parsingData = new byte[data.Length - 1];
            Array.ConstrainedCopy(data, 1, parsingData, 0, data.Length - 1);
            // State packets are handled in every phase, while IR packets are handled only during
            // play.
            if (dataType == Core.Lorvovan.Protocol.DataType.State)
            {
                if (GlobalInstance.Instance.IsBattleOnline)
                {
                    CheckOnlineStatus(Core.Lorvovan.Protocol.State.parse(parsingData));
                }
                else
                {
                    CheckOfflineStatus(Core.Lorvovan.Protocol.State.parse(parsingData));
                }
            }
            else if (dataType == Core.Lorvovan.Protocol.DataType.IrMessage && isStart)
            {
                // A hit registers only while the own device is active: flying in Normal battles,
                // driving in Drive battles.
                if (LanneBex.Global.GlobalBattle.instance.battleMode == (int)LanneBex.Etc.BattleType.Normal)
                {
                    if (PairingManager.instance.m_LorvovanState.modeFlight != Core.Lorvovan.Protocol.ModeFlight.Flight)
                    {
                        return;
                    }
                }
                else if (LanneBex.Global.GlobalBattle.instance.battleMode == (int)LanneBex.Etc.BattleType.Drive)
                {
                    if (!isDrive)
                    {
                        return;
                    }
                }
                ApplyIrMessage(Core.Lorvovan.Protocol.IrMessage.parse(parsingData));
            }
        }
        /// <summary>
        /// Decides whether an item named in a server attack also takes effect on this player.
        /// Unknown items never do, and among known ones only those with ApplyRange 4 do.
        /// </summary>
        bool CheckServerUnderAttackItem(uint itemNum)
        {
            ItemStatus item = ItemManager.Instance.GetItem(itemNum);
            if (item == null)
            {
                return false;
            }
            if(item.ApplyRange == 4)
            {
                return true;
            }
            return false;
        }
        void CheckTimeDebuffItem()
        {

        }
        /// <summary>
        /// Invoked by name 3 s after ConnectedDroneFighterAction opens the alarm.
        /// </summary>
        void CloseDroneFighterAlarm()
        {
            dronefighterAlarm.GetComponent<Animation>().Play("Camera_sign_close");
        }
        void ConnectedDroneFighterAction()
        {
            dronefighterAlarm.SetActive(true);
            textDroneFighterConnected.SetActive(true);
            textDroneFighterDisconnected.SetActive(false);
            dronefighterAlarm.GetComponent<Animation>().Play("Camera_sign_open");
            Invoke("CloseDroneFighterAlarm", 3.0f);
        }
        /// <summary>
        /// Empties a radial sprite over CoolTime seconds. Each call subtracts deltaTime / CoolTime
        /// from fillAmount, clamps at 0 and returns the new value, so with CoolTime 4 a 0.02 s
        /// frame removes 0.005.
        /// </summary>
        float CoolTimeMasking(UISprite spr, float CoolTime)
        {
            float downSpeed = 1.0f / CoolTime;
            float nowTime = spr.fillAmount - (Time.deltaTime * downSpeed);	//현재 시간
            if (nowTime < 0)
            {
                nowTime = 0;
            }
            spr.fillAmount = nowTime;

            return nowTime;
        }
        /// <summary>
        /// Loads the ValueEffect prefab from Resources on every hit and places it at this object's
        /// origin at unit scale.
        /// </summary>
        void CreateDamageValueEffect(uint nDamage)
        {
            GameObject valueEffect = Instantiate(Resources.Load("Battle/ValueEffect")) as GameObject;
            valueEffect.GetComponent<ValueEffect>().StartEffect((int)nDamage, ValueType.Damage_Value);
            valueEffect.transform.parent = transform;
            valueEffect.transform.localPosition = new Vector3(0, 0, 0);
            valueEffect.transform.localScale = new Vector3(1, 1, 1);
        }
        /// <summary>
        /// The flag is set before the load starts, so the other callers that test it cannot start a
        /// second load while the download runs.
        /// </summary>
        void CreateResult()
        {
            isEnabledResult = true;
            StartCoroutine(LoadBundleResult());
        }
        /// <summary>
        /// Called repeatedly by InvokeRepeating after a hit. The first two calls vibrate and the
        /// third cancels the schedule, so each schedule adds two vibrations.
        /// </summary>
        void DamageVibrate()
        {
            if (nDamageVibrateCount == 0)
            {
                nDamageVibrateCount++;
                Handheld.Vibrate();
                return;
            }
            if (nDamageVibrateCount >= 2)
            {
                CancelInvoke("DamageVibrate");
                return;
            }
            else
            {
                nDamageVibrateCount++;
                Handheld.Vibrate();
            }
        }
        void Defense()
        {
        }
        /// <summary>
        /// Shuts whichever controller matches the device's current mode, then returns touches to
        /// the Default layer.
        /// </summary>
        void DisabledControl()
        {
            if (PairingManager.instance.m_LorvovanState.modeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.Drive)
            {
                driveControl.DisableControl();
            }
            else
            {
                if (PairingManager.instance.m_LorvovanState.modeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.Flight || PairingManager.instance.m_LorvovanState.modeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.FlightNoGuard)
                {
                    flightControl.DisableControl();
                }
            }
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default"); // NGUI On
        }
        void DisableItemEffect()
        {
            useItemEffect.SetActive(false);
        }
        /// <summary>
        /// Walks the counts of the global team lists, so the UI row arrays must be at least as long
        /// as those lists.
        /// </summary>
        void DisableMemberList()
        {
            for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; ++i)
            {
                m_BlueTeam[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; ++i)
            {
                m_RedTeam[i].gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Stops control and moves the search reference 10 s ahead, so with the 5 s test in
        /// LateUpdate the next search comes 15 s later.
        /// </summary>
        void DisconnectDroneFighterAction()
        {
            checkDroneFighterSearchTime = Time.time + HPDecreaseTime;
            NativeMainBridge.Instance.StopDroneFighterControl();
        }
        /// <summary>
        /// On pairing loss, shuts the active controller and stops a sound still playing on the
        /// first effect source.
        /// </summary>
        void DisconnectPairingAction()
        {
            DisabledControl();
            if (sndSfxOne.isPlaying)
            {
                sndSfxOne.Stop();
            }
        }
        /// <summary>
        /// Resets the login. Online it also empties the team lists, clears the event mask and
        /// battle objects, and returns to MainMenu.
        /// </summary>
        void DisconnectServerAction()
        {
            GlobalInstance.Instance.m_Login.Init();
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                GlobalBattle.instance.m_BlueTeam.Clear();
                GlobalBattle.instance.m_RedTeam.Clear();
                GlobalInstance.Instance.ClearEventMask();
                GlobalBattle.instance.DestroyObject();
                sceneManager.MoveScene("MainMenu");
            }
        }
        void DriveAction()
        {
            isDrive = true;
        }
        void DriveStopAction()
        {
            isDrive = false;
        }
        /// <summary>
        /// Shows again the icons of filled slots without changing their sprite names, unlike
        /// SetItemSlotIcon.
        /// </summary>
        public void EnabledItemSlotIcon()
        {
            for (int i = 0; i < 4; i++)
            {
                ItemStatus item = QuickSlotManager.instance.GetItem(battleMode, i);
                if (item != null)
                {
                    m_ItemSlotIcon[i].gameObject.SetActive(true);
                }
            }
        }
        void EnableMemberList()
        {
            for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; ++i)
            {
                m_BlueTeam[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; ++i)
            {
                m_RedTeam[i].gameObject.SetActive(true);
            }
        }
        public void EndBattleStartAni()
        {
            m_TextStart.SetActive(false);
        }
        public void EndItemCooltime(int slotNum)
        {
            m_ItemCooltime[slotNum].gameObject.SetActive(false);
        }
        /// <summary>
        /// On a network failure the login is marked lost. Online, a device that reports neither
        /// Ready nor None gets a landing command and play stops. A disconnect popup is shown in
        /// every case.
        /// </summary>
        public void ErrorDone()
        {
            GlobalInstance.Instance.IsLogin = false;
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                if (PairingManager.instance.m_LorvovanState.modeFlight != Core.Lorvovan.Protocol.ModeFlight.Ready && PairingManager.instance.m_LorvovanState.modeFlight != Core.Lorvovan.Protocol.ModeFlight.None)
                {
                    SendLandingCommand();
                }
                isStart = false;
            }
            PopupManager.instance.CreateAutoPopup(PopupMessage.ServerDisconnected, uiCamera, trUiRoot);
        }
        /// <summary>
        /// Searches blue first, then red. The result is the list index, not placeNum, and nMyPlace
        /// keeps its previous value if the user is in neither list.
        /// </summary>
        void FindMyPlace() // 초기 한번만 호출 됨.
        {
            for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; ++i)
            {
                if (GlobalInstance.Instance.m_Login.UserIndex == GlobalBattle.instance.m_BlueTeam[i].userIndex)
                {
                    nMyPlace = i;
                    return;
                }
            }
            for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; ++i)
            {
                if (GlobalInstance.Instance.m_Login.UserIndex == GlobalBattle.instance.m_RedTeam[i].userIndex)
                {
                    nMyPlace = i;
                    return;
                }
            }
        }
        /// <summary>
        /// On an OK reply to PCS_FREE_FLIGHT, refreshes the level when the global level-up flag is
        /// set, then adds one to drive time or flight time depending on the device mode. LateUpdate
        /// sends one such packet per 60 counted seconds.
        /// </summary>
        void FlightExperienceReceiveDone()
        {
            if (NetworkManager.instance.m_ResultCommand == DorreniaPacket.SC_Packet.PSC_FREE_FLIGHT && NetworkManager.instance.m_nResult == (int)DorreniaPacket.TYPE_PSC_FREE_FLIGHT.TYPE_PSC_FREE_FLIGHT_OK)
            {
                if (GlobalInstance.Instance.IsLevelUP)
                {
                    uiStatusBar.SetLevel(GlobalInstance.Instance.m_Login.UserLv);
                }
                if (PairingManager.instance.m_LorvovanState.modeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.Drive || PairingManager.instance.m_LorvovanState.modeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.DriveFPV)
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
        /// Maps team and place from an IR word to the shooter's user index. Any team other than
        /// blue searches red, and 0 comes back when no member matches.
        /// </summary>
        uint GetAttackEnemy(DorreniaPacket.TYPE_TEAM nTeam, int nPlace)
        {
            uint attackUser = 0;
            if (nTeam == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE)
            {
                for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; ++i)
                {
                    if (GlobalBattle.instance.m_BlueTeam[i].placeNum == nPlace)
                    {
                        attackUser = GlobalBattle.instance.m_BlueTeam[i].userIndex;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; ++i)
                {
                    if (GlobalBattle.instance.m_RedTeam[i].placeNum == nPlace)
                    {
                        attackUser = GlobalBattle.instance.m_RedTeam[i].userIndex;
                        break;
                    }
                }
            }
            return attackUser;
        }
        /// <summary>
        /// Offline damage from the shooter's drone type: Tiger and Rhino use their own offline ATK,
        /// and every other type uses Wolf's. Defence is own defence plus item defence plus
        /// DefensePercent of original defence. Base damage is (ATK + roll - DEF / 2) / 2, floored
        /// at 0 and truncated; then fixed item damage and own itemEffect.Damage are added, and
        /// DamagePercent is applied on top.
        /// </summary>
        uint GetOfflineDamage(byte droneType, uint itemNum)
        {
            ItemStatus item = ItemManager.Instance.GetItem(itemNum);
            uint droneDefaultATK = 0;
            if (droneType == (int)DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER)
            {
                droneDefaultATK = GlobalInstance.Instance.offlineTigerStatus.ATK;
            }
            else if (droneType == (int)DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO)
            {
                droneDefaultATK = GlobalInstance.Instance.offlineRhinoStatus.ATK;
            }
            else
            {
                droneDefaultATK = GlobalInstance.Instance.offlineWolfStatus.ATK;
            }
            int fixedDamage = 0;
            uint damage = 0;
            uint attackerATK = droneDefaultATK;
            uint receiverDEF = (uint)(GlobalBattle.instance.m_BuffPlayer.defense+GlobalBattle.instance.m_BuffPlayer.itemEffect.Defense);
            if (item != null)
            {
                // Rage raises ATK by its AttackPercent, so ATK 100 with 50 becomes 150. WaterBomb
                // instead adds its fixed Damage after the formula.
                if (item.ItemNum == (uint)Item_Number.ItemNum_Rage)
                {
                    attackerATK += (uint)((float)droneDefaultATK * (item.itemEffect.AttackPercent * 0.01f));
                }
                else if (item.ItemNum == (uint)Item_Number.ItemNum_WaterBomb)
                {
                    fixedDamage = item.itemEffect.Damage;
                }
            }
            float tempDEF = (float)GlobalBattle.instance.m_OriginalPlayer.defense * (GlobalBattle.instance.m_BuffPlayer.itemEffect.DefensePercent * 0.01f);
            receiverDEF = (uint)(receiverDEF + tempDEF);
            // Integer Random.Range excludes the upper bound, so the roll is 0 to 9.
            int absorbDamage = UnityEngine.Random.Range(0, 10);
            // Example: ATK 100, roll 5 and DEF 40 give (100 + 5 - 20) * 0.5 = 42.5, stored as 42.
            // A DEF above twice ATK plus roll gives 0.
            damage = (uint)Mathf.Max(0f, ((attackerATK + absorbDamage - (receiverDEF * 0.5f)) * 0.5f));
            damage = (uint)(damage+fixedDamage + GlobalBattle.instance.m_BuffPlayer.itemEffect.Damage);
            // Example: 42 with DamagePercent 20 adds 8.4, which truncates to a total of 50.
            damage = (uint)(damage + (damage * (GlobalBattle.instance.m_BuffPlayer.itemEffect.DamagePercent * 0.01f)));
            return damage;
        }
        /// <summary>
        /// Online damage. The attacker is found by user index in its team list and its attack stat
        /// is used. The formula matches GetOfflineDamage except for the smaller random part.
        /// </summary>
        uint GetOnlineDamage(DorreniaPacket.TYPE_TEAM nTeam, uint userIndex, uint itemNum)
        {
            ItemStatus item = ItemManager.Instance.GetItem(itemNum);
            Global.BattlePlayer attacker = new Global.BattlePlayer();
            if (nTeam == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE)
            {
                for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; ++i)
                {
                    if (GlobalBattle.instance.m_BlueTeam[i].userIndex == userIndex)
                    {
                        attacker = GlobalBattle.instance.m_BlueTeam[i];
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; ++i)
                {
                    if (GlobalBattle.instance.m_RedTeam[i].userIndex == userIndex)
                    {
                        attacker = GlobalBattle.instance.m_RedTeam[i];
                        break;
                    }
                }
            }
            int fixedDamage = 0;
            uint damage = 0;
            uint attackerATK = attacker.attack;
            uint receiverDEF = (uint)(GlobalBattle.instance.m_BuffPlayer.defense+GlobalBattle.instance.m_BuffPlayer.itemEffect.Defense);
            if (item != null)
            {
                if (item.ItemNum == (uint)Item_Number.ItemNum_Rage)
                {
                    attackerATK += (uint)((float)attacker.attack * (item.itemEffect.AttackPercent * 0.01f));
                }
                else if (item.ItemNum == (uint)Item_Number.ItemNum_WaterBomb)
                {
                    fixedDamage = item.itemEffect.Damage;
                }
            }
            receiverDEF += (uint)((float)GlobalBattle.instance.m_OriginalPlayer.defense * (GlobalBattle.instance.m_BuffPlayer.itemEffect.DefensePercent * 0.01f));
            // Integer Random.Range excludes the upper bound, so the roll is 0 to 5.
            int absorbDamage = UnityEngine.Random.Range(0, 6);
            damage = (uint)Mathf.Max(0f, ((attackerATK + absorbDamage - (receiverDEF * 0.5f)) * 0.5f));
            damage = (uint)(damage + fixedDamage + GlobalBattle.instance.m_BuffPlayer.itemEffect.Damage);
            damage = (uint)(damage + (damage * (GlobalBattle.instance.m_BuffPlayer.itemEffect.DamagePercent * 0.01f)));
            return damage;
        }
        Core.Lorvovan.Protocol.State GetDataType(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            Core.Lorvovan.Protocol.DataType dataType = (Core.Lorvovan.Protocol.DataType)data[0];
            if (dataType == Core.Lorvovan.Protocol.DataType.Ack)
            {
                return null;
            }
            if (dataType == Core.Lorvovan.Protocol.DataType.State)
            {
                return null;
            }
            byte[] parsingData = new byte[data.Length - 1];
            Array.ConstrainedCopy(data, 1, parsingData, 0, data.Length - 1);

            return Core.Lorvovan.Protocol.State.parse(parsingData);
        }
        /// <summary>
        /// Eye colour for the own drone type, used by SetLedTeam: Rhino magenta, Woolf yellow,
        /// every other type white.
        /// </summary>
        Core.Lorvovan.Protocol.Light.Colors GetEyeLed()
        {
            Core.Lorvovan.Protocol.Light.Colors eye = Core.Lorvovan.Protocol.Light.Colors.White;
            if (GlobalInstance.Instance.m_Login.DroneType == (int)DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO)
            {
                eye = Core.Lorvovan.Protocol.Light.Colors.Magenta;
            }
            else if (GlobalInstance.Instance.m_Login.DroneType == (int)DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_WOOLF)
            {
                eye = Core.Lorvovan.Protocol.Light.Colors.Yellow;
            }
            else
            {
                eye = Core.Lorvovan.Protocol.Light.Colors.White;
            }

            return eye;
        }
        /// <summary>
        /// Shots and items need a live player, a started round, no post-hit window running, and,
        /// online, a login.
        /// </summary>
        bool IsPossibleAttack()
        {
            if (GlobalBattle.instance.isDead || !isStart || isUnderAttack)
            {
                return false;
            }

            if (GlobalInstance.Instance.IsBattleOnline && !GlobalInstance.Instance.IsLogin)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rage, Protect and Virus with a negative CheckHP can only be used at low HP: current HP
        /// must not exceed -CheckHP percent of full HP. With full 1000 and CheckHP -30 the limit is
        /// 300, so 350 refuses and 280 allows. Other items, or a CheckHP of 0 or more, always pass.
        /// </summary>
        bool IsPossibleHPItem(ItemStatus item)
        {
            if (item.ItemNum == (uint)Item_Number.ItemNum_Rage || item.ItemNum == (uint)Item_Number.ItemNum_Protect || item.ItemNum == (uint)Item_Number.ItemNum_Virus)
            {
                uint standardHP = 0;
                if (item.CheckHP < 0)
                {
                    standardHP = (uint)((float)GlobalBattle.instance.m_OriginalPlayer.hp * (-item.CheckHP * 0.01f));
                    if (GlobalBattle.instance.m_BuffPlayer.hp > standardHP)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        void LandingAction()
        {
            SendLandingCommand();
        }
        /// <summary>
        /// Offline takeoff from the flight controller: lever gauges are reset before the takeoff
        /// command goes out.
        /// </summary>
        void OfflineTakeoffAction()
        {
            flightControl.InitLeverGaugeValue();
            SendTakeoffCommand();
        }
        /// <summary>
        /// Counts the offline clock up by one each second and pauses while dead. UpdateBattleTime
        /// stops drawing it from 600.
        /// </summary>
        void OfflineTimeCount()
        {
            if (!GlobalBattle.instance.isDead && Time.time - m_fCheckPlayTime >= 1.0f)
            {
                m_fCheckPlayTime = Time.time;
                GlobalBattle.instance.m_BattleTime++;
                UpdateBattleTime();
            }
        }
        /// <summary>
        /// Clamps HP at 0 instead of letting the unsigned value wrap: HP 30 and damage 42 give 0.
        /// The alert check only runs on a non-lethal hit, and game over is decided afterwards by
        /// UpdateOfflinePlayer.
        /// </summary>
        void OfflineUnderAttack(uint nDamage)
        {
            if (GlobalBattle.instance.m_BuffPlayer.hp < nDamage)
            {
                GlobalBattle.instance.m_BuffPlayer.hp = 0;
            }
            else
            {
                uint prevHP = GlobalBattle.instance.m_BuffPlayer.hp;
                GlobalBattle.instance.m_BuffPlayer.hp -= nDamage;
                CheckHPAlert(prevHP, GlobalBattle.instance.m_BuffPlayer.hp);
            }
        }
        /// <summary>
        /// Once per second during the countdown: lowers battleReadyTime, redraws the seconds, and
        /// starts the battle at 0. Counting from 5, this gives count sounds at 4, 3, 2 and 1, then
        /// the start sound.
        /// </summary>
        void ReadyTimeCount()
        {
            if (isReady && Time.time - checkReadyTime >= 1.0f)
            {
                checkReadyTime = Time.time;
                GlobalBattle.instance.battleReadyTime--;
                UpdateReadyTime();
                if (GlobalBattle.instance.battleReadyTime <= 0)
                {
                    StartBattle();
                }
                else if (GlobalBattle.instance.battleReadyTime < 5)
                {
                    PlaySfxTwo((int)BattleSfx.Clip_Battle_Count, false);
                }
            }
        }
        /// <summary>
        /// Online takeoff needs a login. It shows the ready text if the countdown is running and
        /// shows the member rows before sending takeoff.
        /// </summary>
        void OnlineTakeoffAction()
        {
            if (!GlobalInstance.Instance.IsLogin)
            {
                return;
            }
            if (isReady)
            {
                m_TextReady.SetActive(true);
            }
            flightControl.InitLeverGaugeValue();
            EnableMemberList();
            SendTakeoffCommand();
        }
        /// <summary>
        /// Counts the online clock down by one each second during play and stops at 0; the round's
        /// end arrives separately as PSC_WAR_END.
        /// </summary>
        void OnlineTimeCount()
        {
            if (isStart)
            {
                if (GlobalBattle.instance.m_BattleTime <= 0)
                {
                    return;
                }
                if (Time.time - m_fCheckPlayTime >= 1.0f)
                {
                    m_fCheckPlayTime = Time.time;
                    GlobalBattle.instance.m_BattleTime--;
                    UpdateBattleTime();
                }
            }
        }
        /// <summary>
        /// Fires a normal shot. It plays the laser sound for team and mode, packs the IR word and
        /// sends it with an arm LED flow in team colour. Byte 0 is team in the high nibble and
        /// place in the low one (offline, place 0); byte 1 is the group key, byte 2 the drone type
        /// and byte 3 the item. Only a Rage buff puts its number in byte 3, and the receiver then
        /// raises the shooter's ATK.
        /// </summary>
        void OnShootAction()
        {
            if (!IsPossibleAttack())
            {
                return;
            }
            if (GlobalBattle.instance.m_BuffPlayer.itemEffect.DisabledAttack)
            {
                return;
            }

            int soundClip = 2;
            if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
            {
                soundClip = m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? (int)BattleSfx.Clip_Laser_Blue : (int)BattleSfx.Clip_Laser_Red;
            }
            else
            {
                soundClip = m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? (int)BattleSfx.Clip_Drive_Laser_Blue : (int)BattleSfx.Clip_Drive_Laser_Red;
            }
            PlaySfxOne(soundClip, false);

            byte[] data = new byte[4];
            byte nibbleOne = 0;
            byte nibbleTwo = 0;
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                // Only the low four bits of team survive the shift into a byte, and place must
                // stay within 0 to 15 to keep out of the team bits. Team 1 and place 3 give 0x13.
                nibbleOne = (byte)(GlobalBattle.instance.m_BuffPlayer.team << 4);
                nibbleTwo = (byte)(m_MyInfo.PlaceNum);
                data[0] = (byte)(nibbleOne | nibbleTwo);
            }
            else
            {
                nibbleOne = (byte)(GlobalBattle.instance.m_BuffPlayer.team << 4);
                nibbleTwo = 0;
                data[0] = (byte)(nibbleOne | nibbleTwo);
            }
            data[1] = GlobalBattle.instance.GroupKey;
            data[2] = GlobalBattle.instance.m_BuffPlayer.droneType;
            data[3] = 0;
            ItemStatus applyItem = itemEffect.GetApplyBuffItem();
            if (applyItem != null)
            {
                if (applyItem.ItemNum == (uint)Item_Number.ItemNum_Rage)
                {
                    data[3] = (byte)applyItem.ItemNum;
                }
            }
            Core.Lorvovan.Protocol.LedEventCommandIr mShootLedCommand = new Core.Lorvovan.Protocol.LedEventCommandIr();
            mShootLedCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmFlowReverse;
            mShootLedCommand.ledEvent.color = 
                m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? Core.Lorvovan.Protocol.Light.Colors.LightBlue : Core.Lorvovan.Protocol.Light.Colors.Red;
            mShootLedCommand.ledEvent.interval = 2;
            mShootLedCommand.ledEvent.repeat = 1;
            // The command type follows the mode: a flight event in Normal battles and a car event
            // otherwise, each with its own option value.
            mShootLedCommand.command.commandType = GlobalBattle.instance.battleMode == (int)BattleType.Normal ? Core.Lorvovan.Protocol.CommandType.FlightEvent : Core.Lorvovan.Protocol.CommandType.CarEvent;
            mShootLedCommand.command.option = GlobalBattle.instance.battleMode == (int)BattleType.Normal ? (byte)9 : (byte)2;
            // ToUInt32 uses the machine byte order, the same order GetBytes uses when
            // ApplyIrMessage unpacks the word.
            mShootLedCommand.irData = BitConverter.ToUInt32(data, 0);
            PairingManager.instance.SendData(mShootLedCommand.ToTransferDataBlock());
        }
        /// <summary>
        /// Fires an item as IR. The word is the same as for a normal shot, but byte 3 always
        /// carries the item number, and the command is always a flight event with option 9 whatever
        /// the battle mode.
        /// </summary>
        void OnShootItem(ItemStatus item)
        {
            byte[] data = new byte[4];

            byte nibbleOne = 0;
            byte nibbleTwo = 0;
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                nibbleOne = (byte)(GlobalBattle.instance.m_BuffPlayer.team << 4);
                nibbleTwo = (byte)(m_MyInfo.PlaceNum);
                data[0] = (byte)(nibbleOne | nibbleTwo);
            }
            else
            {
                nibbleOne = (byte)(GlobalBattle.instance.m_BuffPlayer.team << 4);
                nibbleTwo = 0;
                data[0] = (byte)(nibbleOne | nibbleTwo);
            }
            data[1] = GlobalBattle.instance.GroupKey;
            data[2] = GlobalBattle.instance.m_BuffPlayer.droneType;
            data[3] = (byte)item.ItemNum;

            Core.Lorvovan.Protocol.LedEventCommandIr ledCommand = new Core.Lorvovan.Protocol.LedEventCommandIr();
            ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmFlowReverse;
            ledCommand.ledEvent.color = 
                m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? Core.Lorvovan.Protocol.Light.Colors.LightBlue : Core.Lorvovan.Protocol.Light.Colors.Red;
            ledCommand.ledEvent.interval = 2;
            ledCommand.ledEvent.repeat = 1;
            ledCommand.command.commandType = Core.Lorvovan.Protocol.CommandType.FlightEvent;
            ledCommand.command.option = 9;
            ledCommand.irData = BitConverter.ToUInt32(data, 0);
            PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
        }
        /// <summary>
        /// On PSC_MEMBER_OUT, every visible row of both teams is cleared and hidden, then
        /// SetMemberList rebuilds rows from the updated room info. The loop assumes four rows per
        /// team.
        /// </summary>
        public void OutMember()
        {
            for(int i=0; i<4; ++i)
            {
                if (m_BlueTeam[i].gameObject.activeSelf)
                {
                    m_BlueTeam[i].Clear();
                    m_BlueTeam[i].gameObject.SetActive(false);
                }
                if (m_RedTeam[i].gameObject.activeSelf)
                {
                    m_RedTeam[i].Clear();
                    m_RedTeam[i].gameObject.SetActive(false);
                }
            }
            SetMemberList();
        }
        /// <summary>
        /// Sends the team LED colours 2 s after pairing succeeds, through an Invoke by name.
        /// </summary>
        void PairingSuccessAction()
        {
            Invoke("SetLedTeam", 2.0f);
        }
        /// <summary>
        /// Play restarts this source with the new clip, so a new sound cuts off whatever the same
        /// source was playing.
        /// </summary>
        void PlaySfxOne(int clipIndex, bool isLoop)
        {
            sndSfxOne.clip = clipSfx[clipIndex];
            sndSfxOne.loop = isLoop;
            sndSfxOne.Play();
        }
        void PlaySfxTurtleTurn(int clipIndex, bool isLoop)
        {
            sndTurtleTurn.clip = clipSfx[clipIndex];
            sndTurtleTurn.loop = isLoop;
            sndTurtleTurn.Play();
        }
        void PlaySfxTwo(int clipIndex, bool isLoop)
        {
            sndSfxTwo.clip = clipSfx[clipIndex];
            sndSfxTwo.loop = isLoop;
            sndSfxTwo.Play();
        }
        void ProcServerItem(ItemStatus item)
        {
        }
        /// <summary>
        /// Runs once per second during play. TP recovers by 30 for a Woolf drone or 10 otherwise,
        /// capped at full, so full 100 and current 95 give 100, not 105. Each second spent not
        /// flying (Normal) or not driving (Drive) counts up; at 10 the player loses 50 HP and the
        /// count restarts, and any active second resets it.
        /// </summary>
        void ProcStatusGauge()
        {
            if (Time.time - m_fCheckPlayTime >= 1.0f)
            {
                if (GlobalBattle.instance.m_BuffPlayer.tp < GlobalBattle.instance.m_OriginalPlayer.tp)
                {
                    GlobalBattle.instance.m_BuffPlayer.tp += (uint)(GlobalBattle.instance.m_OriginalPlayer.droneType == (int)DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_WOOLF ? 30 : 10);
                    if (GlobalBattle.instance.m_BuffPlayer.tp > GlobalBattle.instance.m_OriginalPlayer.tp)
                    {
                        GlobalBattle.instance.m_BuffPlayer.tp = GlobalBattle.instance.m_OriginalPlayer.tp;
                    }
                    UpdateTPBar();
                }
                if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
                {
                    if (PairingManager.instance.m_LorvovanState.modeFlight != Core.Lorvovan.Protocol.ModeFlight.Flight)
                    {
                        checkDecreaseTime++;
                        if (checkDecreaseTime >= HPDecreaseTime)
                        {
                            checkDecreaseTime = 0;
                            // Online, the loss is also reported as an attack that names the own
                            // user index and item 0.
                            if (GlobalInstance.Instance.IsBattleOnline)
                            {
                                OnlineUnderAttack(StopDecreaseHP);
                                NetworkManager.instance.KeepConnect(DorreniaPacket.CS_Packet.PCS_WAR_ATTACK, nUnderAttackDecreaseHP, GlobalInstance.Instance.m_Login.UserIndex, (ushort)0);
                            }
                            else
                            {
                                OfflineUnderAttack(StopDecreaseHP);
                                UpdateOfflinePlayer(StopDecreaseHP);
                            }
                        }
                    }
                    else
                    {
                        if (checkDecreaseTime != 0)
                        {
                            checkDecreaseTime = 0;
                        }
                    }
                }
                else
                {
                    if (!isDrive)
                    {
                        checkDecreaseTime++;
                        if (checkDecreaseTime >= HPDecreaseTime)
                        {
                            checkDecreaseTime = 0;
                            if (GlobalInstance.Instance.IsBattleOnline)
                            {
                                OnlineUnderAttack(StopDecreaseHP);
                                NetworkManager.instance.KeepConnect(DorreniaPacket.CS_Packet.PCS_WAR_ATTACK, nUnderAttackDecreaseHP, GlobalInstance.Instance.m_Login.UserIndex, (ushort)0);
                            }
                            else
                            {
                                OfflineUnderAttack(StopDecreaseHP);
                                UpdateOfflinePlayer(StopDecreaseHP);
                            }
                        }
                    }
                    else
                    {
                        if (checkDecreaseTime != 0)
                        {
                            checkDecreaseTime = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches server replies by the last command NetworkManager stored. Replies are ignored
        /// after the login is lost, and commands not listed do nothing.
        /// </summary>
        public void ReceiveDone()
        {
            if (!GlobalInstance.Instance.IsLogin)
            {
                return;
            }
            switch (NetworkManager.instance.m_ResultCommand)
            {
                case DorreniaPacket.SC_Packet.PSC_ROOM_OUT:
                    RoomOutReceiveDone();
                    break;
                case DorreniaPacket.SC_Packet.PSC_MEMBER_OUT:
                    OutMember();
                    break;
                case DorreniaPacket.SC_Packet.PSC_WAR_ATTACK:
                    // An attack may carry an item that also affects this player; only ApplyRange 4
                    // items apply here, and then member HP rows refresh.
                    if (CheckServerUnderAttackItem(GlobalBattle.instance.serverUnderAttackItem))
                    {
                        ApplyUnderAttackItem(GlobalBattle.instance.serverUnderAttackItem);
                    }
                    UpdateMemberEnergy();
                    break;
                case DorreniaPacket.SC_Packet.PSC_WAR_HP:
                case DorreniaPacket.SC_Packet.PSC_WAR_TIME_HP:
                    UpdateMemberEnergy();
                    break;
                case DorreniaPacket.SC_Packet.PSC_WAR_USER_DIE:
                    UpdateDeadUser();
                    break;
                case DorreniaPacket.SC_Packet.PSC_WAR_TIME:
                    UpdateBattleTime();
                    break;
                case DorreniaPacket.SC_Packet.PSC_WAR_END:
                    BattleEndReceiveDone();
                    break;
                case DorreniaPacket.SC_Packet.PSC_LOADING_END:
                    StartBattlePrepareTime();
                    break;
                case DorreniaPacket.SC_Packet.PSC_FREE_FLIGHT:
                    FlightExperienceReceiveDone();
                    break;
            }
        }
        void RequestShootItemAction(byte[] data)
        {
            if (data == null || data.Length != 7)
            {
                return;
            }

            Core.Lorvovan.Protocol.CommandType commandType = (Core.Lorvovan.Protocol.CommandType)data[0];
        }
        void RequestShootAction(byte[] data)
        {
            if (data == null || data.Length != 7)
            {
                return;
            }

            Core.Lorvovan.Protocol.CommandType commandType = (Core.Lorvovan.Protocol.CommandType)data[0];

            Debug.Log("2.RequestCommandDataAction : " + commandType);
        }
        /// <summary>
        /// Online only: shows the ready text during the countdown and shows the member rows.
        /// </summary>
        void ReleaseTakeoffAction()
        {
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                if (isReady)
                {
                    m_TextReady.SetActive(true);
                }
                EnableMemberList();
            }
        }
        void RemoveDebuffItemAction()
        {
            iconDebuffSprite.enabled = false;
        }
        /// <summary>
        /// The server has confirmed room-out. Play stops, the out guard clears, and the teams and
        /// battle objects are removed. A paired device gets its normal drive or flight LEDs back
        /// before MainMenu loads.
        /// </summary>
        void RoomOutReceiveDone()
        {
            isStart = false;
            isBattleOutWork = false;
            GlobalBattle.instance.m_RedTeam.Clear();
            GlobalBattle.instance.m_BlueTeam.Clear();
            GlobalBattle.instance.DestroyObject();
            if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
            {
                if (PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.Drive || PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.DriveFPV)
                {
                    PairingManager.instance.SendDriveLed();
                }
                else
                {
                    PairingManager.instance.SendFlightLed();
                }
            }
            sceneManager.MoveScene("MainMenu");
        }
        /// <summary>
        /// One step of the debuff LED sequence: even counts send yellow and odd counts magenta,
        /// each as a short arm flicker. Once the count passes 5, it resets to 0 and cancels its own
        /// schedule.
        /// </summary>
        void SendDebuffItemLed()
        {
            if (debuffItemLedCount > 5)
            {
                debuffItemLedCount = 0;
                CancelInvoke("SendDebuffItemLed");
                return;
            }
            Core.Lorvovan.Protocol.LedEvent debuffLed = new Core.Lorvovan.Protocol.LedEvent();
            if (debuffItemLedCount % 2 == 0)
            {
                debuffLed.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Yellow;
            }
            else
            {
                debuffLed.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Magenta;
            }
            debuffLed.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmFlicker;
            debuffLed.ledEvent.interval = 255;
            debuffLed.ledEvent.repeat = 2;
            debuffItemLedCount++;
            PairingManager.instance.SendData(debuffLed.ToTransferDataBlock());
        }
        /// <summary>
        /// Landing command with the arm LED held in team colour. It is sent on death, on a network
        /// error while the device reports neither Ready nor None, and from the landing button.
        /// </summary>
        void SendLandingCommand()
        {
            Core.Lorvovan.Protocol.LedEventCommand ledCommand = new Core.Lorvovan.Protocol.LedEventCommand();
            ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmHold;
            ledCommand.ledEvent.color = m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? Core.Lorvovan.Protocol.Light.Colors.LightBlue : Core.Lorvovan.Protocol.Light.Colors.Red;
            ledCommand.ledEvent.interval = 255;
            ledCommand.ledEvent.repeat = 0;
            ledCommand.command.commandType = Core.Lorvovan.Protocol.CommandType.FlightEvent;
            ledCommand.command.option = (byte)Core.Lorvovan.Protocol.FlightEvent.Landing;
            PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
        }
        /// <summary>
        /// Holds the eye LED in a colour per drone type: Tiger sky blue, Rhino pink, every other
        /// type yellow.
        /// </summary>
        void SendRepeatShotCommand()
        {
            Core.Lorvovan.Protocol.LedEventCommandIr ledCommand = new Core.Lorvovan.Protocol.LedEventCommandIr();
            if (GlobalInstance.Instance.m_Login.DroneType == (int)DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER)
            {
                ledCommand.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.SkyBlue;
            }
            else if (GlobalInstance.Instance.m_Login.DroneType == (int)DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO)
            {
                ledCommand.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Pink;
            }
            else
            {
                ledCommand.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Yellow;
            }
            ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.EyeHold;
            ledCommand.ledEvent.interval = 255;
            ledCommand.ledEvent.repeat = 0;
            ledCommand.command.commandType = Core.Lorvovan.Protocol.CommandType.FlightEvent;
            ledCommand.command.option = 9;
            PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
        }
        /// <summary>
        /// Force-stop command in team colour, sent from the stop button through StopAction.
        /// </summary>
        void SendStopCommand()
        {
            Core.Lorvovan.Protocol.LedEventCommand ledCommand = new Core.Lorvovan.Protocol.LedEventCommand();
            ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmHold;
            ledCommand.ledEvent.color = m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? Core.Lorvovan.Protocol.Light.Colors.LightBlue : Core.Lorvovan.Protocol.Light.Colors.Red;
            ledCommand.ledEvent.interval = 255;
            ledCommand.ledEvent.repeat = 0;
            ledCommand.command.commandType = Core.Lorvovan.Protocol.CommandType.FlightEvent;
            ledCommand.command.option = (byte)Core.Lorvovan.Protocol.FlightEvent.ForceStop;
            PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
        }
        /// <summary>
        /// Takeoff command in team colour, used by both takeoff callbacks.
        /// </summary>
        void SendTakeoffCommand()
        {
            Core.Lorvovan.Protocol.LedEventCommand ledCommand = new Core.Lorvovan.Protocol.LedEventCommand();
            ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmHold;
            ledCommand.ledEvent.color = m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? Core.Lorvovan.Protocol.Light.Colors.LightBlue : Core.Lorvovan.Protocol.Light.Colors.Red;
            ledCommand.ledEvent.interval = 255;
            ledCommand.ledEvent.repeat = 0;
            ledCommand.command.commandType = Core.Lorvovan.Protocol.CommandType.FlightEvent;
            ledCommand.command.option = (byte)Core.Lorvovan.Protocol.FlightEvent.TakeOff;
            PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
        }
        /// <summary>
        /// Hit LED: an arm flicker in yellow for item hits, which also starts the 0.4 s debuff
        /// sequence, or in team colour for plain shots. 0.8 s later, OnMoreUnderAttackLed sends a
        /// double flicker in team colour.
        /// </summary>
        void SendUnderAttackCommand(bool isItem)
        {
            Core.Lorvovan.Protocol.LedEventCommand ledCommand = new Core.Lorvovan.Protocol.LedEventCommand();
            if (isItem)
            {
                ledCommand.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Yellow;
                debuffItemLedCount++;
                InvokeRepeating("SendDebuffItemLed", 0.4f, 0.4f);
            }
            else
            {
                ledCommand.ledEvent.color = m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? Core.Lorvovan.Protocol.Light.Colors.LightBlue : Core.Lorvovan.Protocol.Light.Colors.Red;
            }
            ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmFlicker;
            ledCommand.ledEvent.interval = 255;
            ledCommand.ledEvent.repeat = 2;
            ledCommand.command.commandType = Core.Lorvovan.Protocol.CommandType.FlightEvent;
            ledCommand.command.option = 10;
            Invoke("OnMoreUnderAttackLed", 0.8f);
            PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
        }
        /// <summary>
        /// Sends eye colour from drone type and arm colour from team together as one two-part LED
        /// mode.
        /// </summary>
        void SetLedTeam()
        {
            Core.Lorvovan.Protocol.LedMode2 mLedMode = new Core.Lorvovan.Protocol.LedMode2();
            mLedMode.ledMode1.mode = Core.Lorvovan.Protocol.Light.Mode.EyeHold;
            mLedMode.ledMode1.color = GetEyeLed();
            mLedMode.ledMode1.interval = 255;
            mLedMode.ledMode2.mode = Core.Lorvovan.Protocol.Light.Mode.ArmHold;
            mLedMode.ledMode2.color = m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? Core.Lorvovan.Protocol.Light.Colors.LightBlue : Core.Lorvovan.Protocol.Light.Colors.Red;
            mLedMode.ledMode2.interval = 255;
            PairingManager.instance.SendData(mLedMode.ToTransferDataBlock());
        }
        /// <summary>
        /// Shows the icon with its sprite for each filled slot of the current mode; empty slots
        /// keep their current state.
        /// </summary>
        void SetItemSlotIcon()
        {
            for (int i = 0; i < 4; ++i)
            {
                ItemStatus item = QuickSlotManager.instance.GetItem(battleMode, i);
                if (item != null)
                {
                    m_ItemSlotIcon[i].gameObject.SetActive(true);
                    m_ItemSlotIcon[i].spriteName = item.IconSpriteName;
                }
            }
        }
        /// <summary>
        /// Drops from each team list every member no longer in the room info, walking backwards so
        /// RemoveAt does not skip the next entry. It then binds the remaining entries to UI rows in
        /// order and finds the own row and team by user index.
        /// </summary>
        void SetMemberList()
        {
            int i = 0;
            bool isAlive = false;
            for (i = GlobalBattle.instance.m_BlueTeam.Count - 1; i >= 0; --i)
            {
                isAlive = false;
                for (int j = 0; j < GlobalBattle.instance.roomInfoBlue.Count; ++j)
                {
                    if (GlobalBattle.instance.roomInfoBlue[j].userIndex == GlobalBattle.instance.m_BlueTeam[i].userIndex)
                    {
                        isAlive = true;
                        break;
                    }
                }
                if (!isAlive)
                {
                    GlobalBattle.instance.m_BlueTeam.RemoveAt(i);
                }
            }
            for (i = GlobalBattle.instance.m_RedTeam.Count - 1; i >= 0; --i)
            {
                isAlive = false;
                for (int j = 0; j < GlobalBattle.instance.roomInfoRed.Count; ++j)
                {
                    if (GlobalBattle.instance.roomInfoRed[j].userIndex == GlobalBattle.instance.m_RedTeam[i].userIndex)
                    {
                        isAlive = true;
                        break;
                    }
                }
                if (!isAlive)
                {
                    GlobalBattle.instance.m_RedTeam.RemoveAt(i);
                }
            }

            // Rows past the new count keep their old state here; OutMember hides them before
            // calling.
            for (i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; ++i)
            {
                m_BlueTeam[i].gameObject.SetActive(true);
                m_BlueTeam[i].Init(GlobalBattle.instance.m_BlueTeam[i]);
                if (GlobalInstance.Instance.m_Login.UserIndex == m_BlueTeam[i].UserIndex)
                {
                    m_MyInfo = m_BlueTeam[i];
                    m_Team = DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE;
                }
            }
            for (i = 0; i < GlobalBattle.instance.m_RedTeam.Count; ++i)
            {
                m_RedTeam[i].gameObject.SetActive(true);
                m_RedTeam[i].Init(GlobalBattle.instance.m_RedTeam[i]);
                if (GlobalInstance.Instance.m_Login.UserIndex == m_RedTeam[i].UserIndex)
                {
                    m_MyInfo = m_RedTeam[i];
                    m_Team = DorreniaPacket.TYPE_TEAM.TYPE_TEAM_RED;
                }
            }
        }
        /// <summary>
        /// Copies the four quick-slot item numbers of the current mode into both the buffed and the
        /// original player record, as flight or drive slots depending on the mode.
        /// </summary>
        void SetOfflinePlayerItem()
        {
            if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
            {
                GlobalBattle.instance.m_BuffPlayer.flightSlotOne = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 0);
                GlobalBattle.instance.m_BuffPlayer.flightSlotTwo = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 1);
                GlobalBattle.instance.m_BuffPlayer.flightSlotThree = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 2);
                GlobalBattle.instance.m_BuffPlayer.flightSlotFour = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 3);
                GlobalBattle.instance.m_OriginalPlayer.flightSlotOne = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 0);
                GlobalBattle.instance.m_OriginalPlayer.flightSlotTwo = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 1);
                GlobalBattle.instance.m_OriginalPlayer.flightSlotThree = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 2);
                GlobalBattle.instance.m_OriginalPlayer.flightSlotFour = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 3);
            }
            else
            {
                GlobalBattle.instance.m_BuffPlayer.driveSlotOne = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 0);
                GlobalBattle.instance.m_BuffPlayer.driveSlotTwo = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 1);
                GlobalBattle.instance.m_BuffPlayer.driveSlotThree = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 2);
                GlobalBattle.instance.m_BuffPlayer.driveSlotFour = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 3);
                GlobalBattle.instance.m_OriginalPlayer.driveSlotOne = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 0);
                GlobalBattle.instance.m_OriginalPlayer.driveSlotTwo = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 1);
                GlobalBattle.instance.m_OriginalPlayer.driveSlotThree = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 2);
                GlobalBattle.instance.m_OriginalPlayer.driveSlotFour = QuickSlotManager.instance.GetItemNum(GlobalBattle.instance.battleMode, 3);
            }
        }
        /// <summary>
        /// Parents a loaded bundle object under UI Root at the origin with unit scale.
        /// </summary>
        void SetTransform(Transform trans)
        {
            trans.parent = trUiRoot;
            trans.localScale = new Vector3(1, 1, 1);
            trans.localPosition = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// After the quick menu's settings close, ChangeLever is applied to the flight levers
        /// unless the device is in a drive mode.
        /// </summary>
        void SettingResultAction()
        {
            if (PairingManager.instance.m_ModeLorvovan != Core.Lorvovan.Protocol.ModeLorvovan.Drive && PairingManager.instance.m_ModeLorvovan != Core.Lorvovan.Protocol.ModeLorvovan.DriveFPV)
            {
                flightControl.ChangeLever();
            }
        }
        /// <summary>
        /// Moves from countdown to play. It resets the one-second timers so the first tick is a
        /// full second away, shows the start text, and moves stop and landing onto Flight and start
        /// onto Default. The camera mask is set only when no menu or popup is open: to Flight while
        /// the device is active, otherwise to Default.
        /// </summary>
        void StartBattle()
        {
            isReady = false;
            isStart = true;
            isDoNotChangeLayer = false;
            checkTpRecoveryTime = Time.time;
            m_fCheckPlayTime = Time.time;
            checkDecreaseTime = 0;
            m_TextReady.SetActive(false);
            m_TextStart.SetActive(true);
            if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
            {
                flightControl.buttonStart.layer = LayerMask.NameToLayer("Default");
                flightControl.buttonStop.layer = LayerMask.NameToLayer("Flight");
                flightControl.buttonLanding.layer = LayerMask.NameToLayer("Flight");
            }
            else
            {
                driveControl.buttonStart.layer = LayerMask.NameToLayer("Default");
                driveControl.buttonStop.layer = LayerMask.NameToLayer("Flight");
            }
            if (!quickMenu.IsSubMenuShow() && !quickMenu.IsShow() && !PopupManager.instance.IsShow())
            {
                if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
                {
                    if (PairingManager.instance.m_LorvovanState.modeFlight == Core.Lorvovan.Protocol.ModeFlight.Flight)
                    {
                        uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
                    }
                    else
                    {
                        uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                    }
                }
                else
                {
                    if (isDrive)
                    {
                        uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
                    }
                    else
                    {
                        uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                    }
                }
            }
            // Levers and all four item slots join the Flight layer, undoing AttackUiDisable and
            // StartBattlePrepareTime.
            if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
            {
                flightControl.m_LeftLeverArea.layer = LayerMask.NameToLayer("Flight");  // shoot
                flightControl.m_RightLeverArea.layer = LayerMask.NameToLayer("Flight");
            }
            else
            {
                driveControl.leftLeverArea.layer = LayerMask.NameToLayer("Flight");
                driveControl.rightLeverArea.layer = LayerMask.NameToLayer("Flight");
            }
            for (int i = 0; i < 4; ++i)
            {
                itemSlotBG[i].gameObject.layer = LayerMask.NameToLayer("Flight");
            }
            PlaySfxTwo((int)BattleSfx.Clip_Battle_Start, false);
        }
        /// <summary>
        /// Starts the online countdown on PSC_LOADING_END. Only Ready-layer elements take touches,
        /// and the control buttons move onto Ready. SetMemberList fills m_Team and m_MyInfo, which
        /// the shot paths need.
        /// </summary>
        void StartBattlePrepareTime()
        {
            isReady = true;
            isStart = false;
            isEnd = false;
            checkReadyTime = Time.time;
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Ready");
            if (GlobalBattle.instance.battleMode == (int)BattleType.Normal)
            {
                flightControl.buttonStart.layer = LayerMask.NameToLayer("Ready");
                flightControl.buttonLanding.layer = LayerMask.NameToLayer("Ready");
                flightControl.buttonStop.layer = LayerMask.NameToLayer("Ready");
            }
            else
            {
                driveControl.buttonStart.layer = LayerMask.NameToLayer("Ready");
                flightControl.buttonLanding.layer = LayerMask.NameToLayer("Ready");
                driveControl.buttonStop.layer = LayerMask.NameToLayer("Ready");
            }
            m_TextWait.SetActive(false);
            m_TextReady.SetActive(true);
            SetMemberList();
        }
        void StopAction()
        {
            SendStopCommand();
        }
        /// <summary>
        /// Applies damage to the own entry in the team list, found by user index. HP below the
        /// damage is taken entirely, which marks death and sends landing; for example, HP 30 and
        /// damage 42 remove 30. The row, the buffed HP, the bar and the alert then follow the new
        /// value.
        /// </summary>
        void OnlineUnderAttack(uint nDamage)
        {
            if (m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_RED)
            {
                for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; ++i)
                {
                    if (GlobalBattle.instance.m_RedTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex)
                    {
                        // Damage equal to HP takes the else branch and leaves 0 without setting
                        // isDead here. UpdateDeadUser sets it when PSC_WAR_USER_DIE names this
                        // user.
                        if (GlobalBattle.instance.m_RedTeam[i].hp < nDamage)
                        {
                            nUnderAttackDecreaseHP = GlobalBattle.instance.m_RedTeam[i].hp;
                            GlobalBattle.instance.m_RedTeam[i].hp = 0;
                            GlobalBattle.instance.isDead = true;
                            flightControl.AllDisable();
                            SendLandingCommand();
                        }
                        else
                        {
                            nUnderAttackDecreaseHP = nDamage;
                            GlobalBattle.instance.m_RedTeam[i].hp -= nDamage;
                        }
                        m_RedTeam[i].UpdateEnergy(GlobalBattle.instance.m_RedTeam[i].hp);
                        uint prevHP = GlobalBattle.instance.m_BuffPlayer.hp;
                        GlobalBattle.instance.m_BuffPlayer.hp = GlobalBattle.instance.m_RedTeam[i].hp;
                        UpdateHPBar();
                        CheckHPAlert(prevHP, GlobalBattle.instance.m_BuffPlayer.hp);
                    }
                }
            }
            else
            {
                for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; ++i)
                {
                    if (GlobalBattle.instance.m_BlueTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex)
                    {
                        if (GlobalBattle.instance.m_BlueTeam[i].hp < nDamage)
                        {
                            nUnderAttackDecreaseHP = GlobalBattle.instance.m_BlueTeam[i].hp;
                            GlobalBattle.instance.m_BlueTeam[i].hp = 0;
                            GlobalBattle.instance.isDead = true;
                            flightControl.AllDisable();
                            SendLandingCommand();
                        }
                        else
                        {
                            nUnderAttackDecreaseHP = nDamage;
                            GlobalBattle.instance.m_BlueTeam[i].hp -= nDamage;
                        }
                        m_BlueTeam[i].UpdateEnergy(GlobalBattle.instance.m_BlueTeam[i].hp);
                        uint prevHP = GlobalBattle.instance.m_BuffPlayer.hp;
                        GlobalBattle.instance.m_BuffPlayer.hp = GlobalBattle.instance.m_BlueTeam[i].hp;
                        UpdateHPBar();
                        CheckHPAlert(prevHP, GlobalBattle.instance.m_BuffPlayer.hp);
                    }
                }
            }
            UpdateTPBar();
        }
        /// <summary>
        /// Invoked by name 0.8 s after SendUnderAttackCommand, adding a double arm flicker in team
        /// colour.
        /// </summary>
        void OnMoreUnderAttackLed()
        {
            Core.Lorvovan.Protocol.LedEvent ledEvent = new Core.Lorvovan.Protocol.LedEvent();
            ledEvent.ledEvent.color = m_Team == DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE ? Core.Lorvovan.Protocol.Light.Colors.LightBlue : Core.Lorvovan.Protocol.Light.Colors.Red;
            ledEvent.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmFlickerDouble;
            ledEvent.ledEvent.interval = 255;
            ledEvent.ledEvent.repeat = 2;

            PairingManager.instance.SendData(ledEvent.ToTransferDataBlock());
        }
        /// <summary>
        /// Draws the clock as one minute digit and two second digits, and stops at 600 because one
        /// digit cannot show 10 minutes. For example, 125 gives Num_2, Num_0, Num_5, and 47 gives
        /// Num_0, Num_4, Num_7.
        /// </summary>
        void UpdateBattleTime()
        {
            if (GlobalBattle.instance.m_BattleTime >= 600)
            {
                return;
            }

            if (GlobalBattle.instance.m_BattleTime < 60)
            {
                m_TimeMinSprite.spriteName = m_sNumSpriteName + "0";
            }
            else
            {
                int min = GlobalBattle.instance.m_BattleTime / 60;
                m_TimeMinSprite.spriteName = m_sNumSpriteName + min;
            }
            int sec = GlobalBattle.instance.m_BattleTime % 60;
            if (sec < 10)
            {
                m_TimeSecSprite[0].spriteName = m_sNumSpriteName + "0";
                m_TimeSecSprite[1].spriteName = m_sNumSpriteName + sec;
            }
            else
            {
                string strTime = sec.ToString();
                string one = strTime.Substring(0, 1);
                string two = strTime.Substring(1, 1);
                m_TimeSecSprite[0].spriteName = m_sNumSpriteName + one;
                m_TimeSecSprite[1].spriteName = m_sNumSpriteName + two;
            }
        }
        /// <summary>
        /// The countdown uses only the two second digits, so 4 gives Num_0 and Num_4.
        /// </summary>
        void UpdateReadyTime()
        {
            int sec = GlobalBattle.instance.battleReadyTime % 60;
            if (sec < 10)
            {
                m_TimeSecSprite[0].spriteName = m_sNumSpriteName + "0";
                m_TimeSecSprite[1].spriteName = m_sNumSpriteName + sec;
            }
            else
            {
                string strTime = sec.ToString();
                string one = strTime.Substring(0, 1);
                string two = strTime.Substring(1, 1);
                m_TimeSecSprite[0].spriteName = m_sNumSpriteName + one;
                m_TimeSecSprite[1].spriteName = m_sNumSpriteName + two;
            }
        }
        /// <summary>
        /// Consumes the first user index in m_DieUserIndex. The matching row drops to 0 and its UI
        /// is disabled; if it is the own user, death is marked, controls are disabled and landing
        /// is sent. One entry is handled per call.
        /// </summary>
        void UpdateDeadUser()
        {
            for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; ++i)
            {
                if (m_BlueTeam[i].UserIndex == GlobalBattle.instance.m_DieUserIndex[0])
                {
                    m_BlueTeam[i].UpdateEnergy(0);
                    m_BlueTeam[i].DisableUI();
                    if (GlobalBattle.instance.m_DieUserIndex[0] == GlobalInstance.Instance.m_Login.UserIndex)
                    {
                        GlobalBattle.instance.isDead = true;
                        flightControl.AllDisable();
                        SendLandingCommand();
                    }
                    GlobalBattle.instance.m_DieUserIndex.RemoveAt(0);
                    return;
                }
            }
            for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; ++i)
            {
                if (m_RedTeam[i].UserIndex == GlobalBattle.instance.m_DieUserIndex[0])
                {
                    m_RedTeam[i].UpdateEnergy(0);
                    m_RedTeam[i].DisableUI();
                    if (GlobalBattle.instance.m_DieUserIndex[0] == GlobalInstance.Instance.m_Login.UserIndex)
                    {
                        GlobalBattle.instance.isDead = true;
                        flightControl.AllDisable();
                        SendLandingCommand();
                    }
                    GlobalBattle.instance.m_DieUserIndex.RemoveAt(0);
                    return;
                }
            }
        }
        /// <summary>
        /// The fill is current HP over full HP, so 250 of 1000 gives 0.25.
        /// itemEffect.CheckHpBuffItem then runs on every HP change that passes through here.
        /// </summary>
        void UpdateHPBar()
        {
            float percentage = 1.0f / (float)(GlobalBattle.instance.m_OriginalPlayer.hp);
            HPBarSprite.fillAmount = percentage * GlobalBattle.instance.m_BuffPlayer.hp;
            HPLabel.text = GlobalBattle.instance.m_BuffPlayer.hp.ToString();
            itemEffect.CheckHpBuffItem();
        }
        /// <summary>
        /// Refreshes at most one row per call: the first living member, blue before red, whose list
        /// HP differs from its row's. Members at 0 HP are left to UpdateDeadUser.
        /// </summary>
        void UpdateMemberEnergy()
        {
            bool isUpdated = false;
            for (int i = 0; i < GlobalBattle.instance.m_BlueTeam.Count; ++i)
            {
                if (GlobalBattle.instance.m_BlueTeam[i].hp > 0 && GlobalBattle.instance.m_BlueTeam[i].hp != m_BlueTeam[i].CurrentHP)
                {
                    isUpdated = true;
                    m_BlueTeam[i].UpdateEnergy(GlobalBattle.instance.m_BlueTeam[i].hp);
                    break;
                }
            }
            if (!isUpdated)
            {
                for (int i = 0; i < GlobalBattle.instance.m_RedTeam.Count; ++i)
                {
                    if (GlobalBattle.instance.m_RedTeam[i].hp > 0 && GlobalBattle.instance.m_RedTeam[i].hp != m_RedTeam[i].CurrentHP)
                    {
                        m_RedTeam[i].UpdateEnergy(GlobalBattle.instance.m_RedTeam[i].hp);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Runs after an offline HP change. When HP has reached 0, it stops the active controller,
        /// closes the quick menu and any popup, marks death, and plays the game-over text and
        /// sound. The bars are redrawn either way unless the player was already dead.
        /// </summary>
        void UpdateOfflinePlayer(uint nDamage)
        {
            if (GlobalBattle.instance.isDead)
            {
                return;
            }
            if (GlobalBattle.instance.m_BuffPlayer.hp <= 0)
            {
                if(GlobalBattle.instance.battleMode == (int)BattleType.Normal)
                {
                    flightControl.AllDisable();
                    SendLandingCommand();
                }
                else
                {
                    driveControl.AllDisable();
                    DriveStopAction();
                }
                if (quickMenu.IsShow())
                {
                    quickMenu.Close();
                }
                GlobalBattle.instance.isDead = true;
                if (PopupManager.instance.IsShow())
                {
                    PopupManager.instance.DestoryPopup();
                }
                textGameOver.SetActive(true);
                GetComponent<Animation>().Play("BattleText_Gameover");
                PlaySfxTwo((int)BattleSfx.Clip_Battle_End, false);
            }
            UpdateHPBar();
            UpdateTPBar();
        }
        /// <summary>
        /// Drive battles skip this because the TP bar is hidden there. The fill is current TP over
        /// full TP.
        /// </summary>
        void UpdateTPBar()
        {
            if (GlobalBattle.instance.battleMode == (int)BattleType.Drive)
                return;
            float percentage = 1.0f / (float)(GlobalBattle.instance.m_OriginalPlayer.tp);
            TPBarSprite.fillAmount = percentage * GlobalBattle.instance.m_BuffPlayer.tp;
            TPLabel.text = GlobalBattle.instance.m_BuffPlayer.tp.ToString();
        }
        /// <summary>
        /// Asks the server to change own HP by the item's HpUpDown; it relies on m_MyInfo from
        /// SetMemberList.
        /// </summary>
        public void UseHealItem(ItemStatus item)
        {
            NetworkManager.instance.KeepConnect(DorreniaPacket.CS_Packet.PCS_WAR_HP, (byte)1, m_MyInfo.UserIndex, (uint)item.HpUpDown);
        }
        /// <summary>
        /// Shows the used item's icon for 2 s. Attack-run items play the item laser and all others
        /// the use sound.
        /// </summary>
        void UseItemEffect(ItemStatus item)
        {
            useItemEffect.SetActive(true);
            m_UseIconSprite.spriteName = item.IconSpriteName;
            Invoke("DisableItemEffect", 2.0f);

            if (item.runStyle == RunStyle.Run_Attack)
            {
                PlaySfxOne((int)BattleSfx.Clip_Laser_Item, false);
            }
            else
            {
                PlaySfxOne((int)BattleSfx.Clip_UseItem, false);
            }
        }
        /// <summary>
        /// Polls every 0.1 s until the global scene load is done and the bundle counter reaches
        /// maxLoadAssetCount. It then finds the two effect sources under UI Root and adds a third
        /// source to the camera's listener object for the turn-over sound. InitScriptCurrentCount
        /// is raised only after all three exist.
        /// </summary>
        IEnumerator WaitLoadScene()
        {
            while (true)
            {
                yield return new WaitForSeconds(repeatShotTime);
                if (GlobalInstance.Instance.IsSceneLoadComplete && currentLoadAssetCount >= maxLoadAssetCount)
                {
                    break;
                }
            }
            sndSfxOne = trUiRoot.FindChild("Sound_Effect 1").GetComponent<AudioSource>();
            sndSfxTwo = trUiRoot.FindChild("Sound_Effect 2").GetComponent<AudioSource>();
            AudioListener mListener = uiCamera.GetComponent<AudioListener>();
            sndTurtleTurn = mListener.gameObject.AddComponent<AudioSource>();
            GlobalInstance.Instance.InitScriptCurrentCount++;
        }
        void TestEffect()
        {
            GameObject valueEffect = Instantiate(Resources.Load("Battle/ValueEffect")) as GameObject;
            valueEffect.GetComponent<ValueEffect>().StartEffect(525, ValueType.Damage_Value);
            valueEffect.transform.parent = transform;
            valueEffect.transform.localPosition = new Vector3(0, 0, 0);
            valueEffect.transform.localScale = new Vector3(1, 1, 1);
        }
#endregion
    }
}
