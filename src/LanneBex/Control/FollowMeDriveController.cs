/*
 * Drives a paired vehicle from on-screen joysticks and can overlay follow-me pitch commands on top
 * of them. PressDrive enables sending. Update then limits sends to one per sendControlTime and
 * reads throttle and roll from the levers that driveControlMode selects, scaled by the speed
 * settings. It sends a Control block through PairingManager. While follow-me is on, SetControlData
 * queues pitch values that Update sends one at a time whenever the throttle lever is at zero, and
 * holding the throttle pauses follow-me and drops the queue. PressDriveStop and DisableControl
 * turn sending off again, and Start must run first because it creates the lists and looks up the
 * UI objects.
 */
using UnityEngine;
using System.Collections.Generic;
using LanneBex.Manager;
using Core.Lorvovan.Protocol;
using LanneBex.Global;
using System;

namespace LanneBex.Control
{
	public class FollowMeDriveController : MonoBehaviour
	{
		private const int nGaugeMax = 28;

		private const float shootDelayTime = 1f;

		public Action m_PressDriveAction;
		
		public Action m_PressDriveStopAction;
			
		public Action m_HideAction;

		public Action startFollowMeAction;
		
		public Action stopFollowMeAction;
	
		public GameObject leftLeverArea;

		public GameObject rightLeverArea;

		public GameObject buttonStart;
			
		public GameObject buttonStop;

		public Joystick leftLever;
			
		public Joystick rightLever;
				
		UICamera m_Camera;
		
		GameObject buttonFollowOn;
		
		GameObject buttonFollowOff;
		
		SceneLevel m_SceneLevel;
		
		/// <summary>
		/// Minimum number of seconds between two sends. Start replaces this value depending on the
		/// pairing mode.
		/// </summary>
		float sendControlTime = 0.05f;
		
		Core.Lorvovan.Protocol.Control m_Control;

		DeviceOrientation deviceOrientation;
		
		List<byte[]> m_CommandDataArry;
		
		// speed
		private int itemThrottleSpeed;
		private int itemRollSpeed;
		
		// control data
		private float checkSendControlTime;
		
		/// <summary>
		/// FIFO queue of follow-me pitch values. SetControlData fills it and Update takes one entry
		/// per send while the throttle lever is at zero.
		/// </summary>
		List<sbyte> speedPitchData;
		List<sbyte> speedRollData;
		/// <summary>
		/// Inside this class these two lists are only cleared, in ClearControlData.
		/// </summary>
		List<float> prevPitchList;
		List<float> prevRollList;
		/// <summary>
		/// 1 means ahead and -1 means back, as set by SetControlData. 0 means no direction, after a
		/// stop or a clear. GetDirection returns it.
		/// </summary>
		int pitchDir = 0;
	
		/// <summary>
		/// Magnitudes set from outside. SetControlData uses speedFront and speedBack once the pitch
		/// queue already holds 10 or more entries.
		/// </summary>
		float speedFront;
		float speedBack;
		float speedLeft;
		float speedRight;
		
		bool isFollowMe = false;
		/// <summary>
		/// True while the user holds a non-zero throttle during follow-me, and false again once the
		/// throttle returns to zero.
		/// </summary>
		bool isPauseFollowMe = false;
		private bool m_isEnabled = false;

		void Start()
		{
			// GameObject.Find returns null when no object has that name, so a missing "Camera",
			// "Follow On" or "Follow Off" object makes Start throw a NullReferenceException.
			m_Camera = GameObject.Find("Camera").GetComponent<UICamera>();
			m_Control = new Core.Lorvovan.Protocol.Control();
			m_SceneLevel = (SceneLevel)Application.loadedLevel;
			m_CommandDataArry = new List<byte[]>();
			
			buttonFollowOn = GameObject.Find("Follow On").gameObject;
			buttonFollowOff = GameObject.Find("Follow Off").gameObject;
			
			buttonFollowOff.SetActive(false);
			buttonFollowOn.SetActive(false);
			
			speedPitchData = new List<sbyte>();
			speedRollData = new List<sbyte>();
			prevPitchList = new List<float>();
			prevRollList = new List<float>();
			
			// WiFi pairing sends every 0.01 s, which is 100 sends per second. Any other mode sends
			// every 0.05 s, which is 20 per second.
			if(PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingWifi)
			{
				sendControlTime = 1f/100f;
			}
			else 
			{
				sendControlTime = 1f/20f;
			}
		}
		
		void Update()
		{
            if (!m_isEnabled)
            {
                return;
            }
        
            // Example at 20 Hz: a frame 0.03 s after the last send returns here, and the first
            // frame at 0.05 s or later sends.
            if (Time.time - checkSendControlTime < sendControlTime)
            {
                return;
            }
        
            // Pitch and yaw are zeroed on every send, so the levers only ever drive throttle and
            // roll.
            m_Control.pitch = 0;
            m_Control.yaw = 0;
        
            // Mode1 splits the axes: left lever Y gives throttle and right lever X gives roll.
            // Mode2 takes both axes from the left lever, and any other mode takes both from the
            // right lever. The sbyte cast truncates toward zero, so LeverY 0.5 with
            // driveSpeedPitch 100 gives a throttle of 50.
            if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode1)
            {
                m_Control.throttle = (sbyte)((leftLever.LeverY) * GlobalInstance.Instance.droneSetting.driveSpeedPitch);
                m_Control.roll = (sbyte)((rightLever.LeverX) * GlobalInstance.Instance.droneSetting.driveSpeedRoll);
            }
            else if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode2)
            {
                m_Control.throttle = (sbyte)((leftLever.LeverY) * GlobalInstance.Instance.droneSetting.driveSpeedPitch);
                m_Control.roll = (sbyte)((leftLever.LeverX) * GlobalInstance.Instance.droneSetting.driveSpeedRoll);
            }
            else
            {
                m_Control.throttle = (sbyte)((rightLever.LeverY) * GlobalInstance.Instance.droneSetting.driveSpeedPitch);
                m_Control.roll = (sbyte)((rightLever.LeverX) * GlobalInstance.Instance.droneSetting.driveSpeedRoll);
            }
        
            // Queued follow-me pitch replaces the throttle only when the lever gives exactly zero.
            // SetControlData adds three equal entries per call, so one call covers three sends,
            // which is 0.15 s at 20 Hz.
            if (m_Control.throttle == 0)
            {
                if (isFollowMe == true)
                {
                    isPauseFollowMe = false;
                    if (speedPitchData.Count > 0)
                    {
                        m_Control.throttle = speedPitchData[0];
                        speedPitchData.RemoveAt(0);
                    }
                }
            }
            else
            {
                // A non-zero lever throttle overrides follow-me. The queue is dropped so that old
                // pitch values are not replayed when the lever is released.
                if (isFollowMe == true)
                {
                    isPauseFollowMe = true;
                    if (speedPitchData.Count > 0)
                    {
                        speedPitchData.Clear();
                    }
                }
            }
        
            // Queued roll replaces the lever roll whatever the throttle is.
            if (isFollowMe == true)
            {
                if (speedRollData.Count > 0)
                {
                    m_Control.roll = speedRollData[0];
                    speedRollData.RemoveAt(0);
                }
            }
        
            PairingManager.instance.SendData(m_Control.ToTransferDataBlock());
            // The timestamp is taken after the send, so the interval is counted from the last send
            // and not from the last frame.
            checkSendControlTime = Time.time;
		}
        #region 레이어 관련
        /// <summary>
		/// 컨트롤 버튼의 레이어 위치 변경
		/// </summary>
		void ChangeLayersRecursively(Transform trans, string name)
		{
			trans.gameObject.layer = LayerMask.NameToLayer(name);
			
			// Depth-first walk that gives the same layer to every descendant.
			foreach(Transform child in trans) 
			{
				ChangeLayersRecursively(child, name);
			}
		}
		
		public void ChangeLayerStopButton(string layerName)
		{
			// Moves the whole stop-button tree to a layer. PressDrive limits the camera's events
			// to the "Flight" layer, so a button outside that layer gets no input there.
			ChangeLayersRecursively(buttonStop.transform, layerName);
		}
		#endregion

        #region 조이스틱 관련
        /// <summary>
		/// 왼쪽 조이스틱 터치로 눌렀을때
		/// </summary>
		public void OnLeftLeverDrag()
		{
			// Otherwise the method picks the first touch whose world position falls inside
			// leftLeverArea's collider. In Mode1 both levers are live, so a finger that already
			// owns the right lever is skipped, which stops one finger from driving both levers.
			if(leftLever.IsDrag() == true)	// 드래그 중일때는 실행 안되게 한다
			{ 
				return;
			}
			
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				
				Vector3 touchPosition = new Vector3(touch.position.x, touch.position.y, 0f);
				
				// Converts the touch from screen to world space through the UI camera so it can be
				// tested against the 2D collider.
				touchPosition = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(touchPosition);
				
				Vector2 touchPos = new Vector2(touchPosition.x, touchPosition.y);
				
				if(GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode1) 
				{
					if(leftLeverArea.GetComponent<Collider2D>().OverlapPoint(touchPos) == true && touch.fingerId != rightLever.GetFingerID())
					{
						leftLever.OnLeverDrag(touch.fingerId, true, touchPosition);
						break;
					}
				}
				else if(leftLeverArea.GetComponent<Collider2D>().OverlapPoint(touchPos) == true)
				{
					leftLever.OnLeverDrag(touch.fingerId, true, touchPosition);
					break;
				}
			}
		}
		
		/// <summary>
		/// 왼쪽 조이스틱 터치에서 떼었을때
		/// </summary>
		public void OnLeftLeverRelease()
		{
			Vector3 tempTouchPos = new Vector3(0, 0, 0);
			
			// Finger id -1 with false releases the lever.
			leftLever.OnLeverDrag(-1, false, tempTouchPos);
		}
		
		/// <summary>
		/// 오른쪽 조이스틱 터치로 눌렀을때
		/// </summary>
		public void OnRightLeverDrag()
		{
			// Mirrors OnLeftLeverDrag. In Mode1 it skips the finger that owns the left lever.
			if(rightLever.IsDrag() == true)	// 드래그 중일때는 실행 안되게 한다
			{ 
				return;
			}
			
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				
				Vector3 touchPosition = new Vector3(touch.position.x, touch.position.y, 0f);
				
				touchPosition = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(touchPosition);
				
				Vector2 touchPos = new Vector2(touchPosition.x, touchPosition.y);
                
                if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode1) 
				{
					if(rightLeverArea.GetComponent<Collider2D>().OverlapPoint(touchPos) == true && touch.fingerId != leftLever.GetFingerID())
					{
						rightLever.OnLeverDrag(touch.fingerId, true, touchPosition);
						break;        
					}
				}
				else if(rightLeverArea.GetComponent<Collider2D>().OverlapPoint(touchPos) == true)
				{
					rightLever.OnLeverDrag(touch.fingerId, true, touchPosition);
					break;
				}
			
			}		
		}
		
		/// <summary>
		/// 오른쪽 조이스틱 터치에서 떼었을때
		/// </summary>
		public void OnRightLeverRelease()
		{
			Vector3 tempTouchPos = new Vector3(0, 0, 0);
			
			rightLever.OnLeverDrag(-1, false, tempTouchPos);
		}
        #endregion

        #region 버튼 액션
        public void ChangeLever()
		{
			// Shows the levers that Update reads for the current mode. Mode1 shows both levers
			// with single-axis backgrounds, Mode2 shows only the left lever and any other mode
			// only the right. It has to be called again after driveControlMode changes.
			if(GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode1)
			{
				// toggle on and toggle off component, then set button change.
				leftLever.gameObject.SetActive(true);
				leftLeverArea.SetActive(true);
				rightLever.gameObject.SetActive(true);
				rightLeverArea.SetActive(true);

				leftLever.gameObject.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "Drive_lever_UD";
				rightLever.gameObject.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "Drive_lever_LR";
			}
			else if(GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode2)
			{
				leftLever.gameObject.SetActive(true);
				leftLeverArea.SetActive(true);
				leftLever.gameObject.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "Flight_levertwo_right_bg";
				rightLever.gameObject.SetActive(false);
				rightLeverArea.SetActive(false);
			}
			else
			{
				leftLever.gameObject.SetActive(false);
				leftLeverArea.SetActive(false);
				rightLever.gameObject.SetActive(true);
				rightLeverArea.SetActive(true);

				rightLever.gameObject.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "Flight_levertwo_right_bg";
			}
		}

		/// <summary>
		/// 조종 비활성화
		/// </summary>	
		public void DisableControl()
		{
			// StopFollowMe returns early while a lever is dragged, so follow-me can stay set even
			// after sending is turned off here.
			leftLever.Disable();
			rightLever.Disable();
			
			buttonStart.SetActive(true);
			buttonStop.SetActive(false);
			
			StopFollowMe();
			
			buttonFollowOff.SetActive(false);
			buttonFollowOn.SetActive(false);
			
			m_isEnabled = false;
		}

		/// <summary>
		/// 기본 조종 화면 나갈때 버튼 없어지는 효과
		/// </summary>
		public void HideControl()
		{
			leftLever.GetComponent<Animation>().Play("Single_leftlever_hide");
			rightLever.GetComponent<Animation>().Play("Single_rightlever_hide");
			// EndHideControlAni runs 0.3 s later, timed to the two hide animations, and then
			// deactivates this object.
			Invoke("EndHideControlAni", 0.3f);
		}
		
		/// <summary>
		/// 비행 화면 시작 버튼 눌렀을때 호출
		/// </summary>
		public void PressDrive()
		{
			// Without pairing, nothing changes and the callback is not invoked.
			if(PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
			{
				return;
			}
			
			if(m_PressDriveAction != null)
			{
				m_PressDriveAction();
			}
			
			buttonStart.SetActive(false);
			buttonStop.SetActive(true);
			
			buttonFollowOff.SetActive(true);
			
			m_isEnabled = true;
			// Setting the timestamp one second ahead makes Time.time minus checkSendControlTime
			// negative, so the first send comes about one second plus one interval after pressing.
			checkSendControlTime = Time.time + 1.0f;
			
			// From now on the UI camera delivers events only to objects on the "Flight" layer.
			m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
		}
		
		/// <summary>
		/// 비행 화면 정지 버튼 눌렀을때 호출
		/// </summary>
		public void PressDriveStop()
		{
			if(m_PressDriveStopAction != null)
			{
				m_PressDriveStopAction();
			}
			
			StopFollowMe();
			
			// Follow-me ends with the drive even while a lever is still held.
			if(isFollowMe == true)
			{
				isFollowMe = false;
				pitchDir = 0;
				speedPitchData.Clear();
				speedRollData.Clear();
				
				if(stopFollowMeAction != null)
				{
					stopFollowMeAction();
				}
			}
			
			buttonStart.SetActive(true);
			buttonStop.SetActive(false);
			
             buttonFollowOff.SetActive(false);
            buttonFollowOn.SetActive(false);

           
            // Disables only the levers that the current mode shows, matching ChangeLever.
            if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode1)
            {
                leftLever.Disable();
                rightLever.Disable();
            }
            else if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)Etc.NativeMainBridge.DriveControlMode.Mode2)
            {
                leftLever.Disable();
            }
            else
            {
                rightLever.Disable();
            }

			m_isEnabled = false;
			
			// Puts UI events back on the "Default" layer, undoing PressDrive.
			m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
        #endregion
		
		/// <summary>
		/// 팔로우 미 시작
		/// </summary>
		public void StartFollowMe()
		{
			// 움직이는 중에는 팔로우 미 터치 못하게 하기
			if(leftLever.IsDrag() == true || rightLever.IsDrag() == true)
			{ 
				return;
			}
			
			// The flag and the button swap change only on the first call, but the callback and the
			// clearing of the queues run on every call. Calling it again therefore restarts
			// follow-me with empty queues.
			if(isFollowMe == false)
			{
				isFollowMe = true;
				buttonFollowOff.SetActive(false);
				buttonFollowOn.SetActive(true);
			}
			
			if(startFollowMeAction != null)
			{
				startFollowMeAction();
			}
			
			if(speedPitchData.Count > 0)
			{
				speedPitchData.Clear();
			}
			if(speedRollData.Count > 0)
			{
				speedRollData.Clear();
			}
		}
		
		/// <summary>
		/// 팔로우 미 종료
		/// </summary>
		public void StopFollowMe()
		{
			// 움직이는 중에는 팔로우 미 터치 못하게 하기
			if(leftLever.IsDrag() == true || rightLever.IsDrag() == true)
			{ 
				return;
			}
			
			// The stop callback runs even when follow-me was not active, but not when a lever is
			// being dragged.
			if(isFollowMe == true)
			{
				isFollowMe = false;
				pitchDir = 0;
				
				if(speedPitchData.Count > 0)
				{
					speedPitchData.Clear();
				}
				if(speedRollData.Count > 0)
				{
					speedRollData.Clear();
				}
				
				buttonFollowOff.SetActive(true);
				buttonFollowOn.SetActive(false);
			}
			
			if(stopFollowMeAction != null)
			{
				stopFollowMeAction();
			}
		}
		
		/// <summary>
		/// 드론 비행 방향
		/// </summary>
		public int GetDirection()
		{
			// Returns 1, -1 or 0, as described for pitchDir.
			return pitchDir;
		}

		/// <summary>
		/// 팔로우 미 곡선 데이터 생성
		/// </summary>
		public void SetControlData(float rollVal, float pitchVal)
		{
			// A pitchVal between -1 and 1 is a dead zone and queues nothing.
			if(pitchVal > 1f || pitchVal < -1f)
			{
				int prevPitchDir = pitchDir;
				
				sbyte pitch = pitchVal > 0f ? (sbyte)speedFront : (sbyte)-speedBack;
				
				if(pitchVal > 0f) 
				{
					// While fewer than 10 entries are queued, fixed values are used: 30 forward or
					// -50 back. Example: with an empty queue and pitchVal 2, the call queues 30,
					// 30, 30 and sets pitchDir to 1. Once 10 or more entries are waiting,
					// speedFront or -speedBack is used.
					pitch = (speedPitchData.Count < 10) ? (sbyte)30 : (sbyte)speedFront;
					pitchDir = 1; // Ahead
				}
				else 
				{
					pitch = (speedPitchData.Count < 10) ? (sbyte)(-50) : (sbyte)-speedBack;
					pitchDir = -1; // Back
				}
				
				// On a change of direction the values queued for the old direction are dropped, so
				// the next send already uses the new direction.
				if(prevPitchDir != pitchDir && speedPitchData.Count > 0)
				{
					speedPitchData.Clear();
				}
			
		        // Three copies per call, so a single sample lasts three sends.
		        speedPitchData.Add(pitch);
		        speedPitchData.Add(pitch);
		        speedPitchData.Add(pitch);
			}
		}
		
		/// <summary>
		/// 디바이스 방향 설정
		/// </summary>
		public void SetDeviceOrientation(DeviceOrientation orient)
		{
			deviceOrientation = orient;
		}

		/// <summary>
		/// 가속도 데이터
		/// </summary>
		public void SetSpeedFront(float _pitch)
		{
			speedFront = _pitch;
		}
		
		public void SetSpeedBack(float _pitch)
		{
			speedBack = _pitch;
		}
		
		public void SetSpeedLeft(float _roll)
		{
			speedLeft = _roll;
		}
		
		public void SetSpeedRight(float _roll)
		{
			speedRight = _roll;
		}
		
		/// <summary>
		/// 팔로우 미 제어 데이터 초기화
		/// </summary>
		public void ClearControlData()
		{
			// Resets the direction and all four lists but leaves isFollowMe and isPauseFollowMe as
			// they are.
			pitchDir = 0;
			if(speedPitchData.Count > 0)
			{
				speedPitchData.Clear();
			}
			if(speedRollData.Count > 0)
			{
				speedRollData.Clear();
			}
			
			if(prevPitchList.Count > 0)
			{
				prevPitchList.Clear();
			}
			if(prevRollList.Count > 0)
			{
				prevRollList.Clear();
			}
		}		
		
		/// <summary>
		/// 팔로우미 중인지 여부
		/// </summary>
		public bool IsFollowMe()
		{
			return isFollowMe;
		}
		
		public bool IsPauseFollowMe()
		{
			return isPauseFollowMe;
		}
		
		/// <summary>
		/// 조종 가능 여부
		/// </summary>
		public bool IsEnabled()
		{
			return m_isEnabled;
		}
		
		/// <summary>
		/// 회전 방향 변환
		/// </summary>
		Quaternion ConvertRotation(Quaternion q) 
		{
			// Because q and -q give the same rotation, this equals (-x, -y, z, w): the rotation
			// about the x and y axes is reversed and the rotation about z is kept.
			return new Quaternion(q.x, q.y, -q.z, -q.w);
		}
		
		/// <summary>
		/// 자이로 회전 방향 보정 
		/// </summary>
		Quaternion GetRotFix()
		{
			// Returns a rotation about Z for the current screen orientation. Landscape and
			// LandscapeLeft give -90, LandscapeRight gives 90 and PortraitUpsideDown gives 180.
			// Portrait and any other value, such as AutoRotation, give identity.
			if(Screen.orientation == ScreenOrientation.Portrait)
			{
				return Quaternion.identity;
			}
			else if(Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.Landscape)
			{
				return Quaternion.Euler(0f, 0f, -90f);
			}
			else if(Screen.orientation == ScreenOrientation.LandscapeRight)
			{
				return Quaternion.Euler(0f, 0f, 90f);
			}
			else if(Screen.orientation == ScreenOrientation.PortraitUpsideDown)
			{
				return Quaternion.Euler(0f, 0f, 180f);
			}
			return Quaternion.identity;
		}
		
		/// <summary>
		/// 기본 조종 화면 사라지는 애니메이션 끝나면 호출
		/// </summary>
		void EndHideControlAni()
		{
			// Deactivating the object also stops Update, so nothing more is sent before the hide
			// callback runs.
			gameObject.SetActive(false);
			
			if(m_HideAction != null)
			{
				m_HideAction();
			}
		}
		
		Ack GetAckData(byte[] data)
	    {
	        // The first byte holds the DataType. For an Ack, the remaining bytes are copied
	        // without it and parsed, and any other type returns null. An empty array throws
	        // IndexOutOfRangeException, and a one-byte Ack passes an empty array to Ack.parse.
	        DataType type = (DataType)data[0];

	        if(type != DataType.Ack)
			{
				return null;
			}

			byte[] tmp = new byte[data.Length - 1]; // type Remove

			Array.Copy(data, 1, tmp, 0, data.Length - 1);

			return Ack.parse(tmp);
		}
		
		byte[] GetCommandData(byte[] data)
		{
			DataType type = (DataType)data[0];
			switch(type)
			{
			case DataType.Command:
				break;
			}
			return null;
		}
	}
}
