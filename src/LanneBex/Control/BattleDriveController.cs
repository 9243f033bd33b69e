/*
 * Turns one of three inputs (an external controller over serial messages, gamepad axes, or an
 * on-screen lever) into throttle and roll values and sends them over the pairing link at a fixed
 * interval while driving is enabled. Update picks the source by priority: controller first, then
 * gamepad, then lever, and zeroes pitch and yaw before each send. PressDrive and PressDriveStop
 * switch m_isEnabled, the start and stop buttons, and which camera layer receives touch events.
 * ReceiveSerialDataAction fills a separate Control from raw controller fields and swaps lever
 * input off or on as the controller connects or disconnects. OnShoot raises the shoot callback at
 * most once per cooldown, cleared later by Invoke.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Core.Lorvovan.Protocol;
using LanneBex.Global;
using LanneBex.Manager;


namespace LanneBex.Control {
    public class BattleDriveController : MonoBehaviour {
        public System.Action m_PressDriveAction;
        public System.Action m_PressDriveStopAction;
        public System.Action m_HideAction;

        public System.Action m_ShootAction;

        public System.Action connectedDroneFighterAction;
        public System.Action disconnectedDroneFighterAction;

        public GameObject leftLeverArea;
        public GameObject rightLeverArea;

        public GameObject buttonStart;
        public GameObject buttonStop;

        public Joystick leftLever;
        public UISprite[] leftLeverGauge;
        public GameObject leftGauge;
        public GameObject rightGauge;

        const int nGaugeMax = 28;
        /// <summary>
        /// Seconds after a shot before ResetOnShoot clears isShoot and lets OnShoot fire again.
        /// </summary>
        const float shootDelayTime = 0.3f;
        private UICamera m_Camera;
        private SceneLevel m_SceneLevel;
        private Core.Lorvovan.Protocol.Control m_Control;
        /// <summary>
        /// Written only by ReceiveSerialDataAction, with each axis clamped to -100..100; Update
        /// reads its throttle and roll while isEnabledDroneFighter is set.
        /// </summary>
        private Core.Lorvovan.Protocol.Control dronefighterControl; //드론파이터 조종기

        private List<byte[]> m_CommandDataArry;

        private int nCurrentLeftGauge;
        private int nCurrentRightGauge;
        private int itemThrottleSpeed;
        private int itemRollSpeed;
        /// <summary>
        /// Time of the last send; PressDrive moves it one second into the future, so Time.time
        /// minus it stays negative and Update sends nothing until then.
        /// </summary>
        private float checkSendControlTime;

        /// <summary>
        /// Send interval in seconds, set again in Start from the pairing mode.
        /// </summary>
        private float sendControlTime = 0.05f;

        private bool m_isEnabled;

        private bool isActivedGauge;
        private bool isShoot;
        private bool isEnabledDroneFighter;
        private bool isEnabledGamePad;

        void Start()
        {
            // Needs a scene object named "Camera" with a UICamera; its eventReceiverMask decides
            // which layer gets touch events, and several methods switch it between "Default" and
            // "Flight".
            m_Camera = GameObject.Find("Camera").GetComponent<UICamera>();
            m_Control = new Core.Lorvovan.Protocol.Control();
            dronefighterControl = new Core.Lorvovan.Protocol.Control();
            m_SceneLevel = (SceneLevel)Application.loadedLevel;
            m_CommandDataArry = new List<byte[]>();
            Application.targetFrameRate = 60;

            // At the 60 fps set above a frame lasts about 0.0167 s, so 0.01 s sends on every frame
            // over WiFi, while 0.05 s sends about every third frame otherwise.
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingWifi)
            {
                sendControlTime = 0.01f;
            }
            else {
                sendControlTime = 0.05f;
            }
        }

        void Update() {
            // Sends only while driving is enabled and at least sendControlTime has passed since
            // the last send.
            if (m_isEnabled && Time.time - checkSendControlTime >= sendControlTime)
            {
                m_Control.pitch = 0;
                m_Control.yaw = 0;

                if (isEnabledDroneFighter)
                {
                    // Controller values are already within -100..100 and are scaled by the user's
                    // speed settings before the cast to sbyte.
                    m_Control.throttle = (sbyte)(dronefighterControl.throttle * GlobalInstance.Instance.droneSetting.driveSpeedPitch);
                    m_Control.roll = (sbyte)(dronefighterControl.roll * GlobalInstance.Instance.droneSetting.driveSpeedRoll);
                }
                else if (isEnabledGamePad)
                {
                    // Mode1 takes throttle from the left stick and roll from the right, Mode2
                    // takes both from the left stick, and any other mode takes both from the
                    // right. Vertical axes are multiplied by -100, so an axis value of -0.5 with a
                    // speed of 1 gives a throttle of 50.
                    if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode1)
                    {
                        m_Control.throttle = (sbyte)(Input.GetAxis("LeftJoystickVertical") *-100 * GlobalInstance.Instance.droneSetting.driveSpeedPitch);
                        m_Control.roll = (sbyte)(Input.GetAxis("RightJoystickHorizontal") * 100 * GlobalInstance.Instance.droneSetting.driveSpeedRoll);
                    }
                    else if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode2)
                    {
                        m_Control.throttle = (sbyte)(Input.GetAxis("LeftJoystickVertical") *-100 * GlobalInstance.Instance.droneSetting.driveSpeedPitch);
                        m_Control.roll = (sbyte)(Input.GetAxis("LeftJoystickHorizontal") * 100 * GlobalInstance.Instance.droneSetting.driveSpeedRoll);
                    }
                    else
                    {
                        m_Control.throttle = (sbyte)(Input.GetAxis("RightJoystickVertical") *-100 * GlobalInstance.Instance.droneSetting.driveSpeedPitch);
                        m_Control.roll = (sbyte)(Input.GetAxis("RightJoystickHorizontal") * 100 * GlobalInstance.Instance.droneSetting.driveSpeedRoll);
                    }
                }
                else
                {
                    // On-screen lever values are used as read, scaled only by the speed settings.
                    m_Control.throttle = (sbyte)(leftLever.LeverY * GlobalInstance.Instance.droneSetting.driveSpeedPitch);
                    m_Control.roll = (sbyte)(leftLever.LeverX * GlobalInstance.Instance.droneSetting.driveSpeedRoll);
                }

                // Resetting the timestamp after sending starts the next interval from this frame.
                PairingManager.instance.SendData(m_Control.ToTransferDataBlock());
                checkSendControlTime = Time.time;
            }

            // Runs every frame, even when not driving; ProcLeverGauge checks its own flags.
            ProcLeverGauge();
        }


        public void AddCommandData(byte[] dataArray) {
            Debug.Log("1.AddCommandData");

            m_CommandDataArry.Add (dataArray);
        }

        /// <summary>
        /// Like DisableControl, but also hides the start button and returns touch events to the
        /// "Default" layer.
        /// </summary>
        public void AllDisable() {
            leftLever.Disable();
            buttonStart.SetActive(false);
            buttonStop.SetActive(false);

            m_isEnabled = false;
            isActivedGauge = false;

            for (int i = 0; i < leftLeverGauge.Length; i++)
                leftLeverGauge[i].enabled = false;

            m_Camera.eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
        }

        /// <summary>
        /// Sets the layer on the given transform and, by recursion, on every descendant.
        /// </summary>
        void ChangeLayersRecursively(Transform trans, string name) {
            trans.gameObject.layer = LayerMask.NameToLayer(name);
            foreach (Transform child in trans) {
                ChangeLayersRecursively(child, name);
            }
        }

        public void ChangeLayerStopButton(string layerName) {
            ChangeLayersRecursively(buttonStop.transform, layerName);
        }

        /// <summary>
        /// Whatever the drive mode, the result is whether the world point lies inside the left
        /// area's collider.
        /// </summary>
        private bool CheckDragLeftArea(int fingerId, Vector2 vec)
        {
            if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode1)	// L1, R2
            {
                if (leftLeverArea.GetComponent<Collider2D>().OverlapPoint(vec))
                    return true;
            }
            else
            {
                if (leftLeverArea.GetComponent<Collider2D>().OverlapPoint(vec))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// In Mode1 a touch inside the right area counts only if it isn't the finger already
        /// holding the left lever; in other modes any touch inside counts.
        /// </summary>
        private bool CheckDragRightArea(int fingerId, Vector2 vec)
        {
            if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode1)	// L1, R2
            {
                if (rightLeverArea.GetComponent<Collider2D>().OverlapPoint(vec))
                {
                    if (fingerId != leftLever.GetFingerID())
                        return true;
                }
            }
            else
            {
                if (rightLeverArea.GetComponent<Collider2D>().OverlapPoint(vec))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the quaternion with its z and w components negated.
        /// </summary>
        private Quaternion ConvertRotation(Quaternion q) {
            return new Quaternion(q.x, q.y, -q.z, -q.w);
        }

        /// <summary>
        /// A one-element message means the controller went away: lever input is restored and the
        /// disconnect callback raised. Any other message must have at least ten fields, read at
        /// indices 1, 3, 4, 5, 6 and 9, and each must parse as an integer, or Convert.ToInt32
        /// throws.
        /// </summary>
        public void ReceiveSerialDataAction(string[] message) {
            if (message.Length == 1) {
                isEnabledDroneFighter = false;
                EnableLever();

                if (disconnectedDroneFighterAction != null)
                    disconnectedDroneFighterAction();
                return;
            }

            int alar = Convert.ToInt32(message[5]);
            int elar = Convert.ToInt32(message[4]);
            int thr = Convert.ToInt32(message[6]);
            int rdr = Convert.ToInt32(message[3]);
            int type = Convert.ToInt32(message[9]);

            // For controller type 8, the field used for throttle comes from the negated thr field.
            if (type == 8)
                alar = -thr;

            // Raw values near zero map to about ±142 and are clamped to ±100, while values near
            // ±128 map toward zero. For example, elar = -38 gives (128 - 38) * 1.11111 = 99.99,
            // truncated to 99. elar = 38 gives -99, and elar = 0 gives -142, clamped to -100. The
            // thr and rdr lines swap the multipliers' signs, so for them a negative raw value
            // gives a negative result.
            alar = alar < 0 ? (int)(((128 + alar) * (1.11111f))) : (int)(((128 - alar) * (-1.11111f)));
            elar = elar < 0 ? (int)(((128 + elar) * (1.11111f))) : (int)(((128 - elar) * (-1.11111f)));
            thr = thr < 0 ? (int)(((128 + thr) * (-1.11111f))) : (int)(((128 - thr) * (1.11111f)));
            rdr = rdr < 0 ? (int)(((128 + rdr) * (-1.11111f))) : (int)(((128 - rdr) * (1.11111f)));

            // Clamped results go to throttle (alar), yaw (elar), roll (rdr) and pitch (thr);
            // Update reads only throttle and roll from this Control.
            dronefighterControl.throttle = (sbyte)(alar > 100 ? 100 : (alar < -100 ? -100 : alar));
            dronefighterControl.yaw = (sbyte)(elar > 100 ? 100 : (elar < -100 ? -100 : elar));
            dronefighterControl.roll = (sbyte)(rdr > 100 ? 100 : (rdr < -100 ? -100 : rdr));
            dronefighterControl.pitch = (sbyte)(thr > 100 ? 100 : (thr < -100 ? -100 : thr));          

            // A value of 4 in this field counts as the fire button.
            int joystickinfo = Convert.ToInt32(message[1]);

            // The first data packet only switches input over to the controller, hides the levers
            // and tells of the connection. Shooting is only considered from the second packet on,
            // and only while driving.
            if (!isEnabledDroneFighter)
            {
                isEnabledDroneFighter = true;
                DisableLever();
                if (connectedDroneFighterAction != null)
                    connectedDroneFighterAction();
            }
            else
            {
                if (m_isEnabled)
                {
                    if (joystickinfo == 4) {

                        OnShoot();

                    }
                }

             }

        }

        /// <summary>
        /// While the player is dead isShoot stays true, so OnShoot keeps refusing until something
        /// calls SetOnShoot(false).
        /// </summary>
        private void ResetOnShoot()
        {
            if (GlobalBattle.instance.isDead)
                return;

            isShoot = false;
        }

        /// <summary>
        /// Leaves the start button showing so driving can resume; unlike PressDriveStop it raises
        /// no callback and keeps the camera's event mask.
        /// </summary>
        public void DisableControl() {
            leftLever.Disable();
            buttonStart.SetActive(true);
            buttonStop.SetActive(false);

            m_isEnabled = false;
            isActivedGauge = false;

            for (int i = 0; i < leftLeverGauge.Length; i++)
                leftLeverGauge[i].enabled = false;
        }

        /// <summary>
        /// Restoring the lever areas to "Flight" lets them receive touches again while the camera
        /// mask is set to "Flight".
        /// </summary>
        public void DisableGamePad()
        {
            isEnabledGamePad = false;
            EnableLever();
        }

        /// <summary>
        /// Moving both areas to the "Loading" layer keeps them from receiving touches while the
        /// camera listens only to "Flight".
        /// </summary>
        public void DisableLever()
        {
            leftLeverArea.layer = LayerMask.NameToLayer("Loading");
            rightLeverArea.layer = LayerMask.NameToLayer("Loading");
        }

        public void EnableGamePad()
        {
            isEnabledGamePad = true;
            DisableLever();
        }

        public void EnableLever()
        {
            leftLeverArea.layer = LayerMask.NameToLayer("Flight");
            rightLeverArea.layer = LayerMask.NameToLayer("Flight");
        }

        public void EndFlightReadyAni() {
            m_Camera.eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
        }

        /// <summary>
        /// Deactivates this controller's GameObject, then raises m_HideAction.
        /// </summary>
        void EndHideControlAni() {
            Debug.Log("1.EndHideControlAni");
            gameObject.SetActive(false);

            if (m_HideAction != null)
                m_HideAction();
        }

        /// <summary>
        /// The first byte gives the DataType; for an Ack, the remaining bytes are copied out and
        /// parsed, otherwise null is returned. An empty array throws at data[0].
        /// </summary>
        private Ack GetAckData(byte[] data) {
            DataType dtype = (DataType)data[0];
            Debug.Log("1.GetAckData : " + dtype);

            if (dtype != DataType.Ack)
                return null;

            byte[] DataVariable = new byte[data.Length - 1];
            Array.Copy(data, 1, DataVariable, 0, data.Length - 1);

            return Ack.parse(DataVariable);
        }

        private byte[] GetCommandData(byte[] data) {
            DataType dtype = (DataType)data[0];
            Debug.Log("1.GetCommandData : " + dtype);
            return null;
        }

        /// <summary>
        /// Gives a z-axis rotation for the current screen orientation; Landscape is treated as
        /// LandscapeLeft, and unknown orientations fall back to identity.
        /// </summary>
        private Quaternion GetRotFix() {
            if (Screen.orientation == ScreenOrientation.Portrait) {
                return Quaternion.identity;
            } else if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.Landscape) {
                return Quaternion.Euler(0, 0, -90);
            } else if (Screen.orientation == ScreenOrientation.LandscapeRight) {
                return Quaternion.Euler(0, 0, 90);
            } else if (Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
                return Quaternion.Euler(0, 0, 180);
            }
            return Quaternion.identity;
        }


        public void InitLeverGaugeValue()
        {
            nCurrentLeftGauge = 0;
            nCurrentRightGauge = 0;
        }

        public bool IsActiveGamePad()
        {
            return isEnabledGamePad;
        }

        public bool IsEnabled() {
            return m_isEnabled;
        }

        public bool IsEnabledDroneFighter() {
            return isEnabledDroneFighter;
        }

        /// <summary>
        /// Nothing happens while the lever is already dragged. Otherwise touches are converted from
        /// screen to world space, and the first one inside the left area's collider starts the drag
        /// with its fingerId.
        /// </summary>
        public void OnLeftLeverDrag() {
            if (leftLever.IsDrag()) {
                return;
            }

            for (int i = 0, max = Input.touchCount; i < max; ++i)
            {
                Touch touch = Input.GetTouch(i);
                Vector3 point = new Vector3(touch.position.x, touch.position.y, 0);
                point = this.m_Camera.GetComponent<Camera>().ScreenToWorldPoint(point);
                Vector2 vec = new Vector2(point.x, point.y);

                if (leftLeverArea.GetComponent<Collider2D>().OverlapPoint(vec))
                {
                    leftLever.OnLeverDrag(touch.fingerId, true, point);
                    break;
                }
            }
        }

        /// <summary>
        /// A fingerId of -1 with false ends the drag; the point passed is a zero placeholder.
        /// </summary>
        public void OnLeftLeverRelease() {
            Vector3 point = new Vector3(0, 0, 0);
            leftLever.OnLeverDrag(-1, false, point);
        }

        public void OnRightButtonRelease() {
        }

        /// <summary>
        /// Shots are refused when not driving or during the cooldown. For example, two calls 0.1 s
        /// apart fire once, and a call 0.3 s after the first fires again, once ResetOnShoot has
        /// run.
        /// </summary>
        public void OnShoot()
        {
            if (!m_isEnabled)
                return;

            if (isShoot)
                return;

            if (m_ShootAction != null)
                m_ShootAction();

            isShoot = true;
            Invoke("ResetOnShoot", shootDelayTime);
        }

        /// <summary>
        /// Does nothing when no pairing mode is set, so no callback fires and the buttons stay as
        /// they are.
        /// </summary>
        public void PressDrive() {
            Debug.Log("1.PressDrive");

            // check paring mode 
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
            {
                return;
            }

            if (m_PressDriveAction != null)
                m_PressDriveAction();

            buttonStart.SetActive(false);
            buttonStop.SetActive(true);

            // Sending starts in Update, and gauge drawing starts in ProcLeverGauge.
            m_isEnabled = true;
            isActivedGauge = true;

            nCurrentLeftGauge = 0;
            nCurrentRightGauge = 0;

            // 게임 시작 할 때 ready 후 기다려 주는 시간이 있어 1초 미룸
            checkSendControlTime = Time.time + 1f;

            // From here on only objects on the "Flight" layer receive touch events, which includes
            // the lever areas unless DisableLever moved them away.
            m_Camera.eventReceiverMask = (1 << LayerMask.NameToLayer("Flight"));
        }

        /// <summary>
        /// Raises the stop callback, then returns the UI to the pre-drive state and touch events to
        /// the "Default" layer.
        /// </summary>
        public void PressDriveStop() {

            if (m_PressDriveStopAction != null)
                m_PressDriveStopAction();

            buttonStart.SetActive(true);
            buttonStop.SetActive(false);

            leftLever.Disable();

            m_isEnabled = false;
            isActivedGauge = false;

            for (int i = 0; i < leftLeverGauge.Length; i++)
                leftLeverGauge[i].enabled = false;

            m_Camera.eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
        }

        /// <summary>
        /// With a gamepad in use the gauge segments are left exactly as they were.
        /// </summary>
        private void ProcLeverGauge() {
            if (isEnabledGamePad)
                return;
                
            // left lever 
            if (isActivedGauge) {
                // One segment is lit per 3.5714 units of lever travel, so LeverY = 50 gives
                // (int)(50 / 3.5714) = 14 segments, and higher indices are switched off.
                int nGuageCountForPitch = (int)(Math.Abs(leftLever.LeverY) / 3.5714f);
                for (int i = 0; i < leftLeverGauge.Length; i++) {
                    if (i < nGuageCountForPitch) {
                        leftLeverGauge[i].enabled = true;
                    }
                    else {
                        leftLeverGauge[i].enabled = false;
                    }
                }
            }

        }

        /// <summary>
        /// Lets other code set or clear the shot cooldown flag directly, bypassing the timed reset.
        /// </summary>
        public void SetOnShoot(bool isEnable) {
            isShoot = isEnable;
        }
    }
}
