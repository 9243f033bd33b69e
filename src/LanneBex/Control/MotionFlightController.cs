/*
 * Flies a drone from a touch lever and phone tilt. While control is enabled, Update turns lever Y
 * and X into throttle and yaw and the tilt from ProcGyro into pitch and roll, clamps pitch and
 * roll to ±100, and sends a Control block through PairingManager at most every 50 ms.
 * EnableControl starts this and takes the current attitude as level through TakeoffMotionOn;
 * DisableControl or AllDisable stop it. Outside the battle scene, an on-screen indicator follows
 * the tilt. EnableTurnOver and DisableTurnOver switch the UI into and out of a turn-over-only
 * mode, and the button handlers either raise callbacks or send LED-plus-command blocks.
 */
using System.Collections.Generic;
using UnityEngine;
using LanneBex.Manager;
using LanneBex.Global;
using Core.Lorvovan.Protocol;

namespace LanneBex.Control
{
    public class MotionFlightController : MonoBehaviour
    {
        private const int nGaugeMax = 28;
        /// <summary>
        /// Outer limits, in local units, for the roll indicator's x and the pitch indicators' y;
        /// ProcGyroIndicator clamps to them.
        /// </summary>
        private const float indicatorRollX = 530;
        private const float indicatorPitchY = 237;
        private const float sendControlTime = 0.05f;    //50Ms ( 1000/50 = 20frame)
        private const float shootDelayTime = 1.0f;      //1s

        // action
        public System.Action landingAction;
        /// <summary>
        /// Callbacks raised by the emergency, hide and takeoff handlers and by the landing handler;
        /// each may be null and is skipped then.
        /// </summary>
        public System.Action stopAction;
        public System.Action hideAction;
        public System.Action takeoffAction;

        // UI
        public GameObject leftLeverArea;
        public GameObject buttonStart;
        public GameObject buttonStop;
        public GameObject buttonLanding;
        public GameObject buttonResetHeading;
        public GameObject buttonTurnOver;

        public GameObject rightButtonLed;
        public GameObject textMotionOn;
        public GameObject textMotionOff;

        [SerializeField]
        public UISprite[] leftLeverGauge;

        public GameObject m_Indicator;
        public GameObject leftGauge;

        /// <summary>
        /// Indicator transforms moved by ProcGyroIndicator; the pitch-down marker always takes the
        /// opposite offset of pitch-up.
        /// </summary>
        public Transform m_trIndicatorRoll;
        public Transform m_trIndicatorPitchUp;
        public Transform m_trIndicatorPitchDown;

        [SerializeField]
        public Joystick leftLever;
        public GameObject rightButton;
        public AudioClip[] clipEffect;
        private UICamera m_Camera;

        // Button On)
        private GameObject buttonStartOn;

        /// <summary>
        /// The start and stop buttons' "On" children, found in Start and hidden by EnableControl,
        /// DisableControl and EnableTurnOver.
        /// </summary>
        private GameObject buttonStopOn;

        private AudioSource sndEffect;

        // main varaiables
        private SceneLevel m_SceneLevel;

        private Core.Lorvovan.Protocol.Control m_Control;

        // varaiables
        private Vector3 vIndicatorRoll;

        /// <summary>
        /// Working copies of indicator positions; only one axis of each is rewritten, so the other
        /// axes keep the values read in Start.
        /// </summary>
        private Vector3 vIndicatorPitchUp;
        private Vector3 vIndicatorPitchDown;
        private Quaternion gyroInitialRotation;
        private List<byte[]> m_CommandDataArry;

        private int nCurrentLeftGauge;
        private int nCurrentRightGauge;
        private int landingDragFingerId;
        private int itemThrottleSpeed;
        private int itemYawSpeed;
        private int itemPitchSpeed;
        private int itemRollSpeed;

        /// <summary>
        /// Written by SetYaw.
        /// </summary>
        private float defaultYaw;
        private float gyroRoll;
        private float gyroPitch;
        /// <summary>
        /// Time.time of the last sent packet; Update sends again once 50 ms have passed since it.
        /// </summary>
        private float checkSendControlTime;

        // flags
        private bool m_isEnabled = false;

        private bool isActivedGauge;
        private bool isMotion;
        /// <summary>
        /// Guards EnableTurnOver and DisableTurnOver so each applies its changes once per switch.
        /// </summary>
        private bool isEnabledTurnOver;

        #region unity

        // Use this for initialization
        private void Start()
        {
            // If no object named Camera exists, this line throws NullReferenceException.
            m_Camera = GameObject.Find("Camera").GetComponent<UICamera>();

            m_Control = new Core.Lorvovan.Protocol.Control();
            m_SceneLevel = (SceneLevel)Application.loadedLevel;
            m_CommandDataArry = new List<byte[]>();

            this.buttonResetHeading.SetActive(false);
            this.buttonTurnOver.SetActive(false);

            // FindChild gives null for a missing "On" child, and reading gameObject on it throws,
            // so both buttons need one.
            this.buttonStartOn = this.buttonStart.transform.FindChild("On").gameObject;
            this.buttonStopOn = this.buttonStop.transform.FindChild("On").gameObject;

            // set callback
            leftLever.m_VibrateAlramAction = VibrateAlram;

            // Base positions are read only outside the battle scene, which matches the condition
            // on the ProcGyroIndicator call in Update.
            if (m_SceneLevel != SceneLevel.SCENE_BATTLE)
            {
                this.vIndicatorRoll = this.m_trIndicatorRoll.localPosition;
                this.vIndicatorPitchUp = this.m_trIndicatorPitchUp.localPosition;
                this.vIndicatorPitchDown = this.m_trIndicatorPitchDown.localPosition;
            }

            // set FrameRate to 60 for smooth motion
            Application.targetFrameRate = 60;

            // Shared effect source for the controller's sounds.
            sndEffect = GameObject.Find("SFX").GetComponent<AudioSource>();
        }

        // Update is called once per frame
        private void Update()
        {
            //Gyro
            this.ProcGyro();
            if (m_isEnabled)
            {
                float nowTime = Time.time;
                // Limits output to one packet per 50 ms; at the 60 fps set in Start that is about
                // every third frame.
                if ((nowTime - this.checkSendControlTime) >= sendControlTime)
                {
                    m_Control.throttle = (sbyte)(leftLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedThrottle);
                    m_Control.yaw = (sbyte)(leftLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedYaw);
                    // For example, gyroPitch at its cap of 40 with a pitch setting of 1 gives 40 ×
                    // 2.5 = 100.
                    m_Control.pitch = (sbyte)((gyroPitch * 2.5f) * GlobalInstance.Instance.droneSetting.flightSpeedPitch);
                    m_Control.roll = (sbyte)((gyroRoll * 2.5f) * GlobalInstance.Instance.droneSetting.flightSpeedRoll);
                    m_Control.pitch = m_Control.pitch > 100 ? (sbyte)100 : m_Control.pitch < -100 ? (sbyte)-100 : m_Control.pitch;
                    m_Control.roll = m_Control.roll > 100 ? (sbyte)100 : m_Control.roll < -100 ? (sbyte)-100 : m_Control.roll;
                    PairingManager.instance.SendData(m_Control.ToTransferDataBlock());
                    // Stamping the actual send time means a slow frame pushes later sends back
                    // instead of bunching them.
                    checkSendControlTime = nowTime;
                }
            }
            // lever Gauge
            this.ProcLeverGauge();
            // Indicators only move outside battle, where Start captured their base positions.
            if (m_SceneLevel != SceneLevel.SCENE_BATTLE)
                this.ProcGyroIndicator();
        }

        public void AddCommandData(byte[] dataArray)
        {
            Debug.Log("1.AddCommandData");

            // Appends the array reference itself, so later changes by the caller show up in the
            // list.
            this.m_CommandDataArry.Add(dataArray);
        }

        /// <summary>
        /// Stops control like DisableControl, but also hides the landing button and returns touch
        /// to the Default layer. It leaves the gauge sprites, indicators, LED and "On" states as
        /// they are.
        /// </summary>
        public void AllDisable()
        {
            leftLever.Disable();
            buttonStart.SetActive(true);
            buttonStop.SetActive(false);
            buttonLanding.SetActive(false);
            this.isMotion = false;
            this.gyroRoll = 0.0f;
            this.gyroPitch = 0.0f;
            this.textMotionOn.SetActive(false);
            this.textMotionOff.SetActive(true);
            m_isEnabled = false;
            isActivedGauge = false;

            this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        public void ButtonEmergency()
        {
            if (stopAction != null)
            {
                stopAction();
            }
        }

        public void ButtonLanding()
        {
            if (landingAction != null)
            {
                landingAction();
            }
        }

        /// <summary>
        /// Sends one block that flashes the arms violet twice at an interval of 200 and carries the
        /// ResetHeading command.
        /// </summary>
        public void ButtonResetHeading()
        {
            LedEventCommand ledCommand = new LedEventCommand();
            ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmFlickerDouble;
            ledCommand.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Violet;
            ledCommand.ledEvent.interval = 200;
            ledCommand.ledEvent.repeat = 2;
            ledCommand.command.commandType = CommandType.ResetHeading;
            ledCommand.command.option = 0;
            PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
        }

        public void ButtonTakeoff()
        {
            if (takeoffAction != null)
            {
                takeoffAction();
            }
        }



        /// <summary>
        /// Sends one block that holds the arm lights red and carries a FlightEvent command with
        /// option 1.
        /// </summary>
        public void ButtonTurnover()
        {
            LedEventCommand ledCommand = new LedEventCommand();
            ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmHold;
            ledCommand.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Red;
            ledCommand.ledEvent.interval = 0;
            ledCommand.ledEvent.repeat = 0;
            ledCommand.command.commandType = CommandType.FlightEvent;
            ledCommand.command.option = 1;
            PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
        }

        /// <summary>
        /// Sets the layer on trans and then, depth first, on every descendant.
        /// </summary>
        private void ChangeLayersRecursively(Transform trans, string name)
        {
            trans.gameObject.layer = LayerMask.NameToLayer(name);
            foreach (Transform child in trans)
            {
                ChangeLayersRecursively(child, name);
            }
        }

        private Quaternion ConvertRotation(Quaternion q)
        {
            return new Quaternion(q.x, q.y, -q.z, -q.w);
        }

        /// <summary>
        /// Stops sending and tilt input, hides the LED, reset-heading and "On" states, clears every
        /// gauge sprite and re-centres the indicators through InitGyroUI. Unlike AllDisable, it
        /// leaves the camera mask alone.
        /// </summary>
        public void DisableControl()
        {
            leftLever.Disable();
            rightButtonLed.SetActive(false);
            this.buttonStartOn.SetActive(false);
            this.buttonStopOn.SetActive(false);
            buttonStart.SetActive(true);
            buttonStop.SetActive(false);
            buttonResetHeading.SetActive(false);

            this.isMotion = false;
            this.gyroRoll = 0.0f;
            this.gyroPitch = 0.0f;
            this.textMotionOn.SetActive(false);
            this.textMotionOff.SetActive(true);
            m_isEnabled = false;
            isActivedGauge = false;

            for (int i = 0; i < leftLeverGauge.Length; i++)
                leftLeverGauge[i].enabled = false;
            InitGyroUI();
        }

        /// <summary>
        /// Leaves turn-over mode and shows the start button again; does nothing if not in that
        /// mode.
        /// </summary>
        public void DisableTurnOver()
        {
            if (!isEnabledTurnOver) { return; }

            isEnabledTurnOver = false;
            buttonTurnOver.SetActive(false);
            buttonStart.SetActive(true);
        }

        /// <summary>
        /// Starts flight control: shows stop and landing, shows reset heading unless flightMode is
        /// 1, re-zeroes the tilt and enables sending.
        /// </summary>
        public void EnableControl()
        {
            // Button On)
            this.buttonStartOn.SetActive(false);
            this.buttonStopOn.SetActive(false);
            buttonStart.SetActive(false);
            buttonStop.SetActive(true);
            buttonLanding.SetActive(true);
            buttonTurnOver.SetActive(false);
            if (GlobalInstance.Instance.droneSetting.flightMode != 1)
            {
                buttonResetHeading.SetActive(true);
            }

            TakeoffMotionOn();

            m_isEnabled = true;
            isActivedGauge = true;
            isEnabledTurnOver = false;
            this.nCurrentLeftGauge = 0;
            this.nCurrentRightGauge = 0;
            // The first packet goes out once 50 ms have passed from this moment.
            this.checkSendControlTime = Time.time;
        }

        /// <summary>
        /// DisableControl runs first so sending stops and the gauges clear. The lines after it then
        /// hide the start button that DisableControl just showed, so only the turn-over button
        /// stays up.
        /// </summary>
        public void EnableTurnOver()
        {
            if (isEnabledTurnOver) { return; }

            DisableControl();

            isEnabledTurnOver = true;
            buttonTurnOver.SetActive(true);
            // Button On)
            this.buttonStartOn.SetActive(false);
            this.buttonStopOn.SetActive(false);
            buttonStart.SetActive(false);
            buttonLanding.SetActive(false);
            buttonResetHeading.SetActive(false);
        }

        /// <summary>
        /// Returns touch input to the Default layer once the ready animation ends.
        /// </summary>
        public void EndFlightReadyAni()
        {
            this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        /// <summary>
        /// Reached only through the Invoke string in HideControl. The object is deactivated before
        /// hideAction runs.
        /// </summary>
        private void EndHideControlAni()
        {
            gameObject.SetActive(false);

            if (hideAction != null)
                hideAction();
        }

        /// <summary>
        /// Treats the first byte as a DataType tag and parses the rest only for Ack blocks; other
        /// tags give null. An empty array throws IndexOutOfRangeException.
        /// </summary>
        private Ack GetAckData(byte[] data)
        {
            DataType type = (DataType)data[0];
            Debug.Log("1.GetAckData : " + type);
            if (type != DataType.Ack)
                return null;

            byte[] cpyData = new byte[data.Length - 1];
            System.Array.Copy(data, 1, cpyData, 0, data.Length - 1);
            return Ack.parse(cpyData);
        }

        private byte[] GetCommandData(byte[] data)
        {
            DataType type = (DataType)data[0];
            Debug.Log("1.GetCommandData : " + type);

            return null;
        }

        /// <summary>
        /// Maps screen orientation to a z-axis correction, with identity for portrait and for any
        /// value not listed.
        /// </summary>
        private Quaternion GetRotFix()
        {
            if (Screen.orientation == ScreenOrientation.Portrait)
                return Quaternion.identity;

            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft)
                return Quaternion.Euler(0, 0, -90);

            if (Screen.orientation == ScreenOrientation.LandscapeRight)
                return Quaternion.Euler(0, 0, 90);

            if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                return Quaternion.Euler(0, 0, 180);

            return Quaternion.identity;
        }

        #endregion unity

        #region public

        /// <summary>
        /// Plays the three hide animations and deactivates the controller 0.3 s later through
        /// EndHideControlAni.
        /// </summary>
        public void HideControl()
        {
            this.leftLever.GetComponent<Animation>().Play("Single_leftlever_hide");
            this.leftGauge.GetComponent<Animation>().Play("Single_leftgauge_hide");
            this.rightButton.GetComponent<Animation>().Play("Motion_rightbutton_hide");
            this.Invoke("EndHideControlAni", 0.3f);
        }

        /// <summary>
        /// Stops the gauge and moves the indicators back to zero on their moving axis; the pitch
        /// transforms are only touched under the same null check on the roll transform.
        /// </summary>
        private void InitGyroUI()
        {
            isActivedGauge = false;
            if (m_trIndicatorRoll != null)
            {
                this.vIndicatorRoll.x = 0.0f;
                this.vIndicatorPitchUp.y = 0.0f;
                this.vIndicatorPitchDown.y = 0.0f;
                this.m_trIndicatorRoll.localPosition = this.vIndicatorRoll;
                this.m_trIndicatorPitchUp.localPosition = this.vIndicatorPitchUp;
                this.m_trIndicatorPitchDown.localPosition = this.vIndicatorPitchDown;
            }
        }

        public void InitLeverGaugeValue()
        {
            this.nCurrentLeftGauge = 0;
            this.nCurrentRightGauge = 0;
        }

        public bool IsEnabled()
        {
            return this.m_isEnabled;
        }

        public bool IsEnabledTurnOver()
        {
            return this.isEnabledTurnOver;
        }

        /// <summary>
        /// Hands the lever to the first touch inside leftLeverArea's 2D collider, converting each
        /// touch to world space with the UI camera. It returns early while a drag is already under
        /// way.
        /// </summary>
        public void OnLeftLeverDrag()
        {
            Debug.Log("1.OnLeftLeverDrag");

            if (leftLever.IsDrag()) { return; }

            int c = Input.touchCount;
            for (int i = 0; i < c; i++)
            {
                Touch touch = Input.GetTouch(i);
                Vector3 pos = new Vector3(touch.position.x, touch.position.y, 0);
                pos = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(pos);
                Vector2 tapPoint = new Vector2(pos.x, pos.y);
                if (leftLeverArea.GetComponent<Collider2D>().OverlapPoint(tapPoint) == true)
                {
                    this.leftLever.OnLeverDrag(touch.fingerId, true, pos);
                    break;
                }
            }
        }

        public void OnLeftLeverRelease()
        {
            Vector3 zeroPos = new Vector3(0, 0, 0);
            // A fingerId of -1 with false ends the lever drag.
            this.leftLever.OnLeverDrag(-1, false, zeroPos);
        }

        #endregion public

        #region procedure

        /// <summary>
        /// Works like the drive controller's roll handling, but also derives gyroPitch from the x
        /// angle and caps both axes at ±40.
        /// </summary>
        private void ProcGyro()
        {
            if (this.m_isEnabled == true)
            {
                if (this.isMotion == true)
                {
                    Quaternion q = Quaternion.Inverse(this.gyroInitialRotation) * Input.gyro.attitude; // subtract    
                    Quaternion q2 = Quaternion.Euler(0, 180, 0) * new Quaternion(-q.x, -q.z, -q.y, q.w);
                    Vector3 v = q2.eulerAngles;
                    // Shifts x into the -180..180 range, so tilting one way gives a negative
                    // angle.
                    if (v.x > 180)
                    {
                        v.x = v.x - 360;
                    }
                    // Turns z into a signed angle with its sign flipped: 350 becomes 10 and 10
                    // becomes -10.
                    if (v.z > 180)
                        v.z = 360 - v.z;
                    else
                        v.z = -v.z;

                    // Like the roll handling below, ±5 degrees is a dead zone. Beyond it the
                    // angle is offset by 5, and held at ±40 beyond ±45.
                    if ((v.x > -5) && (v.x < 5))
                        this.gyroPitch = 0;
                    else
                    {
                        // For example, v.x of 20 gives 15, and 50 gives 40.
                        this.gyroPitch = v.x < 0 ? v.x + 5 : v.x - 5;
                        this.gyroPitch = v.x > 45 ? 40 : v.x < -45 ? -40 : this.gyroPitch;
                    }
                    if ((v.z > -5) && (v.z < 5))
                        this.gyroRoll = 0;
                    else
                    {
                        this.gyroRoll = v.z < 0 ? v.z + 5 : v.z - 5;
                        this.gyroRoll = v.z > 45 ? 40 : v.z < -45 ? -40 : this.gyroRoll;
                    }
                }
            }
        }

        /// <summary>
        /// Maps tilt to indicator offsets: roll 40 gives 19.875004 × 40 ≈ 795, clamped to 530, and
        /// pitch 40 gives about 355.5, clamped to 237.
        /// </summary>
        private void ProcGyroIndicator()
        {
            if (m_isEnabled == true)
            {
                float nRoll = 0;
                float nPitch = 0;

                nRoll = 19.875004f * this.gyroRoll;
                nPitch = 8.887502f * this.gyroPitch;

                this.vIndicatorRoll.x = nRoll > indicatorRollX ? indicatorRollX : nRoll < -indicatorRollX ? -indicatorRollX : nRoll;
                this.vIndicatorPitchUp.y = nPitch > indicatorPitchY ? indicatorPitchY : nPitch < -indicatorPitchY ? -indicatorPitchY : nPitch;
                this.vIndicatorPitchDown.y = -this.vIndicatorPitchUp.y;
                this.m_trIndicatorRoll.localPosition = this.vIndicatorRoll;
                this.m_trIndicatorPitchUp.localPosition = this.vIndicatorPitchUp;
                this.m_trIndicatorPitchDown.localPosition = this.vIndicatorPitchDown;
            }
        }

        /// <summary>
        /// Lights segments by lever Y alone, counted from the bottom of the lever's range. For
        /// example, LeverY 0 gives (100 + 0) / 7.1428 = 14 segments.
        /// </summary>
        private void ProcLeverGauge()
        {
            int nIndex;

            if (this.isActivedGauge)
            {
                nIndex = (int)((100 + this.leftLever.LeverY) / 7.1428f); // 0 ~ 29
                for (int i = 0; i < leftLeverGauge.Length; i++)
                    this.leftLeverGauge[i].enabled = i < nIndex;
            }
        }

        /// <summary>
        /// Stores in defaultYaw the z Euler angle of the attitude, after ConvertRotation negates z
        /// and w and GetRotFix corrects it for screen orientation.
        /// </summary>
        public void SetYaw(float yaw)
        {
            Quaternion rot = ConvertRotation(Input.gyro.attitude) * GetRotFix();
            this.defaultYaw = rot.eulerAngles.z;
        }

        /// <summary>
        /// Makes the current attitude the level reference and zeroes the tilt, so no pitch or roll
        /// is sent until the phone moves away from that pose.
        /// </summary>
        public void TakeoffMotionOn()
        {
            this.isMotion = true;
            this.gyroInitialRotation = Input.gyro.attitude;
            this.textMotionOn.SetActive(true);
            this.textMotionOff.SetActive(false);
            this.gyroRoll = 0.0f;
            this.gyroPitch = 0.0f;
        }

        /// <summary>
        /// Set as the lever's callback in Start; only lever 1 starts the vibration.
        /// </summary>
        public void VibrateAlram(int nLever)
        {
            if (nLever == 1)
                this.leftLever.SetVibrate(true);
        }

        #endregion procedure
    }
}
