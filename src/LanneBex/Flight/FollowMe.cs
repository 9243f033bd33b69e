/*
 * Runs a follow-me screen that steers a paired flying or driving device from the phone camera's
 * motion. Start picks the flight or drive panel from the pairing mode and runs three coroutines:
 * camera setup, asset-bundle loading and a wait that polls the counter the first two raise.
 * StartScene, given to the fade screen as a callback, wires the menus and controllers and opens
 * Update's gate. Each frame, Update handles Back, orientation, optical-flow tracking and a
 * once-per-second usage timer. Incoming state packets arrive through ApplyStatus, which swaps
 * controllers and sets input layers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Lorvovan.Protocol;
using Light = Core.Lorvovan.Protocol.Light;

using OpenCV;

using LanneBex.Control;
using LanneBex.Common;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Etc;

using System;
using System.IO;

using Network;
using static Network.DorreniaPacket;

namespace LanneBex.Flight
{
	public class FollowMe : MonoBehaviour
	{
		/// <summary>
		/// Values are indices into clipSfx for PlaySfx, so clipSfx must hold at least as many clips
		/// as the indices played.
		/// </summary>
		private enum SingleSfx
		{
			Clip_Prepare,
			Clip_TurtleTurn,
			Clip_Max
		}

		public FollowMeFlightController flightControl;
		public FollowMeDriveController driveControl;
		public AudioClip[] clipSfx;
		/// <summary>
		/// WaitLoadScene waits until currentLoadAssetCount reaches this; InitOpticalFlow and
		/// LoadSceneBundle each add one when they finish, so both finishing gives 2.
		/// </summary>
		public int maxLoadAssetCount;

		/// <summary>
		/// Instantiated by LoadSceneBundle and read by StartScene, which needs it, and
		/// statusBarObject, to be non-null.
		/// </summary>
		private GameObject quickMenuObject;
		private GameObject statusBarObject;
		private GameObject cameraView;
		/// <summary>
		/// Non-null only while a loading bar is shown; Update ignores Back during that time.
		/// </summary>
		private GameObject m_LoadingBar;
		private GameObject arrowBG;
		private GameObject arrowFront;
		private GameObject arrowBack;
		private GameObject arrowLeft;
		private GameObject arrowRight;
		private GameObject cameraSign;

		private Transform trUiRoot;
		private UICamera uiCamera;
		private FadeScreen m_FadeScreen;

		/// <summary>
		/// Found by WaitLoadScene; PlaySfx and the stop checks depend on it being set.
		/// </summary>
		private AudioSource sndSfx;

		private LoadSceneManager sceneManager;
		private Lorvovan.Menu.QuickMenu quickMenu;
		private Lorvovan.Menu.StatusBar uiStatusBar;

		/// <summary>
		/// Last accepted device state; WaitLoadScene seeds it and ApplyStatus replaces it.
		/// CheckController compares new packets with it to detect a mode change.
		/// </summary>
		private Core.Lorvovan.Protocol.State m_LorvovanState;
		private Core.Lorvovan.Protocol.FlightEvent m_CurrentFlightMode;

		private StringManager textManager;

		/// <summary>
		/// Holds only Portrait or LandscapeLeft; Update toggles between the two and passes each
		/// change to both controllers.
		/// </summary>
		private DeviceOrientation deviceOrientation;

		private uint currentDriveControlType;
		private uint currentFlightControlType;

		/// <summary>
		/// Time.time of the last counted second of the usage timer in Update.
		/// </summary>
		private float checkFlightTime;

		/// <summary>
		/// Baseline magnitude of Input.acceleration for the stillness test, replaced by the
		/// calibrated mean of six samples in UpdateOpticalFlow.
		/// </summary>
		private float defaultAccel = 0.98f;

		/// <summary>
		/// Mean pixel displacement of the chosen tracked points in the latest frame, before gyro
		/// correction.
		/// </summary>
		private float averagePrevX;
		private float averagePrevY;

		/// <summary>
		/// Exponentially smoothed control value sent to the active controller; zeroed when
		/// follow-me is off or stillness is detected.
		/// </summary>
		private Vector2 prevPoint;

		private int currentLoadAssetCount;

		/// <summary>
		/// Set by CheckController during a controller swap and cleared by EndHideAniAction; while
		/// it is true, ApplyStatus drops state packets.
		/// </summary>
		private bool isChangeUI;
		private bool isDrive;
		private bool isEnablePopup;
		private bool isStartScene;

		/// <summary>
		/// Armed by StartScene; it stays true until six acceleration samples have been collected
		/// for the baseline.
		/// </summary>
		private bool isCheckAccelData;

		/// <summary>
		/// These flags mirror whether each arrow object is active, so SetActive runs only when a
		/// direction changes.
		/// </summary>
		private bool isArrowFront;
		private bool isArrowBack;
		private bool isArrowLeft;
		private bool isArrowRight;
		private bool isArrowBG;

		/// <summary>
		/// Counts consecutive tracked frames whose acceleration stays within 0.04 of the baseline;
		/// past 5, the controls are cleared.
		/// </summary>
		private int stopCount;
		private List<float> accelAverage;

		private WebCamTexture webCamTexture;
		private WebCamDevice webCamDevice;
		/// <summary>
		/// Pixel buffer sized from the camera's actual width and height and reused by
		/// webCamTextureToMat on each frame.
		/// </summary>
		private Color32[] colors;

		/// <summary>
		/// Requested camera size only; every buffer and Mat is sized from the texture's reported
		/// dimensions instead.
		/// </summary>
		private int width = 240;
		private int height = 240;

		private Mat rgbaMat;

		/// <summary>
		/// Grayscale current and previous frames for Lucas-Kanade flow; matOpFlowPrev always takes
		/// the previous contents of matOpFlowThis.
		/// </summary>
		private Mat matOpFlowThis;
		private Mat matOpFlowPrev;
		private MatOfPoint MOPcorners;

		/// <summary>
		/// mMOP2fptsSafe keeps the corners detected in the last frame, so they become the next
		/// frame's starting points; mMOP2fptsThis is overwritten by the tracker's output.
		/// </summary>
		private MatOfPoint2f mMOP2fptsThis;
		private MatOfPoint2f mMOP2fptsPrev;
		private MatOfPoint2f mMOP2fptsSafe;

		/// <summary>
		/// Per-point outputs of calcOpticalFlowPyrLK: status 1 where a point was tracked, and its
		/// error.
		/// </summary>
		private MatOfByte mMOBStatus;
		private MatOfFloat mMOFerr;

		/// <summary>
		/// Upper limit on corners goodFeaturesToTrack returns for each frame.
		/// </summary>
		private int iGFFTMax = 40;

		private Scalar colorRed = new Scalar(255, 0, 0, 255);
		private Scalar colorBlue = new Scalar(0, 0, 255, 255);
		private int iLineThickness = 3;

		private Texture2D texture;

		/// <summary>
		/// Gates UpdateOpticalFlow; it is cleared before the Mats are disposed, so tracking stops
		/// touching them.
		/// </summary>
		private bool initDone;

		private ScreenOrientation screenOrientation;

		/// <summary>
		/// Looks up scene objects by name; a missing object makes the next member access throw. The
		/// three coroutines started at the end run side by side.
		/// </summary>
		void Start()
		{
			sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();

			trUiRoot = GameObject.Find("UI Root").transform;
			uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();
			// Until a state packet changes it, only objects on the Ready layer receive UI events.
			uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Ready");

			m_FadeScreen = GameObject.Find("FadeScreen").GetComponent<FadeScreen>();
			m_FadeScreen.m_StartScene = StartScene;

			cameraView = GameObject.Find("CameraView");
			arrowBG = GameObject.Find("Arrow BG");
			arrowFront = GameObject.Find("Arrow Front");
			arrowBack = GameObject.Find("Arrow Back");
			arrowLeft = GameObject.Find("Arrow Left");
			arrowRight = GameObject.Find("Arrow Right");
			cameraSign = GameObject.Find("Camera Sign");

			// Arrows stay hidden until follow-me tracking turns them on.
			arrowBG.SetActive(false);
			arrowFront.SetActive(false);
			arrowBack.SetActive(false);
			arrowLeft.SetActive(false);
			arrowRight.SetActive(false);

			textManager = GetComponent<StringManager>();
			accelAverage = new List<float>();

			prevPoint = new Vector2(0, 0);

			// Network result callbacks are registered only for a logged-in session; ReceiveDone
			// and ErrorDone handle the usage packets sent from Update.
			if(GlobalInstance.Instance.IsLogin) {
				NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
			}

			// Flight, FlightFPV and FlightNoGuard show the flight panel; every other pairing mode
			// shows the drive panel with its lever layout applied.
			if(PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Flight ||
				PairingManager.instance.m_ModeLorvovan == ModeLorvovan.FlightFPV ||
				PairingManager.instance.m_ModeLorvovan == ModeLorvovan.FlightNoGuard)
			{
				flightControl.gameObject.SetActive(true);
				driveControl.gameObject.SetActive(false);
			}
			else
			{
				flightControl.gameObject.SetActive(false);
				driveControl.gameObject.SetActive(true);

				driveControl.ChangeLever();
			}

			StartCoroutine(InitOpticalFlow());
			StartCoroutine(LoadSceneBundle());
			StartCoroutine(WaitLoadScene());
		}
		
		void Update()
		{
			// Input and tracking stay inactive until StartScene runs after the fade, since
			// quickMenu and m_LorvovanState are still unset before that.
			if(isStartScene == false)
				return;

			if(Input.GetKeyDown (KeyCode.Escape))
			{
				if(quickMenu.IsSubMenuShow() == false && quickMenu.IsShow() == false)
				{
					if(m_LoadingBar == null)
					{
						// Back is ignored while flying unless no drone is paired, so the scene
						// cannot be left mid-flight.
						if(PairingManager.instance.pairingMode == PairingManager.PairingMode.None ||
							m_LorvovanState.modeFlight != ModeFlight.Flight)
						{
							ButtonBackAction();
						}
					}
				}
			}
			else
			{
				// Only the Portrait and LandscapeLeft transitions are tracked; other device
				// orientations leave the stored value unchanged.
				if(deviceOrientation == DeviceOrientation.LandscapeLeft &&
					Input.deviceOrientation == DeviceOrientation.Portrait)
				{
					deviceOrientation = DeviceOrientation.Portrait;
					flightControl.SetDeviceOrientation(deviceOrientation);
					driveControl.SetDeviceOrientation(deviceOrientation);
				}
				else if(deviceOrientation == DeviceOrientation.Portrait &&
					Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
				{
					deviceOrientation = DeviceOrientation.LandscapeLeft;
					flightControl.SetDeviceOrientation(deviceOrientation);
					driveControl.SetDeviceOrientation(deviceOrientation);
				}

				// Runs every frame once the scene has started, but returns at once until the
				// camera is initialised.
				UpdateOpticalFlow();

				if(m_LorvovanState != null)
				{
					if(m_LorvovanState.modeLorvovan == ModeLorvovan.Drive ||
						m_LorvovanState.modeLorvovan == ModeLorvovan.DriveFPV)
					{
						// Counts one second per second of driving while logged in. At 60 it
						// subtracts 60 and sends a free-flight packet with 1 for drive. For
						// example, the 60th counted second takes the counter from 60 back to 0 and
						// sends one packet. checkFlightTime only moves while counting, so the
						// first second after a pause is counted at once.
						if(GlobalInstance.Instance.IsLogin &&
							(m_LorvovanState.modeDrive == ModeDrive.Drive) &&
							(Time.time - checkFlightTime) >= 1f)
						{
							checkFlightTime = Time.time;
							GlobalInstance.Instance.CurrentFlightTime += 1;
							if(GlobalInstance.Instance.CurrentFlightTime >= 60)
							{
								GlobalInstance.Instance.CurrentFlightTime -= 60;
								NetworkManager.instance.KeepConnect(CS_Packet.PCS_FREE_FLIGHT, (byte)1);
							}
						}
					}
					else
					{
						// The same timer as for driving, but it runs only in the Flight state and
						// sends 0 in the packet.
						if(GlobalInstance.Instance.IsLogin &&
							(m_LorvovanState.modeFlight == ModeFlight.Flight) &&
							(Time.time - checkFlightTime) >= 1f)
						{
							checkFlightTime = Time.time;
							GlobalInstance.Instance.CurrentFlightTime += 1;
							if(GlobalInstance.Instance.CurrentFlightTime >= 60)
							{
								GlobalInstance.Instance.CurrentFlightTime -= 60;
								NetworkManager.instance.KeepConnect(CS_Packet.PCS_FREE_FLIGHT, (byte)0);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// When run again with an existing camera texture, it stops the camera and disposes every
		/// Mat before building new ones. Otherwise it opens the first listed camera at the
		/// requested size.
		/// </summary>
		private IEnumerator InitOpticalFlow()
		{
			if(webCamTexture != null)
			{
				initDone = false;

				if(webCamTexture.isPlaying == true)
					webCamTexture.Stop();

				rgbaMat.Dispose();

				matOpFlowThis.Dispose();
				matOpFlowPrev.Dispose();
				MOPcorners.Dispose();
				mMOP2fptsThis.Dispose();
				mMOP2fptsPrev.Dispose();
				mMOP2fptsSafe.Dispose();
				mMOBStatus.Dispose();
				mMOFerr.Dispose();
			}

			if(webCamTexture == null)
			{
				webCamDevice = WebCamTexture.devices[0];
				webCamTexture = new WebCamTexture(webCamDevice.name, width, height);
			}

			webCamTexture.Play();

			// Waits frame by frame for the first camera frame, so buffers are sized from the
			// dimensions the texture reports once it has data.
			while(true) 
			{
				if(webCamTexture.didUpdateThisFrame == true)
				{
					colors = new Color32[webCamTexture.width * webCamTexture.height];
					// Rows and columns follow the texture's height and width, and 8-bit
					// four-channel data matches the RGBA32 pixels.
					rgbaMat = new Mat(webCamTexture.height, webCamTexture.width, OpenCV.CvType.CV_8UC4);

					matOpFlowThis = new Mat();
					matOpFlowPrev = new Mat();
					MOPcorners = new MatOfPoint();
					mMOP2fptsThis = new MatOfPoint2f();
					mMOP2fptsPrev = new MatOfPoint2f();
					mMOP2fptsSafe = new MatOfPoint2f();
					mMOBStatus = new MatOfByte();
					mMOFerr = new MatOfFloat();

					texture = new Texture2D(webCamTexture.width, webCamTexture.height, TextureFormat.RGBA32, false);
					cameraView.GetComponent<Renderer>().material.mainTexture = texture;

					screenOrientation = Screen.orientation;
					initDone = true;

					break;
				}
				else
				{
					yield return 0;
				}
			}

			// Counts toward maxLoadAssetCount, but only after a frame has arrived.
			currentLoadAssetCount += 1;
		}
		
		/// <summary>
		/// Default speeds for both panels; the SlideSpeed methods later replace them one direction
		/// at a time.
		/// </summary>
		private void InitSpeed()
		{
			flightControl.SetSpeedFront(35);
			flightControl.SetSpeedBack(30);
			flightControl.SetSpeedLeft(35);
			flightControl.SetSpeedRight(35);

			driveControl.SetSpeedFront(5);
			driveControl.SetSpeedBack(8);
			driveControl.SetSpeedLeft(0);
			driveControl.SetSpeedRight(0);
		}
		
		/// <summary>
		/// Returns true only when both the x and y components have the same strict sign in both
		/// vectors. A zero in either component counts as different: (1,-2) with (3,-1) gives true,
		/// while (0,1) with (0,1) gives false.
		/// </summary>
		private bool IsSameValue(Vector2 _prev, Vector2 _now)
		{
			bool bSameX = false;
			bool bSameY = false;
		
			if(_prev.x < 0 && _now.x < 0)
			{
				bSameX = true;
			}
			else if(_prev.x > 0 && _now.x > 0)
			{
				bSameX = true;
			}
		
			if(_prev.y < 0 && _now.y < 0)
			{
				bSameY = true;
			}
			else if(_prev.y > 0 && _now.y > 0)
			{
				bSameY = true;
			}
		
			if(bSameX == true && bSameY == true)
				return true;
		
			return false;
		}
		
		#region Action Function
		
		/// <summary>
		/// Needs the quick menu and status bar from LoadSceneBundle and the SFX source from
		/// WaitLoadScene, because it dereferences all three. It wires every callback, then sets
		/// isStartScene to let Update run.
		/// </summary>
		private void StartScene()
		{
			quickMenu = quickMenuObject.GetComponent<Lorvovan.Menu.QuickMenu>();
			quickMenu.settingCloseAction = SettingResultAction;

		uiStatusBar = statusBarObject.GetComponent<Lorvovan.Menu.StatusBar>();
		uiStatusBar.buttonBackAction = ButtonBackAction;
		uiStatusBar.battleMainDisconnectPairingAction = DisconnectPairingAction;
		uiStatusBar.StartScene();
			
			// From here on, PairingManager delivers raw state bytes to ApplyStatus.
			PairingManager.instance.sceneReceiveData = ApplyStatus;

			flightControl.landingAction = LandingAction;
			flightControl.stopAction = FlightStopAction;
			flightControl.hideAction = EndHideAniAction;
			flightControl.takeoffAction = TakeoffAction;
			flightControl.startFollowMeAction = StartFollowMeAction;
			flightControl.stopFollowMeAction = StopFollowMeAction;

			driveControl.m_HideAction = EndHideAniAction;
			driveControl.m_PressDriveAction = DriveAction;
			driveControl.m_PressDriveStopAction = DriveStopAction;
			driveControl.startFollowMeAction = StartFollowMeAction;
			driveControl.stopFollowMeAction = StopFollowMeAction;
			
			currentDriveControlType = GlobalInstance.Instance.droneSetting.driveControlType;
			currentFlightControlType = GlobalInstance.Instance.droneSetting.flightControlType;
						
			InitSpeed();
			
			cameraView.SetActive(false);
			
			// Any orientation other than Portrait, including flat or unknown, is treated as
			// LandscapeLeft.
			if(Input.deviceOrientation == DeviceOrientation.Portrait)
			{
				deviceOrientation = Input.deviceOrientation;
			}
			else
			{
				deviceOrientation = DeviceOrientation.LandscapeLeft;
			}

			// The gyro rotation rate corrects the optical-flow motion; ButtonBackAction turns the
			// gyro off again.
			Input.gyro.enabled = true;
			
			PlaySfx((int)SingleSfx.Clip_Prepare, false);
			
			// Resets the stillness counter and arms the one-time acceleration calibration in
			// UpdateOpticalFlow.
			stopCount = 0;
			isCheckAccelData = true;
			isStartScene = true;
		}

		/// <summary>
		/// Maps a flight state to panel visibility, input layer and sound; drive modes return at
		/// once. States with no case here, such as Stop or Error, change nothing.
		/// </summary>
		private void ApplyJoystickStatus(Core.Lorvovan.Protocol.State lorvovanState)
		{	
			if(lorvovanState.modeLorvovan == ModeLorvovan.Drive || lorvovanState.modeLorvovan == ModeLorvovan.DriveFPV)
			{
				return;
			}
			else
			{
				switch(lorvovanState.modeFlight) {
					case ModeFlight.TakeOff :
					case ModeFlight.Flight :
					{
						// The first TakeOff or Flight packet enables the controls and moves input
						// to the Flight layer. Later packets only stop a playing sound, such as
						// the looping turn-over clip.
						if (!flightControl.IsEnabled())
						{
							flightControl.EnableControl ();
							uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer ("Flight");
						}

						else if (sndSfx.isPlaying)
						{ 
							sndSfx.Stop ();
						}

						flightControl.ChangeLayerStopButton("Flight");
					}
					break;
				case ModeFlight.Landing :
					{
						// Comparing the mask first means repeated Landing packets do not reapply
						// the layer change.
						if (uiCamera.eventReceiverMask != 1 << LayerMask.NameToLayer ("Landing"))
						{
							uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer ("Landing");
							flightControl.ChangeLayerStopButton ("Landing");
						}
					}
					break;
				case ModeFlight.Ready:
					{
						if(lorvovanState.sensorOrientation != SensorOrientation.Normal)
						{
							// The turn-over prompt is not raised while the quick menu or its
							// submenu is open, so an open menu keeps its input layer.
							if (flightControl.IsEnabledTurnOver () == false && quickMenu.IsShow () == false
								&& quickMenu.IsSubMenuShow () == false)
							{
								flightControl.EnableTurnOver ();
								uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer ("Default");
							}

							if (sndSfx.isPlaying == false)
							{
								PlaySfx ((int)SingleSfx.Clip_TurtleTurn, true);
							}
						}
						else
						{
							// A Normal sensor orientation in Ready drops the flight controls and
							// arrows and returns input to the Default layer.
							if (flightControl.IsEnabled())
							{
								DisableArrow();
								DisableArrowBG();
								
								flightControl.DisableControl ();
								flightControl.ChangeLayerStopButton("Flight");

								uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer ("Default");
							} 
							else if (uiCamera.eventReceiverMask != 1 << LayerMask.NameToLayer ("Default"))
							{
								if (quickMenu.IsShow () == false && quickMenu.IsSubMenuShow () == false
								    && uiStatusBar.IsShowSubMenu == false)
								{
									uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer ("Default");
								}								
							}
							
							if (flightControl.IsEnabledTurnOver ())
							{
								sndSfx.Stop ();
								flightControl.DisableTurnOver ();
							}
						}
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// State packets are dropped while a popup is open, before the quick menu exists, or during
		/// a controller swap. m_LorvovanState is updated after CheckController so that the
		/// comparison there sees the previous mode.
		/// </summary>
		private void ApplyStatus(byte[] data)
		{
			if(isEnablePopup)
				return;
			
			if(quickMenu == null)
				return;
			
			if(PopupManager.instance.IsShow())
				return;

			// GetStateData returns null for non-State packets such as Ack, so those fall to the
			// else branch and are ignored.
			Core.Lorvovan.Protocol.State state = GetStateData(data);
			if(state != null)
			{
				// A packet arriving during a swap is dropped before m_LorvovanState changes, so
				// the next packet is still compared with the pre-swap mode.
				if(isChangeUI)
					return;
				
				CheckController(state.modeLorvovan);
				
				if(state.modeLorvovan == ModeLorvovan.Flight || 
					state.modeLorvovan == ModeLorvovan.FlightNoGuard ||
					state.modeLorvovan == ModeLorvovan.FlightFPV)
				{
					if(isChangeUI == false)
					{
						ApplyJoystickStatus(state);
					}
				}
			
				m_LorvovanState = state;
			}
			else
			{
				return;				
			}
		}

		/// <summary>
		/// Clears initDone before disposing the Mats so UpdateOpticalFlow stops using them. It then
		/// turns off the gyro and the native sensor and leaves for SpecialMenu.
		/// </summary>
		private void ButtonBackAction()
		{
			initDone = false;

			if(webCamTexture != null)
			{
				webCamTexture.Stop();

				rgbaMat.Dispose();

				matOpFlowThis.Dispose();
				matOpFlowPrev.Dispose();
				MOPcorners.Dispose();
				mMOP2fptsThis.Dispose();
				mMOP2fptsPrev.Dispose();
				mMOP2fptsSafe.Dispose();
				mMOBStatus.Dispose();
				mMOFerr.Dispose();
			}

			Input.gyro.enabled = false;
			
			sceneManager.MoveScene("SpecialMenu");

			NativeMainBridge.Instance.StopSensor();
			
		}
		
		/// <summary>
		/// Pairs with ButtonSpeedOpen, restoring the event mask it replaced with SubMenu1.
		/// </summary>
		public void ButtonSpeedClose()
		{
			GlobalInstance.Instance.RollBackEventMask(uiCamera);
		}
		
		public void ButtonSpeedOpen()
		{
			GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");
		}
		
		/// <summary>
		/// Sets the layer on the transform and then depth-first on every descendant.
		/// </summary>
		private void ChangeLayersRecursively(Transform trans, string name)
		{
			trans.gameObject.layer = LayerMask.NameToLayer(name);

			foreach(Transform child in trans)
			{
				ChangeLayersRecursively(child, name);
			}
		}

		/// <summary>
		/// Compares the incoming mode family with the stored one. For example, stored Drive and
		/// incoming FlightFPV hide the drive panel, set isChangeUI and show the flight panel 0.3 s
		/// later. The Invoke targets are named by string, so renaming EnableDriveControl or
		/// EnableFlightControl silently breaks the swap.
		/// </summary>
		private void CheckController(ModeLorvovan _mode)
		{
			// 현재의 컨트롤러 상태에 따라 설정
			if(_mode == ModeLorvovan.Drive || _mode == ModeLorvovan.DriveFPV)
			{
				if(m_LorvovanState.modeLorvovan != ModeLorvovan.Drive && m_LorvovanState.modeLorvovan != ModeLorvovan.DriveFPV)
				{
					isChangeUI = true;
					flightControl.HideControl();

					Invoke("EnableDriveControl", 0.3f);
				}
			}
			else
			{
				if(m_LorvovanState.modeLorvovan != ModeLorvovan.Flight && m_LorvovanState.modeLorvovan != ModeLorvovan.FlightNoGuard &&
					m_LorvovanState.modeLorvovan != ModeLorvovan.FlightFPV)
				{
					isChangeUI = true;
					driveControl.HideControl();

					Invoke("EnableFlightControl", 0.3f);
				}
			}
		}
		
		/// <summary>
		/// Polls every 0.1 s until the global scene-load flag is set and the asset counter is
		/// reached. It then seeds m_LorvovanState with the paired mode, so the first packet in that
		/// same mode causes no controller swap.
		/// </summary>
		private IEnumerator WaitLoadScene()
		{
			while(true)
			{
				yield return new WaitForSeconds(0.1f);
				
				if(GlobalInstance.Instance.IsSceneLoadComplete == true)
				{
					if(currentLoadAssetCount >= maxLoadAssetCount)
						break;
				}
			}
			
			sndSfx = GameObject.Find("SFX").GetComponent<AudioSource>();
			
			m_LorvovanState = new Core.Lorvovan.Protocol.State();
			m_LorvovanState.modeLorvovan = PairingManager.instance.m_ModeLorvovan;
			m_LorvovanState.modeFlight = ModeFlight.None;
			m_LorvovanState.modeDrive = ModeDrive.None;
			
			cameraSign.GetComponent<Animation>().Play("Camera_sign_open");
			// The camera sign plays its open animation now and its close animation 5 s later.
			Invoke("CloseCameraSign", 5f);
			
			GlobalInstance.Instance.InitScriptCurrentCount += 1;
		}

		private void CloseCameraSign()
		{
			cameraSign.GetComponent<Animation>().Play("Camera_sign_close");
		}
		
		/// <summary>
		/// Only one bar exists at a time. It switches input to the Loading layer, and
		/// DestroyLoadingBar rolls that back only if a bar existed, so the calls stay balanced.
		/// </summary>
		private void CreateLoadingBar()
		{
			if(m_LoadingBar != null)
				return;
			
			m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;
			GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");
			
			m_LoadingBar.transform.parent = transform;
			m_LoadingBar.transform.localScale = new Vector3(1, 1, 1);
			m_LoadingBar.transform.localPosition = new Vector3(0, 0, -700);
		}
		
		private void DestroyLoadingBar()
		{
			if(m_LoadingBar != null)
			{
				Destroy(m_LoadingBar);
				m_LoadingBar = null;
				
				GlobalInstance.Instance.RollBackEventMask(uiCamera);
			}
		}

		private void DisableArrow()
		{
			isArrowFront = false;
			isArrowBack = false;
			isArrowLeft = false;
			isArrowRight = false;
			
			arrowFront.SetActive(false);
			arrowBack.SetActive(false);
			arrowLeft.SetActive(false);
			arrowRight.SetActive(false);
		}

		private void DisableArrowBG()
		{
			isArrowBG = false;
			
			arrowBG.SetActive(false);
		}
		
		public void DisableCameraSign()
		{
			cameraSign.SetActive(false);
		}
		
		/// <summary>
		/// Disables whichever panel is active; only the drive branch also returns input to the
		/// Default layer.
		/// </summary>
		private void DisconnectPairingAction()
		{
			if(flightControl.gameObject.activeSelf == true)
			{
				flightControl.DisableControl();
			}
			else if(driveControl.gameObject.activeSelf == true)
			{
				driveControl.DisableControl();
				uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
			}
			
			if(sndSfx.isPlaying)
				sndSfx.Stop();
		}
		
		/// <summary>
		/// The quick-menu open button is disabled while driving and re-enabled by DriveStopAction.
		/// </summary>
		private void DriveAction()
		{
			quickMenu.DisableOpenButton();
			isDrive = true;
		}
		
		private void DriveStopAction()
		{
			quickMenu.EnableOpenButton();
			isDrive = false;
			
			DisableArrowBG();
		}
		
		private void EnableArrowBG()
		{
			isArrowBG = true;
			
			arrowBG.SetActive(true);
		}
		
		/// <summary>
		/// Called by name through Invoke from CheckController; the controller's hide callback,
		/// EndHideAniAction, is what clears isChangeUI.
		/// </summary>
		private void EnableDriveControl()
		{
			driveControl.gameObject.SetActive(true);
			driveControl.ChangeLever();
			
			PlaySfx((int)SingleSfx.Clip_Prepare, false);
		}
		
		private void EnableFlightControl()
		{
			flightControl.gameObject.SetActive(true);
			PlaySfx((int)SingleSfx.Clip_Prepare, false);
		}
		
		private void EndHideAniAction()
		{
			isChangeUI = false;
		}
		
		/// <summary>
		/// On a network error it marks the session logged out and opens the disconnect popup; while
		/// the popup shows, ApplyStatus ignores state packets.
		/// </summary>
		private void ErrorDone()
		{
			GlobalInstance.Instance.IsLogin = false;
			GlobalInstance.Instance.m_Login.Init();
			PopupManager.instance.CreatePopup(PopupMessage.ServerDisconnected, uiCamera, trUiRoot, null, null, null);
		}
		
		private void FlightStopAction()
		{
			SendFlightStopCommand();
		}
		
		/// <summary>
		/// The first byte selects the packet type, and the remaining bytes are parsed. For example,
		/// a 5-byte Ack packet passes a 4-byte payload to Ack.parse.
		/// </summary>
		private Core.Lorvovan.Protocol.Ack GetAckData(byte[] data)
		{
			DataType dataType = (DataType)data[0];
			if(dataType != DataType.Ack)
				return null;
			
			byte[] stateData = new byte[data.Length - 1];
			Array.ConstrainedCopy(data, 1, stateData, 0, data.Length - 1);
			
			return Core.Lorvovan.Protocol.Ack.parse(stateData);
		}
		
		/// <summary>
		/// A null array yields null. An empty array is read at index 0 and throws.
		/// </summary>
		private Core.Lorvovan.Protocol.State GetStateData(byte[] data)
		{
			if(data == null)
				return null;
			
			DataType dataType = (DataType)data[0];
			if(dataType != DataType.State)
				return null;
			
			byte[] stateData = new byte[data.Length - 1];
			Array.ConstrainedCopy(data, 1, stateData, 0, data.Length - 1);
			
			return Core.Lorvovan.Protocol.State.parse(stateData);
		}
		
		/// <summary>
		/// Replaces whatever clip is playing; clipIndex must be within clipSfx.
		/// </summary>
		private void PlaySfx(int clipIndex, bool isLoop)
		{
			sndSfx.clip = clipSfx[clipIndex];
			sndSfx.loop = isLoop;
			sndSfx.Play();
		}
		
		private void PressTakeoffAction()
		{

		}
		
		/// <summary>
		/// Removes the loading bar on any reply. Only a successful free-flight result refreshes the
		/// level, and it adds one to DriveTime or FlightTime depending on the current mode.
		/// </summary>
		private void ReceiveDone()
		{
			DestroyLoadingBar();
			
			if(NetworkManager.instance.m_ResultCommand == SC_Packet.PSC_FREE_FLIGHT && 
				NetworkManager.instance.m_nResult == (int)TYPE_PSC_FREE_FLIGHT.TYPE_PSC_FREE_FLIGHT_OK)
			{
				if(GlobalInstance.Instance.IsLevelUP == true)
				{
					uiStatusBar.SetLevel(GlobalInstance.Instance.m_Login.UserLv);
				}
				
				if(m_LorvovanState.modeLorvovan == ModeLorvovan.Drive || m_LorvovanState.modeLorvovan == ModeLorvovan.DriveFPV)
				{
					GlobalInstance.Instance.m_Login.DriveTime += 1;
				}
				else
				{
					GlobalInstance.Instance.m_Login.FlightTime += 1;
				}
			}
		}
		
		/// <summary>
		/// Serialises an LED-plus-command block and sends it to the paired device. The drive stop
		/// command differs only in interval and option.
		/// </summary>
		private void SendDriveCommand()
		{
			LedEventCommand ledCmd = new LedEventCommand();
			ledCmd.ledEvent.ledEvent = Light.Mode.ArmHold;
			ledCmd.ledEvent.color = Light.Colors.Blue;
			ledCmd.ledEvent.interval = 255;
			ledCmd.ledEvent.repeat = 0;
			ledCmd.command.commandType = CommandType.DriveEvent;
			ledCmd.command.option = 0;
		
			PairingManager.instance.SendData(ledCmd.ToTransferDataBlock());
		}
		
		private void SendDriveStopCommand()
		{
			LedEventCommand ledCmd = new LedEventCommand();
			ledCmd.ledEvent.ledEvent = Light.Mode.ArmHold;
			ledCmd.ledEvent.color = Light.Colors.Blue;
			ledCmd.ledEvent.interval = 0;
			ledCmd.ledEvent.repeat = 0;
			ledCmd.command.commandType = CommandType.DriveEvent;
			ledCmd.command.option = 1;
			
			PairingManager.instance.SendData(ledCmd.ToTransferDataBlock());
		}

		/// <summary>
		/// Sends two LED settings together in one LedMode2 block.
		/// </summary>
		private void SendFlightLed()
		{
			LedMode2 ledMode2 = new LedMode2();
			ledMode2.ledMode1.mode = Light.Mode.EyeHold;
			ledMode2.ledMode1.color = Light.Colors.Red;
			ledMode2.ledMode1.interval = 255;
			ledMode2.ledMode2.mode = Light.Mode.ArmHold;
			ledMode2.ledMode2.color = Light.Colors.Red;
			ledMode2.ledMode2.interval = 255;
			
			PairingManager.instance.SendData(ledMode2.ToTransferDataBlock());
		}
		
		/// <summary>
		/// Sends the ForceStop flight event with a red arm LED.
		/// </summary>
		private void SendFlightStopCommand()
		{
			LedEventCommand ledCmd = new LedEventCommand();
			ledCmd.ledEvent.ledEvent = Light.Mode.ArmHold;
			ledCmd.ledEvent.color = Light.Colors.Red;
			ledCmd.ledEvent.interval = 0;
			ledCmd.ledEvent.repeat = 0;
			ledCmd.command.commandType = CommandType.FlightEvent;
			ledCmd.command.option = (byte)FlightEvent.ForceStop;
			
			PairingManager.instance.SendData(ledCmd.ToTransferDataBlock());
		}
		
		/// <summary>
		/// The LED color is Magenta when the pairing mode is Flight and Yellow for any other mode.
		/// </summary>
		private void SendLandingCommand()
		{
			LedEventCommand ledCmd = new LedEventCommand();
			ledCmd.ledEvent.ledEvent = Light.Mode.ArmHold;
			ledCmd.ledEvent.color = PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Flight ? Light.Colors.Magenta : Light.Colors.Yellow;
			ledCmd.ledEvent.interval = 0;
			ledCmd.ledEvent.repeat = 0;
			ledCmd.command.commandType = CommandType.FlightEvent;
			ledCmd.command.option = (byte)FlightEvent.Landing;
			
			PairingManager.instance.SendData(ledCmd.ToTransferDataBlock());
		}
		
		private void SendTakeoffCommand()
		{
			LedEventCommand ledCmd = new LedEventCommand();
			ledCmd.ledEvent.ledEvent = Light.Mode.ArmHold;
			ledCmd.ledEvent.color = Light.Colors.Red;
			ledCmd.ledEvent.interval = 0;
			ledCmd.ledEvent.repeat = 0;
			ledCmd.command.commandType = CommandType.FlightEvent;
			ledCmd.command.option = (byte)FlightEvent.TakeOff;
			
			PairingManager.instance.SendData(ledCmd.ToTransferDataBlock());
		}
		
		/// <summary>
		/// Re-reads the control types from settings and reapplies the lever layout to the panel for
		/// the paired mode.
		/// </summary>
		private void SettingResultAction()
		{
			currentDriveControlType = GlobalInstance.Instance.droneSetting.driveControlType;
			currentFlightControlType = GlobalInstance.Instance.droneSetting.flightControlType;

			if(PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Drive || PairingManager.instance.m_ModeLorvovan == ModeLorvovan.DriveFPV)
			{
				driveControl.ChangeLever();
			}
			else
			{
				flightControl.ChangeLever();
			}
		}
		
		/// <summary>
		/// Parents the object under the UI root with unit scale at the local origin.
		/// </summary>
		private void SetTransform(Transform trans)
		{
			trans.parent = trUiRoot;
			trans.localScale = new Vector3(1, 1, 1);
			trans.localPosition = new Vector3(0, 0, 0);
		}
		
		private void LandingAction()
		{
			Debug.Log("1.LandingAction");
			// 랜딩
			SendLandingCommand();
		}
		
		#endregion
		
		#region Coroutine
		
		/// <summary>
		/// Loads three bundles one after another: a text asset for StringManager, the quick menu
		/// and the status bar. Unload(false) frees each bundle and keeps the instantiated object. A
		/// failed download leaves its field unset, but the counter still advances at the end.
		/// </summary>
		private IEnumerator LoadSceneBundle()
		{
			string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/FollowMe.unity3d");
			WWW wData = new WWW(stpath);

			yield return wData;
			if(wData.error == null) 
			{
				TextAsset textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
				wData.assetBundle.Unload(false);
				
				textManager.SetTextAsset(textAsset);
			}
			wData.Dispose();
			wData = null;
			
			stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
			WWW wSubMenu = new WWW(stpath);

			yield return wSubMenu;
			if(wSubMenu.error == null)
			{
				quickMenuObject = Instantiate(wSubMenu.assetBundle.mainAsset) as GameObject;
				SetTransform(quickMenuObject.transform);
				
				wSubMenu.assetBundle.Unload(false);
			}
			wSubMenu.Dispose();
			wSubMenu = null;

			// Yields one frame between the quick-menu and status-bar downloads.
			yield return 0;
			stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "StatusBar.unity3d");
			wSubMenu = new WWW(stpath);
			
			yield return wSubMenu;
			if(wSubMenu.error == null) 
			{
				statusBarObject = Instantiate(wSubMenu.assetBundle.mainAsset) as GameObject;
				SetTransform(statusBarObject.transform);
				
				wSubMenu.assetBundle.Unload(false);
			}
			wSubMenu.Dispose();
			
			currentLoadAssetCount += 1;
		}
		
		#endregion
		
		#region FollowMe
		
		private void TakeoffAction()
		{
			SendTakeoffCommand();
			
			if(cameraSign.activeSelf == true)
			{
				CloseCameraSign();
			}
		}
		
		/// <summary>
		/// Drops the last character and parses the rest as an integer, so an input such as "40%"
		/// gives 40. A non-integer remainder makes Convert throw, and an empty string makes
		/// Substring throw. The three methods below work the same way for the other directions.
		/// </summary>
		public void SlideSpeedBack(string sValue)
		{
			string sTemp = sValue.Substring(0, sValue.Length - 1);
			float fSpeed = Convert.ToInt32(sTemp);
			
			if(PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Drive || PairingManager.instance.m_ModeLorvovan == ModeLorvovan.DriveFPV)
			{
				driveControl.SetSpeedBack(fSpeed);
			}
			else
			{
				flightControl.SetSpeedBack(fSpeed);
			}
		}
		
		public void SlideSpeedFront(string sValue)
		{
			string sTemp = sValue.Substring(0, sValue.Length - 1);
			float fSpeed = Convert.ToInt32(sTemp);
			
			if(PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Drive || PairingManager.instance.m_ModeLorvovan == ModeLorvovan.DriveFPV)
			{
				driveControl.SetSpeedFront(fSpeed);
			}
			else
			{
				flightControl.SetSpeedFront(fSpeed);
			}
		}
		
		public void SlideSpeedLeft(string sValue)
		{
			string sTemp = sValue.Substring(0, sValue.Length - 1);
			float fSpeed = Convert.ToInt32(sTemp);
			
			if(PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Drive || PairingManager.instance.m_ModeLorvovan == ModeLorvovan.DriveFPV)
			{
				driveControl.SetSpeedLeft(fSpeed);
			}
			else
			{
				flightControl.SetSpeedLeft(fSpeed);
			}
		}
		
		public void SlideSpeedRight(string sValue)
		{
			string sTemp = sValue.Substring(0, sValue.Length - 1);
			float fSpeed = Convert.ToInt32(sTemp);
			
			if(PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Drive || PairingManager.instance.m_ModeLorvovan == ModeLorvovan.DriveFPV)
			{
				driveControl.SetSpeedRight(fSpeed);
			}
			else
			{
				flightControl.SetSpeedRight(fSpeed);
			}
		}

		/// <summary>
		/// Follow-me start shows the arrow background; stop hides every arrow and the background.
		/// </summary>
		private void StartFollowMeAction()
		{
			EnableArrowBG();
		}

		private void StopFollowMeAction()
		{
			DisableArrow();
			DisableArrowBG();
		}
		
		private void TurnOverAction()
		{
			SendTakeoffCommand();
		}
		
		/// <summary>
		/// Any flight mode not listed returns "None".
		/// </summary>
		private string GetLorvovanStateName(ModeFlight mf)
		{
			if(mf == ModeFlight.Flight)
			{
				return "Flight";
			}
			else if(mf == ModeFlight.Error)
			{
				return "Error";
			}
			else if(mf == ModeFlight.Landing)
			{
				return "Landing";
			}
			else if(mf == ModeFlight.Ready)
			{
				return "Ready";
			}
			else if(mf == ModeFlight.Reverse)
			{
				return "Reverse";
			}
			else if(mf == ModeFlight.Stop)
			{
				return "Stop";
			}
			else if(mf == ModeFlight.TakeOff)
			{
				return "TakeOff";
			}
			
			return "None";
		}
		
		/// <summary>
		/// Picks the controller from the current mode. With follow-me off, it shows the live
		/// camera, zeroes the smoothed value and returns. With follow-me on, it updates the arrows,
		/// tracks corners between camera frames, corrects the motion with the gyro, smooths it and
		/// sends it as control data.
		/// </summary>
		private void UpdateOpticalFlow()
		{
			if(initDone == false)
				return;
			
			bool bPauseFollowMe = false;
			bool bFlightMode = false;
			
			// Drive and DriveFPV use the drive panel; every other mode uses the flight panel.
			if(m_LorvovanState.modeLorvovan == ModeLorvovan.Drive || m_LorvovanState.modeLorvovan == ModeLorvovan.DriveFPV)
			{
				bFlightMode = false;
				
				bPauseFollowMe = driveControl.IsPauseFollowMe();
				
				if(driveControl.IsFollowMe())
				{
				}
				else
				{
					// Zeroing prevPoint here means the next follow-me session starts from rest
					// instead of the last smoothed value.
					cameraView.GetComponent<Renderer>().material.mainTexture = webCamTexture;
					prevPoint.x = 0;
					prevPoint.y = 0;
					
					if(isArrowFront || isArrowBack)
					{
						DisableArrow();
					}
					
					DisableArrowBG();
					
					return;
				}
			}
			else
			{
				bFlightMode = true;
				
				bPauseFollowMe = flightControl.IsPauseFollowMe();
				
				if(flightControl.IsFollowMe())
				{
				}
				else
				{
					cameraView.GetComponent<Renderer>().material.mainTexture = webCamTexture;
					prevPoint.x = 0;
					prevPoint.y = 0;
					
					if(isArrowFront || isArrowBack)
					{
						DisableArrow();
					}
					
					DisableArrowBG();
					
					return;
				}
			}
			
			// A paused session shows only the arrow background, but tracking below still runs and
			// sends data.
			if(bPauseFollowMe == true)
			{
				if(isArrowBG == false)
				{
					StartFollowMeAction();
				}
				
				DisableArrow();
			}
			else
			{	
				if(bFlightMode == true)
				{
					// Pitch codes: 1 shows the front arrow, 2 the back arrow, 0 hides both. Roll
					// codes: 3 shows the left arrow, 4 the right arrow, 0 hides both. The
					// background returns only when both are 0.
					if(flightControl.GetPitchDirection() == 1)
					{
						if(isArrowFront == false)
						{
							isArrowFront = true;
							isArrowBack = false;
							arrowFront.SetActive(true);
							arrowBack.SetActive(false);
							
							DisableArrowBG();
						}
					}
					else if(flightControl.GetPitchDirection() == 2)
					{
						if(isArrowBack == false)
						{
							isArrowFront = false;
							isArrowBack = true;
							arrowFront.SetActive(false);
							arrowBack.SetActive(true);
							
							DisableArrowBG();
						}
					}
					else if(flightControl.GetPitchDirection() == 0)
					{
						if(isArrowFront || isArrowBack)
						{
							isArrowFront = false;
							isArrowBack = false;
							arrowFront.SetActive(false);
							arrowBack.SetActive(false);
						}
					}
					
					if(flightControl.GetRollDirection() == 3)
					{
						if(isArrowLeft == false)
						{
							isArrowLeft = true;
							isArrowRight = false;
							arrowLeft.SetActive(true);
							arrowRight.SetActive(false);
							
							DisableArrowBG();
						}
					}
					else if(flightControl.GetRollDirection() == 4)
					{
						if(isArrowRight == false)
						{
							isArrowLeft = false;
							isArrowRight = true;
							arrowLeft.SetActive(false);
							arrowRight.SetActive(true);
							
							DisableArrowBG();
						}
					}
					else if(flightControl.GetRollDirection() == 0)
					{
						if(isArrowLeft || isArrowRight)
						{
							isArrowLeft = false;
							isArrowRight = false;
							arrowLeft.SetActive(false);
							arrowRight.SetActive(false);
						}
					}
					
					if(flightControl.GetPitchDirection() == 0 && flightControl.GetRollDirection() == 0)
					{
						EnableArrowBG();
					}
				}
				else
				{
					// Drive direction: 1 shows the front arrow, -1 the back arrow. On 0, the
					// background replaces the arrows only if an arrow was showing.
					if(driveControl.GetDirection() == 1)
					{
						if(isArrowFront == false)
						{
							isArrowFront = true;
							isArrowBack = false;
							arrowFront.SetActive(true);
							arrowBack.SetActive(false);
							
							DisableArrowBG();
						}
					}
					else if(driveControl.GetDirection() == -1)
					{
						if(isArrowBack == false)
						{
							isArrowFront = false;
							isArrowBack = true;
							arrowFront.SetActive(false);
							arrowBack.SetActive(true);
							
							DisableArrowBG();
						}
					}
					else if(driveControl.GetDirection() == 0)
					{
						if(isArrowFront || isArrowBack)
						{
							DisableArrow();
							EnableArrowBG();
						}
					}
				}
			}
			
			// Tracking advances only on frames with new camera data, so stopCount and smoothing
			// move once per camera frame, not once per Update.
			if(webCamTexture.didUpdateThisFrame) 
			{
				OpencvUtils.webCamTextureToMat(webCamTexture, rgbaMat, colors);
				
				// OpenCV flip codes: 1 is horizontal, 0 vertical, -1 both. Front cameras at 0 or
				// 270 degrees flip horizontally and at 90 or 180 vertically. Back cameras flip
				// both ways only at 180 or 270.
				if(webCamDevice.isFrontFacing)
				{
					if(webCamTexture.videoRotationAngle == 0)
					{
						OpenCVCore.flip(rgbaMat, rgbaMat, 1);
					}
					else if(webCamTexture.videoRotationAngle == 90)
					{
						OpenCVCore.flip(rgbaMat, rgbaMat, 0);
					}
					
					if(webCamTexture.videoRotationAngle == 180)
					{
						OpenCVCore.flip(rgbaMat, rgbaMat, 0);
					}
					else if(webCamTexture.videoRotationAngle == 270)
					{
						OpenCVCore.flip(rgbaMat, rgbaMat, 1);
					}
				}
				else
				{
					if(webCamTexture.videoRotationAngle == 180)
					{
						OpenCVCore.flip(rgbaMat, rgbaMat, -1);
					}
					else if(webCamTexture.videoRotationAngle == 270)
					{
						OpenCVCore.flip(rgbaMat, rgbaMat, -1);
					}
				}
				
				// With no previous points, the frame is stored as both previous and current, so
				// the flow call compares the frame with itself. Up to 40 corners are found at
				// quality 0.01 with at least 10 pixels between them.
				if(mMOP2fptsPrev.rows() == 0)
				{
					Imgproc.cvtColor(rgbaMat, matOpFlowThis, Imgproc.COLOR_RGBA2GRAY);
					
					matOpFlowThis.copyTo(matOpFlowPrev);

					
					Imgproc.goodFeaturesToTrack(matOpFlowPrev, MOPcorners, iGFFTMax, 0.01, 10);
					
					mMOP2fptsPrev.fromArray(MOPcorners.toArray());
					
					mMOP2fptsPrev.copyTo(mMOP2fptsSafe);
				}
				else
				{
					// The last gray frame becomes the previous frame before the new conversion.
					// The previous points come from mMOP2fptsSafe before it is overwritten, so
					// tracking starts from the last frame's detections; swapping these two copies
					// would track from the current corners.
					matOpFlowThis.copyTo(matOpFlowPrev);
					
					Imgproc.cvtColor(rgbaMat, matOpFlowThis, Imgproc.COLOR_RGBA2GRAY);
					
					Imgproc.goodFeaturesToTrack(matOpFlowThis, MOPcorners, iGFFTMax, 0.01, 10);
					mMOP2fptsThis.fromArray(MOPcorners.toArray());
					
					mMOP2fptsSafe.copyTo(mMOP2fptsPrev);
					mMOP2fptsThis.copyTo(mMOP2fptsSafe);
				}
				
				// Writes the tracked positions into mMOP2fptsThis, overwriting the corners just
				// detected, and gives each point a status.
				Video.calcOpticalFlowPyrLK(matOpFlowPrev, matOpFlowThis, mMOP2fptsPrev, mMOP2fptsThis, mMOBStatus, mMOFerr);
				
				if(mMOBStatus.empty() == false)
				{
					List<Point> cornersPrev = mMOP2fptsPrev.toList();
					List<Point> cornersThis = mMOP2fptsThis.toList();
					List<byte> byteStatus = mMOBStatus.toList();
					
					int pointLimit = byteStatus.Count - 1;
					
					float FinalAverageX = 0;
					float FinalAverageY = 0;
					
					float CalcX = 0;
					float CalcY = 0;
					
					int ptCount = 0;
					
					List<int> ptFirst = new List<int>();
					List<int> ptSecond = new List<int>();
					List<int> ptThird = new List<int>();
					List<int> ptFourth = new List<int>();
					List<int> ptPick = new List<int>();
					
					// Sorts each tracked point by the signs of its displacement into four groups.
					// A point with a zero component joins no group.
					for(int i = 0; i < pointLimit; i++)
					{
						if(byteStatus[i] == 1)
						{
							Point pt = cornersThis[i];
							Point pt2 = cornersPrev[i];
							
							CalcX = (float)(pt.x - pt2.x);
							CalcY = (float)(pt.y - pt2.y);
							
							if(CalcY > 0 && CalcX < 0)
							{
								ptFirst.Add(i);
							}
							else if(CalcY > 0 && CalcX > 0)
							{
								ptSecond.Add(i);
							}
							else if(CalcY < 0 && CalcX < 0)
							{
								ptThird.Add(i);
							}
							else if(CalcY < 0 && CalcX > 0)
							{
								ptFourth.Add(i);
							}						
						}
					}
					
					// Pairwise comparisons pick the largest group, and a tie goes to the group
					// compared second. For example, counts 5,3,4,2 pick the first group, while
					// 4,1,4,0 pick the third.
					if(ptFirst.Count > ptSecond.Count)
					{
						if(ptThird.Count > ptFourth.Count)
						{
							if(ptFirst.Count > ptThird.Count)
							{
								ptPick = ptFirst;
							}
							else
							{
								ptPick = ptThird;
							}
						}
						else
						{
							if(ptFirst.Count > ptFourth.Count)
							{
								ptPick = ptFirst;
							}
							else
							{
								ptPick = ptFourth;
							}
						}
					}
					else
					{
						if(ptThird.Count > ptFourth.Count)
						{
							if(ptSecond.Count > ptThird.Count)
							{
								ptPick = ptSecond;
							}
							else
							{
								ptPick = ptThird;
							}
						}
						else
						{
							if(ptSecond.Count> ptFourth.Count)
							{
								ptPick = ptSecond;
							}
							else
							{
								ptPick = ptFourth;
							}
						}
					}
					
					// Sums the displacement of the chosen group only, so motion in the dominant
					// direction outweighs stray points.
					for(int i = 0; i < ptPick.Count; i++)
					{
						Point pt = cornersThis[ptPick[i]];
						Point pt2 = cornersPrev[ptPick[i]];
						
						CalcX = (float)(pt.x - pt2.x);
						CalcY = (float)(pt.y - pt2.y);
						
						ptCount++;
						
						FinalAverageX += CalcX;
						FinalAverageY += CalcY;
					}
					
					// Each new frame contributes 3% to prevPoint. For example, a steady CalcY of
					// 10 from 0 gives 0.3 and then 0.591.
					float smoothingWeight = 0.97f;
					float accelMagnitude = Mathf.Sqrt(Input.acceleration.x * Input.acceleration.x + Input.acceleration.y * Input.acceleration.y + Input.acceleration.z * Input.acceleration.z);
					
					// The zero check also avoids dividing by ptCount when the chosen group is
					// empty.
					averagePrevX = (FinalAverageX == 0) ? 0 : FinalAverageX / ptCount;
					averagePrevY = (FinalAverageY == 0) ? 0 : FinalAverageY / ptCount;
					
					// Rotation about x corrects vertical motion and rotation about y horizontal
					// motion. A scaled rate beyond 10 zeroes that axis instead. For example,
					// rotationRate.x 0.2 gives 4.2, turning averagePrevY 6 into CalcY 1.8, while
					// 0.6 gives 12.6, so CalcY becomes 0.
					float fCorX = Input.gyro.rotationRate.x * 21;
					float fCorY = Input.gyro.rotationRate.y * 21;
					
					if(fCorX > 10 || fCorX < -10)
					{
						CalcY = 0;
					}
					else
					{
						CalcY = averagePrevY - fCorX;
					}
					
					if(fCorY > 10 || fCorY < -10)
					{
						CalcX = 0;
					}
					else
					{
						CalcX = averagePrevX - fCorY;
					}
					
					if(FinalAverageY != 0 || FinalAverageX != 0)
					{
						if(CalcX != 0 || CalcY != 0)
						{
							// While armed, each frame with some motion, but with the mean within
							// 0.5 px on both axes, adds a magnitude sample. The sixth sample sets
							// the baseline to their mean and disarms calibration.
							if(isCheckAccelData == true)
							{
								if(averagePrevX < 0.5f && averagePrevX > -0.5f && averagePrevY < 0.5f && averagePrevY > -0.5f)
								{
									accelAverage.Add(accelMagnitude);
									
									if(accelAverage.Count > 5)
									{
										isCheckAccelData = false;
										
										accelMagnitude = 0;
										
										for(int i = 0; i < accelAverage.Count; i++)
										{
											accelMagnitude += accelAverage[i];
										}
										
										defaultAccel = accelMagnitude / accelAverage.Count;
									}
								}
							}
						}
					}
					
					// An axis whose raw sum is zero keeps its previous smoothed value.
					if(FinalAverageY != 0)
					{
						prevPoint.y = prevPoint.y * smoothingWeight + CalcY * (1 - smoothingWeight);
					}
					
					if(FinalAverageX != 0)
					{
						prevPoint.x = prevPoint.x * smoothingWeight + CalcX * (1 - smoothingWeight);
					}
					
					accelMagnitude -= defaultAccel;
					
					// Within 0.04 of the baseline counts as still. The seventh consecutive still
					// frame, and every still frame after it, zeroes prevPoint, reverses the active
					// pitch, or else roll, and clears control data. Any other frame resets the
					// count.
					if((accelMagnitude < 0.04f && accelMagnitude > -0.04f))
					{
						if(stopCount > 5)
						{
							prevPoint.x = 0;
							prevPoint.y = 0;
							
							if(bFlightMode == true)
							{
								if(flightControl.GetPitchDirection() != 0)
								{
									flightControl.ReverseStop(flightControl.GetPitchDirection());
								}
								else if(flightControl.GetRollDirection() != 0)
								{
									flightControl.ReverseStop(flightControl.GetRollDirection());
								}
								
								flightControl.ClearControlData();
							}
							else
							{
								driveControl.ClearControlData();
							}
						}
						else
						{
							stopCount += 1;
						}
						
					}
					else
					{
						stopCount = 0;
					}
					
					// The flight panel receives both axes; the drive panel receives only the
					// vertical value, with x fixed at 0.
					if(bFlightMode == true)
					{
						flightControl.SetControlData(prevPoint.x, prevPoint.y);
					}
					else
					{
						driveControl.SetControlData(0, prevPoint.y);
					}
				}
			}
		}
		
		#endregion
	}
}
