/*
 * Turns touch joysticks into drive packets for the paired device. PressDrive enables sending and
 * switches the buttons, gauges, photo UI layer and UI camera event mask into drive state, while
 * PressDriveStop and DisableControl undo this. While enabled, Update samples the levers at most
 * once every sendControlTime seconds, maps them to throttle and roll according to the saved
 * control mode, and sends the packet through PairingManager. Drag handlers assign touches to
 * levers by hit-testing each lever's area, and the gauge bars follow lever deflection every frame.
 */
using UnityEngine;
using System.Collections.Generic;

using Core.Lorvovan.Protocol;

namespace LanneBex.Control
{
	public class DriveController : MonoBehaviour
	{
		/// <summary>
		/// Optional callbacks, run by PressDrive, by PressDriveStop, and after the hide animation,
		/// respectively.
		/// </summary>
		public System.Action m_PressDriveAction = null;
		public System.Action m_PressDriveStopAction = null;
		public System.Action m_HideAction = null;

		/// <summary>
		/// Touch areas whose Collider2D decides which touches may grab each lever.
		/// </summary>
		public GameObject leftLeverArea = null;
		public GameObject rightLeverArea = null;
		
		public GameObject buttonStart = null;
		public GameObject buttonStop = null;

		public Joystick leftLever = null;
		public Joystick rightLever = null;

		/// <summary>
		/// DisableControl, PressDriveStop and ProcLeverGauge index both arrays using
		/// leftLeverGauge's length, so the right array needs at least as many entries.
		/// </summary>
		public UISprite[] leftLeverGauge = null;
		public UISprite[] rightLeverGauge = null;
		public GameObject leftGauge = null;
		public GameObject rightGauge = null;

		public GameObject photoUI = null;

		private const int nGaugeMax = 28;
		private const float driveStartDelayTime = 1f;

		private UICamera m_Camera = null;
		private LanneBex.Manager.SceneLevel m_SceneLevel = LanneBex.Manager.SceneLevel.None;

		private Core.Lorvovan.Protocol.Control m_Control = null;
		private List<byte[]> m_CommandDataArry = null;

		private int nCurrentLeftGauge = 0;
		private int nCurrentRightGauge = 0;
		private int itemThrottleSpeed = 0;
		private int itemRollSpeed = 0;
		private float checkSendControlTime = 0f;
		/// <summary>
		/// Minimum seconds between control packets; Start overwrites it with 0.01 for Wi-Fi pairing
		/// and 0.05 otherwise.
		/// </summary>
		private float sendControlTime = 0.05f;

		private bool m_isEnabled = false;
		private bool isActivedGauge = false;
		private bool isShoot = false;
	
		void Start()
		{
			this.m_Camera = GameObject.Find("Camera").GetComponent<UICamera>();
			this.m_Control = new Core.Lorvovan.Protocol.Control();

			this.m_SceneLevel = (LanneBex.Manager.SceneLevel)Application.loadedLevel;
			this.m_CommandDataArry = new List<byte[]>();

			Application.targetFrameRate = 60;

			this.leftLever.m_VibrateAlramAction = VibrateAlram;
			this.rightLever.m_VibrateAlramAction = VibrateAlram;

			if (LanneBex.Manager.PairingManager.instance.pairingMode == LanneBex.Manager.PairingManager.PairingMode.PairingWifi)
			{
				sendControlTime = 0.01f;
			}
			else
			{
				sendControlTime = 0.05f;
			}
		}

		void Update()
		{
			if (m_isEnabled == true)
			{
				// Time-based pacing: at 0.05 s a packet goes out at most every 50 ms, roughly
				// every third frame at 60 fps, while at 0.01 s the frame rate is the limit and one
				// goes out each frame.
				if (Time.time - checkSendControlTime >= sendControlTime)
				{
					// Pitch and yaw are always sent as zero; only throttle and roll carry lever
					// input.
					this.m_Control.pitch			= 0;
					this.m_Control.yaw				= 0;
					
					if (LanneBex.Global.GlobalInstance.Instance.droneSetting.driveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1)
					{
						// Each axis is the lever value times the matching speed setting, cast to
						// sbyte for the packet.
						this.m_Control.throttle	= (sbyte)(this.leftLever.LeverY * LanneBex.Global.GlobalInstance.Instance.droneSetting.driveSpeedPitch);		// Front/Back	- Left	Lever Y
						this.m_Control.roll 		= (sbyte)(this.rightLever.LeverX * LanneBex.Global.GlobalInstance.Instance.droneSetting.driveSpeedRoll);	// Right/Left	- Right Lever X
					}
					else if (LanneBex.Global.GlobalInstance.Instance.droneSetting.driveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode2)
					{
						this.m_Control.throttle	= (sbyte)(this.leftLever.LeverY * LanneBex.Global.GlobalInstance.Instance.droneSetting.driveSpeedPitch);		// Front/Back	- Left	Lever Y
						this.m_Control.roll 		= (sbyte)(this.leftLever.LeverX * LanneBex.Global.GlobalInstance.Instance.droneSetting.driveSpeedRoll);	// Right/Left	- Left	Lever X
					}
					else
					{
						this.m_Control.throttle	= (sbyte)(this.rightLever.LeverY * LanneBex.Global.GlobalInstance.Instance.droneSetting.driveSpeedPitch);		// Front/Back	- Right Lever Y
						this.m_Control.roll 		= (sbyte)(this.rightLever.LeverX * LanneBex.Global.GlobalInstance.Instance.droneSetting.driveSpeedRoll);	// Right/Left	- Right Lever X
					}

					// The send time is recorded only after sending, so the interval counts from
					// the last packet.
					LanneBex.Manager.PairingManager.instance.SendData(this.m_Control.ToTransferDataBlock());

					checkSendControlTime = Time.time;
				}
			}

			ProcLeverGauge();
		}

		public void AddCommandData(byte[] dataArray)
		{
			Debug.Log("1.AddCommandData");

			// Only appends; the list is created in Start, so this must not be called before Start
			// has run.
			this.m_CommandDataArry.Add(dataArray);
		}

		/// <summary>
		/// Depth-first: sets the layer on this transform and then recurses into every child, so the
		/// whole subtree changes.
		/// </summary>
		private void ChangeLayersRecursively(Transform trans, string name)
	    {
	        trans.gameObject.layer = LayerMask.NameToLayer(name);
		        
		    foreach (Transform child in trans)
		    {
		        ChangeLayersRecursively(child, name);
		    }
	    }

		public void ChangeLayerStopButton(string layerName)
		{
			ChangeLayersRecursively(buttonStop.transform, layerName);
		}

		/// <summary>
		/// Shows the levers, gauges and areas for the current control mode. Mode1 uses both levers,
		/// Mode2 only the left one, and any other mode only the right one; each visible lever gets
		/// its background sprite for that mode.
		/// </summary>
		public void ChangeLever()
		{
			if (LanneBex.Global.GlobalInstance.Instance.droneSetting.driveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1)
			{
				this.leftLever.gameObject.SetActive(true);
				leftGauge.SetActive(true);
				leftLeverArea.SetActive(true);

				this.rightLever.gameObject.SetActive(true);
				rightGauge.SetActive(true);
				rightLeverArea.SetActive(true);

				this.leftLever.gameObject.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "Drive_lever_UD";
				this.rightLever.gameObject.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "Drive_lever_LR";
			}
			else if (LanneBex.Global.GlobalInstance.Instance.droneSetting.driveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode2)
			{
				this.leftLever.gameObject.SetActive(true);
				leftGauge.SetActive(true);
				leftLeverArea.SetActive(true);
				this.leftLever.gameObject.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "Flight_levertwo_right_bg";

				this.rightLever.gameObject.SetActive(false);
				rightGauge.SetActive(false);
				rightLeverArea.SetActive(false);
			}
			else
			{
				this.leftLever.gameObject.SetActive(false);
				leftGauge.SetActive(false);
				leftLeverArea.SetActive(false);

				this.rightLever.gameObject.SetActive(true);
				rightGauge.SetActive(true);
				rightLeverArea.SetActive(true);
				this.rightLever.gameObject.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "Flight_levertwo_right_bg";
			}
		}

		/// <summary>
		/// In Mode1 both levers are live, so a touch already held by the right lever is rejected
		/// here to keep one finger from driving both; in other modes only the area test applies.
		/// </summary>
		private bool CheckDragLeftArea(int fingerId, Vector2 vec)
		{
			if (LanneBex.Global.GlobalInstance.Instance.droneSetting.driveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1)
			{
				if (leftLeverArea.GetComponent<Collider2D>().OverlapPoint(vec) && fingerId != rightLever.GetFingerID())
				{
					return true;
				}
			}
			else
			{
				if (leftLeverArea.GetComponent<Collider2D>().OverlapPoint(vec))
				{
					return true;
				}
			}

			return false;
		}

		private bool CheckDragRightArea(int fingerId, Vector2 vec)
		{
			if (LanneBex.Global.GlobalInstance.Instance.droneSetting.driveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1)
			{
				if (rightLeverArea.GetComponent<Collider2D>().OverlapPoint(vec) && fingerId != leftLever.GetFingerID())
				{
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
		/// Negates z and w; since q and -q describe the same rotation, the result equals (-x, -y,
		/// z, w).
		/// </summary>
		private Quaternion ConvertRotation(Quaternion q)
		{
			return new Quaternion(q.x, q.y, -q.z, -q.w); 
		}
		
		private void ResetOnShoot()
		{
			if (LanneBex.Global.GlobalBattle.instance.isDead == true)
			{
				return;
			}

			this.isShoot = false;
		}

		/// <summary>
		/// Returns to the non-driving state like PressDriveStop, but it disables both levers
		/// regardless of mode, runs no callback, and leaves the layers and camera mask as they are.
		/// </summary>
		public void DisableControl()
		{
			Debug.Log("1.DisableControl");

			this.leftLever.Disable();
			this.rightLever.Disable();

			this.buttonStart.SetActive(true);
			this.buttonStop.SetActive(false);

			this.m_isEnabled = false;
			this.isActivedGauge = false;

			for (int i = 0; i < leftLeverGauge.Length; ++i)
			{
				leftLeverGauge[i].enabled = false;
				rightLeverGauge[i].enabled = false;
			}
		}

		public void EndFlightReadyAni()
		{
			// Shifting 1 by the layer index builds a one-bit mask, so only colliders on the
			// Default layer receive UI events.
			this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}

		private void EndHideControlAni()
		{
			Debug.Log("1.EndHideControlAni");

			this.gameObject.SetActive(false);

			if (m_HideAction != null)
			{
				m_HideAction();
			}
		}

		/// <summary>
		/// Byte 0 is the type tag. For an Ack, the remaining bytes are copied into a new array, so
		/// 5 bytes in gives 4 bytes to Ack.parse; any other tag returns null. An empty array throws
		/// at data[0].
		/// </summary>
		private Ack GetAckData(byte[] data)
		{
			DataType eDataType = (DataType)data[0];

			Debug.Log("1.GetAckData : " + eDataType);

			if (eDataType != DataType.Ack)
			{
				return null;
			}

			byte[] ackDataArray = new byte[data.Length - 1];
			System.Array.Copy(data, 1, ackDataArray, 0, data.Length - 1);

			return Ack.parse(ackDataArray);
		}

		private byte[] GetCommandData(byte[] data)
		{
			DataType eDataType = (DataType)data[0];
			Debug.Log("1.GetCommandData : " + eDataType);

			return null;
		}

		/// <summary>
		/// Z-axis correction per screen orientation: -90° for Landscape and LandscapeLeft, +90° for
		/// LandscapeRight, 180° for upside-down, and none for portrait or any other value.
		/// </summary>
		private Quaternion GetRotFix()
		{
			if (Screen.orientation == ScreenOrientation.Portrait)
			{
				return Quaternion.identity;
			}
			else if (Screen.orientation == ScreenOrientation.Landscape ||
				Screen.orientation == ScreenOrientation.LandscapeLeft)
			{
				return Quaternion.Euler(0, 0, -90);
			}
			else if (Screen.orientation == ScreenOrientation.LandscapeRight)
			{
				return Quaternion.Euler(0, 0, 90);
			}
			else if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
			{
				return Quaternion.Euler(0, 0, 180);
			}

			return Quaternion.identity;
		}

		public void HideControl()
		{
			this.leftLever.GetComponent<Animation>().Play("Single_leftlever_hide");
			this.rightLever.GetComponent<Animation>().Play("Single_rightlever_hide");

			this.leftGauge.GetComponent<Animation>().Play("Single_leftgauge_hide");
			this.rightGauge.GetComponent<Animation>().Play("Single_rightgauge_hide");

			// Deactivating the object and calling m_HideAction happen one second later, giving the
			// hide animations time to play.
			Invoke("EndHideControlAni", 1.0f);
		}

		public void InitLeverGaugeValue()
		{
			this.nCurrentLeftGauge = 0;
			this.nCurrentRightGauge = 0;
		}

		public bool IsEnabled()
		{
			return m_isEnabled;
		}

		/// <summary>
		/// Ignored while the lever already holds a finger. Otherwise the first touch whose
		/// UI-camera world position falls inside the left area grabs the lever, and later touches
		/// in the same frame are not checked.
		/// </summary>
		public void OnLeftLeverDrag()
		{
			if (leftLever.IsDrag() == true)
			{
				return;
			}

			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				Vector3 vWorldPos = new Vector3(touch.position.x, touch.position.y, 0f);
				vWorldPos = this.m_Camera.GetComponent<Camera>().ScreenToWorldPoint(vWorldPos);
				Vector2 vec = new Vector2(vWorldPos.x, vWorldPos.y);

				if (CheckDragLeftArea(touch.fingerId, vec) == true)
				{
					leftLever.OnLeverDrag(touch.fingerId, true, vWorldPos);
					break;
				}
			}
		}

		public void OnLeftLeverRelease()
		{
			Vector3 vWorldPos = new Vector3(0f, 0f, 0f);
			leftLever.OnLeverDrag(-1, false, vWorldPos);
		}

		public void OnRightLeverDrag()
		{
			if (rightLever.IsDrag() == true)
			{
				return;
			}

			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				Vector3 vWorldPos = new Vector3(touch.position.x, touch.position.y, 0f);
				vWorldPos = this.m_Camera.GetComponent<Camera>().ScreenToWorldPoint(vWorldPos);
				Vector2 vec = new Vector2(vWorldPos.x, vWorldPos.y);

				if (CheckDragRightArea(touch.fingerId, vec) == true)
				{
					rightLever.OnLeverDrag(touch.fingerId, true, vWorldPos);
					break;
				}
			}
		}

		public void OnRightLeverRelease()
		{
			Vector3 vWorldPos = new Vector3(0f, 0f, 0f);
			rightLever.OnLeverDrag(-1, false, vWorldPos);
		}

		public void PressDrive()
		{
			if (LanneBex.Manager.PairingManager.instance.pairingMode == LanneBex.Manager.PairingManager.PairingMode.None)
			{
				return;
			}

			if (m_PressDriveAction != null)
			{
				m_PressDriveAction();
			}

			this.buttonStart.SetActive(false);
			this.buttonStop.SetActive(true);

			m_isEnabled = true;
			isActivedGauge = true;

			nCurrentLeftGauge = 0;
			nCurrentRightGauge = 0;

			// Pushing the last-send time into the future holds back the first control packet for
			// driveStartDelayTime (1 s) after drive starts, since Update only sends once Time.time -
			// checkSendControlTime reaches sendControlTime.
			checkSendControlTime = Time.time + driveStartDelayTime;

			// Layer 20 is set on photoUI and its direct children only, not on deeper descendants;
			// PressDriveStop puts them back on layer 0.
			photoUI.layer = 20;

			foreach (Transform trans in photoUI.transform)
            {
                if (trans != null)
                {
                    trans.gameObject.layer = 20;
                }
            }

			// Only the Flight layer receives UI events while driving; PressDriveStop and
			// EndFlightReadyAni return the mask to Default.
			this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
		}

		public void PressDriveStop()
		{
			if (m_PressDriveStopAction != null)
			{
				m_PressDriveStopAction();
			}

			this.buttonStart.SetActive(true);
			this.buttonStop.SetActive(false);

			// Disables only the levers that ChangeLever shows for this mode.
			if (LanneBex.Global.GlobalInstance.Instance.droneSetting.driveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1)
			{
				this.leftLever.Disable();
				this.rightLever.Disable();
			}
			else if (LanneBex.Global.GlobalInstance.Instance.droneSetting.driveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode2)
			{
				this.leftLever.Disable();
			}
			else
			{
				this.rightLever.Disable();
			}

			m_isEnabled = false;
			isActivedGauge = false;

			for (int i = 0; i < leftLeverGauge.Length; ++i)
			{
				leftLeverGauge[i].enabled = false;
				rightLeverGauge[i].enabled = false;
			}

			photoUI.layer = 0;

			foreach (Transform trans in photoUI.transform)
            {
                if (trans != null)
                {
                    trans.gameObject.layer = 0;
                }
            }

			this.m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}

		private void ProcLeverGauge()
		{
			if (isActivedGauge == true)
			{
				// Lights one bar per 3.5714 units of deflection, truncated: a value of 50 lights
				// 14 bars and 100 lights 28. Only the absolute value counts, so both directions
				// fill the same bars.
				int nLeftGauge = (int)((System.Math.Abs(leftLever.LeverY) / 3.5714f));
				int nRightGauge = (int)((System.Math.Abs(rightLever.LeverX) / 3.5714f));

				for (int i = 0; i < leftLeverGauge.Length; ++i)
				{
					if (i < nLeftGauge)
					{
						leftLeverGauge[i].enabled = true;
					}
					else
					{
						leftLeverGauge[i].enabled = false;
					}

					if (i < nRightGauge)
					{
						rightLeverGauge[i].enabled = true;
					}
					else
					{
						rightLeverGauge[i].enabled = false;
					}
				}
			}
		}

		public void SetOnShoot(bool isEnable)
		{
			this.isShoot = isEnable;
		}

		/// <summary>
		/// Lever number 1 vibrates the right lever, and any other value vibrates the left one.
		/// </summary>
		public void VibrateAlram(int nLever)
		{
			if (nLever == 1)
			{
				this.rightLever.SetVibrate(true);
			}
			else
			{
				this.leftLever.SetVibrate(true);
			}
		}
	}
}
