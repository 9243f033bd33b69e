/*
 * Turns two on-screen joysticks into flight control packets. While follow mode is on and both
 * sticks are centred, it sends queued pitch and roll values in place of the zero stick input.
 * Update sends one Control block through PairingManager every 0.05 s while enabled and takes one
 * entry from each queue per send; SetControlData fills those queues from the values passed in, and
 * ReverseStop adds a short braking sequence after a high-speed sample. The button handlers and the
 * Enable/Disable methods choose which buttons are shown and whether sending runs, and the lever
 * drag callbacks hand touches to the two Joystick components. StartFollowMe turns follow mode on
 * only after a one-second delay, which StopFollowMe, ButtonLanding and ButtonEmergency cancel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LanneBex.Manager;
using LanneBex.Global;
using static LanneBex.Etc.NativeMainBridge;
namespace LanneBex.Control
{
    public class FollowMeFlightController : MonoBehaviour
    {
        private const int nGaugeMax = 28;
        /// <summary>
        /// Minimum number of seconds between two control packets, checked against
        /// checkSendControlTime in Update.
        /// </summary>
        private const float sendControlTime = 0.05f;

        /// <summary>
        /// Callbacks raised by the button and follow methods; each one is checked for null before
        /// it is called.
        /// </summary>
        public System.Action landingAction = null;
        public System.Action stopAction = null;
        public System.Action hideAction = null;
        public System.Action takeoffAction = null;
        public System.Action startFollowMeAction = null;
        public System.Action stopFollowMeAction = null;

        public GameObject m_LeftLeverArea;
        public GameObject m_RightLeverArea;
        public GameObject buttonStart;
        public GameObject buttonLanding;
        public GameObject buttonStop;
        public GameObject buttonTurnOver;

        public Joystick m_LeftLever;
        public Joystick m_RightLever;

        UICamera m_Camera;

        private SceneLevel m_SceneLevel;

        Core.Lorvovan.Protocol.Control m_Control;

        GameObject buttonFollowOn;
        GameObject buttonFollowOff;

        DeviceOrientation deviceOrientation;

        List<byte[]> m_CommandDataArry;

        /// <summary>
        /// Last flight control mode ChangeLever saw; the lever sprites are swapped only when the
        /// current mode differs from it.
        /// </summary>
        private uint prevControlMode;
        private int landingDragFingerId;

        float checkSendControlTime;

        /// <summary>
        /// First-in, first-out queues of pitch and roll values added by SetControlData; Update
        /// sends and removes the front entry on each tick while follow mode runs and the sticks are
        /// centred.
        /// </summary>
        private List<sbyte> speedPitchData;
        private List<sbyte> speedRollData;

        private List<float> prevPitchList;
        private List<float> prevRollList;

        /// <summary>
        /// Braking sequences queued by ReverseStop; Update lets them override the normal pitch and
        /// roll queues.
        /// </summary>
        private List<sbyte> speedReversePitchData;
        private List<sbyte> speedReverseRollData;

        /// <summary>
        /// Direction of the last SetControlData sample: pitch 1 for positive and 2 for negative,
        /// roll 3 for positive and 4 for negative, and 0 when the value is within ±0.1.
        /// </summary>
        private int pitchDir = 0;
        private int rollDir = 0;

        private float speedFront = 0f;
        private float speedBack = 0f;
        private float speedLeft = 0f;
        private float speedRight = 0f;

        /// <summary>
        /// isFollowMe is set to true only by the delayed IsFollowMeTrue; isPauseFollowMe stays true
        /// while a stick overrides follow mode.
        /// </summary>
        private bool isFollowMe = false;
        private bool isPauseFollowMe = false;

        bool m_isEnabled;
        bool isActivedGauge;
        bool isEnabledTurnOver;

        /// <summary>
        /// Set when a scaled SetControlData sample goes beyond ±25; ReverseStop acts only while it
        /// is set, and it clears the flag.
        /// </summary>
        bool isHighSpeed; // 고속 플래그

        void Start()
        {
            // Objects are found by name, so objects named Camera, Follow On and Follow Off must
            // exist when Start runs.
            m_Camera = GameObject.Find("Camera").GetComponent<UICamera>();
            m_Control = new Core.Lorvovan.Protocol.Control();
            m_SceneLevel = (SceneLevel)Application.loadedLevel;

            m_CommandDataArry = new List<byte[]>();

            buttonTurnOver.SetActive(false);

            buttonFollowOn = GameObject.Find("Follow On").gameObject;
            buttonFollowOff = GameObject.Find("Follow Off").gameObject;

            buttonFollowOff.SetActive(false);
            buttonFollowOn.SetActive(false);

            // Both levers send their vibration requests to VibrateAlram.
            m_LeftLever.m_VibrateAlramAction = VibrateAlram;
            m_RightLever.m_VibrateAlramAction = VibrateAlram;

            this.speedPitchData = new List<sbyte>();
            this.speedRollData = new List<sbyte>();

            this.prevPitchList = new List<float>();
            this.prevRollList = new List<float>();

            this.speedReversePitchData = new List<sbyte>();
            this.speedReverseRollData = new List<sbyte>();

            // Because the stored mode is reset to 0 before ChangeLever runs, the sprites are set
            // at start only when the configured mode is not 0.
            this.prevControlMode = 0;

            ChangeLever();
        }

        /// <summary>
        /// Sends one control packet per 0.05 s interval while enabled. The packet is built from the
        /// sticks and, in follow mode, from the queues.
        /// </summary>
        void Update()
        {
            // 활성화 상태일 떄만 처리
            if (m_isEnabled && Time.time - checkSendControlTime >= sendControlTime)
            {
                // 모드에 따라 셋팅.
                if (GlobalInstance.Instance.droneSetting.flightControlMode == (uint)FlightControlMode.Mode1)
                {
                    // Mode1 puts throttle and roll on the right stick and yaw and pitch on the
                    // left. Any other mode puts throttle and yaw on the left and pitch and roll on
                    // the right. Each lever value is multiplied by its speed setting and cast to
                    // sbyte.
                    m_Control.throttle = (sbyte)(m_RightLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedThrottle);
                    m_Control.yaw      = (sbyte)(m_LeftLever.LeverX  * GlobalInstance.Instance.droneSetting.flightSpeedYaw);
                    m_Control.pitch    = (sbyte)(m_LeftLever.LeverY  * GlobalInstance.Instance.droneSetting.flightSpeedPitch);
                    m_Control.roll     = (sbyte)(m_RightLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedRoll);
                }
                else
                {
                    m_Control.throttle = (sbyte)(m_LeftLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedThrottle);
                    m_Control.yaw      = (sbyte)(m_LeftLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedYaw);
                    m_Control.pitch    = (sbyte)(m_RightLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedPitch);
                    m_Control.roll     = (sbyte)(m_RightLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedRoll);
                }

                // 팔로우 중
                if (m_Control.pitch == 0 && m_Control.roll == 0)
                {
                    
                    // Queued values replace pitch and roll only when both come out as zero. For
                    // example, if speedPitchData holds 30 and 32, the next two packets carry pitch
                    // 30 and then 32.
                    if (isFollowMe)
                    {
                        // 팔로우 중 조이스틱을 건드리지 않을시
                        isPauseFollowMe = false;

                        // pitch가 0이고 저장된 속도값이 있을 때.
                        if (this.speedPitchData.Count > 0)
                        {
                            m_Control.pitch = this.speedPitchData[0];
                            this.speedPitchData.RemoveAt(0);
                        }

                        // roll이 0이고 저장된 속도값이 있을 때.
                        if (this.speedRollData.Count > 0)
                        {
                            m_Control.roll = this.speedRollData[0];
                            this.speedRollData.RemoveAt(0);
                        }

                        // Checked after the normal queues, so a braking value overwrites the pitch
                        // just taken from speedPitchData. Roll braking is used only once the pitch
                        // braking list is empty.
                        if (this.speedReversePitchData.Count > 0)
                        {
                            m_Control.pitch = this.speedReversePitchData[0];
                            this.speedReversePitchData.RemoveAt(0);
                        }
                        else if (this.speedReverseRollData.Count > 0)
                        {
                            m_Control.roll = this.speedReverseRollData[0];
                            this.speedReverseRollData.RemoveAt(0);
                        }
                    }
                }
                else
                {
                    // 팔로우 중 조이스틱을 건드릴시
                    if (isFollowMe)
                    {
                        // 팔로우모드 중지.
                        isPauseFollowMe = true;

                        // Any stick input drops the queued follow values, so they are not replayed
                        // when the stick is released; the braking queues are kept.
                        if (this.speedPitchData.Count > 0)
                        {
                            this.speedPitchData.Clear();
                        }

                        if (this.speedRollData.Count > 0)
                        {
                            this.speedRollData.Clear();
                        }
                    }
                }

                // 컨트롤 데이터 전송
                PairingManager.instance.SendData(m_Control.ToTransferDataBlock());

                // 주기적으로 보낸 시간.
                checkSendControlTime = Time.time;
            }
        }

        /// <summary>
        /// Turns off both levers, sending and the main buttons, and limits the UI camera's events
        /// to the Default layer. The follow buttons and the follow state are left as they are.
        /// </summary>
        public void AllDisable()
        {
            m_LeftLever.Disable();
            m_RightLever.Disable();

            buttonStart.SetActive(false);
            buttonLanding.SetActive(false);
            buttonStop.SetActive(false);

            m_isEnabled = false;
            isActivedGauge = false;

            // 1 << layer builds a mask with only that layer's bit set.
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        /// <summary>
        /// Raises stopAction and ends follow mode directly, without StopFollowMe. This skips the
        /// drag check, the queue clearing and stopFollowMeAction.
        /// </summary>
        public void ButtonEmergency()
        {
            if (stopAction != null)
            {
                stopAction();
            }

            // Cancelling the delayed IsFollowMeTrue keeps a recent StartFollowMe from switching
            // follow mode on after the stop.
            CancelInvoke("IsFollowMeTrue");
            isFollowMe = false;

            buttonFollowOff.SetActive(true);
            buttonFollowOn.SetActive(false);
        }

        /// <summary>
        /// Runs the same follow shutdown as ButtonEmergency, after landingAction.
        /// </summary>
        public void ButtonLanding()
        {
            if (landingAction != null)
            {
                landingAction();
            }

            CancelInvoke("IsFollowMeTrue");
            isFollowMe = false;

            buttonFollowOff.SetActive(true);
            buttonFollowOn.SetActive(false);
        }

        /// <summary>
        /// Zeroes the outgoing axes and, through ClearControlData, the directions and follow
        /// queues. The next Update fills the axes again from the sticks.
        /// </summary>
        public void ButtonTakeoff()
        {
            if (takeoffAction != null)
            {
                takeoffAction();
            }

            m_Control.throttle = 0;
            m_Control.yaw = 0;
            m_Control.pitch = 0;
            m_Control.roll = 0;

            ClearControlData();
        }

        /// <summary>
        /// Sends a single LED event command (ArmHold mode, red, interval and repeat 0), typed as a
        /// FlightEvent with option 1.
        /// </summary>
        public void ButtonTurnover()
        {
            Core.Lorvovan.Protocol.LedEventCommand led = new Core.Lorvovan.Protocol.LedEventCommand();
            led.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmHold;
            led.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Red;
            led.ledEvent.interval = 0;
            led.ledEvent.repeat = 0;

            led.command.commandType = Core.Lorvovan.Protocol.CommandType.FlightEvent;
            led.command.option = 1;

            PairingManager.instance.SendData(led.ToTransferDataBlock());
        }

        /// <summary>
        /// Sets the named layer on trans and on every descendant, depth first.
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
        /// Changes the layer of the whole stop button tree only while the button's own layer is not
        /// Flight; a stop button already on Flight keeps its layers.
        /// </summary>
        public void ChangeLayerStopButton(string layerName)
        {
            if (buttonStop.layer != LayerMask.NameToLayer("Flight"))
            {
                ChangeLayersRecursively(buttonStop.transform, layerName);
            }
        }

        public void ChangeLever()
        {
            if (this.prevControlMode != GlobalInstance.Instance.droneSetting.flightControlMode)
            {
                if (GlobalInstance.Instance.droneSetting.flightControlMode == (uint)FlightControlMode.Mode1)
                {
                    this.m_LeftLever.SetSpriteName("Flight_leverone_left_bg");
                    this.m_RightLever.SetSpriteName("Flight_leverone_right_bg");
                }
                else
                {
                    this.m_LeftLever.SetSpriteName("Flight_levertwo_left_bg");
                    this.m_RightLever.SetSpriteName("Flight_levertwo_right_bg");
                }
            }

            // Stored on every call, so the next call compares against the mode seen now.
            this.prevControlMode = GlobalInstance.Instance.droneSetting.flightControlMode;
        }

        /// <summary>
        /// Resets both directions, both follow queues and the prev lists. The braking queues are
        /// left to ClearReverseStopData.
        /// </summary>
        public void ClearControlData()
        {
            this.pitchDir = 0;
            this.rollDir = 0;

            if (this.speedPitchData.Count > 0)
            {
                this.speedPitchData.Clear();
            }

            if (this.speedRollData.Count > 0)
            {
                this.speedRollData.Clear();
            }

            if (this.prevPitchList.Count > 0)
            {
                this.prevPitchList.Clear();
            }

            if (this.prevRollList.Count > 0)
            {
                this.prevRollList.Clear();
            }
        }

        /// <summary>
        /// Clears the pitch braking list when it has entries, and otherwise the roll list, so one
        /// call empties at most one of them.
        /// </summary>
        private void ClearReverseStopData()
        {
            if (this.speedReversePitchData.Count > 0)
            {
                this.speedReversePitchData.Clear();
            }
            else if (this.speedReverseRollData.Count > 0)
            {
                this.speedReverseRollData.Clear();
            }
        }

        private Quaternion ConvertRotation(Quaternion q)
        {
            // Keeps x and y of q and negates z and w.
            return new Quaternion(q.x, q.y, -q.z, -q.w);
        }
        
        /// <summary>
        /// Returns to the pre-flight layout with Start visible, stops follow mode and halts
        /// sending.
        /// </summary>
        public void DisableControl()
        {
            m_LeftLever.Disable();
            m_RightLever.Disable();

            buttonStart.SetActive(true);
            buttonLanding.SetActive(false);
            buttonStop.SetActive(false);

            // Both levers were disabled just above, which clears their drag flags, so the drag
            // guard in StopFollowMe does not block this call.
            StopFollowMe();

            buttonFollowOff.SetActive(false);
            buttonFollowOn.SetActive(false);

            m_isEnabled = false;
            isActivedGauge = false;
        }

        /// <summary>
        /// Acts only after EnableTurnOver; it hides the turnover button and shows Start again.
        /// </summary>
        public void DisableTurnOver()
        {
            if (!isEnabledTurnOver)
                return;

            isEnabledTurnOver = false;

            buttonTurnOver.SetActive(false);
            buttonStart.SetActive(true);
        }

        /// <summary>
        /// Shows the in-flight buttons with follow mode off and starts sending.
        /// </summary>
        public void EnableControl()
        {
            buttonStart.SetActive(false);
            buttonLanding.SetActive(true);
            buttonStop.SetActive(true);
            buttonTurnOver.SetActive(false);
            buttonFollowOff.SetActive(true);
            buttonFollowOn.SetActive(false);

            // The levers are not disabled first here, so this call has no effect while a lever is
            // being dragged.
            StopFollowMe();

            m_isEnabled = true;
            isActivedGauge = true;
            isEnabledTurnOver = false;

            // Starting the timer now makes the first packet go out one interval after enabling.
            checkSendControlTime = Time.time;
        }

        /// <summary>
        /// Repeat calls do nothing. DisableControl shows Start, which is hidden again below so that
        /// only the turnover button remains.
        /// </summary>
        public void EnableTurnOver()
        {
            if (isEnabledTurnOver) return;

            DisableControl();

            isEnabledTurnOver = true;

            buttonTurnOver.SetActive(true);
            buttonStart.SetActive(false);
            buttonLanding.SetActive(false);
            buttonStop.SetActive(false);
        }

        public void EndFlightReadyAni()
        {
            // 터치 가능하게.
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        /// <summary>
        /// Runs 0.3 s after HideControl. The stop button is reactivated before this object is
        /// deactivated, so it is visible when the object is shown again; then hideAction fires.
        /// </summary>
        private void EndHideControlAni()
        {
            buttonStop.SetActive(true);

            this.gameObject.SetActive(false);

            if (hideAction != null)
            {
                hideAction();
            }
        }

        /// <summary>
        /// Returns the parsed Ack when the first byte is the Ack data type, and null otherwise. The
        /// body is every byte after the type byte; an empty array throws on data[0].
        /// </summary>
        private Core.Lorvovan.Protocol.Ack GetAckData(byte[] data)
        {
            Core.Lorvovan.Protocol.DataType dataType = (Core.Lorvovan.Protocol.DataType)data[0];

            if (dataType != Core.Lorvovan.Protocol.DataType.Ack)
            {
                return null;
            }

            byte[] body = new byte[data.Length - 1];

            Array.Copy(data, 1, body, 0, data.Length - 1);

            return Core.Lorvovan.Protocol.Ack.parse(body);
        }

        private byte[] GetCommandData(byte[] data)
        {
            Core.Lorvovan.Protocol.DataType dataType = (Core.Lorvovan.Protocol.DataType)data[0];

            return null;
        }

        public int GetPitchDirection()
        {
            return this.pitchDir;
        }

        public int GetRollDirection()
        {
            return this.rollDir;
        }

        /// <summary>
        /// Picks a z rotation for the current screen orientation. Orientations not listed, such as
        /// face up, fall back to identity.
        /// </summary>
        private Quaternion GetRotFix()
        {
            if (Screen.orientation == ScreenOrientation.Portrait)
            {
                return Quaternion.identity;
            }

            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft)
            {
                return Quaternion.Euler(0, 0, -90);
            }

            if (Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                return Quaternion.Euler(0, 0, 90);
            }

            if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                return Quaternion.Euler(0, 0, 180);
            }

            return Quaternion.identity;
        }

        public void HideControl()
        {
            // The hide animations play while EndHideControlAni is scheduled by name after 0.3 s,
            // so the method name must match the Invoke string.
            m_LeftLever.GetComponent<Animation>().Play("Single_leftlever_hide");
            m_RightLever.GetComponent<Animation>().Play("Single_rightlever_hide");

            buttonStop.SetActive(false);

            Invoke("EndHideControlAni", 0.3f);
        }

        public bool IsEnabled()
        {
            return m_isEnabled;
        }

        public bool IsEnabledTurnOver()
        {
            return isEnabledTurnOver;
        }

        public bool IsFollowMe()
        {
            return this.isFollowMe;
        }

        /// <summary>
        /// Target of the one-second Invoke in StartFollowMe; both Invoke and CancelInvoke refer to
        /// it by name.
        /// </summary>
        private void IsFollowMeTrue()
        {
            this.isFollowMe = true;
        }

        public bool IsPauseFollowMe()
        {
            return this.isPauseFollowMe;
        }


        /// <summary>
        /// Binds the left lever to the first touch inside its area that the right lever does not
        /// own, converting screen pixels to world space through the UI camera. Does nothing while
        /// the left lever is already dragging, so another finger cannot take it over.
        /// </summary>
        public void OnLeftLeverDrag()
        {
            if (false == m_LeftLever.IsDrag())
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch t = Input.GetTouch(i);
                    Vector3 pos = new Vector3(t.position.x, t.position.y, 0);
                    pos = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(pos);
                    Vector2 worldPos = new Vector2(pos.x, pos.y);
                    if (m_LeftLeverArea.GetComponent<Collider2D>().OverlapPoint(worldPos))
                    {
                        if (t.fingerId != m_RightLever.GetFingerID())
                        {
                            m_LeftLever.OnLeverDrag(t.fingerId, true, pos);

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finger id -1 with isDrag false returns the lever to rest and zeroes its output.
        /// </summary>
        public void OnLeftLeverRelease()
        {
            Vector3 pos = new Vector3(0, 0, 0);
            m_LeftLever.OnLeverDrag(-1, false, pos);
        }

        /// <summary>
        /// Works like OnLeftLeverDrag, for the right lever and the right area.
        /// </summary>
        public void OnRightLeverDrag()
        {
            if (false == m_RightLever.IsDrag())
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch t = Input.GetTouch(i);
                    Vector3 pos = new Vector3(t.position.x, t.position.y, 0);
                    pos = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(pos);
                    Vector2 worldPos = new Vector2(pos.x, pos.y);
                    if (m_RightLeverArea.GetComponent<Collider2D>().OverlapPoint(worldPos))
                    {
                        if (t.fingerId != m_LeftLever.GetFingerID())
                        {
                            m_RightLever.OnLeverDrag(t.fingerId, true, pos);

                            break;
                        }
                    }
                }
            }
        }

        public void OnRightLeverRelease()
        {
            Vector3 pos = new Vector3(0, 0, 0);
            m_RightLever.OnLeverDrag(-1, false, pos);
        }

        /// <summary>
        /// 긴급제동
        /// </summary>
        /// <param name="direction"></param>
        public void ReverseStop(int direction)
        {
            // 긴급제동: 고속일때만*.
            if (this.isHighSpeed)
            {
                // Queues three packets of braking against the last travel direction. Direction 1
                // (positive pitch) gets -100, -90, -80, and direction 3 (positive input, which
                // gave negative roll) gets +100, +90, +80. Update sends one value per tick, so the
                // brake lasts about 0.15 s. Other direction values queue nothing but still clear
                // the flag.
                if (direction == 1)
                {
                    this.speedReversePitchData.Add(-100);
                    this.speedReversePitchData.Add(-90);
                    this.speedReversePitchData.Add(-80);
                }
                else if (direction == 2)
                {
                    this.speedReversePitchData.Add(100);
                    this.speedReversePitchData.Add(90);
                    this.speedReversePitchData.Add(80);
                }
                else if (direction == 3)
                {
                    this.speedReverseRollData.Add(100);
                    this.speedReverseRollData.Add(90);
                    this.speedReverseRollData.Add(80);
                }
                else if (direction == 4)
                {
                    this.speedReverseRollData.Add(-100);
                    this.speedReverseRollData.Add(-90);
                    this.speedReverseRollData.Add(-80);
                }

                // 변수 초기화.
                this.isHighSpeed = false;
            }
        }

        public void SetControlData(float rollVal, float pitchVal)
        {
            // pitch, roll에 들어온 값이 pitch인지 roll인지 판단하여 succeed.
            if (pitchVal > 0.1f || pitchVal < -0.1f)
            {
                // When both inputs go beyond ±0.1, only the one with the larger magnitude is kept,
                // and a tie goes to pitch. For example, roll 0.5 with pitch -2 keeps pitch -2 and
                // sets roll to 0, so rollDir becomes 0.
                if (rollVal > 0.1f || rollVal < -0.1f)
                {
                    float abs_pitchVal = Mathf.Abs(pitchVal);
                    float abs_rollVal = Mathf.Abs(rollVal);

                    if (abs_pitchVal > abs_rollVal || abs_pitchVal == abs_rollVal)
                    {
                        rollVal = 0;
                    }
                    else
                    {
                        pitchVal = 0;
                    }
                }
            }

            // pitch
            if (pitchVal > 0.1f || pitchVal < -0.1f)
            {
                int prevPitchDir = this.pitchDir;

                // Pitch is scaled by 12 and clamped to ±60. For example, 3.0 gives 36, which is
                // above 25 and counts as high speed; 6.0 gives 72, which is clamped to 60.
                sbyte data = pitchVal > 0 ?
                (sbyte)(pitchVal * 12) :
                (sbyte)(pitchVal * 12);

                if (data > 60)
                {
                    data = 60;
                }
                else if (data < -60)
                {
                    data = -60;
                }

                // 25 ~ 60이면 고속.
                if (data > 25 || data < -25)
                {
                    this.isHighSpeed = true;
                }

                this.pitchDir = pitchVal > 0 ? 1 : 2;

                // 팔로우 방향이 바뀌면 저장되어 있던 이전 속도 값 초기화
                // roll control 초기화.
                if (this.speedRollData.Count > 0)
                {
                    this.speedRollData.Clear();
                }

                // A new pitch sample drops the roll queue and the braking data, so only the
                // current axis is followed.
                this.ClearReverseStopData();

                // On a direction change the old queue is dropped and the high-speed flag set above
                // is cleared, so the first sample in a new direction cannot arm ReverseStop.
                if (prevPitchDir != this.pitchDir)
                {
                    if (this.speedPitchData.Count > 0)
                    {
                        this.speedPitchData.Clear();
                    }

                    this.isHighSpeed = false;
                }

                // Appended, so several samples that arrive between Update ticks are sent in order.
                this.speedPitchData.Add(data);
            }
            else
            {
                this.pitchDir = 0;
            }

            // roll
            if (rollVal > 0.1f || rollVal < -0.1f)
            {
                int prevRollDir = this.rollDir;

                // Roll is scaled by -8, which inverts its sign, and clamped to ±40. For example,
                // rollVal 4 gives -32, counts as high speed and sets rollDir to 3.
                sbyte data = rollVal > 0 ?
                (sbyte)(rollVal * -8) :
                (sbyte)(rollVal * -8);

                if (data > 40)
                {
                    data = 40;
                }
                else if (data < -40)
                {
                    data = -40;
                }

                // 25 ~ 40이면 고속.
                if (data > 25 || data < -25)
                {
                    this.isHighSpeed = true;
                }

                this.rollDir = rollVal > 0 ? 3 : 4;

                // pitch control 초기화.
                if (this.speedPitchData.Count > 0)
                {
                    this.speedPitchData.Clear();
                }

                this.ClearReverseStopData();

                if (prevRollDir != this.rollDir)
                {
                    if (this.speedRollData.Count > 0)
                    {
                        this.speedRollData.Clear();
                    }

                    this.isHighSpeed = false;
                }

                this.speedRollData.Add(data);
            }
            else
            {
                this.rollDir = 0;
            }
        }

        public void SetDeviceOrientation(DeviceOrientation orient)
        {
            // 기울기에 따라 적용.

            /******************************
            1. Portrait : 세로모드.
            2. PortraitUpsideDown : 세로모드 뒤집힌 상태.
            3. LandscapeLeft : 가로모드 오른쪽이 아래쪽.
            4. LandscapeRight : 가로모드 왼쪽이 아래쪽.
            *******************************/
            this.deviceOrientation = orient;
        }

        public void SetSpeedBack(float _pitch)
        {
            this.speedBack = _pitch;
        }

        public void SetSpeedFront(float _pitch)
        {
            this.speedFront = _pitch;
        }

        public void SetSpeedLeft(float _roll)
        {
            this.speedLeft = _roll;
        }

        public void SetSpeedRight(float _roll)
        {
            this.speedRight = _roll;
        }

        /// <summary>
        /// Ignored while either lever is dragged. Follow mode turns on one second later through
        /// IsFollowMeTrue. The queues are cleared now so stale values are not replayed, and the
        /// high-speed flag is reset so ReverseStop needs a fresh sample.
        /// </summary>
        public void StartFollowMe()
        {
            if (this.m_LeftLever.IsDrag() || this.m_RightLever.IsDrag())
            {
                return;
            }

            Invoke("IsFollowMeTrue", 1f);

            this.isHighSpeed = false;

            this.buttonFollowOff.SetActive(false);
            this.buttonFollowOn.SetActive(true);

            // audioSystem 수정.
            if (startFollowMeAction != null)
            {
                startFollowMeAction();
            }

            if (this.speedPitchData.Count > 0)
            {
                this.speedPitchData.Clear();
            }

            if (this.speedRollData.Count > 0)
            {
                this.speedRollData.Clear();
            }
        }

        public void StopFollowMe()
        {
            // Ignored while either lever is dragged. Otherwise it clears the follow state,
            // directions and normal queues and shows Follow Off; the braking queues are not
            // touched.
            if (this.m_LeftLever.IsDrag() || this.m_RightLever.IsDrag())
            {
                return;
            }

            // A follow start still pending from StartFollowMe must not turn it back on.
            CancelInvoke("IsFollowMeTrue");
            this.isFollowMe = false;

            this.pitchDir = 0;
            this.rollDir = 0;

            if (this.speedPitchData.Count > 0)
            {
                this.speedPitchData.Clear();
            }

            if (this.speedRollData.Count > 0)
            {
                this.speedRollData.Clear();
            }

            this.buttonFollowOff.SetActive(true);
            this.buttonFollowOn.SetActive(false);

            // audioSystem 수정.
            if (stopFollowMeAction != null)
            {
                stopFollowMeAction();
            }
        }

        /// <summary>
        /// Lever 1 sets vibration on the right lever, and any other value sets it on the left
        /// lever.
        /// </summary>
        public void VibrateAlram(int nLever)
        {
            if (nLever == 1)
            {
                this.m_RightLever.SetVibrate(true);
            }
            else
            {
                this.m_LeftLever.SetVibrate(true);
            }
        }
    }
}
