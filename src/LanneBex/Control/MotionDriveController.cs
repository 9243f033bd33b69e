/*
 * Drives a ground drone from a touch lever and phone tilt. Each frame, Update reads the gyro
 * through ProcGyro. While driving is enabled, it puts lever Y into throttle and tilt into roll,
 * clamps both to ±100 and sends a Control block through PairingManager at most every 50 ms.
 * PressDrive must run first: it takes the phone's current attitude as the neutral pose, holds off
 * sending for about a second and routes touches to the Flight layer. PressMotion toggles tilt
 * steering and re-zeroes the pose, PressDriveStop undoes PressDrive, and the lever gauge sprites
 * are refreshed every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using LanneBex.Manager;
using LanneBex.Global;
using Core.Lorvovan.Protocol;

namespace LanneBex.Control
{
    public class MotionDriveController : MonoBehaviour
    {
        private const int nGaugeMax = 28;
        private const float sendControlTime = 0.05f; //50Ms ( 1000/50 = 20frame)
        private const float driveStartDelayTime = 1.0f;  //1s

        // action
        public System.Action m_PressDriveAction;
        /// <summary>
        /// Stop callback raised by PressDriveStop before it changes any state; like the start
        /// callback, it may be left null.
        /// </summary>
        public System.Action m_PressDriveStopAction;
        /// <summary>
        /// Raised by EndHideControlAni after the controller has been deactivated.
        /// </summary>
        public System.Action m_HideAction;

        // UI
        public GameObject leftLeverArea;

        public GameObject buttonStart;
        public GameObject buttonStop;
        public Joystick leftLever;
        public GameObject rightButton;
        public GameObject rightButtonLed;
        public GameObject textMotionOn;
        public GameObject textMotionOff;

        /// <summary>
        /// Gauge segments are lit in index order; ProcLeverGauge enables those whose index is below
        /// the computed count.
        /// </summary>
        [SerializeField]
        public UISprite[] leftLeverGauge;

        public GameObject leftGauge;
        public AudioClip[] clipEffect;
        /// <summary>
        /// Found by name in Start; its eventReceiverMask decides which layer receives touch events.
        /// </summary>
        private UICamera m_Camera;

        private AudioSource sndEffect;
        // main varaiables
        private SceneLevel m_SceneLevel;

        private Core.Lorvovan.Protocol.Control m_Control;

        // varaiables
        private Quaternion gyroInitialRotation;

        /// <summary>
        /// Raw byte blocks appended by AddCommandData.
        /// </summary>
        private List<byte[]> m_CommandDataArry;

        private int nCurrentLeftGauge;
        private int nCurrentRightGauge;
        private int itemThrottleSpeed;
        private int itemRollSpeed;

        /// <summary>
        /// Roll in degrees after the dead zone and hold, written by ProcGyro and reset to 0 by
        /// PressDrive and PressMotion; Update scales it into the roll channel.
        /// </summary>
        private float gyroRoll;
        private float gyroPitch;
        /// <summary>
        /// Time.time of the last sent packet; Update sends again once 50 ms have passed since it.
        /// </summary>
        private float checkSendControlTime;

        // flags
        private bool m_isEnabled = false;

        private bool isActivedGauge;
        private bool isShoot;
        /// <summary>
        /// True while tilt steering is on; ProcGyro only updates gyroRoll then, so turning it off
        /// leaves roll at the 0 that PressMotion sets.
        /// </summary>
        private bool isMotion;

        #region unity

        // Use this for initialization
        private void Start()
        {
            // If no object named Camera exists, this line throws NullReferenceException.
            m_Camera = GameObject.Find("Camera").GetComponent<UICamera>();

            m_Control = new Core.Lorvovan.Protocol.Control();
            // The loaded scene index is cast straight to SceneLevel, so the enum values must
            // follow the build order of the scenes.
            m_SceneLevel = (SceneLevel)Application.loadedLevel;
            m_CommandDataArry = new List<byte[]>();

            // set callback
            leftLever.m_VibrateAlramAction = VibrateAlram;

            // set FrameRate to 60 for smooth motion
            Application.targetFrameRate = 60;

            // Shared effect source; PressMotion swaps its clip before each play.
            sndEffect = GameObject.Find("SFX").GetComponent<AudioSource>();
        }

        // Update is called once per frame
        private void Update()
        {
            //Gyro
            this.ProcGyro();
            // Only sending is gated on m_isEnabled; ProcGyro and ProcLeverGauge run every frame
            // and check their own flags.
            if (m_isEnabled)
            {
                float nowTime = Time.time;
                // Limits output to one packet per 50 ms; at the 60 fps set in Start that is about
                // every third frame.
                if ((nowTime - this.checkSendControlTime) >= sendControlTime)
                {
                    m_Control.pitch = 0; // 이모션일때 pitch는 항상 0 
                    m_Control.yaw = 0;
                    // Throttle follows lever Y scaled by the drive pitch setting; lever X is not
                    // used in this mode.
                    m_Control.throttle = (sbyte)(leftLever.LeverY * GlobalInstance.Instance.droneSetting.driveSpeedPitch);
                    // For example, a held tilt of 75 with a roll setting of 1 gives 75 × 1.34 =
                    // 100.5, which casts to 100.
                    m_Control.roll = (sbyte)((gyroRoll * 1.34f) * GlobalInstance.Instance.droneSetting.driveSpeedRoll); // Right , Left 
                    // Both channels are clamped to ±100 after the cast to sbyte.
                    m_Control.throttle = m_Control.throttle > 100 ? (sbyte)100 : m_Control.throttle < -100 ? (sbyte)-100 : m_Control.throttle;
                    m_Control.roll = m_Control.roll > 100 ? (sbyte)100 : m_Control.roll < -100 ? (sbyte)-100 : m_Control.roll;
                    PairingManager.instance.SendData(m_Control.ToTransferDataBlock());
                    // Stamping the actual send time means a slow frame pushes later sends back
                    // instead of bunching them.
                    checkSendControlTime = nowTime;
                }
            }
            // lever Gauge
            this.ProcLeverGauge();
        }

        /// <summary>
        /// Appends the array reference itself, so later changes by the caller show up in the list.
        /// </summary>
        public void AddCommandData(byte[] dataArray)
        {
            Debug.Log("1.AddCommandData");

            this.m_CommandDataArry.Add(dataArray);
        }

        /// <summary>
        /// Sets the layer on trans and then, depth first, on every descendant, so a whole button
        /// hierarchy moves in or out of the camera's event mask together.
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
        /// Moving the stop button to a layer outside eventReceiverMask stops it from receiving
        /// taps.
        /// </summary>
        public void ChangeLayerStopButton(string layerName)
        {
            ChangeLayersRecursively(this.buttonStop.transform, layerName);
        }

        private Quaternion ConvertRotation(Quaternion q)
        {
            return new Quaternion(q.x, q.y, -q.z, -q.w);
        }

        /// <summary>
        /// Clears isShoot unless GlobalBattle reports the player dead, in which case the flag keeps
        /// its value.
        /// </summary>
        private void ResetOnShoot()
        {
            if (GlobalBattle.instance.isDead == true)
                return;

            this.isShoot = false;
        }


        /// <summary>
        /// Returns touch input to the Default layer once the ready animation ends.
        /// </summary>
        public void EndFlightReadyAni()
        {
            this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        /// <summary>
        /// Reached only through the Invoke string in HideControl, so a rename must update that
        /// string too. The object is deactivated before the hide callback runs.
        /// </summary>
        private void EndHideControlAni()
        {
            Debug.Log("1.EndHideControlAni");
            gameObject.SetActive(false);

            if (m_HideAction != null)
                m_HideAction();
        }

        /// <summary>
        /// Treats the first byte as a DataType tag and parses the remaining bytes only for Ack
        /// blocks; other tags give null. An empty array throws IndexOutOfRangeException on data[0].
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
        /// Maps screen orientation to a z-axis correction: -90 for landscape left, 90 for landscape
        /// right, 180 upside down, and identity for portrait or any other value.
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

        public void InitLeverGaugeValue()
        {
            this.nCurrentLeftGauge = 0;
            this.nCurrentRightGauge = 0;
        }

        public bool IsEnabled()
        {
            return this.m_isEnabled;
        }

        /// <summary>
        /// Hands the lever to the first touch whose world-space point lies inside leftLeverArea's
        /// 2D collider. It returns at once while the lever is already dragging, so another finger
        /// cannot take it over.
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
                // Touch positions are in screen pixels; the UI camera converts them into the world
                // space the collider uses.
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

        public void PressDrive()
        {
            // The start callback runs before any state here changes.
            if (m_PressDriveAction != null)
                m_PressDriveAction();

            buttonStart.SetActive(false);
            buttonStop.SetActive(true);

            m_isEnabled = true;
            isActivedGauge = true;
            this.nCurrentLeftGauge = 0;
            this.nCurrentRightGauge = 0;

            // The attitude at this moment becomes the neutral pose that ProcGyro measures against.
            this.gyroInitialRotation = Input.gyro.attitude;
            this.isMotion = true;
            this.textMotionOn.SetActive(true);
            this.textMotionOff.SetActive(false);

            // Zeroing tilt keeps a stale roll from an earlier drive out of the first packet.
            this.gyroRoll = 0.0f;
            this.gyroPitch = 0.0f;
            // Pushing the send timer into the future delays the first packet by driveStartDelayTime
            // plus sendControlTime, about 1.05 s.
            this.checkSendControlTime = Time.time + driveStartDelayTime;

            // While driving, only objects on the Flight layer receive touches.
            this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
        }

        /// <summary>
        /// Undoes PressDrive: it stops sending, hides the gauge and LED, puts the lever area on the
        /// Flight layer and returns touch to the Default layer.
        /// </summary>
        public void PressDriveStop()
        {
            if (m_PressDriveStopAction != null)
                m_PressDriveStopAction();

            leftLever.Disable();
            rightButtonLed.SetActive(false);
            buttonStart.SetActive(true);
            buttonStop.SetActive(false);
            this.textMotionOn.SetActive(false);
            this.textMotionOff.SetActive(true);
            this.isMotion = false;
            m_isEnabled = false;
            isActivedGauge = false;
            // The sprites must be cleared here because ProcLeverGauge stops updating them once
            // isActivedGauge is false.
            for (int i = 0; i < leftLeverGauge.Length; i++)
                leftLeverGauge[i].enabled = false;
            ChangeLayersRecursively(this.leftLeverArea.transform, "Flight");
            this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        /// <summary>
        /// Toggles tilt steering. Turning it on re-reads the attitude so the phone's current pose
        /// counts as level. Clip 0 plays for on and clip 1 for off, so clipEffect needs at least
        /// two entries.
        /// </summary>
        public void PressMotion()
        {
            if (this.isMotion == true)
            {
                this.isMotion = false;
                this.textMotionOn.SetActive(false);
                this.textMotionOff.SetActive(true);
                sndEffect.clip = clipEffect[1];
            }
            else
            {
                this.isMotion = true;
                this.gyroInitialRotation = Input.gyro.attitude;
                this.textMotionOn.SetActive(true);
                this.textMotionOff.SetActive(false);
                sndEffect.clip = clipEffect[0];
            }
            // The LED lights on every toggle; ReleaseMotion turns it off.
            rightButtonLed.SetActive(true);
            sndEffect.Play();
            // Roll is zeroed either way; with motion off, ProcGyro no longer updates it, so the
            // drone gets no roll input.
            this.gyroRoll = 0.0f;
            this.gyroPitch = 0.0f;
        }

        #endregion public

        #region procedure

        /// <summary>
        /// Computes gyroRoll from the current attitude relative to gyroInitialRotation, only while
        /// driving with motion on.
        /// </summary>
        private void ProcGyro()
        {
            if (this.m_isEnabled == true)
            {
                if (this.isMotion == true)
                {
                    Quaternion q = Quaternion.Inverse(this.gyroInitialRotation) * Input.gyro.attitude; // subtract    
                    // Swaps and negates the axes and applies a 180° turn about y before reading
                    // Euler angles, which come back in the 0–360 range.
                    Quaternion q2 = Quaternion.Euler(0, 180, 0) * new Quaternion(-q.x, -q.z, -q.y, q.w);
                    Vector3 v = q2.eulerAngles;
                    // Turns z into a signed angle with its sign flipped: 350 becomes 10 and 10
                    // becomes -10.
                    if (v.z > 180)
                        v.z = 360 - v.z;
                    else
                        v.z = -v.z;

                    // Angles inside ±5 degrees are a dead zone that reads as no roll.
                    if ((v.z > -5) && (v.z < 5))
                        this.gyroRoll = 0;
                    else
                    {
                        this.gyroRoll = v.z < 0 ? v.z + 5 : v.z - 5;
                        // Beyond ±80 the offset angle is held at ±75. For example, 30 gives 25
                        // and 85 gives 75.
                        this.gyroRoll = v.z > 80 ? 75 : v.z < -80 ? -75 : this.gyroRoll;
                    }

                }
            }
        }

        /// <summary>
        /// Lights segments in proportion to the larger of the lever's X and Y deflection. For
        /// example, LeverX 50 and LeverY -20 give 50 / 3.5714 = 14 enabled segments.
        /// </summary>
        private void ProcLeverGauge()
        {
            int nLeftLverX;
            int nLeftLverY;
            int nMotionGauge;

            if (this.isActivedGauge)
            {
                nLeftLverX = (int)(System.Math.Abs(this.leftLever.LeverX) / 3.5714f);
                nLeftLverY = (int)(System.Math.Abs(this.leftLever.LeverY) / 3.5714f);
                nMotionGauge = nLeftLverX > nLeftLverY ? nLeftLverX : nLeftLverY;

                for (int i = 0; i < this.leftLeverGauge.Length; i++)
                    this.leftLeverGauge[i].enabled = i < nMotionGauge;
            }
        }

        /// <summary>
        /// Turns off the LED that PressMotion lights.
        /// </summary>
        public void ReleaseMotion()
        {
            rightButtonLed.SetActive(false);
        }


        /// <summary>
        /// Sets the flag that ResetOnShoot clears.
        /// </summary>
        public void SetOnShoot(bool isEnable)
        {
            this.isShoot = isEnable;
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
