/*
 * Runs a guided drone-flight tutorial and then a free-flight landing game. Start launches two
 * coroutines: one loads the QuickMenu bundle, and the other waits until the scene and that bundle
 * are ready before it finds the scene objects. The StartScene callback handed to FadeScreen then
 * wires the controller callbacks and sets IsReady. After that, LateUpdate eases the camera into
 * place before it starts the tutorial. During the tutorial, a step machine keyed on
 * GlobalTutorial.instance.TutorialStep keeps the drone on straight legs between three helipads,
 * and coroutines blink hand and button prompts until the controller callbacks raise the guide-stop
 * flags they poll. CheckLanding confirms each touchdown after 3.5 s. The last touchdown calls
 * CompleteTutorial, which lays out eight pads for free flight, where landing on the target pad
 * advances HeliPadNum.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using Core.Lorvovan.Protocol;
using LanneBex.Common;
using LanneBex.Control;
using LanneBex.Global;
using LanneBex.Manager;
using Lorvovan.Menu;

namespace LanneBex.Tutorial
{
	/// <summary>
	/// Shared flow flags live in GlobalTutorial.instance, and this component reads and writes them
	/// every frame.
	/// </summary>
	public class TutorialMain : MonoBehaviour
	{
		/// <summary>
		/// Filled by WaitLoadScene from the loaded scene, so both stay null until that coroutine
		/// finishes.
		/// </summary>
		[HideInInspector] public Transform m_trMainCamera;
		[HideInInspector] public Transform m_trDrone;
		
		/// <summary>
		/// Nothing in this class assigns it; it is shown with its "LandingCount" clip while
		/// CheckLanding times a touchdown.
		/// </summary>
		[HideInInspector] public GameObject m_LandingCount;
				
		/// <summary>
		/// Activated and deactivated by the guide coroutines and by CompleteTutorial.
		/// </summary>
		[HideInInspector] public GameObject handButtonGuide;
		[HideInInspector] public GameObject handLeverGuide;
		
		/// <summary>
		/// Nothing in this class assigns it; StartScene hooks its lever and button callbacks.
		/// </summary>
		[HideInInspector] public SimulatorController m_DroneController;
		[HideInInspector] public HeliPad m_HeliPad;
		
		/// <summary>
		/// WaitLoadScene blocks until currentLoadAssetCount reaches this; in this class only
		/// LoadBundleQuickMenu increments that counter, once per run.
		/// </summary>
		public int maxLoadAssetCount;
		
		private GameObject m_Popup;
		private GameObject m_AppearEffect;
		
		private GameObject m_QuickMenuObject;
		
		private Transform trUiRoot;
		private UICamera m_Camera;
		private LoadSceneManager sceneManager;

		private TutorialDrone m_DroneControl;
		private FlightGuide m_Guide;
		private HeliPadGuide m_HeliPadGuide;
		
		private FadeScreen m_FadeScreen;

		private QuickMenu quickMenu;
		private StatusBar uiStatusBar;

		private TextAsset m_Text;

		/// <summary>
		/// Target camera pose set in StartScene; ProcCamera eases toward it, and landings snap
		/// straight back to it.
		/// </summary>
		private Vector3 m_vMainCameraPos;
		private Vector3 m_vMainCameraEuler;
		
		/// <summary>
		/// Drone pose captured in StartScene and restored after every landing and by
		/// CompleteTutorial.
		/// </summary>
		private Vector3 m_vDroneDefaultPos;
		private Vector3 m_vDroneDefaultEuler;
		private Vector3 m_vDroneRot;
		/// <summary>
		/// Holds the pairing mode that was active before StartScene switched it to Flight.
		/// </summary>
		private ModeLorvovan m_SaveMode;
		private int m_nLandingCount;

		private int m_nRotationStep;

		private int m_nFireworksOrderNum;
		private int m_nFireworksCount;
		
		private int currentLoadAssetCount;
		
		/// <summary>
		/// Three pads placed as pads 0 to 2 by PrepareTutorial for the guided legs.
		/// </summary>
		private Vector3[] tutorialHeliPadPos = { new Vector3(0.7f, 0.0012f, 1f), new Vector3(-0.8f, 0.0012f, 1.3f), new Vector3(-2f, 0.0012f, -1.174f) };
		/// <summary>
		/// Eight pads placed by CompleteTutorial for free flight; LandingSuccess wraps HeliPadNum
		/// past 7 back to 0 to match this count.
		/// </summary>
		private Vector3[] heliPadPos = { new Vector3(1f, 0.0012f, 1f), new Vector3(-1f, 0.0012f, 1f), new Vector3(1.2f, 0.0012f, -2f), new Vector3(-1.2f, 0.0012f, -2f), new Vector3(0f, 0.0012f, 1.7f), new Vector3(1.7f, 0.0012f, -0.5f), new Vector3(0f, 0.0012f, -2.5f), new Vector3(-1.7f, 0.0012f, -0.5f) };

		/// <summary>
		/// Six rows of five indices; EndTutorial picks a row with Random.Range(0, 5), which yields
		/// 0 to 4.
		/// </summary>
		private int[,] m_nFireworksOrder = new int[,]{ {0, 1, 2, 3, 4}, {1, 2, 3, 0, 4}, {2, 3, 0, 1, 4}, {3, 0, 1, 2, 4}, {0, 3, 1, 2, 4}, {1, 2, 0, 3, 4} };

		/// <summary>
		/// Time.time when the current landing countdown began; CheckLanding compares against it.
		/// </summary>
		private float m_fCheckLandingTime;

		private float m_fAbsoluteYaw;

		/// <summary>
		/// ProcCamera holds the camera still for one second after this time.
		/// </summary>
		private float checkReadyTime;
		
		private float m_fLastHeadingAngle;

		private bool m_isEnd;
		/// <summary>
		/// m_isLanding is true while a CheckLanding loop runs; m_isLandingCount is true once its
		/// 3.5 s countdown has started.
		/// </summary>
		private bool m_isLanding;
		private bool m_isLandingCount;
		private bool m_isTextLoading;
		private bool m_isFlight;
		private bool m_isTakeOff;
		/// <summary>
		/// True means no prompt is waiting, or the player has acted. The controller callbacks set
		/// these flags and the guide coroutines poll them every 0.05 s.
		/// </summary>
		private bool isButtonGuideStop;
		private bool isLeverGuideStop;
		/// <summary>
		/// isWaitLoadScene keeps LateUpdate idle until StartScene ends; isStartScene guards the
		/// Escape path, because quickMenu is null before StartScene.
		/// </summary>
		private bool isWaitLoadScene;
		private bool isStartScene;
		
		private void Awake()
		{
			// Set before any LateUpdate can run, so no frame touches the unset scene references.
			isWaitLoadScene = true;
		}
		
		private void Start()
		{
			// GameObject.Find returns null when the name is absent, so these lookups throw if the
			// UI or load manager objects are missing.
			sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();
			
			trUiRoot = GameObject.Find("UI Root").transform;

			m_FadeScreen = trUiRoot.FindChild("FadeScreen").GetComponent<FadeScreen>();
			// StartScene uses references that WaitLoadScene fills, so this callback must only fire
			// after that coroutine has finished.
			m_FadeScreen.m_StartScene = StartScene;

			m_Camera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();
			
			// Both coroutines run side by side; WaitLoadScene polls the counter that
			// LoadBundleQuickMenu bumps.
			StartCoroutine(LoadBundleQuickMenu());
			StartCoroutine(WaitLoadScene());
		}
		
		private void StartScene()
		{
			// Relies on LoadBundleQuickMenu having instantiated the menu; if the bundle failed to
			// load, m_QuickMenuObject is still null here.
			quickMenu = m_QuickMenuObject.GetComponent<QuickMenu>();
			// The scene's status bar (nothing here loads one, and a private field gets no scene value).
			uiStatusBar = trUiRoot.GetComponentInChildren<StatusBar>();
			uiStatusBar.buttonBackAction = ButtonBackAction;

			// Each lever or stop/takeoff callback only raises a guide-stop flag, while the release
			// callback begins step 1 from step 99.
			m_DroneController.dragLeftLeverAction = DragLeftLeverAction;
			m_DroneController.dragRightLeverAction = DragRightLeverAction;
			m_DroneController.pressStopAction = PressStopAction;
			m_DroneController.pressTakeoffAction = PressTakeoffAction;
			m_DroneController.releaseTakeoffAction = ReleaseTakeoffAction;

			m_nLandingCount = 0;
			GlobalTutorial.instance.HeliPadNum = 0;
			GlobalTutorial.instance.IsGameEnd = false;
			
			m_isEnd = false;
			m_isLanding = false;
			
			// Routes LateUpdate into CheckTutorialFlight and makes CheckLanding count tutorial
			// steps instead of scoring landings.
			GlobalTutorial.instance.IsTutorialControl = true;
			m_SaveMode = PairingManager.instance.m_ModeLorvovan;
			PairingManager.instance.m_ModeLorvovan = ModeLorvovan.Flight;
			
			m_vMainCameraPos = new Vector3(0, 1.6f, -1f);
			m_vMainCameraEuler = new Vector3(57.88969f, 0f, 0f);
			// Captured here, after WaitLoadScene found the spawned drone, so these are its spawn
			// pose.
			m_vDroneDefaultPos = m_trDrone.localPosition;
			m_vDroneDefaultEuler = m_trDrone.localEulerAngles;
			
			m_DroneControl.FindDroneChild();
			PrepareTutorial();
			
			m_HeliPad.SetDrone(m_trDrone);
			m_HeliPadGuide.SetDrone(m_trDrone);
			m_HeliPadGuide.SetCamera(m_trMainCamera);

			m_HeliPadGuide.SetFlightGuide(m_Guide);
			
			// Bitwise OR of three layer bits; the "Hide" layer that LandingSuccess moves the drone
			// to is not among them, so the main camera stops drawing it.
			m_trMainCamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Popup") | 1 << LayerMask.NameToLayer("Drone");

			m_HeliPad.EnableStar();
			// While IsReady is true, LateUpdate does nothing but ProcCamera, until the camera
			// arrives and StartTutorial clears the flag.
			GlobalTutorial.instance.IsReady = true;
			
			checkReadyTime = Time.time;
			
			isWaitLoadScene = false;
			isStartScene = true;
		}

		private void LateUpdate()
		{
			// Checked before the loading guard, so Escape consumes the frame even while loading,
			// but it only changes scene after StartScene and while no quick menu is open.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				if(isStartScene == true && quickMenu.IsSubMenuShow() == false && quickMenu.IsShow() == false)
					sceneManager.MoveScene("SimulatorMenu");
				return;
			}
			
			if(isWaitLoadScene == true) return;

			if(m_isEnd == true) return;
			
			if(GlobalTutorial.instance.IsReady == true)
			{
				ProcCamera();
				return;
			}

			if(GlobalTutorial.instance.IsTutorialControl == true)
			{
				CheckTutorialFlight();
			}
			
			// The camera tracks the drone in both tutorial and free flight.
			m_trMainCamera.LookAt(m_trDrone.position);

			m_DroneController.ProcLeverGauge();
			m_DroneController.ProcGyroIndicator();

			// In free flight both helipad components are told every frame that the drone is
			// flying.
			if(GlobalTutorial.instance.IsTutorialControl == false)
			{
				m_HeliPad.SetFlight(true);
				m_HeliPadGuide.SetFlight(true);
				
			}
		}
		
		private IEnumerator LoadBundleQuickMenu()
		{
			string stpath = Path.Combine (GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
			WWW wQuickMenu = new WWW(stpath);
			
			yield return wQuickMenu;
			// On error nothing is instantiated, but the counter below still advances, so
			// WaitLoadScene is not left waiting forever.
			if (wQuickMenu.error == null)
			{
				m_QuickMenuObject = Instantiate (wQuickMenu.assetBundle.mainAsset) as GameObject;
				SetTransform(m_QuickMenuObject.transform);
				
				// Unload(false) frees the bundle data but keeps the instantiated menu alive.
				wQuickMenu.assetBundle.Unload (false);
			}
			wQuickMenu.Dispose ();
			
			currentLoadAssetCount++;
		}
		
		private void ButtonBackAction()
		{
			GlobalInstance.Instance.ClearEventMask();
			sceneManager.MoveScene("SimulatorMenu");
		}
		
		/// <summary>
		/// Walks the whole hierarchy depth-first; any object named "MiniArrow" goes to the "Arrow"
		/// layer instead, while its children still get the requested layer.
		/// </summary>
		private void ChangeLayersRecursively(Transform trans, string name)
		{
			if(trans.name.Equals("MiniArrow"))
				trans.gameObject.layer = LayerMask.NameToLayer("Arrow");
			else
				trans.gameObject.layer = LayerMask.NameToLayer(name);	
			foreach (Transform child in trans)
				ChangeLayersRecursively(child, name);
		}
		
		/// <summary>
		/// Called right after TutorialStep changes: it stops the previous leg's arrow and starts
		/// the next one. Steps 5 and 11 only stop the arrow at touchdown, and steps 6 and 12 have
		/// no case, so arrows stay as they were.
		/// </summary>
		private void ChangeNextStep()
		{
			switch(GlobalTutorial.instance.TutorialStep)
			{
			case 1:		{	m_Guide.PlayArrow(m_Guide.arrowUP);	}		break;
			case 2:		{	m_Guide.StopArrow(m_Guide.arrowUP);		m_Guide.PlayArrow(m_Guide.arrowFront);	}		break;
			case 3:		{	m_Guide.StopArrow(m_Guide.arrowFront);	m_Guide.PlayArrow(m_Guide.arrowRight);	}		break;
			case 4:		{	m_Guide.StopArrow(m_Guide.arrowRight);	m_Guide.PlayArrow(m_Guide.arrowDown);	}		break;
			case 5:
			case 11:
			case 19:
						{	m_Guide.StopArrow(m_Guide.arrowDown);	}		break;
			case 7:		
			case 13:
						{	m_Guide.PlayArrow(m_Guide.arrowUP);	}		break;
			case 8:		{	m_Guide.StopArrow(m_Guide.arrowUP);		m_Guide.PlayArrow(m_Guide.arrowLeft);	}		break;
			case 9:		{	m_Guide.StopArrow(m_Guide.arrowLeft);	m_Guide.PlayArrow(m_Guide.arrowFront);	}		break;
			case 10:	{	m_Guide.StopArrow(m_Guide.arrowFront);	m_Guide.PlayArrow(m_Guide.arrowDown);	}		break;
			case 14:	{	m_Guide.StopArrow(m_Guide.arrowUP);		m_Guide.PlayArrow(m_Guide.arrowBack);	}		break;
			case 15:	{	m_Guide.StopArrow(m_Guide.arrowBack);	}		break;
			case 16:	{	m_Guide.PlayArrow(m_Guide.arrowFront);	}		break;
			case 17:	{	m_Guide.StopArrow(m_Guide.arrowFront);	m_Guide.PlayArrow(m_Guide.arrowDown);	}		break;
			case 18:	{	m_Guide.StopArrow(m_Guide.arrowDown);	}		break;
			}
		}
		
		/// <summary>
		/// Runs while m_isLanding is true; the tiny wait makes it resume about once per frame.
		/// </summary>
		private IEnumerator CheckLanding()
		{
			while(m_isLanding)
			{
				if(GlobalTutorial.instance.IsFlight == false)
				{
					if(m_isLandingCount == false)
					{
						// First grounded frame: start the 3.5 s countdown and show the counter
						// animation.
						m_fCheckLandingTime = Time.time;
						m_isLandingCount = true;
						m_LandingCount.SetActive(true);
						m_LandingCount.GetComponent<Animation>().Play("LandingCount");
					}
					else if(Time.time - m_fCheckLandingTime > 3.5f)
					{
						// During the tutorial a confirmed landing moves step 5 to 6, 11 to 12 or
						// 18 to 19. For the first two, CheckTutorialFlight then jumps straight to
						// the takeoff prompt.
						if(GlobalTutorial.instance.IsTutorialControl == true)
						{
							GlobalTutorial.instance.TutorialStep++;
							// Step 19 means the third pad's landing was confirmed, which ends the
							// guided part through LandingSuccess and CompleteTutorial.
							if(GlobalTutorial.instance.TutorialStep > 18)
							{
								GlobalTutorial.instance.IsFlight = false;
								GlobalTutorial.instance.HeliPadNum = 2;
								
								LandingSuccess();
								break;
							}
							GlobalTutorial.instance.HeliPadNum++;
							
							m_isLanding = false;
							m_isLandingCount = false;
							m_LandingCount.SetActive(false);
							
							if(GlobalTutorial.instance.IsTutorialControl == false)	m_HeliPad.EnableArrow();		
						}
						else
						{
							// In free flight LandingSuccess clears m_isLanding, which ends this
							// loop.
							LandingSuccess();
						}
					}
				}
				else if(m_isLandingCount == true)
				{
					// Taking off again during the countdown cancels it; a later DroneLanding(true)
					// must start a new loop.
					LandingFail();
				}
				yield return new WaitForSeconds(0.001f);
			}
		}
		
		/// <summary>
		/// Returns false when eulerY lies strictly within checkAngle degrees of fYaw on the 0–360
		/// circle, and true otherwise. For example, fYaw 258 and eulerY 260 with angle 5 give a
		/// window of 253–263, so the result is false.
		/// </summary>
		private bool CheckRotationArea(float fYaw, float eulerY, float checkAngle)
		{
			float nMinAreaMin = 360f - checkAngle, nMinAreaMax = checkAngle;
			// Bounds are wrapped into 0–360. For fYaw 2 and angle 5 this gives min 357 and max 7,
			// a window that crosses zero.
			float nAreaMin = fYaw - checkAngle < 0 ? fYaw - checkAngle + 360f : fYaw - checkAngle;
			float nAreaMax = fYaw + checkAngle > 360 ? fYaw + checkAngle - 360f : fYaw + checkAngle;
			
			// When the window crosses zero it is two pieces, so the test uses OR; otherwise it
			// uses AND on a single interval.
			if(fYaw > nMinAreaMin)
			{
				if(eulerY > nAreaMin || eulerY < nAreaMax) return false;
				else return true;
			}
			else if(fYaw < nMinAreaMax)
			{
				if(eulerY > nAreaMin || eulerY < nAreaMax) return false;
				else return true;
			}
			else
			{
				if(eulerY > nAreaMin && eulerY < nAreaMax)	return false;
				else return true;
			}
		}
		
		/// <summary>
		/// Each frame it checks whether the drone reached the current leg's goal, advances the step
		/// and starts the next guide, and then clamps the position so the drone cannot stray off
		/// the current leg.
		/// </summary>
		private void CheckTutorialFlight()
		{
			Vector3 vPos = m_trDrone.position;

			// checkY is the cruise height above a pad, and checkMaxY is the height below which the
			// drone counts as touched down.
			float checkY = 0.9f;
			float checkMaxY = 0.05f;
			
			switch(GlobalTutorial.instance.TutorialStep)
			{
			case 1:
				if( vPos.y >= m_HeliPad.height[0].position.y + checkY )
				{
					GlobalTutorial.instance.TutorialStep = (GlobalTutorial.instance.TutorialStep == 1)?2:14;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Forward));
				}

				vPos.x = 0f;
				vPos.z = m_vDroneDefaultPos.z;
				break;
			case 2:
				if(vPos.z >= m_HeliPad.height[0].position.z)
				{
					GlobalTutorial.instance.TutorialStep = 3;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Right));
				}
				
				vPos.x = 0f;
				vPos.y = m_HeliPad.height[0].position.y + checkY;
				// z is clamped between the spawn z and pad 0's z. For example, with spawn z 0 and
				// pad z 1, a z of 1.3 becomes 1.
				vPos.z = vPos.z < m_vDroneDefaultPos.z ? m_vDroneDefaultPos.z : vPos.z > m_HeliPad.height[0].position.z ? m_HeliPad.height[0].position.z : vPos.z;
				break;
			case 3:
				if(vPos.x >= m_HeliPad.height[0].position.x)
				{
					GlobalTutorial.instance.TutorialStep = 4;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Down));
				}
				
				vPos.x = vPos.x < 0f ? 0f : vPos.x > m_HeliPad.height[0].position.x ? m_HeliPad.height[0].position.x : vPos.x;
				vPos.y = m_HeliPad.height[0].position.y + checkY;
				vPos.z = m_HeliPad.height[0].position.z;
				break;
			case 4:
				if(vPos.y < m_HeliPad.height[0].position.y + checkMaxY)
				{
					GlobalTutorial.instance.TutorialStep = 5;
					ChangeNextStep();
					// Raising the flag first lets the running lever-guide loop hide the hand
					// before the stop-button prompt starts.
					isLeverGuideStop = true;
					StartCoroutine(ProcStopGuide());
				}
				vPos.x = m_HeliPad.m_vHeliPadPos[0].x;
				vPos.y = vPos.y > m_HeliPad.height[0].position.y + checkY ? m_HeliPad.height[0].position.y + checkY : vPos.y;
				vPos.z = m_HeliPad.height[0].position.z;

				break;
			// Holds the drone on pad 0 and caps its height; only CheckLanding can advance from
			// here.
			case 5:
				vPos.x = m_HeliPad.height[0].position.x;
				vPos.y = vPos.y > m_HeliPad.height[0].position.y + checkMaxY ? m_HeliPad.height[0].position.y + checkMaxY : vPos.y;
				vPos.z = m_HeliPad.height[0].position.z;
				break;
			// Reached from CheckLanding's increment; it immediately moves to the climb step and
			// starts the takeoff-button prompt.
			case 6:
			case 12:
				GlobalTutorial.instance.TutorialStep = (GlobalTutorial.instance.TutorialStep == 6)?7:13;
				ChangeNextStep();
				StartCoroutine(ProcTakeoffGuide());
				break;
			case 7:
				// Climb at pad 0's x/z until the height target taken from pad 1 is reached.
				if(vPos.y >= m_HeliPad.height[1].position.y + checkY)
				{
					GlobalTutorial.instance.TutorialStep = 8;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Left));
				}
				
				vPos.x = m_HeliPad.height[0].position.x;
				vPos.y = vPos.y > m_HeliPad.height[1].position.y + checkY ? m_HeliPad.height[1].position.y + checkY : vPos.y;
				vPos.z = m_HeliPad.height[0].position.z;
				break;
			case 8:
				// Left leg: x runs from pad 0's x down to pad 1's x.
				if(vPos.x <= m_HeliPad.height[1].position.x)
				{
					GlobalTutorial.instance.TutorialStep = 9;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Forward));
				}
				
				vPos.x = vPos.x > m_HeliPad.height[0].position.x ? m_HeliPad.height[0].position.x : vPos.x < m_HeliPad.height[1].position.x ? m_HeliPad.height[1].position.x : vPos.x;
				vPos.y = m_HeliPad.height[1].position.y + checkY;
				vPos.z = m_HeliPad.height[0].position.z;
				break;
			case 9:
				if(vPos.z >= m_HeliPad.height[1].position.z)
				{
					GlobalTutorial.instance.TutorialStep = 10;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Down));
				}
				
				vPos.x = m_HeliPad.height[1].position.x;
				vPos.y = m_HeliPad.height[1].position.y + checkY;
				vPos.z = vPos.z < m_HeliPad.height[0].position.z ? m_HeliPad.height[0].position.z : vPos.z > m_HeliPad.height[1].position.z ? m_HeliPad.height[1].position.z : vPos.z;
				
				break;
			case 10:
				if(vPos.y < m_HeliPad.height[1].position.y + checkMaxY)
				{
					GlobalTutorial.instance.TutorialStep = 11;
					ChangeNextStep();
					isLeverGuideStop = true;
					StartCoroutine(ProcStopGuide());
				}
				vPos.x = m_HeliPad.height[1].position.x;
				vPos.y = vPos.y > m_HeliPad.height[1].position.y + checkY ? m_HeliPad.height[1].position.y + checkY : vPos.y;
				vPos.z = m_HeliPad.height[1].position.z;
				break;
			case 11:
				vPos.x = m_HeliPad.height[1].position.x;
				vPos.y = vPos.y > m_HeliPad.height[1].position.y + checkMaxY ? m_HeliPad.height[1].position.y + checkMaxY : vPos.y;
				vPos.z = m_HeliPad.height[1].position.z;
				break;
			case 13:
				// Climb above pad 1 until the height target taken from pad 2 is reached.
				if(vPos.y >= m_HeliPad.height[2].position.y + checkY)
				{
					GlobalTutorial.instance.TutorialStep = 14;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Backward));
				}

				vPos.x = m_HeliPad.height[1].position.x;
				vPos.y = vPos.y > m_HeliPad.height[2].position.y + checkY ? m_HeliPad.height[2].position.y + checkY : vPos.y;
				vPos.z = m_HeliPad.height[1].position.z;
				break;
			case 14:
				// Backward leg: z is capped only from above, at pad 1's z.
				if(vPos.z <= m_HeliPad.height[2].position.z)
				{
					GlobalTutorial.instance.TutorialStep = 15;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Yaw));
				}
				
				vPos.x = m_HeliPad.height[1].position.x;
				vPos.y = m_HeliPad.height[2].position.y + checkY;
				vPos.z = vPos.z > m_HeliPad.height[1].position.z ? m_HeliPad.height[1].position.z : vPos.z;
				break;
			case 15:
				vPos.x = m_HeliPad.height[1].position.x;
				vPos.y = m_HeliPad.height[2].position.y + checkY;
				vPos.z = m_HeliPad.height[2].position.z;
				
				// Advances once the drone's yaw is within 5 degrees of 260.
				if(!CheckRotationArea(m_trDrone.localEulerAngles.y, 260, 5))
				{
					GlobalTutorial.instance.TutorialStep = 16;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Forward));
				}
				break;

			case 16:
				// After the turn the leg runs from pad 1's x down to pad 2's x, and x is clamped
				// to that range.
				if(vPos.x < m_HeliPad.height[2].position.x)
				{
					GlobalTutorial.instance.TutorialStep = 17;
					ChangeNextStep();
					StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Down));
				}
				
				vPos.x = vPos.x < m_HeliPad.height[2].position.x ? m_HeliPad.height[2].position.x : vPos.x > m_HeliPad.height[1].position.x ? m_HeliPad.height[1].position.x : vPos.x;
				vPos.y = m_HeliPad.height[2].position.y + checkY;
				vPos.z = m_HeliPad.height[2].position.z;
				
				break;
			case 17:
				if(vPos.y < m_HeliPad.height[2].position.y + checkMaxY)
				{
					GlobalTutorial.instance.TutorialStep = 18;
					ChangeNextStep();
					isLeverGuideStop = true;
					StartCoroutine(ProcStopGuide());
				}
				
				vPos.x = m_HeliPad.height[2].position.x;
				vPos.y = vPos.y > m_HeliPad.height[2].position.y + checkY ? m_HeliPad.height[2].position.y + checkY : vPos.y;
				vPos.z = m_HeliPad.height[2].position.z;
				break;
			// Holds on pad 2 until CheckLanding raises the step past 18.
			case 18:
				vPos.x = m_HeliPad.height[2].position.x;
				vPos.y = vPos.y > m_HeliPad.height[2].position.y + checkMaxY ? m_HeliPad.height[2].position.y + checkMaxY : vPos.y;
				vPos.z = m_HeliPad.height[2].position.z;
				break;
			}
			
			// The clamped vector is written back every frame, which pins the drone to the leg.
			m_trDrone.localPosition = vPos;
		}
		
		/// <summary>
		/// Switches from the guided tutorial to free flight; it is reached from LandingSuccess
		/// while IsTutorialControl is still true.
		/// </summary>
		private void CompleteTutorial()
		{
			Debug.Log("1.CompleteTutorial");
			GlobalTutorial.instance.IsTutorialControl = false;

			m_HeliPad.DisableArrow();
			m_HeliPadGuide.SetFlight(false);
			
			m_DroneController.DisableControl();
			
			// Raising both flags lets any waiting guide coroutine exit on its next poll.
			isButtonGuideStop = true;
			isLeverGuideStop = true;
			handButtonGuide.SetActive(false);
			handLeverGuide.SetActive(false);

			Vector3 vPos = new Vector3(0f, 0f, 0f);
			for(int i = 0; i < 8; i++)
			{
				vPos = heliPadPos[i];
				m_HeliPad.SetPosition(i, vPos);
				m_HeliPadGuide.SetHeliPadPosition(i, vPos);
			}
			m_HeliPad.SetStepTwoPosition();
			
			m_HeliPadGuide.CheckDirection();
			
			GlobalTutorial.instance.HeliPadNum = 0;
			
			// releaseTakeoffAction stays hooked, but ReleaseTakeoffAction does nothing once
			// IsTutorialControl is false.
			m_DroneController.dragLeftLeverAction = null;
			m_DroneController.dragRightLeverAction = null;
			m_DroneController.pressStopAction = null;
			m_DroneController.pressTakeoffAction = null;
			
			m_trMainCamera.position = m_vMainCameraPos;
			m_trMainCamera.eulerAngles = m_vMainCameraEuler;
			m_trDrone.localPosition = m_vDroneDefaultPos;
			m_trDrone.localEulerAngles = m_vDroneDefaultEuler;
		}
		
		private void DisableAppearEffect()
		{
			// Cancels any still-pending Invoke of itself before hiding the effect.
			CancelInvoke("DisableAppearEffect");
			m_AppearEffect.SetActive(false);
		}
		
		private void DragLeftLeverAction()
		{
			isLeverGuideStop = true;
		}
		
		private void DragRightLeverAction()
		{
			isLeverGuideStop = true;
		}
		
		/// <summary>
		/// Public landing signal. The m_isLanding guard ensures only one CheckLanding loop runs at
		/// a time, and a lift-off while landing resets the countdown.
		/// </summary>
		public void DroneLanding(bool isLanding)
		{
			if(isLanding)
			{
				if(m_isLanding == false)
				{
					m_isLanding = true;
					StartCoroutine(CheckLanding());
				}
			}
			else
			{
				if(m_isLanding == true) {	LandingFail();	}
				m_isLanding = false;
			}
		}
		
		/// <summary>
		/// Called every 0.1 s by EndTutorial's InvokeRepeating; on the fifth call the count exceeds
		/// 4, so it resets and cancels the repeat.
		/// </summary>
		private void EnableClearFireworks()
		{
			m_nFireworksCount++;
			if(m_nFireworksCount > 4)
			{
				m_nFireworksCount = 0;
				CancelInvoke("EnableClearFireworks");
			}
		}
		
		private void EndClearFireworks()
		{
			CancelInvoke("EndClearFireworks");
		}
		
		/// <summary>
		/// Limits UI camera events to the Default layer and resets the controller's default
		/// position.
		/// </summary>
		public void EndFlightReadyAniAni()
		{
			m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
			m_DroneController.SetDefaultPosition();
		}
		
		/// <summary>
		/// Records the yaw at flight start; in free flight it also shows the helipad arrow.
		/// </summary>
		public void StartFlight()
		{
			m_fAbsoluteYaw = m_trDrone.localEulerAngles.y;
			
			GlobalTutorial.instance.IsFlight = false;
			if(GlobalTutorial.instance.IsTutorialControl == false)	m_HeliPad.EnableArrow();
		}
		
		private void EndNextStep()
		{
		}
		
		/// <summary>
		/// m_isEnd makes LateUpdate return right after the Escape check from now on.
		/// </summary>
		private void EndTutorial()
		{
			Debug.Log("1.EndTutorial");
			m_isEnd = true;
			m_isLanding = false;
			
			GlobalTutorial.instance.IsFlight = false;
			GlobalTutorial.instance.IsGameEnd = true;
			GlobalTutorial.instance.TutorialStep = 0;
			
			if(m_LandingCount.activeSelf) m_LandingCount.SetActive(false);

			m_nFireworksCount = 0;
			m_nFireworksOrderNum = Random.Range(0, 5);
			InvokeRepeating("EnableClearFireworks", 0.1f, 0.1f);
			
		}
		
		/// <summary>
		/// Shows the hand and plays the clip for the action; other actions leave the hand shown
		/// with no new clip.
		/// </summary>
		private void PlayHandLeverAction(SimulatorController.LeverAction leverAction)
		{
			handLeverGuide.SetActive(true);
			switch(leverAction)
			{
			case SimulatorController.LeverAction.Lever_Up:		{		handLeverGuide.GetComponent<Animation>().Play("Hand_lever_up");	}		break;
			case SimulatorController.LeverAction.Lever_Down:		{		handLeverGuide.GetComponent<Animation>().Play("Hand_lever_down");	}		break;
			case SimulatorController.LeverAction.Lever_Forward:		{		handLeverGuide.GetComponent<Animation>().Play("Hand_lever_forward");	}		break;
			case SimulatorController.LeverAction.Lever_Backward:		{		handLeverGuide.GetComponent<Animation>().Play("Hand_lever_backward");	}		break;
			case SimulatorController.LeverAction.Lever_Left:		{		handLeverGuide.GetComponent<Animation>().Play("Hand_lever_left");	}		break;
			case SimulatorController.LeverAction.Lever_Right:		{		handLeverGuide.GetComponent<Animation>().Play("Hand_lever_right");	}		break;
			case SimulatorController.LeverAction.Lever_Yaw:		{		handLeverGuide.GetComponent<Animation>().Play("Hand_lever_yaw");	}		break;
			}
		}
		
		/// <summary>
		/// Stops the drone and places the three tutorial pads in both HeliPad and HeliPadGuide
		/// before StartScene gives them the drone.
		/// </summary>
		private void PrepareTutorial()
		{
			m_DroneControl.DroneStop();
			
			Vector3 vPos = new Vector3(0f, 0f, 0f);
			for(int i = 0; i < 3; i++)
			{
				vPos = tutorialHeliPadPos[i];
				m_HeliPad.SetPosition(i, vPos);
				m_HeliPadGuide.SetHeliPadPosition(i, vPos);
			}
			m_HeliPad.SetStepOnePosition();
		}
		
		private void PressStopAction()
		{
			isButtonGuideStop = true;
		}
		
		private void PressTakeoffAction()
		{
			isButtonGuideStop = true;
		}
		
		/// <summary>
		/// Ends when the camera's y or z exactly equals its target; the OR means reaching either
		/// axis is enough, after which the tutorial starts.
		/// </summary>
		private void ProcCamera()
		{
			if( Time.time - checkReadyTime < 1 )
				return;

			if(m_trMainCamera.position.y == 1.6f || m_trMainCamera.position.z == -1f)
			{
				GlobalTutorial.instance.IsReady = false;
				StartTutorial();
				return;
			}
			
			float fGoal;
			float fSmoothTime = 5;
			// The velocity is a new local each call, so SmoothDamp carries no speed between
			// frames, and every frame starts from these fixed speeds with a 5 s smooth time.
			Vector3 vVelocity = new Vector3(0f, 0.07f, -0.04375f);
			
			Vector3 vGoalCamera = Vector3.zero;
			vGoalCamera.y = Mathf.SmoothDamp (m_trMainCamera.position.y, m_vMainCameraPos.y, ref vVelocity.y, fSmoothTime);
			vGoalCamera.z = Mathf.SmoothDamp (m_trMainCamera.position.z, m_vMainCameraPos.z, ref vVelocity.z, fSmoothTime);
			
			fGoal = 0f;
			Vector3 vCameraEuler = Vector3.zero;
			// Pitch goes in two phases. While z is still at or above -0.6 (the start is -0.16) it
			// eases toward 0, and past that it eases toward the target pitch.
			if(m_trMainCamera.position.z >= -0.6f)
			{
				fGoal = 0f;
				vVelocity = new Vector3(-7f, 0f, 0f);
				vCameraEuler.x = Mathf.SmoothDamp (m_trMainCamera.eulerAngles.x, fGoal, ref vVelocity.x, fSmoothTime);
			}
			else
			{
				fGoal = m_vMainCameraEuler.x;
				vVelocity = new Vector3(6.8f, 0f, 0f);
				vCameraEuler.x = Mathf.SmoothDamp (m_trMainCamera.eulerAngles.x, fGoal, ref vVelocity.x, fSmoothTime);
			}
			
			Vector3 vGoalCameraEuler = new Vector3(vCameraEuler.x, m_trMainCamera.eulerAngles.y, m_trMainCamera.eulerAngles.z);
			// Slerp clamps t to 1, and Time.time here is at least checkReadyTime plus 1, so the
			// result is the goal value itself.
			m_trMainCamera.eulerAngles = Vector3.Slerp(m_trMainCamera.eulerAngles, vGoalCameraEuler, Time.time);
			
			Vector3 vNewCameraPos = new Vector3(m_trMainCamera.position.x, vGoalCamera.y, vGoalCamera.z);
			m_trMainCamera.position = Vector3.Slerp(m_trMainCamera.position, vNewCameraPos, Time.time);
		}
		
		/// <summary>
		/// If a previous lever guide is still waiting (flag false), this call only switches the
		/// controller's lever action and exits at once. It leaves the earlier loop to hide the hand
		/// when the player drags a lever.
		/// </summary>
		private IEnumerator ProcLeverGuide(SimulatorController.LeverAction leverAction)
		{
			bool isEnd = isLeverGuideStop == true?false:true;
			
			handButtonGuide.SetActive(false);
			if(isLeverGuideStop == true)
			{
				isLeverGuideStop = false;
				PlayHandLeverAction(leverAction);
			}
			m_DroneController.PlayLeverAction(leverAction);
			
			while(isEnd == false)
			{
				yield return new WaitForSeconds(0.05f);
				if(isLeverGuideStop == true)
				{
					isEnd = true;
					handLeverGuide.SetActive(false);
					m_DroneController.StopLeverAction ();
				}
			}
		}
		
		/// <summary>
		/// Shows the hand at once and blinks the stop button. The button turns on 1 s after
		/// checkTime and off at 3 s, and checkTime then resets, giving 1 s off and 2 s on per cycle
		/// until the stop press.
		/// </summary>
		private IEnumerator ProcStopGuide()
		{
			bool isEnd = false;
			bool isButtonOn = false;
			float checkTime = Time.time;
			isButtonGuideStop = false;
			handLeverGuide.SetActive(false);
			m_DroneController.StopLeverAction();
			
			handButtonGuide.SetActive(true);
			while(isEnd == false)
			{
				yield return new WaitForSeconds(0.05f);
				if(isButtonGuideStop == true)
				{
					isEnd = true;
					handButtonGuide.SetActive(false);
				}
				else if(isButtonOn == false && Time.time - checkTime >= 1f)
				{
					isButtonOn = true;
					m_DroneController.EnablePressStopButton();
				}
				else if(isButtonOn == true && Time.time - checkTime >= 3f)
				{
					isButtonOn = false;
					checkTime = Time.time;
					m_DroneController.DisablePressStopButton();
				}
			}
		}
		
		/// <summary>
		/// The timeline from the start at t is: hand shown at t+1 (checkTime reset), button on at
		/// t+2, off at t+4, on at t+5, and so on, until the takeoff press sets the flag.
		/// </summary>
		private IEnumerator ProcTakeoffGuide()
		{
			bool isEnd = false;
			bool isStart = false;
			bool isButtonOn = false;
			float checkTime = Time.time;
			isButtonGuideStop = false;
			handLeverGuide.SetActive(false);
			m_DroneController.StopLeverAction();
			while(isEnd == false)
			{
				yield return new WaitForSeconds(0.05f);
				if(isButtonGuideStop == true)
				{
					isEnd = true;
					handButtonGuide.SetActive(false);
				}
				else if(isStart == false && Time.time - checkTime >= 1f)
				{
					isStart = true;
					checkTime = Time.time;
					handButtonGuide.SetActive(true);
				}
				else if(isButtonOn == false && Time.time - checkTime >= 1f)
				{
					isButtonOn = true;
					m_DroneController.EnablePressTakeoffButton();
				}
				else if(isButtonOn == true && Time.time - checkTime >= 3f)
				{
					isButtonOn = false;
					checkTime = Time.time;
					m_DroneController.DisablePressTakeoffButton();
				}
			}
		}

		/// <summary>
		/// Only resets the countdown state and hides the counter; the step is not changed.
		/// </summary>
		private void LandingFail()
		{
			m_isLanding = false;
			m_isLandingCount = false;
			m_LandingCount.SetActive(false);
		}
		
		/// <summary>
		/// Resets flight state, then either finishes the tutorial or scores a free-flight landing,
		/// and always respawns the drone at its default pose.
		/// </summary>
		private void LandingSuccess()
		{
			m_isLanding = false;
			m_isLandingCount = false;

			GlobalTutorial.instance.IsFlight = false;
			m_DroneControl.m_fStopY = 0;
			m_LandingCount.SetActive(false);
			
			m_HeliPad.DisableArrow();
			m_HeliPad.SetFlight(false);
			m_HeliPadGuide.InitGuide();
			m_DroneControl.InitControl();
			m_DroneControl.DroneStop();
			
			if(GlobalTutorial.instance.IsTutorialControl == true)
			{
				CompleteTutorial();
			}
			else
			{
				m_nLandingCount++;
				
				// Only landing on the target pad advances it. For example, target 7 landed on
				// becomes 8 and then wraps to 0.
				if(GlobalTutorial.instance.HeliPadNum == m_HeliPad.GetLandingHeliPad()) {GlobalTutorial.instance.HeliPadNum++;}
				if(GlobalTutorial.instance.HeliPadNum > 7) {GlobalTutorial.instance.HeliPadNum = 0;}
			}
			
			// The drone is hidden while it jumps back to spawn. ShowDrone restores its layer after
			// 0.5 s, and the appear effect turns off after 1.0 s.
			ChangeLayersRecursively(m_trDrone, "Hide");
			m_trMainCamera.position = m_vMainCameraPos;
			m_trMainCamera.eulerAngles = m_vMainCameraEuler;
			m_trDrone.localPosition = m_vDroneDefaultPos;
			m_trDrone.localEulerAngles = m_vDroneDefaultEuler;
			
			m_AppearEffect.SetActive(true);
			
			Invoke("ShowDrone", 0.5f);
			Invoke("DisableAppearEffect", 1.0f);
		}
		
		/// <summary>
		/// Releasing takeoff in the tutorial starts the up-lever guide and arrow; the first release
		/// also moves the step from 99 to 1.
		/// </summary>
		private void ReleaseTakeoffAction()
		{
			if(GlobalTutorial.instance.IsTutorialControl == true)
			{
				StartCoroutine(ProcLeverGuide(SimulatorController.LeverAction.Lever_Up));
				
				m_Guide.gameObject.SetActive(true);
				m_Guide.PlayArrow(m_Guide.arrowUP);
				
				
				if(GlobalTutorial.instance.TutorialStep == 99) {	GlobalTutorial.instance.TutorialStep = 1;	}
			}
		}
		
		/// <summary>
		/// Maps a digit from 0 to 9 to its sprite name; any other value leaves the sprite
		/// unchanged.
		/// </summary>
		private void SetNumSprite(UISprite spr, int nNum)
		{
			switch(nNum)
			{
			case 0:		{	spr.spriteName = "num_0";	}		break;
			case 1:		{	spr.spriteName = "num_1";	}		break;
			case 2:		{	spr.spriteName = "num_2";	}		break;
			case 3:		{	spr.spriteName = "num_3";	}		break;
			case 4:		{	spr.spriteName = "num_4";	}		break;
			case 5:		{	spr.spriteName = "num_5";	}		break;
			case 6:		{	spr.spriteName = "num_6";	}		break;
			case 7:		{	spr.spriteName = "num_7";	}		break;
			case 8:		{	spr.spriteName = "num_8";	}		break;
			case 9:		{	spr.spriteName = "num_9";	}		break;
			}
		}
		
		/// <summary>
		/// Parents the loaded menu under the UI root at unit scale, 700 units toward negative z.
		/// </summary>
		private void SetTransform(Transform tObj)
		{
			tObj.parent = trUiRoot;
			tObj.localScale = new Vector3(1f, 1f, 1f);
			tObj.localPosition = new Vector3(0, 0, -700);
		}
		
		private void ShowDrone()
		{
			CancelInvoke("ShowDrone");
			ChangeLayersRecursively(m_trDrone, "Drone");
		}
		
		/// <summary>
		/// isLeverGuideStop starts true so that the first ProcLeverGuide actually plays the hand
		/// animation. ProcTakeoffGuide clears isButtonGuideStop for itself.
		/// </summary>
		private void StartTutorial()
		{
			m_trMainCamera.position = m_vMainCameraPos;
			m_DroneController.gameObject.SetActive(true);
			
			isButtonGuideStop = true;
			isLeverGuideStop = true;
			
			// Step 99 has no case in CheckTutorialFlight, so the drone is not clamped until the
			// takeoff release sets step 1.
			GlobalTutorial.instance.TutorialStep = 99;
			StartCoroutine(ProcTakeoffGuide());

			StartFlight();
		}
		
		/// <summary>
		/// Polls every 0.1 s until the scene reports it is loaded and enough assets have been
		/// counted.
		/// </summary>
		private IEnumerator WaitLoadScene()
		{
			while(true)
			{
				yield return new WaitForSeconds(0.1f);
				if(LanneBex.Global.GlobalInstance.Instance.IsSceneLoadComplete == true && currentLoadAssetCount >= maxLoadAssetCount)
					break;
			}
			
			// The objects are found by their instance names, so they must already exist when the
			// loop exits.
			m_trMainCamera = GameObject.Find("RootCamera").transform.FindChild("MainCamera");
			m_trDrone = GameObject.Find("Tutorial_Drone(Clone)").transform;
			m_Guide = GameObject.Find("FlightGuide(Clone)").GetComponent<FlightGuide>();
			m_HeliPad = GameObject.Find("HeliPad(Clone)").GetComponent<HeliPad>();
			m_HeliPadGuide = GameObject.Find("HeliPad(Clone)").GetComponent<HeliPadGuide>();
			m_DroneControl = m_trDrone.GetComponent<TutorialDrone>();
			m_AppearEffect = GameObject.Find("AppearEffect");
			
			m_AppearEffect.transform.position = m_trDrone.position;
			m_AppearEffect.SetActive(false);
			
			// The camera starts close in and pitched down, and ProcCamera later pulls it back to
			// m_vMainCameraPos.
			m_trMainCamera.position = new Vector3(0f, 0.288f, -0.16f);
			m_trMainCamera.eulerAngles = new Vector3(57.88969f, 0f, 0f);
			// The controller and the flight guide stay hidden until StartTutorial and
			// ReleaseTakeoffAction activate them.
			m_DroneController.gameObject.SetActive(false);
			m_Guide.gameObject.SetActive(false);
			
			LanneBex.Global.GlobalInstance.Instance.InitScriptCurrentCount++;
		}
	}
}
