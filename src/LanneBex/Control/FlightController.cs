/*
 * Turns touch levers, a mapped game pad or a serial controller into throttle, yaw, pitch and roll,
 * and sends them through PairingManager at a fixed interval while control is enabled. Each frame
 * Update reads the device gyro, builds the values into m_Control from the highest-priority source,
 * scales them by the per-axis speed settings in GlobalInstance, and redraws the lever gauges and
 * the attitude indicator. EnableControl, DisableControl, EnableTurnOver, AllDisable and
 * HideControl switch which buttons are shown and set m_isEnabled, which gates sending, gyro
 * reading and the indicator. Most button handlers only raise the public action delegates for their
 * subscribers. Reset heading and turn over instead send an LED effect plus a command block
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanneBex.Manager;
using LanneBex.Global;
using Core.Lorvovan.Protocol;
using UnityEngine;

namespace LanneBex.Control
{
	
	public class FlightController : MonoBehaviour {
		/// <summary>
		/// Seconds between control packets; Update sends once at least this long has passed since
		/// the last send. Start lowers it from 0.05 to 0.01 under Wi-Fi pairing.
		/// </summary>
		private float sendControlTime	= 0.05f;
		private static readonly int nGaugeMax			= 28;

		/// <summary>
		/// Largest sideways offset, in local units, the roll marker may take; ProcGyroIndicator
		/// clamps to plus or minus this value.
		/// </summary>
		private static readonly float indicatorRollX = 530f;
		/// <summary>
		/// Largest vertical offset for the pitch markers, clamped the same way.
		/// </summary>
		private static readonly float indicatorPitchY = 237f;
		
		/* Public instance variable declaration */
		
		// Control Event Delegate ==========================
		public System.Action landingAction;
        /// <summary>
        /// Raised by ButtonEmergency; every action here may be null, and each shown caller checks
        /// before invoking it.
        /// </summary>
        public System.Action stopAction;
        public System.Action hideAction;
        /// <summary>
        /// Raised by ReceiveSerialDataAction on the first data message after start or after a
        /// disconnect; the disconnected action fires on a single-element message.
        /// </summary>
        public System.Action connectedDroneFighterAction;
        public System.Action disconnectedDroneFighterAction;
        
        public System.Action takeoffAction;
		
		// Control Event Area ====================================
		public GameObject m_LeftLeverArea;
		/// <summary>
		/// Each area object carries a Collider2D that the drag handlers test touches against in
		/// world space.
		/// </summary>
		public GameObject m_RightLeverArea;
		
		// Flight UI ==============================
		public GameObject buttonStart;
		public GameObject buttonStop;
		public GameObject buttonLanding;
		public GameObject buttonResetHeading;
		public GameObject buttonTurnOver;


        
		// Joystick Lever ===============================
		public Joystick m_LeftLever;
		public Joystick m_RightLever;

		public GameObject photoUI;

		
		
		// ScaleBar ===============================
		public UISprite[] leftLeverGauge;
		/// <summary>
		/// Gauge segments lit by ProcLeverGauge; both arrays are walked with the left array's
		/// length, so the right array must be at least as long.
		/// </summary>
		public UISprite[] rightLeverGauge;

		public GameObject m_Indicator;
		public GameObject m_LeftGauge;
		public GameObject m_RightGauge;

		public Transform m_trIndicatorRoll;
		public Transform m_trIndicatorPitchUp;
		public Transform m_trIndicatorPitchDown;
		
		/* Private instance variable declaration */
		
		// Camera ====================================
		private UICamera m_Camera;
		
		// Scene Level ===============================
		private SceneLevel m_SceneLevel;
		
		// DATA ACTION =========================
		private Core.Lorvovan.Protocol.Control m_Control;
        /// <summary>
        /// m_Control is the packet actually sent; dronefighterControl holds the serial controller's
        /// last clamped values, so Update can scale them by the speed settings before copying them
        /// into m_Control.
        /// </summary>
        private Core.Lorvovan.Protocol.Control dronefighterControl;


        /// <summary>
        /// Working copies of the markers' local positions, taken in Start, so only roll x and pitch
        /// y ever change while the other components keep their layout values.
        /// </summary>
        private Vector3 vIndicatorRoll				= Vector3.zero;
		private Vector3 vIndicatorPitchUp			= Vector3.zero;
		private Vector3 vIndicatorPitchDown			= Vector3.zero;
		
		// Control Data Queue =========================
		private List<byte[]> m_CommandDataArry;

		/// <summary>
		/// Control mode seen at the last ChangeLever call; Start resets it to 0 before its first
		/// call.
		/// </summary>
		private uint prevControlMode				= 0;

		private int nCurrentLeftGauge = 0;
		private int nCurrentRightGauge = 0;

		private int landingDragFingerId;
		
		private int itemThrottleSpeed;
		private int itemYawSpeed;
		private int itemPitchSpeed;
		private int itemRollSpeed;

		/// <summary>
		/// Last gyro angles in degrees, clamped to -40..40; ProcGyro updates them only under
		/// Bluetooth pairing, so otherwise they keep their last value.
		/// </summary>
		private float gyroRoll						= 0.0f;
		private float gyroPitch						= 0.0f;

		/// <summary>
		/// Time.time of the last sent packet; EnableControl also resets it, so the first packet
		/// goes out one full interval after enabling.
		/// </summary>
		private float checkSendControlTime			= 0.0f;
		
		/// <summary>
		/// Gates sending, gyro reading and the indicator; set by EnableControl, cleared by
		/// DisableControl and AllDisable.
		/// </summary>
		private bool m_isEnabled						= false;
		/// <summary>
		/// Gates the per-frame gauge redraw; it follows m_isEnabled but is also cleared by
		/// InitGyroUI.
		/// </summary>
		private bool isActivedGauge					= false;
		private bool isEnabledTurnOver				= false;

        /// <summary>
        /// True from the first serial data message until a disconnect message; while set, Update
        /// takes control values only from the serial controller.
        /// </summary>
        private bool isEnabledDroneFighter          = false;

        /* GamePad */
        private string leftLeverHorizontalKey;
        private string leftLeverVerticalKey;
        private string rightLeverHorizontalKey;
        private string rightLeverVerticalKey;

        private string lOneButtonKey;
        private string rOneButtonKey;

        /// <summary>
        /// Per-axis multipliers from SetLeverInputValue applied to each raw axis reading; -1 flips
        /// that axis and 0 silences it.
        /// </summary>
        private int leftLeverHorizontalValue;
        private int leftLeverVerticalValue;
        private int rightLeverHorizontalValue;
        private int rightLeverVerticalValue;

        /// <summary>
        /// Chooses the game pad over the touch levers in Update; a connected serial controller
        /// still takes precedence.
        /// </summary>
        private bool isEnabledGamePad = false;
        /* GamePad */

        #region UnityEngine Function

        void Start () {
			// Init camera ==================
			this.m_Camera			= GameObject.Find ( "Camera" ).GetComponent<UICamera> ();

			// Init control system ===================			
			this.m_Control			= new Core.Lorvovan.Protocol.Control ();

            dronefighterControl = new Core.Lorvovan.Protocol.Control();

            // Init scene level =======================
            this.m_SceneLevel		= (SceneLevel)Application.loadedLevel;
			
			// Init command queue =======================
			this.m_CommandDataArry	= new List<byte[]>();

            // Both buttons start hidden; EnableControl later shows reset heading depending on
            // flight mode, and EnableTurnOver shows turn over.
            this.buttonResetHeading.SetActive(false);
            this.buttonTurnOver.SetActive(false);

            // Both levers report through VibrateAlram, which uses the lever number to pick which
            // lever vibrates.
            this.m_LeftLever.m_VibrateAlramAction = VibrateAlram;
			this.m_RightLever.m_VibrateAlramAction = VibrateAlram;

			this.vIndicatorRoll = this.m_trIndicatorRoll.localPosition;
			this.vIndicatorPitchUp = this.m_trIndicatorPitchUp.localPosition;
			this.vIndicatorPitchDown = this.m_trIndicatorPitchDown.localPosition;

			// Forcing the previous mode to 0 makes ChangeLever apply the sprites now, unless the
			// stored mode is itself 0.
			this.prevControlMode = 0;
			ChangeLever();

			// Under Wi-Fi pairing, packets go out five times as often and the indicator and gauges
			// are hidden; ProcGyro never reads the gyro in this mode.
			if(PairingManager.instance.pairingMode ==  PairingManager.PairingMode.PairingWifi) {
				this.sendControlTime	= 0.01f;
				this.m_Indicator.SetActive(false);
				this.m_LeftGauge.SetActive(false);
				this.m_RightGauge.SetActive(false);
			}
		}

		void Update () {
			// The gyro is read first so that the indicator drawn at the end of this frame uses
			// this frame's angles.
			ProcGyro();
			
			if(this.m_isEnabled) {
				// At 60 frames per second (about 0.0167 s per frame) and the 0.05 s interval, a
				// packet goes out roughly every third frame.
				if(Time.time - this.checkSendControlTime >= sendControlTime ) {

                    // Serial gamepad values take priority over the in-app game pad, and the in-app
                    // game pad over the touch levers.
                    if (isEnabledDroneFighter)
                    {
                        // Serial values are already in -100..100; multiplying by the speed setting
                        // gives the sent value, e.g. 80 with a setting of 0.5 sends 40.
                        this.m_Control.throttle = (sbyte)(this.dronefighterControl.throttle * GlobalInstance.Instance.droneSetting.flightSpeedThrottle);
                        this.m_Control.yaw        = (sbyte)(this.dronefighterControl.yaw * GlobalInstance.Instance.droneSetting.flightSpeedYaw);
				        this.m_Control.pitch      = (sbyte)(this.dronefighterControl.pitch * GlobalInstance.Instance.droneSetting.flightSpeedPitch);
				        this.m_Control.roll        = (sbyte)(this.dronefighterControl.roll * GlobalInstance.Instance.droneSetting.flightSpeedRoll);
                    }
                    else
                    {
                        if (!isEnabledGamePad)
                        {
                            // Mode1 puts throttle and roll on the right lever and yaw and pitch on
                            // the left; any other mode puts throttle and yaw on the left and pitch
                            // and roll on the right.
                            if (GlobalInstance.Instance.droneSetting.flightControlMode == (uint)Etc.NativeMainBridge.FlightControlMode.Mode1)
                            {
                                this.m_Control.throttle = (sbyte)(this.m_RightLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedThrottle);
                                this.m_Control.yaw = (sbyte)(this.m_LeftLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedYaw);
                                this.m_Control.pitch = (sbyte)(this.m_LeftLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedPitch);
                                this.m_Control.roll = (sbyte)(this.m_RightLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedRoll);
                            }

                            else
                            {
                                this.m_Control.throttle = (sbyte)(this.m_LeftLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedThrottle);
                                this.m_Control.yaw = (sbyte)(this.m_LeftLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedYaw);
                                this.m_Control.pitch = (sbyte)(this.m_RightLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedPitch);
                                this.m_Control.roll = (sbyte)(this.m_RightLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedRoll);
                            }
                        }
                        else
                        {
                            // The mapped axes times the signs the wizard saw at up and at left, in
                            // the levers' -100..100 and layout.
                            float leftX = -Input.GetAxis(leftLeverHorizontalKey) * leftLeverHorizontalValue * 100f;
                            // E.g. an axis reading of 0.5 with multiplier 1 gives 50, and with
                            // multiplier -1 gives -50.
                            float leftY = Input.GetAxis(leftLeverVerticalKey) * leftLeverVerticalValue * 100f;
                            float rightX = -Input.GetAxis(rightLeverHorizontalKey) * rightLeverHorizontalValue * 100f;
                            float rightY = Input.GetAxis(rightLeverVerticalKey) * rightLeverVerticalValue * 100f;
                            // Same mode split as the touch levers: Mode1 takes throttle from the
                            // right vertical axis and pitch from the left, other modes swap them,
                            // while yaw and roll stay on the left and right horizontal axes.
                            bool modeOne = GlobalInstance.Instance.droneSetting.flightControlMode == (uint)Etc.NativeMainBridge.FlightControlMode.Mode1;
                            this.m_Control.throttle = (sbyte)((modeOne ? rightY : leftY) * GlobalInstance.Instance.droneSetting.flightSpeedThrottle);
                            this.m_Control.yaw = (sbyte)(leftX * GlobalInstance.Instance.droneSetting.flightSpeedYaw);
                            this.m_Control.pitch = (sbyte)((modeOne ? leftY : rightY) * GlobalInstance.Instance.droneSetting.flightSpeedPitch);
                            this.m_Control.roll = (sbyte)(rightX * GlobalInstance.Instance.droneSetting.flightSpeedRoll);
                        }
                    }
                    

					// The packet is serialized and sent whichever source filled it. The timer
					// restarts from now rather than from the scheduled time, so a late frame
					// stretches that interval.
					PairingManager.instance.SendData(m_Control.ToTransferDataBlock());
					this.checkSendControlTime = Time.time;
				}
			}
			
			// Gauges are redrawn every frame whether or not a packet was sent; ProcLeverGauge
			// checks isActivedGauge itself.
			ProcLeverGauge();
			
			// Proc gyro indicator except in Battle Scene
			if( this.m_SceneLevel != SceneLevel.SCENE_BATTLE ) {
				ProcGyroIndicator();
			}
		}
		
		#endregion
		
		public void AddCommandData ( byte[] dataArray ) {
			m_CommandDataArry.Add ( dataArray );		
		}
		
		/// <summary>
		/// Unlike DisableControl, this leaves the start button hidden, leaves the gauge sprites as
		/// they are and restricts camera input.
		/// </summary>
		public void AllDisable() {
			m_LeftLever.Disable ();
			m_RightLever.Disable ();
			buttonStart.SetActive ( false );
			buttonStop.SetActive ( false );
			buttonLanding.SetActive ( false );
			this.m_isEnabled = false;
			this.isActivedGauge = false;
			
			// The event mask is a layer bit mask; shifting 1 by the Default layer's index makes
			// the UI camera react to that layer alone.
			this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
        #region Button EventHandler
        /// <summary>
        /// Buttons the emergency.
        /// </summary>
        public void ButtonEmergency() {
			// Emergency stop only raises stopAction; what it does is up to its subscriber.
			if( stopAction != null ) {
				stopAction();
			}
		}
		
		public void ButtonLanding() {
			if( landingAction != null ) {
				landingAction();
			}
		}

		public void ButtonResetHeading() {
            // One block carries both an LED effect (violet double flicker, interval 200, twice)
            // and a ResetHeading command with option 0, sent directly rather than through an
            // action.
            LedEventCommand setLed = new LedEventCommand();
            setLed.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmFlickerDouble;
			setLed.ledEvent.color	= Core.Lorvovan.Protocol.Light.Colors.Violet;
			setLed.ledEvent.interval = 200;
			setLed.ledEvent.repeat	= 2;

			setLed.command.commandType = CommandType.ResetHeading;
			setLed.command.option = 0;
			PairingManager.instance.SendData(setLed.ToTransferDataBlock());
		}
		
		
		public void ButtonTakeoff() {
			if( takeoffAction != null ) {
				takeoffAction();
			}
		}


		public void ButtonTurnover() {
			// One block carries a held red LED effect together with a FlightEvent command with
			// option 1.
			var setLed	= new LedEventCommand();
		 	setLed.ledEvent.ledEvent	= Core.Lorvovan.Protocol.Light.Mode.ArmHold;
		 	setLed.ledEvent.color	= Core.Lorvovan.Protocol.Light.Colors.Red;
		 	setLed.ledEvent.interval	= 0;
		 	setLed.ledEvent.repeat	= 0;
 			setLed.command.commandType	= CommandType.FlightEvent;
 			setLed.command.option	= 1;
			PairingManager.instance.SendData(setLed.ToTransferDataBlock());
        }
		#endregion

		/// <summary>
		/// Depth first: sets the named layer on this object, then on every descendant.
		/// </summary>
		private void ChangeLayersRecursively(Transform trans, string name) {
			trans.gameObject.layer = LayerMask.NameToLayer(name);
			foreach( Transform child in trans ) {
				ChangeLayersRecursively(child, name);
			}
		}

		public void ChangeLayerStopButton(string layerName) {
			// Re-layers the stop button and its children only while the button is not on the
			// Flight layer; once it is, later calls change nothing.
			if( buttonStop.layer != LayerMask.NameToLayer("Flight") ) {
				ChangeLayersRecursively(buttonStop.transform, layerName);
			}
		}

		/// <summary>
		/// Changes the lever backgrounds according to the flight control mode.
		/// </summary>
		public void ChangeLever() {
			// Sprites are swapped only when the mode differs from the last call, but
			// prevControlMode is updated on every call.
			if( this.prevControlMode != GlobalInstance.Instance.droneSetting.flightControlMode ) {
				if( GlobalInstance.Instance.droneSetting.flightControlMode == (uint)Etc.NativeMainBridge.FlightControlMode.Mode1 ) {
					m_LeftLever.SetSpriteName("Flight_leverone_left_bg");
					m_RightLever.SetSpriteName("Flight_leverone_right_bg");
				} else {
					m_LeftLever.SetSpriteName("Flight_levertwo_left_bg");
					m_RightLever.SetSpriteName("Flight_levertwo_right_bg");
				}
			}
			this.prevControlMode = GlobalInstance.Instance.droneSetting.flightControlMode;
		}

		private Quaternion ConvertRotation(Quaternion q) {
			return new Quaternion(q.x, q.y, -q.z, -q.w);
		}
		
		/// <summary>
		/// Disables the control.
		/// </summary>
		public void DisableControl() {
			m_LeftLever.Disable ();
			m_RightLever.Disable ();
			// Unlike AllDisable, the start button is shown again so the user can restart.
			buttonStart.SetActive ( true );
			buttonLanding.SetActive ( false );

			// Moves the photo UI and its direct children back to layer 0 (EnableControl puts them
			// on 20); grandchildren are not changed, unlike ChangeLayersRecursively.
			photoUI.layer = 0;
			foreach( Transform trans in this.photoUI.transform) {
				if( trans != null ) {
					trans.gameObject.layer = 0;
				}
			}

            this.buttonResetHeading.SetActive(false);
			this.m_isEnabled		= false;
			this.isActivedGauge 	= false;
			
			// All segments are switched off here because ProcLeverGauge stops redrawing once
			// isActivedGauge is false.
			for( int i=0; i<leftLeverGauge.Length; i++) {
				leftLeverGauge[i].enabled = false;
				rightLeverGauge[i].enabled = false;
			}

			// Recentres the attitude markers.
			InitGyroUI();
		}
		
		/// <summary>
		/// Disables the turn over.
		/// </summary>
		public void DisableTurnOver() {
			// The guard makes repeated calls harmless; only the first call after EnableTurnOver
			// restores the start button.
			if( this.isEnabledTurnOver == false ) {
				return;
			}
			
			this.isEnabledTurnOver = false;
			this.buttonTurnOver.SetActive ( false );
			this.buttonStart.SetActive ( true );
		}
		
		/// <summary>
		/// Enables the control.
		/// </summary>
		public void EnableControl() {
			buttonStart.SetActive ( false );
			buttonTurnOver.SetActive ( false );
            buttonLanding.SetActive(true);
            // Photo UI and its direct children go to layer 20 while flying; DisableControl returns
            // them to 0.
            photoUI.layer = 20;
            foreach( Transform trans in this.photoUI.transform) {
				if( trans != null ) {
					trans.gameObject.layer = 20;
				}
			}

			// Reset heading is offered in every flight mode except mode 1.
			if(GlobalInstance.Instance.droneSetting.flightMode != 1u) {

				this.buttonResetHeading.SetActive(true);
			}
			
			this.m_isEnabled		= true;
			this.isActivedGauge 	= true;
			this.isEnabledTurnOver	= false;
			// Gauge counters and the send timer restart with each enable.
			this.nCurrentLeftGauge	= 0;
			this.nCurrentRightGauge	= 0;
			this.checkSendControlTime = Time.time;
		}
		
		/// <summary>
		/// Enables the turn over.
		/// </summary>
		public void EnableTurnOver() {
			if( this.isEnabledTurnOver == true ) {
				return;
			}
			
			// DisableControl stops the levers and sending and shows start; the lines below then
			// hide start again, so this call must come first.
			DisableControl ();
			
			this.isEnabledTurnOver = true;
			this.buttonTurnOver.SetActive ( true );
			this.buttonStart.SetActive ( false );
			this.buttonLanding.SetActive ( false );
            this.buttonResetHeading.SetActive(false);
        }
		
		/// <summary>
		/// 비행 시작 애니메이션 완료
		/// </summary>
		public void EndFlightReadyAni() {
			// Limits the UI camera to the Default layer, the same mask AllDisable sets.
			this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		
		/// <summary>
		/// Run by HideControl's Invoke. It re-shows the stop button for the next time the object is
		/// activated, deactivates this object so Update stops, then raises hideAction.
		/// </summary>
		private void EndHideControlAni() {
			buttonStop.SetActive(true);
			gameObject.SetActive(false);
			if( hideAction != null ) {
				hideAction();
			}
		}
		
		/// <summary>
		/// 플랫폼 의존성 있는 Ack 데이터 파싱
		/// </summary>
		/// <returns>The ack data.</returns>
		/// <param name="data">Data.</param>
		private Ack GetAckData( byte[] data ) {
			DataType command			= (DataType)data[0];
			if( command != DataType.Ack ) {
				return null;
			}
			
			byte[] sensorData			= new byte[data.Length-1];
			Array.Copy(data, 1, sensorData, 0, data.Length-1);
			return Ack.parse ( sensorData );
		}
		
		/// <summary>
		/// 플랫폼 의존성 있는 Command 데이터 파싱
		/// </summary>
		/// <returns>The command data.</returns>
		/// <param name="data">Data.</param>
		private byte[] GetCommandData( byte[] data ) {
			return null;
		}

		/// <summary>
		/// 회전보정값
		/// </summary>
		/// <returns>The rot fix.</returns>
		private Quaternion GetRotFix() {
			if( Screen.orientation == ScreenOrientation.Portrait ) {
				return Quaternion.identity;
			} else if( Screen.orientation == ScreenOrientation.LandscapeLeft ) {
				return Quaternion.Euler(0, 0, -90);
			} else if( Screen.orientation == ScreenOrientation.LandscapeRight ) {
				return Quaternion.Euler(0, 0, 90);
			} else if( Screen.orientation == ScreenOrientation.PortraitUpsideDown ) {
				return Quaternion.Euler(0, 0, 180);
			}
			return Quaternion.identity;
		}

		/// <summary>
		/// Hides the control.
		/// </summary>
		public void HideControl() {
			((Component)this.m_LeftLever).GetComponent<Animation>().Play ( "Single_leftlever_hide" );
			((Component)this.m_RightLever).GetComponent<Animation>().Play ( "Single_rightlever_hide" );

            m_LeftGauge.GetComponent<Animation>().Play("Single_leftgauge_hide");
            m_RightGauge.GetComponent<Animation>().Play("Single_rightgauge_hide");

            buttonStop.SetActive(false);

            // Invoke finds the method by its name string, so renaming EndHideControlAni breaks
            // hiding; the 0.3 s delay lets the hide animations play before the object is
            // deactivated.
            Invoke ("EndHideControlAni", 0.3f);
		}

		/// <summary>
		/// 드론 회전 인디케이터 초기화
		/// </summary>
		private void InitGyroUI() {
			// Also clears the gauge flag, then zeroes only the moving axis of each marker. Only
			// the roll transform is null-checked, so all three markers are expected to be present
			// together.
			this.isActivedGauge = false;

			if( m_trIndicatorRoll != null ) {
				vIndicatorRoll.x	= 0.0f;
				vIndicatorPitchUp.y		= 0.0f;
				vIndicatorPitchDown.y	= 0.0f;

				m_trIndicatorRoll.localPosition = vIndicatorRoll;
				m_trIndicatorPitchUp.localPosition = vIndicatorPitchUp;
				m_trIndicatorPitchDown.localPosition = vIndicatorPitchDown;
			}
		}

		public void InitLeverGaugeValue() {
			this.nCurrentLeftGauge = 0;
			this.nCurrentRightGauge = 0;
		}
		
		public bool IsEnabled() {
			return this.m_isEnabled;
		}
		
		public bool IsEnabledDroneFighter() {
			return this.isEnabledDroneFighter;
		}

		public bool IsEnabledTurnOver () {
			return this.isEnabledTurnOver;
		}
		
		#region Left Lever EventHandler
		/// <summary>
		/// Ons the left lever drag.
		/// </summary>
		public void OnLeftLeverDrag() {
			// A lever already tracking a finger keeps it; only an idle lever looks for a new
			// touch.
			if( m_LeftLever.IsDrag() ) {
				return;
			}
			
			// Check Event area
			for( int i=0;i<Input.touchCount;i++) {
				Touch		touch			= Input.GetTouch(i);
				Vector3		v3Pos			= new Vector3(touch.position.x, touch.position.y, 0f);
				v3Pos						= m_Camera.GetComponent<Camera>().ScreenToWorldPoint ( v3Pos );
				Vector2		v2Pos			= new Vector2(v3Pos.x, v3Pos.y);
				Collider2D boxCollider	= m_LeftLeverArea.GetComponent<Collider2D>();
				
				if( boxCollider.OverlapPoint ( v2Pos ) ) {
					if( touch.fingerId != m_RightLever.GetFingerID() ) {
						m_LeftLever.OnLeverDrag(touch.fingerId, true, v3Pos );
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Ons the left lever release.
		/// </summary>
		public void OnLeftLeverRelease() {
			Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
			// Release is signalled by finger id -1 and false, with a zero position.
			m_LeftLever.OnLeverDrag(-1, false, pos);
			
		}
		#endregion
		
		#region Right Lever EventHandler
		/// <summary>
		/// Ons the right lever drag.
		/// </summary>
		public void OnRightLeverDrag() {
			// Mirrors OnLeftLeverDrag, with the area and the finger check swapped.
			if( m_RightLever.IsDrag() ) {
				return;
			}
			
			// Zone Area Check
			for( int i=0;i<Input.touchCount;i++) {
				Touch		touch			= Input.GetTouch(i);
				Vector3		v3Pos			= new Vector3(touch.position.x, touch.position.y, 0f);
				v3Pos						= m_Camera.GetComponent<Camera>().ScreenToWorldPoint ( v3Pos );
				Vector2		v2Pos			= new Vector2(v3Pos.x, v3Pos.y);
				Collider2D boxCollider	= m_RightLeverArea.GetComponent<Collider2D>();
				
				if( boxCollider.OverlapPoint ( v2Pos ) ) {
					if( touch.fingerId != m_LeftLever.GetFingerID() ) {
						m_RightLever.OnLeverDrag(touch.fingerId, true, v3Pos );
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Ons the right lever release.
		/// </summary>
		public void OnRightLeverRelease() {

			Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
			m_RightLever.OnLeverDrag(-1, false, pos);
		}
		#endregion
		
		/// <summary>
		/// 자이로 입력 정보 취득
		/// </summary>
		private void ProcGyro() {
			if( this.m_isEnabled == true ) {

				// The gyro is read only under Bluetooth pairing.
				if(PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingBluetooth) {


					Quaternion q		= Input.gyro.attitude;
					// Reorders and negates the attitude components and turns the result 180
					// degrees about y before taking Euler angles.
					q		= Quaternion.Euler(0, 180f, 0) * new Quaternion(-q.x, -q.z, -q.y, q.w );
					Vector3 v3Euler		= q.eulerAngles;
					
					// eulerAngles lie in 0..360. For x, values above 180 become negative (350
					// gives -10). For z the sign is also flipped, so 350 gives 10 and 20 gives
					// -20. Both are then clamped to -40..40.
					v3Euler.x			= (v3Euler.x > 180)	? v3Euler.x - 360	: v3Euler.x;
					v3Euler.z			= (v3Euler.z > 180) ? 360 - v3Euler.z	: -v3Euler.z;
					
					// Proc View Port 0.5 pi Gyro data 
					this.gyroRoll	= (v3Euler.z > 40.0f) ? 40.0f : ( ( v3Euler.z < -40.0f ) ? -40.0f : v3Euler.z );
					this.gyroPitch	= (v3Euler.x > 40.0f) ? 40.0f : ( ( v3Euler.x < -40.0f ) ? -40.0f : v3Euler.x );
				}
			}
		}
		
		/// <summary>
		/// 자이로 인디케이터 처리
		/// </summary>
		private void ProcGyroIndicator() {
			if( this.m_isEnabled == true ) {
				
				// Degrees to local offset: a roll of 10 gives 198.75 and a pitch of 10 gives
				// 88.875. At the 40 degree limit, roll gives 795, clamped to 530, and pitch gives
				// 355.5, clamped to 237.
				float indicatorRollPos	= 19.875004f * gyroRoll;
				float indicatorPitchPos	= 8.887502f * gyroPitch;
				
				vIndicatorRoll.x	= ( indicatorRollPos > indicatorRollX ) ? indicatorRollX : ( ( indicatorRollPos < -indicatorRollX ) ? -indicatorRollX : indicatorRollPos );
				vIndicatorPitchUp.y		= ( indicatorPitchPos > indicatorPitchY ) ? indicatorPitchY : ( ( indicatorPitchPos < -indicatorPitchY ) ? -indicatorPitchY : indicatorPitchPos );
				// The down marker always moves opposite the up marker.
				vIndicatorPitchDown.y	= -vIndicatorPitchUp.y;
				
				m_trIndicatorRoll.localPosition = vIndicatorRoll;
				m_trIndicatorPitchUp.localPosition = vIndicatorPitchUp;
				m_trIndicatorPitchDown.localPosition = vIndicatorPitchDown;
			}
		}

		/// <summary>
		/// Lever 조작 게이지 처리
		/// </summary>
		private void ProcLeverGauge() {
			if( this.isActivedGauge == true ) {
				int currentLeftGauge;
				int currentRightGauge;
				
				// LeverY from -100 to 100 maps to 0..28 lit segments: -100 gives 0, 0 gives 14 and
				// 100 gives 28.
				currentLeftGauge	= (int)((100 + m_LeftLever.LeverY) / 7.1428f);
				
				// The right gauge shows the larger of the right lever's absolute x and y, each
				// mapped 0..100 to 0..28. For example, x = -50 and y = 20 give 14 and 5, so 14
				// segments are lit.
				int rightLeverX		= (int)(System.Math.Abs(m_RightLever.LeverX) / 3.5714f);

				int rightLeverY		= (int)(System.Math.Abs(m_RightLever.LeverY) / 3.5714f);

				currentRightGauge   = (rightLeverX > rightLeverY) ? rightLeverX : rightLeverY;

				for(int i=0; i<leftLeverGauge.Length;i++ ) {
					// Segments with an index below the count are on and the rest off, so the gauge
					// fills from index 0.
					if ( i < currentLeftGauge )
						leftLeverGauge[i].enabled= true;
					else
						leftLeverGauge[i].enabled= false;

					if ( i < currentRightGauge )
						rightLeverGauge[i].enabled= true;
					else
						rightLeverGauge[i].enabled= false;
				}
			}
		}

        /// <summary>
        /// Receives the serial controller data, converts the stick values to
        /// throttle, yaw, pitch and roll, and triggers takeoff or landing.
        /// A single-element message means the controller was disconnected.
        /// </summary>
        public void ReceiveSerialDataAction(string[] message)
        {
            if (message.Length == 1)
            {
                this.isEnabledDroneFighter = false;

                if(disconnectedDroneFighterAction != null)
                    disconnectedDroneFighterAction();
                return;
            }


			// Any other message needs at least seven elements: index 1 is an event code, 3 roll, 4
			// yaw, 5 throttle and 6 pitch; non-numeric text makes Convert.ToInt32 throw.
			int throttle = Convert.ToInt32 (message[5]);
			int yaw = Convert.ToInt32 (message[4]);
			int pitch = Convert.ToInt32 (message[6]);
			int roll = Convert.ToInt32 (message[3]);

			// A negative raw value r gives (128 + r) * 1.11111, so -128 gives 0 and -38 gives 99.
			// A non-negative r gives (128 - r) * -1.11111, so 127 gives -1 and 38 gives -99. Yaw
			// follows the same rule; pitch and roll use the opposite signs.
			throttle = (throttle < 0) ? (int)((128 + throttle) * 1.11111f) : (int)((128 - throttle) * -1.11111f);

			yaw = (yaw < 0) ? (int)((128 + yaw) * 1.11111f) : (int)((128 - yaw) * -1.11111f);
			pitch = (pitch < 0) ? (int)((128 + pitch) * -1.11111f) : (int)((128 - pitch) * 1.11111f);
			roll = (roll < 0) ? (int)((128 + roll) * -1.11111f) : (int)((128 - roll) * 1.11111f);

            // Clamped to -100..100 before the sbyte cast; e.g. a raw throttle of 0 gives -142 and
            // is stored as -100.
            this.dronefighterControl.throttle = (sbyte)(throttle > 100 ? 100 : (throttle < -100 ? -100 : throttle));
			this.dronefighterControl.yaw = (sbyte)(yaw > 100 ? 100 : (yaw < -100 ? -100 : yaw));
            this.dronefighterControl.pitch = (sbyte)(pitch > 100 ? 100 : (pitch < -100 ? -100 : pitch));
            this.dronefighterControl.roll = (sbyte)(roll > 100 ? 100 : (roll < -100 ? -100 : roll));

            int dronefighterEvent = Convert.ToInt32(message[1]);

            // While control is off, any throttle above 30 raises takeoffAction, on every such
            // message until m_isEnabled becomes true.
            if (this.m_isEnabled == false && this.dronefighterControl.throttle > 30)
            {
                if (this.takeoffAction != null)
                {
                    this.takeoffAction();
                }
            }


            // Landing needs all three at once: control on, event code 2 and throttle below -30.
            if (this.m_isEnabled == true && dronefighterEvent == 2 && this.dronefighterControl.throttle < -30)
            {
                if (this.landingAction != null)
                {
                    this.landingAction();
                }
            }

            // The connection is reported once, on the first data message after start or after a
            // disconnect.
            if (this.isEnabledDroneFighter == false)
            {
                this.isEnabledDroneFighter = true;

                if (this.connectedDroneFighterAction != null)
                    this.connectedDroneFighterAction();

            }

        }

		public void VibrateAlram(int nLever)
		{
			// Lever 1 is the right lever; any other number vibrates the left one.
			if( nLever == 1)
			{
				m_RightLever.SetVibrate(true);
			}
			else
			{
				m_LeftLever.SetVibrate(true);
			}
		}

        public void SetButtonInputName(string lButton, string rButton)
        {
            this.lOneButtonKey = lButton;
            this.rOneButtonKey = rButton;
        }

        /// <summary>
        /// Update reads these names on every send while the game pad is enabled, so set them, and
        /// the multipliers, before EnableGamePad.
        /// </summary>
        public void SetLeverInputName(string leftLeverX, string leftLeverY, string rightLeverX, string rightLeverY)
        {
            this.leftLeverHorizontalKey = leftLeverX;
            this.leftLeverVerticalKey = leftLeverY;
            this.rightLeverHorizontalKey = rightLeverX;
            this.rightLeverVerticalKey = rightLeverY;
        }

        public void SetLeverInputValue(int leftLeverX, int leftLeverY, int rightLeverX, int rightLeverY)
        {
            this.leftLeverHorizontalValue = leftLeverX;
            this.leftLeverVerticalValue = leftLeverY;
            this.rightLeverHorizontalValue = rightLeverX;
            this.rightLeverVerticalValue = rightLeverY;
        }

        public void DisableGamePad()
        {
            this.isEnabledGamePad = false;
        }

        public void EnableGamePad()
        {
            // The game pad takes effect only while no serial controller is connected.
            this.isEnabledGamePad = true;
        }
    }
}
