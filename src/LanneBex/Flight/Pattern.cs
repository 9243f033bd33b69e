/*
 * Runs a touch-drawn flight pattern scene. It loads the quick menu and status bar asset bundles
 * and waits for the scene to finish loading. When FadeScreen calls StartScene, it wires callbacks
 * into QuickMenu, StatusBar, PairingManager and PatternFlightController. State packets from the
 * paired device arrive through ApplyStatus, which switches between manual control, the turn-over
 * prompt and the idle layout by moving UI objects between layers and changing the UI camera's
 * event mask. During a stroke, Update follows the first touch inside the draw area, adds it to the
 * line renderer and passes the pointer position to the flight controller as pattern data; it also
 * counts logged-in seconds and sends a free flight packet every 60.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LanneBex;
using LanneBex.Common;
using LanneBex.Control;
using LanneBex.Global;
using LanneBex.Manager;
using Lorvovan.Menu;
using Core.Lorvovan.Protocol;
using Network;
using static Network.DorreniaPacket;
using Light = Core.Lorvovan.Protocol.Light;

namespace LanneBex.Flight
{
    public class Pattern : MonoBehaviour
    {
        /// <summary>
        /// Indexes into clipSfx; Clip_Max is one past the last clip and is never played here.
        /// </summary>
        enum PatternSfx
        {
            Clip_TurtleTurn = 0,
            Clip_Max
        }

        private LoadSceneManager sceneManager = null;

        /// <summary>
        /// Instances created from the QuickMenu and StatusBar bundles in LoadSceneBundle;
        /// StartScene reads components from both.
        /// </summary>
        private GameObject quickMenuObject = null;
        private GameObject statusBarObject = null;

        /// <summary>
        /// Non-null while a loading bar is shown; CreateLoadingBar uses it to avoid a second bar,
        /// and Update ignores Escape while it exists.
        /// </summary>
        private GameObject m_LoadingBar = null;

        /// <summary>
        /// Assigned in the Inspector. drawArea needs a BoxCollider2D for the hit test in Update and
        /// an Animation with a DrawBox_open clip for StartScene.
        /// </summary>
        public PatternFlightController flightControl = null;
        public GameObject drawArea = null;
        public GameObject buttonDraw = null;
        public GameObject buttonRun = null;
        public GameObject buttonDrawCancel = null;
        /// <summary>
        /// Follows the touch during a stroke, and its local position is what gets recorded as
        /// pattern data; it stays hidden until ButtonDraw.
        /// </summary>
        public Transform pointer = null;
        /// <summary>
        /// Created from the Flight/DrawLine resource in Start and parented to this object; its
        /// LineRenderer holds the drawn stroke.
        /// </summary>
        private GameObject drawLineObject = null;

        private FadeScreen m_FadeScreen = null;

        // property
        Transform trUiRoot = null;
        /// <summary>
        /// Its eventReceiverMask is set to one layer bit at a time, such as 1 &lt;&lt; the index of
        /// Flight, so only that UI layer accepts input.
        /// </summary>
        UICamera uiCamera = null;

        // sound
        public AudioClip[] clipSfx = null;
        /// <summary>
        /// The shared AudioSource on the SFX object, found only after WaitLoadScene finishes; it
        /// plays the looping turn-over clip.
        /// </summary>
        AudioSource sndSfx = null;

        QuickMenu quickMenu = null;
        StatusBar uiStatusBar = null;

        LineRenderer drawLine = null;

        // Lorvovan State
        private State m_LorvovanState = null;

        /// <summary>
        /// Time.time of the last counted second; Update adds one to CurrentFlightTime whenever at
        /// least 1.0 s has passed since then.
        /// </summary>
        float checkFlightTime = 0.0f;

        /// <summary>
        /// WaitLoadScene waits until currentLoadAssetCount reaches this value, and LoadSceneBundle
        /// adds one after both bundles. A value of 0 therefore waits only for IsSceneLoadComplete,
        /// while 1 also waits for the bundles.
        /// </summary>
        public int maxLoadAssetCount = 0;
        int currentLoadAssetCount = 0;

        /// <summary>
        /// Vertex count and next write index of drawLine; they rise together, so the index equals
        /// size minus one after each point. Both reset to 0 on a new stroke or on cancel.
        /// </summary>
        int lineSize = 0;
        int lineIndex = 0;

        /// <summary>
        /// isEnabledDraw is set by ButtonDraw and cleared by ButtonDrawCancel, and PressDrawArea
        /// ignores touches while it is false. isDraw is true only during a stroke, from
        /// PressDrawArea until DrawDragOut or cancel.
        /// </summary>
        bool isEnabledDraw = false;
        bool isDraw = false;

        /// <summary>
        /// Set at the end of StartScene; until then, Escape does nothing.
        /// </summary>
        bool isStartScene = false;

        /// <summary>
        /// Finds scene objects by name, so Load Manager, UI Root with a FadeScreen child, and
        /// Camera must exist. It hands StartScene to the fade screen and then runs the loading and
        /// waiting coroutines side by side.
        /// </summary>
        void Start()
        {
            sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();

            trUiRoot = GameObject.Find("UI Root").transform;

            m_FadeScreen = trUiRoot.FindChild("FadeScreen").GetComponent<FadeScreen>();
            // FadeScreen is given StartScene to call, and StartScene reads quickMenuObject and
            // statusBarObject.
            m_FadeScreen.m_StartScene = StartScene;

            uiCamera = GameObject.Find("Camera").GetComponent<UICamera>();

            drawLineObject = Instantiate(Resources.Load("Flight/DrawLine")) as GameObject;

            // The parent is set first, then scale and position are reset, so the line renderer
            // sits at this object's origin.
            drawLineObject.transform.parent = transform;
            drawLineObject.transform.localScale = new Vector3(1f, 1f, 1f);
            drawLineObject.transform.localPosition = new Vector3(0f, 0f, 0f);

            drawLine = drawLineObject.GetComponent<LineRenderer>();

            pointer.gameObject.SetActive(false);

            // Done, Error Process
            if (GlobalInstance.Instance.IsLogin)
            {
                // Replies and errors reach ReceiveDone and ErrorDone only when logged in; offline,
                // neither is registered.
                NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
            }

            // Both coroutines run at the same time; WaitLoadScene polls until LoadSceneBundle has
            // counted its load.
            StartCoroutine(LoadSceneBundle());
            StartCoroutine(WaitLoadScene());
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape leaves for SpecialMenu only after StartScene has run, with no quick menu
                // or submenu open and no loading bar shown.
                if (isStartScene && quickMenu != null && !quickMenu.IsSubMenuShow() && !quickMenu.IsShow() && m_LoadingBar == null)
                {
                    // While pairing mode is anything but None and the last state is Flight, Escape
                    // is ignored.
                    if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None && m_LorvovanState.modeFlight == ModeFlight.Flight)
                    {
                        return;
                    }

                    sceneManager.MoveScene("SpecialMenu");
                }

                // Escape frames skip stroke capture and the flight counter, even when no scene
                // change happens.
                return;
            }

            if (isDraw)
            {
                Vector3 worldVec = new Vector3(0, 0, 0);
                Vector2 pressVec = new Vector2(0, 0);
                bool isInside = false;

                // Only the first touch whose point, converted through the UI camera, lies inside
                // the draw area's BoxCollider2D is used; later touches are not checked.
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);

                    worldVec = uiCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, -5f));
                    pressVec.x = worldVec.x;
                    pressVec.y = worldVec.y;

                    if (drawArea.GetComponent<BoxCollider2D>().OverlapPoint(pressVec))
                    {
                        pointer.position = worldVec;
                        isInside = true;

                        break;
                    }

                    worldVec = new Vector3(0, 0, 0);
                }

                // A frame of a stroke adds one vertex only when a touch is inside the draw area,
                // so no vertex lands at the origin.
                if (isInside)
                {
                    lineSize++;

                    drawLine.SetVertexCount(lineSize);
                    drawLine.SetPosition(lineIndex, worldVec);
                    lineIndex++;
                }

                // Pattern data is added on every frame of a stroke, even with no touch inside, so
                // the last pointer position repeats until the finger comes back.
                flightControl.AddPatternData(pointer.localPosition);
            }

            // Free Flight Count
            if (GlobalInstance.Instance.IsLogin)
            {
                // One count per elapsed second while logged in. For example, the 60th count takes
                // CurrentFlightTime from 60 back to 0 and sends one PCS_FREE_FLIGHT packet.
                if( Time.time - checkFlightTime >= 1.0f)
                {
                    checkFlightTime = Time.time;

                    GlobalInstance.Instance.CurrentFlightTime++;
                    if (GlobalInstance.Instance.CurrentFlightTime >= 60)
                    {
                        GlobalInstance.Instance.CurrentFlightTime -= 60;

                        // The packet carries one zero byte as its argument; ReceiveDone acts on an
                        // OK PSC_FREE_FLIGHT result.
                        NetworkManager.instance.KeepConnect(new object[] { CS_Packet.PCS_FREE_FLIGHT, (byte)0 });
                    }
                }
            }
        }

        /// <summary>
        /// Registered as PairingManager's scene data handler in StartScene, and non-state packets
        /// parse to null and are dropped. In a flight mode, TakeOff or Flight enables manual
        /// control on the Flight layer, Ready with a non-normal orientation raises the turn-over
        /// prompt with its looping clip, and Ready upright undoes either one. Any parsed state is
        /// saved, whether or not it is a flight mode.
        /// </summary>
        void ApplyStatus(byte[] data)
        {
            // Get State
            State tmpParseData = GetStateData(data);
            if (tmpParseData != null && quickMenu != null)
            {
                if (tmpParseData.modeLorvovan == ModeLorvovan.Flight || tmpParseData.modeLorvovan == ModeLorvovan.FlightFPV || tmpParseData.modeLorvovan == ModeLorvovan.FlightNoGuard)
                {
                    if (tmpParseData.modeFlight == ModeFlight.TakeOff || tmpParseData.modeFlight == ModeFlight.Flight)
                    {
                        // On the first flight state while control is off, control is enabled once
                        // and touches go only to the Flight layer; later flight states just stop
                        // any clip that is playing, such as the turn-over loop.
                        if (flightControl.IsEnabled() == false)
                        {
                            flightControl.EnableControl();

                            ChangeLayersRecursively(drawArea.transform, "Flight");
                            ChangeLayersRecursively(buttonDraw.transform, "Flight");
                            ChangeLayersRecursively(buttonDrawCancel.transform, "Flight");

                            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
                        }
                        else
                        {
                            if (sndSfx.isPlaying)
                            {
                                sndSfx.Stop();
                            }
                        }

                        // Runs on every TakeOff or Flight state, not only the first.
                        flightControl.ChangeLayerStopButton("Flight");
                    }
                    else if (tmpParseData.modeFlight == ModeFlight.Ready)
                    {
                        if (tmpParseData.sensorOrientation != SensorOrientation.Normal)
                        {
                            // The prompt is not raised over an open quick menu or submenu; when it
                            // is raised, input goes to the Default layer.
                            if (flightControl.IsEnabledTurnOver() == false && quickMenu.IsShow() == false && quickMenu.IsSubMenuShow() == false)
                            {
                                flightControl.EnableTurnOver();

                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                            }

                            // Started once and left looping until an upright Ready state stops it.
                            if (!sndSfx.isPlaying)
                            {
                                PlaySfx((int)PatternSfx.Clip_TurtleTurn, true);
                            }
                        }
                        else
                        {
                            // Undoes whichever of manual control or turn-over is active; control
                            // is checked first, so if both are on, only control is undone this
                            // time.
                            if (flightControl.IsEnabled())
                            {
                                // 수동 조작 끄기
                                flightControl.DisableControl();

                                // Ignore
                                ChangeLayersRecursively(drawArea.transform, "Default");
                                ChangeLayersRecursively(buttonDraw.transform, "Default");
                                ChangeLayersRecursively(buttonDrawCancel.transform, "Default");

                                uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
                            }
                            else
                            {
                                if (flightControl.IsEnabledTurnOver())
                                {
                                    // TurnOver 사운드 Play 취소
                                    sndSfx.Stop();
                                    flightControl.DisableTurnOver();
                                }
                            }
                        }
                    }
                }

                // Save
                m_LorvovanState = tmpParseData;
            }
        }

        /// <summary>
        /// Arms drawing; the stroke itself starts only when PressDrawArea sees a touch inside the
        /// area.
        /// </summary>
        public void ButtonDraw()
        {
            isEnabledDraw = true;

            buttonDraw.SetActive(false);
            pointer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears the line and the controller's pattern data, and returns the buttons and pointer
        /// to how they were before ButtonDraw.
        /// </summary>
        public void ButtonDrawCancel()
        {
            Debug.Log("1.ButtonDrawCancel");

            // Draw Line Clear
            drawLine.SetVertexCount(0);

            lineIndex = 0;
            lineSize = 0;

            isDraw = false;
            isEnabledDraw = false;

            flightControl.InitDrawData();

            buttonDraw.SetActive(true);
            pointer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sends UI input only to the Default layer, which blocks Flight-layer controls until the
        /// mask is set again.
        /// </summary>
        public void ButtonHovering()
        {
            Debug.Log("1.ButtonHovering");

            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        public void ButtonPatternStart()
        {
            // A pattern run starts only when the last reported state is in flight. Before
            // WaitLoadScene finishes, m_LorvovanState is null.
            if (m_LorvovanState.modeFlight != ModeFlight.Flight)
            {
                return;
            }

            flightControl.PatternStart();
        }

        /// <summary>
        /// Sets the named layer on the object and on every descendant, depth first.
        /// </summary>
        private void ChangeLayersRecursively(Transform trans, string name)
        {
            trans.gameObject.layer = LayerMask.NameToLayer(name);
            foreach (Transform child in trans)
            {
                ChangeLayersRecursively(child, name);
            }
        }

        /// <summary>
        /// A second call while a bar exists does nothing, so the event mask is changed once and
        /// rolled back once by DestroyLoadingBar.
        /// </summary>
        public void CreateLoadingBar()
        {
            if (m_LoadingBar != null)
                return;

            m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;

            // EventReceiverMask Change
            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

            // Set UIRoot
            m_LoadingBar.transform.parent = transform;
            m_LoadingBar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            m_LoadingBar.transform.localPosition = new Vector3(0.0f, 0.0f, -700.0f);
        }

        /// <summary>
        /// Called from ReceiveDone, so any reply removes the bar and rolls back the event mask.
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
        /// Status bar callback for a pairing disconnect; it only stops the sound.
        /// </summary>
        void DisconnectPairingAction()
        {
            // Sound Stop
            if (sndSfx.isPlaying)
            {
                sndSfx.Stop();
            }
        }

        /// <summary>
        /// Ends the stroke, while the line and pattern data stay until cancel or a new press.
        /// </summary>
        public void DrawDragOut()
        {
            Debug.Log("1.DrawDragOut");
            isDraw = false;
        }

        /// <summary>
        /// Marks the session logged out, which also stops the free flight counting in Update, and
        /// shows a server disconnected popup.
        /// </summary>
        void ErrorDone()
        {
            GlobalInstance.Instance.IsLogin = false;
            GlobalInstance.Instance.m_Login.Init();

            // Server Disconnected
            PopupManager.instance.CreatePopup(PopupMessage.ServerDisconnected, uiCamera, trUiRoot, null, null, null);
        }

        /// <summary>
        /// Controller stop callback: sends a force stop and shows the run and cancel buttons again;
        /// the draw button comes back only if drawing was never armed.
        /// </summary>
        void FlightStopAction()
        {
            SendFlightStopCommand();

            buttonRun.SetActive(true);
            buttonDrawCancel.SetActive(true);

            if (!isEnabledDraw)
            {
                buttonDraw.SetActive(true);
            }
        }

        /// <summary>
        /// The first byte is a DataType tag, and only State packets are parsed, from the remaining
        /// bytes. For example, a 10-byte packet tagged State gives State.parse a 9-byte array. Null
        /// input or any other tag returns null.
        /// </summary>
        State GetStateData(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            DataType tmpType = (DataType)data[0];
            if (tmpType != DataType.State)
            {
                // Not Data State
                return null;
            }

            byte[] tmpParseData = new byte[data.Length - 1];
            System.Array.ConstrainedCopy(data, 1, tmpParseData, 0, data.Length - 1);

            return State.parse(tmpParseData);
        }

        /// <summary>
        /// Landing callback; it matches FlightStopAction but sends Landing.
        /// </summary>
        void FlightLandingAction()
        {
            SendLandingCommand();

            buttonRun.SetActive(true);
            buttonDrawCancel.SetActive(true);

            if (!isEnabledDraw)
            {
                buttonDraw.SetActive(true);
            }
        }

        /// <summary>
        /// Invoked one second after StartScene, and sets the draw area back to unit scale.
        /// </summary>
        void InitDrawArea()
        {
            drawArea.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        /// <summary>
        /// Loads two bundles one after another from BundlePath, puts each main asset under UI Root
        /// and unloads the bundle with Unload(false), which keeps the loaded objects. A failed load
        /// leaves that object null but is still counted, because the counter goes up once after
        /// both attempts.
        /// </summary>
        IEnumerator LoadSceneBundle()
        {
            // Load Quick Menu
            string filePath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
            WWW www = new WWW(filePath);

            yield return www;

            if (www.error == null)
            {
                quickMenuObject = Instantiate(www.assetBundle.mainAsset) as GameObject;

                SetTransform(quickMenuObject.transform);

                www.assetBundle.Unload(false);
            }

            www.Dispose();
            www = null;

            // Waits one frame between the two loads.
            yield return null;

            // Load Status Bar
            filePath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "StatusBar.unity3d");
            www = new WWW(filePath);

            yield return www;

            if (www.error == null)
            {
                statusBarObject = Instantiate(www.assetBundle.mainAsset) as GameObject;

                SetTransform(statusBarObject.transform);

                www.assetBundle.Unload(false);
            }

            www.Dispose();

            // Load Count Check
            currentLoadAssetCount++;
        }

        /// <summary>
        /// clipIndex must be within clipSfx; the shared source's clip and loop flag are replaced
        /// before playing.
        /// </summary>
        void PlaySfx(int clipIndex, bool isLoop)
        {
            sndSfx.clip = clipSfx[clipIndex];
            sndSfx.loop = isLoop;
            sndSfx.Play();
        }

        /// <summary>
        /// Starts a stroke when drawing is armed and any touch lies inside the draw area, resetting
        /// the vertex counters and the controller's pattern data. The old line stays visible until
        /// Update sets the vertex count to 1 on the first point inside the area.
        /// </summary>
        public void PressDrawArea()
        {
            if (!isEnabledDraw)
            {
                return;
            }

            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);

                Vector3 worldVec = new Vector3(touch.position.x, touch.position.y, 0);
                // Only x and y of the converted point are used for the hit test.
                worldVec = uiCamera.GetComponent<Camera>().ScreenToWorldPoint(worldVec);

                Vector2 pressVec = new Vector2(worldVec.x, worldVec.y);

                if (drawArea.GetComponent<Collider2D>().OverlapPoint(pressVec))
                {
                    lineIndex = 0;
                    lineSize = 0;

                    isDraw = true;

                    flightControl.InitDrawData();

                    break;
                }
            }
        }

        void PressFlightStopAction()
        {
            buttonDraw.SetActive(false);
            buttonRun.SetActive(false);
            buttonDrawCancel.SetActive(false);
        }

        /// <summary>
        /// Hides the draw area and line; TakeoffAction shows both again.
        /// </summary>
        void PressTakeoffAction()
        {
            drawArea.SetActive(false);
            drawLineObject.SetActive(false);
        }

        /// <summary>
        /// Runs on every reply and removes any loading bar. On a successful free flight reply, it
        /// updates the level display when IsLevelUP is set and adds one to drive time in Drive or
        /// DriveFPV modes, or to flight time otherwise.
        /// </summary>
        void ReceiveDone()
        {
            DestroyLoadingBar();

            // Count
            if (NetworkManager.instance.m_ResultCommand == SC_Packet.PSC_FREE_FLIGHT && NetworkManager.instance.m_nResult == (int)TYPE_PSC_FREE_FLIGHT.TYPE_PSC_FREE_FLIGHT_OK)
            {
                if (GlobalInstance.Instance.IsLevelUP)
                {
                    // Status Bar Level Setting
                    uiStatusBar.SetLevel(GlobalInstance.Instance.m_Login.UserLv);
                }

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

        /// <summary>
        /// Builds one packet that holds an LED event (ArmHold, red, interval and repeat 0) and a
        /// FlightEvent command with ForceStop as its option; the three send methods differ only in
        /// option and colour.
        /// </summary>
        void SendFlightStopCommand()
        {
            LedEventCommand tmpLedEvent = new LedEventCommand();
            tmpLedEvent.ledEvent.ledEvent = Light.Mode.ArmHold;
            tmpLedEvent.ledEvent.color = Light.Colors.Red;
            tmpLedEvent.ledEvent.interval = 0;
            tmpLedEvent.ledEvent.repeat = 0;
            tmpLedEvent.command.commandType = CommandType.FlightEvent;
            tmpLedEvent.command.option = (byte)FlightEvent.ForceStop;
            PairingManager.instance.SendData(tmpLedEvent.ToTransferDataBlock());
        }

        void SendLandingCommand()
        {
            LedEventCommand tmpLedEvent = new LedEventCommand();
            tmpLedEvent.ledEvent.ledEvent = Light.Mode.ArmHold;
            // Red in Flight mode, blue in any other mode.
            tmpLedEvent.ledEvent.color = PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Flight ? Light.Colors.Red : Light.Colors.Blue;
            tmpLedEvent.ledEvent.interval = 0;
            tmpLedEvent.ledEvent.repeat = 0;
            tmpLedEvent.command.commandType = CommandType.FlightEvent;
            tmpLedEvent.command.option = (byte)FlightEvent.Landing;
            PairingManager.instance.SendData(tmpLedEvent.ToTransferDataBlock());
        }

        void SendTakeoffCommand()
        {
            LedEventCommand tmpLedEvent = new LedEventCommand();
            tmpLedEvent.ledEvent.ledEvent = Light.Mode.ArmHold;
            tmpLedEvent.ledEvent.color = Light.Colors.Red;
            tmpLedEvent.ledEvent.interval = 0;
            tmpLedEvent.ledEvent.repeat = 0;
            tmpLedEvent.command.commandType = CommandType.FlightEvent;
            tmpLedEvent.command.option = (byte)FlightEvent.TakeOff;
            PairingManager.instance.SendData(tmpLedEvent.ToTransferDataBlock());
        }

        /// <summary>
        /// Hooked to QuickMenu.settingCloseAction, so the controller applies lever changes when
        /// settings close.
        /// </summary>
        void SettingResultAction()
        {
            // Changed Lever
            flightControl.ChangeLever();
        }

        /// <summary>
        /// Places a loaded bundle object under UI Root at its origin, with unit scale.
        /// </summary>
        void SetTransform(Transform trans)
        {
            trans.parent = trUiRoot;
            trans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            trans.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Both settings panels send input only to the SubMenu1 layer.
        /// </summary>
        public void ShowSpeedSetting()
        {
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("SubMenu1");
        }

        public void ShowTrimSetting()
        {
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("SubMenu1");
        }

        /// <summary>
        /// Needs quickMenuObject and statusBarObject to be loaded already. Callbacks and the state
        /// listener are set before isStartScene turns on Escape handling.
        /// </summary>
        void StartScene()
        {
            quickMenu = quickMenuObject.GetComponent<QuickMenu>();
            quickMenu.settingCloseAction = SettingResultAction;

            uiStatusBar = statusBarObject.GetComponent<StatusBar>();
            uiStatusBar.battleMainDisconnectPairingAction = DisconnectPairingAction;

            // Status Bar Init
            uiStatusBar.StartScene();

            // Event Listener
            PairingManager.instance.sceneReceiveData = ApplyStatus;

            flightControl.landingAction = FlightLandingAction;
            flightControl.stopAction = FlightStopAction;
            flightControl.takeoffAction = TakeoffAction;

            drawArea.SetActive(true);
            drawArea.GetComponent<Animation>().Play("DrawBox_open");

            isStartScene = true;

            // Calls InitDrawArea by name after 1 s, which resets the area's scale to 1.
            Invoke("InitDrawArea", 1f);
        }

        /// <summary>
        /// Releases both of the controller's levers.
        /// </summary>
        public void ReleaseDrawArea()
        {
            flightControl.OnLeftLeverRelease();
            flightControl.OnRightLeverRelease();
        }

        /// <summary>
        /// Shows the draw area and line again, then sends takeoff.
        /// </summary>
        void TakeoffAction()
        {
            drawArea.SetActive(true);
            drawLineObject.SetActive(true);

            SendTakeoffCommand();
        }

        /// <summary>
        /// Polls every 0.1 s until the global scene load flag is set and the bundle count has
        /// reached maxLoadAssetCount. It then finds the SFX source, starts with a State whose modes
        /// are all None, and counts this script as initialised through InitScriptCurrentCount.
        /// </summary>
        IEnumerator WaitLoadScene()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);

                if (GlobalInstance.Instance.IsSceneLoadComplete == true && currentLoadAssetCount >= maxLoadAssetCount)
                {
                    break;
                }
            }

            // Property Init
            sndSfx = GameObject.Find("SFX").GetComponent<AudioSource>();

            m_LorvovanState = new State();
            m_LorvovanState.modeLorvovan = ModeLorvovan.None;
            m_LorvovanState.modeFlight = ModeFlight.None;
            m_LorvovanState.modeDrive = ModeDrive.None;

            GlobalInstance.Instance.InitScriptCurrentCount++;
        }
    }
}
