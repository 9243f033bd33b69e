/*
 * Flies a drone from two on-screen joysticks and an optional drawn path, and builds a control
 * packet at most once per sendControlTime seconds while control is enabled. Update reads the lever
 * axes according to the stored flight control mode and scales them by per-axis speed settings. If
 * a path is playing, it replaces pitch and roll with the step between consecutive path points,
 * clamps both and sends the packet through PairingManager. AddPatternData fills the path,
 * PatternStart begins playback, and touching the right lever cancels it. The Enable and Disable
 * methods switch the visible buttons and the m_isEnabled flag that gates sending.
 */
using UnityEngine;
using System.Collections.Generic;

using LanneBex.Control;
using LanneBex.Manager;
using LanneBex.Global;

using Core.Lorvovan.Protocol;

namespace LanneBex.Control
{
	public class PatternFlightController: MonoBehaviour 
	{
        public Joystick leftLever;
        public Joystick rightLever;

        public GameObject leftLeverArea;
        public GameObject rightLeverArea;
		
		public GameObject buttonStart;
		public GameObject buttonStop;
		public GameObject buttonLanding;
		public GameObject buttonResetHeading;
		public GameObject buttonTurnOver;
		
		/// <summary>
		/// Assigned from outside. When one is null, its button handler does nothing.
		/// </summary>
		public System.Action landingAction;
		public System.Action stopAction;
		public System.Action takeoffAction;

		private UICamera m_Camera;
        private SceneLevel m_SceneLevel;
        private Core.Lorvovan.Protocol.Control m_Control;
        private List<byte[]> m_CommandDataArry;

        /// <summary>
        /// Minimum seconds between control packets. At the 60 fps set in Start, this is roughly
        /// every third frame.
        /// </summary>
        private const float sendControlTime = 0.05f;
        /// <summary>
        /// Path points in world units from AddPatternData. Only the first drawLineSize entries are
        /// valid.
        /// </summary>
        private float[] drawLineX = new float[1024];
        private float[] drawLineY = new float[1024];
        private Vector3[] disVec = new Vector3[512];

        /// <summary>
        /// Control mode last applied to the lever sprites. ChangeLever swaps sprites only when the
        /// setting differs from this value.
        /// </summary>
        private uint prevControlMode = 0;

        /// <summary>
        /// Index of the next path point to send. It returns to 0 when playback ends or is
        /// cancelled.
        /// </summary>
        private int drawCurrentIndex = 0;
        private int drawPrevIndex = 0;
        private int drawLineSize = 0;

        private int landingDragFingerId = 0;

        /// <summary>
        /// Time.time of the last send or of EnableControl, used to pace Update.
        /// </summary>
        private float checkSendControlTime = 0;

        private bool m_isEnabled = false;

        /// <summary>
        /// True while the stored path is being played back in place of lever pitch and roll.
        /// </summary>
        private bool isSendPattern = false;
        private bool isEnabledTurnOver = false;
        
		void Start () 
		{  
            // Requires a scene object named "Camera" carrying a UICamera component.
            m_Camera = GameObject.Find("Camera").GetComponent<UICamera>();
            m_Control = new Core.Lorvovan.Protocol.Control();
            // The loaded level index is cast directly to the SceneLevel enum.
            m_SceneLevel = (LanneBex.Manager.SceneLevel)Application.loadedLevel;

            m_CommandDataArry = new List<byte[]>();
            
            // Resetting to 0 before ChangeLever makes the sprites update for any stored mode other
            // than 0.
            prevControlMode = 0;
            ChangeLever();
			
			buttonResetHeading.SetActive(false);
			buttonTurnOver.SetActive(false);
			
			Application.targetFrameRate = 60;
        }
		
		void Update () 
		{
			if(m_isEnabled == true)
			{
				if((Time.time - checkSendControlTime) >= sendControlTime)
				{
					// Mode1 puts throttle on the right stick Y and pitch on the left stick Y;
					// other modes swap those two. Yaw stays on the left X and roll on the right X
					// in both cases.
					if(GlobalInstance.Instance.droneSetting.flightControlMode == (uint)Etc.NativeMainBridge.FlightControlMode.Mode1) //1 mode
					{
						// Each lever value is multiplied by its speed setting, and the cast
						// truncates the product toward zero.
						m_Control.throttle = (sbyte)(rightLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedThrottle);
						m_Control.yaw = (sbyte)(leftLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedYaw);
						m_Control.pitch = (sbyte)(leftLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedPitch);
						m_Control.roll = (sbyte)(rightLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedRoll);
					}
					else
					{
						m_Control.throttle = (sbyte)(leftLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedThrottle);
						m_Control.yaw = (sbyte)(leftLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedYaw);
						m_Control.pitch = (sbyte)(rightLever.LeverY * GlobalInstance.Instance.droneSetting.flightSpeedPitch);
						m_Control.roll = (sbyte)(rightLever.LeverX * GlobalInstance.Instance.droneSetting.flightSpeedRoll);
					}
					
	                // The path overrides only pitch and roll. Throttle and yaw still come from the
	                // levers during playback.
	                if(isSendPattern)
	                {
	                    if(drawCurrentIndex < drawLineSize)
	                    {
	                        // The first point has no predecessor, so the first packet of a path
	                        // carries zero pitch and roll.
	                        if(drawCurrentIndex == 0)
	                        {
	                            m_Control.pitch = 0;
	                            m_Control.roll  = 0;
	                        }
	                        else
	                        {
	                            // The value is the point-to-point delta times 3.5. For example, y
	                            // going from 100 to 110 gives pitch 35, and a 16-unit unsplit step
	                            // gives 56.
	                            m_Control.pitch = (sbyte)((drawLineY[drawCurrentIndex] - drawLineY[drawCurrentIndex - 1]) * 3.5f);
	                            m_Control.roll  = (sbyte)((drawLineX[drawCurrentIndex] - drawLineX[drawCurrentIndex - 1]) * 3.5f);
	                        }
	                        drawCurrentIndex++;
	                    }
	                    else
	                    {
	                        // The path is kept after it finishes, so PatternStart can replay it
	                        // until InitDrawData clears it.
	                        isSendPattern = false;
	                        drawCurrentIndex = 0;
	                    }
	                }
	
	                // Pitch and roll are limited to -100..100. Throttle and yaw are sent
	                // unclamped.
	                m_Control.pitch = (m_Control.pitch > 100) ? (sbyte)100 : ((m_Control.pitch < -100) ? (sbyte)(-100) : m_Control.pitch);
	                m_Control.roll = (m_Control.roll > 100) ? (sbyte)100 : ((m_Control.roll < -100) ? (sbyte)(-100) : m_Control.roll);
	
	                PairingManager.instance.SendData(m_Control.ToTransferDataBlock());
					// The timer is set after each send, so the interval counts from the last
					// packet.
					checkSendControlTime = Time.time;
				}
			}
		}
		
		public void AddCommandData(byte[] dataArray)
		{
			Debug.Log("1.AddCommandData");
			m_CommandDataArry.Add(dataArray);
		}
		
		
		/// <summary>
		/// Appends a touch point to the path and splits long jumps into equal steps. A jump is
		/// divided by 10 along its dominant axis, with one extra step when the remainder exceeds 6.
		/// For example, from (0,0) to (25,5) gives 2 steps of (12.5,2.5), and to (27,0) gives 3
		/// steps of 9.
		/// </summary>
		public void AddPatternData(Vector3 pos)
		{
            if(drawLineSize > 0)
            {
                float x_dis = Mathf.Abs(pos.x - drawLineX[drawLineSize - 1]);
                float y_dis = Mathf.Abs(pos.y - drawLineY[drawLineSize - 1]);

                // Drops points within 1 unit of the last stored point on both axes, which filters
                // out finger jitter.
                if(x_dis < 1.0f && y_dis < 1.0f)
                {
                    return;
                }

                int max_dis = 0;
                float dis_x = 0;
                float dis_y = 0;

                // The larger axis distance picks the divisor. A tie uses the y branch.
                if(x_dis > y_dis)
                {
                    if(x_dis > 10)
                    {
                        max_dis = (int)x_dis / 10;
                        if((x_dis % 10) > 6)
                        {
                            max_dis++;
                        }
                        dis_x = (pos.x - drawLineX[drawLineSize - 1]) / max_dis;
                        dis_y = (pos.y - drawLineY[drawLineSize - 1]) / max_dis;

                        // Each step adds to the previous stored point, so the last step lands on
                        // pos, apart from float rounding.
                        for(int i=0; i<max_dis; i++)
                        {
                            drawLineX[drawLineSize] = drawLineX[drawLineSize - 1] + dis_x;
                            drawLineY[drawLineSize] = drawLineY[drawLineSize - 1] + dis_y;
                            drawLineSize++;
                        }
                    }
                    else
                    {
                        drawLineX[drawLineSize] = pos.x;
                        drawLineY[drawLineSize] = pos.y;
                        drawLineSize++;
                    }
                }
                else
                {
                    if(y_dis > 10)
                    {
                        max_dis = (int)y_dis / 10;
                        if((y_dis % 10) > 6)
                        {
                            max_dis++;
                        }
                        dis_x = (pos.x - drawLineX[drawLineSize - 1]) / max_dis;
                        dis_y = (pos.y - drawLineY[drawLineSize - 1]) / max_dis;

                        for(int i=0; i<max_dis; i++)
                        {
                            drawLineX[drawLineSize] = drawLineX[drawLineSize - 1] + dis_x;
                            drawLineY[drawLineSize] = drawLineY[drawLineSize - 1] + dis_y;
                            drawLineSize++;
                        }
                    }
                    else
                    {
                        drawLineX[drawLineSize] = pos.x;
                        drawLineY[drawLineSize] = pos.y;
                        drawLineSize++;
                    }
                }
                
            }
            else
            {
                // The first point has nothing to interpolate from and is stored as given.
                drawLineX[drawLineSize] = pos.x;
                drawLineY[drawLineSize] = pos.y;
                drawLineSize++;
            }
		}
		
		/// <summary>
		/// Disables both levers, hides the start, landing and stop buttons, and stops sending. It
		/// also narrows UICamera event delivery to the Default layer.
		/// </summary>
		public void AllDisable()
		{
            leftLever.Disable();
            rightLever.Disable();

            buttonStart.SetActive(false);
            buttonLanding.SetActive(false);
            buttonStop.SetActive(false);

			m_isEnabled = false;
            
			//Touch block
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		
		public void ButtonEmergency() 
		{
			if(stopAction != null)
			{
				stopAction();
			}
		}
		
		
		public void ButtonLanding()
		{
			if(landingAction != null)
			{
				landingAction();
			}
		}
		
		/// <summary>
		/// Sends one block that combines a violet double-flicker LED event with a ResetHeading
		/// command.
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
			if(takeoffAction != null)
			{
				takeoffAction();
			}
		}
		
		/// <summary>
		/// Sends one block that combines a red hold LED event with a FlightEvent command using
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
		/// Sets the named layer on the transform and, recursively, on every descendant.
		/// </summary>
		private void ChangeLayersRecursively(Transform trans, string name)
     	{
        	trans.gameObject.layer = LayerMask.NameToLayer( name );
        	foreach(Transform child in trans)
            ChangeLayersRecursively(child, name);
    	} 
		
		public void ChangeLayerStopButton(string layerName)
		{
			// Only the stop button's own layer is tested, not its children's.
			if(buttonStop.layer != LayerMask.NameToLayer("Flight"))
			{
				ChangeLayersRecursively(buttonStop.transform, layerName);
			}
		}
		
		public void ChangeLever()
		{
			if(prevControlMode != GlobalInstance.Instance.droneSetting.flightControlMode)
			{
				if(GlobalInstance.Instance.droneSetting.flightControlMode == (uint)Etc.NativeMainBridge.FlightControlMode.Mode1)
				{
					leftLever.SetSpriteName("Flight_leverone_left_bg");
					rightLever.SetSpriteName("Flight_leverone_right_bg");
				}
				else
				{
					leftLever.SetSpriteName("Flight_levertwo_left_bg");
					rightLever.SetSpriteName("Flight_levertwo_right_bg");
				}
			}
			
			prevControlMode = GlobalInstance.Instance.droneSetting.flightControlMode;
		}
		
		
		private Quaternion ConvertRotation(Quaternion q)
	    {
	        return new Quaternion(q.x, q.y, -q.z, -q.w);    
	    }
		
		/// <summary>
		/// Stops sending and shows the start button. The stop button's visibility is left as it
		/// was.
		/// </summary>
		public void DisableControl()
		{
            leftLever.Disable();
            rightLever.Disable();

			buttonStart.SetActive(true);
			buttonLanding.SetActive(false);
			buttonResetHeading.SetActive(false);
			
			m_isEnabled = false;
			
		}
		
		/// <summary>
		/// Does nothing unless the turn-over state is active. Otherwise it hides the turn-over
		/// button and restores the start button.
		/// </summary>
		public void DisableTurnOver()
		{
			if(isEnabledTurnOver == false)
			{
				return;
			}
		
			isEnabledTurnOver = false;
			buttonTurnOver.SetActive(false);
			buttonStart.SetActive(true);
		}
		   
		/// <summary>
		/// Shows the in-flight buttons and starts sending. The reset-heading button appears only
		/// when flightMode is not 1.
		/// </summary>
		public void EnableControl()
		{
			buttonStart.SetActive(false);
			buttonLanding.SetActive(true);
			buttonStop.SetActive(true);
			buttonTurnOver.SetActive(false);
			
			if(GlobalInstance.Instance.droneSetting.flightMode != 1)
			{
				buttonResetHeading.SetActive(true);    
			}
			
			m_isEnabled = true;
			isEnabledTurnOver = false;
			
			// Restarting the timer here delays the first packet by sendControlTime after enabling.
			checkSendControlTime = Time.time;
		}
		
		/// <summary>
		/// Does nothing if already active. DisableControl runs first to stop sending, then the
		/// start button it shows is hidden again so only the turn-over button remains.
		/// </summary>
		public void EnableTurnOver()
		{
			if(isEnabledTurnOver == true)
			{
				return;
			}
		
			DisableControl();
			
			isEnabledTurnOver = true;
			buttonTurnOver.SetActive(true);
			buttonStart.SetActive(false);
			buttonLanding.SetActive(false);
			buttonResetHeading.SetActive(false);
		}
		
		public void EndFlightReadyAni()
		{
			// Sets the same event mask that AllDisable uses.
			m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		
		/// <summary>
		/// The first byte names the DataType. For an Ack, the remaining bytes are copied out and
		/// parsed; any other type yields null. An empty array throws at data[0].
		/// </summary>
		private Ack GetAckData(byte[] data)
		{
			DataType dataType = (DataType)data[0];
			Debug.Log("1.GetAckData : " + dataType);
			
			if(dataType == DataType.Ack)
			{
				byte[] buffer = new byte[data.Length - 1];
				System.Array.Copy(data, 1, buffer, 0, data.Length - 1);
				
				return Ack.parse(buffer);
			}
			
			return null;
		}
		
		private byte[] GetCommandData(byte[] data)
		{
			DataType dataType = (DataType)data[0];
			Debug.Log("1.GetCommandData : " + dataType);
            return null;
		}
		
		/// <summary>
		/// Maps the screen orientation to a rotation about z. Orientations that are not listed fall
		/// back to identity.
		/// </summary>
		private Quaternion GetRotFix()
		{
			if(Screen.orientation == ScreenOrientation.Portrait)
			{
				return Quaternion.identity;
			}
			
			else if(Screen.orientation == ScreenOrientation.LandscapeLeft) 
			{
				return Quaternion.Euler(0, 0, -90);
			}
			else if(Screen.orientation == ScreenOrientation.LandscapeRight) 
			{
				return Quaternion.Euler(0, 0, 90);
			}
			else if(Screen.orientation == ScreenOrientation.PortraitUpsideDown) 
			{
				return Quaternion.Euler(0, 0, 180);
			}
			
			return Quaternion.identity;
		}
		
		/// <summary>
		/// Clears the stored path. Call it before drawing a new one, since AddPatternData appends
		/// after drawLineSize.
		/// </summary>
		public void InitDrawData()
        {
            drawCurrentIndex = 0;
            drawPrevIndex = 0;
            drawLineSize = 0;
        }
		
		public bool IsEnabled()
		{
			return m_isEnabled;
		}
		
		public bool IsEnabledTurnOver()
		{
			return isEnabledTurnOver;
		}
		
		/// <summary>
		/// Does nothing while the lever is already dragging. Otherwise it hands the first touch
		/// whose world position falls inside the area collider to the lever, along with that
		/// touch's finger id.
		/// </summary>
		public void OnLeftLeverDrag() 
		{
            if(leftLever.IsDrag() == true)
            {
                return;
            }

            for (int i = 0; i < Input.touchCount; ++i) 
            {
                Touch touch = Input.GetTouch(i);
    
                Vector3 p0 = new Vector3(touch.position.x, touch.position.y, 0);	
                p0 = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(p0);
    
                Vector2 clickPoint = new Vector2(p0.x, p0.y);
               
                if(leftLeverArea.GetComponent<Collider2D>().OverlapPoint(clickPoint))
                {
                    leftLever.OnLeverDrag(touch.fingerId, true, p0);
                    break;
                } 
            }
		}

        public void OnLeftLeverRelease() 
        {
            Vector3 v = new Vector3(0, 0, 0);
            // A finger id of -1 with false releases the lever.
            leftLever.OnLeverDrag(-1, false, v);
        }

		public void OnRightLeverDrag()
		{
            if(rightLever.IsDrag() == true)
            {
                return;
            }

            for (int i = 0; i < Input.touchCount; ++i) 
            {
                Touch touch = Input.GetTouch(i);
    
                Vector3 p0 = new Vector3(touch.position.x, touch.position.y, 0);	
                p0 = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(p0);
    
                Vector2 clickPoint = new Vector2(p0.x, p0.y);
               
                if(rightLeverArea.GetComponent<Collider2D>().OverlapPoint(clickPoint))
                {
                    rightLever.OnLeverDrag(touch.fingerId, true, p0);
                    // Grabbing the right lever stops path playback, so manual input takes over
                    // from the drawn path.
                    PatternFlightCancel();
                    break;
                } 
            }
		}

		public void OnRightLeverRelease()
        {
            Vector3 v = new Vector3(0, 0, 0);
            rightLever.OnLeverDrag(-1, false, v);
        }

        /// <summary>
        /// Stops playback and rewinds it, but keeps drawLineSize so the same path can be started
        /// again.
        /// </summary>
        public void PatternFlightCancel()
        {
            isSendPattern = false;
            drawPrevIndex = 0;
            drawCurrentIndex = 0;
        }
        
        /// <summary>
        /// Ignored while a path is playing or when no points have been added.
        /// </summary>
        public void PatternStart() 
        {
            if(isSendPattern == true)
            {
                return;
            }

            if(drawLineSize > 0)
            {
                isSendPattern = true;
            }
        }
		
		public void VibrateAlram(int nLever)
		{
		}
	}
	
}
