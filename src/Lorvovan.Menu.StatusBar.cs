/*
 * Drives the status bar: the signal icon, the battery digits, gauge, LED and point animation, the
 * mode icons and an animated device model, all redrawn from state packets that PairingManager
 * hands to ReceiveLorvovanData. Start caches scene objects and resets the view. StartScene relies
 * on the trUiRoot and uiCamera that Start cached, so it must run after Start; it registers the
 * pairing callbacks and may begin an auto-connect. The success, failure and disconnect callbacks
 * switch the bar between its connected and disconnected looks and load the ModeChange sub-menu
 * from an asset bundle. Fields such as nBatteryRemains, nBatteryLedState and lorvovanMode hold the
 * last drawn values so that each packet changes only what differs, and isWorkPairing decides
 * whether failure and scan-end events show popups.
 */
using System;
using System.Collections;
using System. IO;
using UnityEngine;
using LanneBex. Global;
using LanneBex. Security;
using LanneBex. Manager;
using Core. Lorvovan.Protocol;
using Light = Core.Lorvovan.Protocol.Light;

namespace Lorvovan. Menu
{
	public class StatusBar : MonoBehaviour
	{
		/// <summary>
		/// Tracks whether ReceiveLorvovanData last dimmed the back button and disabled the quick
		/// menu's open button (Flight_Flight) or restored them (Flight_Ready); only a change
		/// between the two touches the UI.
		/// </summary>
		private enum FlightState
		{
			Flight_Ready = 0,
			Flight_Flight = 1
		}

		private GameObject modeChangeObject;
		private GameObject myInfoObject;
		private GameObject loadingBarObject;
		private Transform trUiRoot;
		private UICamera uiCamera;
		private LoadSceneManager sceneManager;
		private QuickMenu quickMenu;
		private ModeLorvovan lorvovanMode;
		private StatusBar. FlightState flightState;
		private SceneLevel sceneLevel;
		/// <summary>
		/// Last battery percent taken from a state packet. UpdateUI redraws the digits and gauge
		/// only when an incoming value differs from it, and EnableBattery resets it to 100.
		/// </summary>
		private int nBatteryRemains;
		/// <summary>
		/// Holds the LED band last drawn (100, 70 or 30), so ChangeBatteryLed assigns a sprite only
		/// when the band changes.
		/// </summary>
		private int nBatteryLedState ;
		/// <summary>
		/// Battery value at the time the point animation was last played. ChangeBatteryPoint
		/// compares only its tens digit with the current value.
		/// </summary>
		private int nPointBatteryRemains;
		/// <summary>
		/// Set half a second after the mode-change panel closes. The next state packet clears it
		/// and sends a drive or flight LED command matching the mode it reports.
		/// </summary>
		private bool isChangeLorvovanLed;
		private bool isEnabledBatteryInfo;
		/// <summary>
		/// Consumed by ReceiveLorvovanData, which sends trim data on a packet only when no LED
		/// change is pending.
		/// </summary>
		private  bool isSendTrimData ;
		/// <summary>
		/// True while a ModeChange or MyInfo object exists, and exposed through IsShowSubMenu.
		/// </summary>
		private bool isCreateSubMenu;
		/// <summary>
		/// True while a pairing attempt is under way. The failure and scan-end callbacks return at
		/// once when it is false, so background retries raise no popups.
		/// </summary>
		private  bool isWorkPairing;
		/// <summary>
		/// Keeps ChangeLorvovanModel from registering the repeating animation restart a second time
		/// while one is already scheduled.
		/// </summary>
		private bool isRepeatLorvovanModelAnimation;

		/// <summary>
		/// Hooks for a battle screen. Start resets both to null, so any listener must assign them
		/// after this component's Start has run.
		/// </summary>
		public Action battleMainDisconnectPairingAction;
		public Action battleMainPairingSuccessAction;

		public  GameObject signalBG;
		public  GameObject signalOff;
		public  GameObject signalOn ;
		public GameObject batteryPoint;
		public GameObject batteryPercent;
		public GameObject buttonBack;
		public  GameObject buttonLevel;
		public GameObject buttonMode;
		public  GameObject iconDrive;
		public  GameObject iconDriveFPV;
		public GameObject iconGuard;
		public GameObject iconNoGuard;
		public GameObject iconFlightFPV;
		public UISprite batteryGaugeSpr;
		public UISprite batteryLedSpr;
		public UISprite batteryNum_OneSpr ;
		public UISprite batteryNum_TenSpr;
		public UISprite batteryNum_HundredSpr;
		public UILabel levelLabel ;
		public GameObject lorvovanNormalBG;
		public GameObject lorvovanDriveBG ;
		public GameObject lorvovanFlightBG;
		public  UISpriteAnimation lorvovanDriveModel;
		public UISpriteAnimation lorvovanDriveFpvModel;
		public UISpriteAnimation lorvovanGuardModel;
		public UISpriteAnimation lorvovanNoGuardModel;
		public UISpriteAnimation lorvovanFpvModel;
		/// <summary>
		/// When set, this replaces the whole default navigation in ButtonBack.
		/// </summary>
		public Action buttonBackAction;

		public bool IsShowSubMenu {
			get {
				return isCreateSubMenu;
			}
		}

		public bool WorkPairing {
			get {
				return isWorkPairing;
			}
			set {
				isWorkPairing = value;
			}
		}

		/// <summary>
		/// Needs scene objects named "Load Manager" and "UI Root", with a "Camera" child under the
		/// root. It also clears PairingManager's sceneReceiveData and starts with no mode and the
		/// Flight_Ready state.
		/// </summary>
		private void Start()
		{
			sceneManager = GameObject. Find ("Load Manager").GetComponent<LoadSceneManager>();
			trUiRoot = GameObject.Find("UI Root").transform;
			uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();
			// The enum is cast straight from the build index, so the SceneLevel values must follow
			// the scene order in the build.
			sceneLevel = (SceneLevel)Application.loadedLevel;
			battleMainDisconnectPairingAction = null;
			battleMainPairingSuccessAction = null;
			PairingManager.instance.sceneReceiveData = null;
			lorvovanNormalBG.SetActive(true);
			lorvovanMode = ModeLorvovan.None;
			flightState = StatusBar.FlightState.Flight_Ready;
			
			if (sceneLevel == SceneLevel.SCENE_MAINMENU) {
				buttonBack.SetActive(false);
			} else if (sceneLevel == SceneLevel.SCENE_BATTLE || sceneLevel == SceneLevel.SCENE_FOLLOWME || sceneLevel == SceneLevel.SCENE_PATTERN || sceneLevel == SceneLevel.SCENE_SINGLE || sceneLevel == SceneLevel.SCENE_VOICECONTROL) {
				// In the play scenes no device model is shown at all, and ChangeLorvovanModel also
				// refuses to show flight models there.
				HideLorvovanModel();
			}
		}

		/// <summary>
		/// Runs when a background reconnect succeeds. The battery and signal appear at once, and
		/// the model appears one second later, drawn for whatever mode PairingManager holds by
		/// then.
		/// </summary>
		private void BackgroundPairingSuccessAction()
		{
			EnableBattery();
			EnableSignalIcon();
			Invoke("ShowLorvovanModel", 1F);
			
			if (sceneLevel != SceneLevel.SCENE_BATTLEMENU && sceneLevel != SceneLevel.SCENE_BATTLE) {
				CreateModeChange();
			}
		}

		/// <summary>
		/// The checks run in order: the special menu always returns to the main menu, then the
		/// previous scene decides, then the battle menu loads BattleMenu. If none of these match,
		/// the gyro is still switched off and the event mask cleared, but no scene change happens.
		/// </summary>
		public void ButtonBack()
		{
			if (buttonBackAction != null) {
				buttonBackAction();
			} else {
				Input. gyro. enabled = false ;
				GlobalInstance.Instance.ClearEventMask();

				if (sceneLevel == SceneLevel.SCENE_SPECIALMENU) {
					sceneManager.MoveScene("MainMenu");
				} else if (GlobalInstance.Instance.PrevScene == SceneLevel. SCENE_MAINMENU) {
					sceneManager.MoveScene("MainMenu");
				} else if (GlobalInstance.Instance.PrevScene == SceneLevel.SCENE_SPECIALMENU) {
					sceneManager.MoveScene("SpecialMenu");
				} else if (sceneLevel == SceneLevel.SCENE_BATTLEMENU) {
					sceneManager.MoveScene("BattleMenu");
				}
			}
		}

		/// <summary>
		/// The firmware version check is sent only while paired, but the MyInfo panel loads either
		/// way.
		/// </summary>
		public void ButtonMyInfo()
		{
			if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None) {
				PairingManager.instance.SendCheckFirmVersion();
			}
			
			StartCoroutine(LoadBundleMyInfo());
		}

		public void ButtonModeChange()
		{
			if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None) {
				// Without a pairing, a prompt popup is shown instead of the panel.
				PopupManager.instance.CreatePopup(PopupMessage.PleasePairing, uiCamera, trUiRoot, null, null, null);
			} else {
				// Mode change is blocked in these two scenes even when paired.
				if (Application.loadedLevel == (int)SceneLevel.SCENE_BATTLE || Application.loadedLevel == (int)SceneLevel.SCENE_FOLLOWME) {
					return ;
				}
				
				CreateModeChange();
			}
		}

		/// <summary>
		/// Maps the battery to three bands: above 70 is green, 31 to 70 is orange, and 30 or less
		/// is red. For example, 71 shows green while 70 shows orange. A repeated band leaves the
		/// sprite as it is.
		/// </summary>
		private void ChangeBatteryLed()
		{
			if (nBatteryRemains > 70) {
				if (nBatteryLedState != 100) {
					nBatteryLedState = 100;
					batteryLedSpr.spriteName = "Battery_led_green";
				}
			} else if (nBatteryRemains > 30) {
				if (nBatteryLedState != 70) {
					nBatteryLedState = 70;
					batteryLedSpr.spriteName = "Battery_led_orange";
				}
			} else if (nBatteryLedState != 30) {
				nBatteryLedState = 30;
				batteryLedSpr.spriteName = "Battery_led_red";
			}
		}

		/// <summary>
		/// Replays the point animation only when the tens digit changes. For example, going from
		/// 100 (tens 10) to 95 (tens 9) plays "Battery_per_90", going from 95 to 91 plays nothing,
		/// and 100 plays "Battery_per_100".
		/// </summary>
		private void ChangeBatteryPoint()
		{
			uint tensNow = (uint)(nBatteryRemains * 0.1F);
			uint tensAnimated = (uint)(nPointBatteryRemains * 0.1F);
			
			if (tensNow != tensAnimated) {
				// The full value is stored, but later comparisons again use only its tens digit.
				nPointBatteryRemains = nBatteryRemains;
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

				stringBuilder.Append("Battery_per_");
				
				// Values from 0 to 9 have a tens digit of 0, which is raised to 1 here, so they
				// play "Battery_per_10".
				if (tensNow < 1U) {
					tensNow = 1U;
				}
				
				stringBuilder.Append(tensNow.ToString());
				stringBuilder.Append("0");
				batteryPoint.GetComponent<Animation>().Play(stringBuilder.ToString());
			}
		}

		/// <summary>
		/// At most one of the five mode icons stays active. None or any unlisted mode hides all of
		/// them.
		/// </summary>
		private void ChangeModeVehicle(ModeLorvovan vehicle)
		{
			if (vehicle == ModeLorvovan.Drive) {
				iconDrive.SetActive(true);
				iconDriveFPV.SetActive(false);
				iconGuard.SetActive(false);
				iconNoGuard.SetActive(false);
				iconFlightFPV.SetActive(false);
			} else if (vehicle == ModeLorvovan.DriveFPV) {
				iconDriveFPV.SetActive(true);
				iconDrive.SetActive(false);
				iconGuard.SetActive(false);
				iconNoGuard.SetActive(false);
				iconFlightFPV.SetActive(false);
			} else if (vehicle == ModeLorvovan.Flight) {
				iconGuard.SetActive(true);
				iconDriveFPV.SetActive(false);
				iconDrive.SetActive(false);
				iconNoGuard.SetActive(false);
				iconFlightFPV.SetActive(false);
			} else if (vehicle == ModeLorvovan.FlightNoGuard) {
				iconNoGuard.SetActive(true);
				iconGuard.SetActive(false);
				iconDriveFPV.SetActive(false);
				iconDrive.SetActive(false);
				iconFlightFPV.SetActive(false);
			} else if (vehicle == ModeLorvovan.FlightFPV) {
				iconFlightFPV.SetActive(true);
				iconNoGuard.SetActive(false);
				iconGuard.SetActive(false);
				iconDriveFPV.SetActive(false);
				iconDrive.SetActive(false);
			} else {
				iconDrive.SetActive(false);
				iconDriveFPV.SetActive(false);
				iconGuard.SetActive(false);
				iconNoGuard.SetActive(false);
				iconFlightFPV.SetActive(false);
			}
		}

		/// <summary>
		/// Hides every background and model first, then turns on the pair that matches the mode. In
		/// the play scenes the flight modes and the default case return right after the hiding, so
		/// nothing is shown there. The drive modes are shown in every scene.
		/// </summary>
		private void ChangeLorvovanModel(ModeLorvovan mode)
		{
			// The repeating restart is registered once; DisableUI and HideLorvovanModel clear the
			// flag and cancel it so it can be registered again.
			if (!isRepeatLorvovanModelAnimation) {
				isRepeatLorvovanModelAnimation = true;
				// The first restart comes 4 seconds after this call, then one every 4 seconds
				// until DisableUI or HideLorvovanModel cancels it.
				InvokeRepeating("RestartLorvovanModelAnimation", 4F, 4F);
			}
			
			lorvovanNormalBG.SetActive(false);
			lorvovanDriveBG.SetActive(false);
			lorvovanFlightBG.SetActive(false);
			lorvovanDriveModel.gameObject.SetActive(false);
			lorvovanDriveFpvModel.gameObject.SetActive(false);
			lorvovanFpvModel.gameObject.SetActive(false);
			lorvovanNoGuardModel.gameObject.SetActive(false);
			lorvovanGuardModel.gameObject.SetActive(false);

			switch (mode) {
			case ModeLorvovan.Drive:
				lorvovanDriveBG.SetActive(true);
				lorvovanDriveModel.gameObject.SetActive(true);
				break;
			case ModeLorvovan.DriveFPV:
				lorvovanDriveBG.SetActive(true);
				lorvovanDriveFpvModel.gameObject.SetActive(true);
				break;
			case ModeLorvovan.FlightFPV:
				if (sceneLevel == SceneLevel.SCENE_BATTLE ||
				    sceneLevel == SceneLevel.SCENE_FOLLOWME ||
				    sceneLevel == SceneLevel.SCENE_PATTERN ||
				    sceneLevel == SceneLevel.SCENE_SINGLE ||
				    sceneLevel == SceneLevel.SCENE_VOICECONTROL) {
					return ;
				}
				
				lorvovanFlightBG.SetActive(true);
				lorvovanFpvModel.gameObject.SetActive(true);
				break;
			case ModeLorvovan.FlightNoGuard:
				if (sceneLevel == SceneLevel.SCENE_BATTLE ||
				    sceneLevel == SceneLevel.SCENE_FOLLOWME ||
				    sceneLevel == SceneLevel.SCENE_PATTERN ||
				    sceneLevel == SceneLevel.SCENE_SINGLE ||
				    sceneLevel == SceneLevel.SCENE_VOICECONTROL) {
					return ;
				}
				
				lorvovanFlightBG.SetActive(true);
				lorvovanNoGuardModel.gameObject.SetActive(true);
				break;
			case ModeLorvovan.Flight:
				if (sceneLevel == SceneLevel.SCENE_BATTLE ||
				    sceneLevel == SceneLevel.SCENE_FOLLOWME ||
				    sceneLevel == SceneLevel.SCENE_PATTERN ||
				    sceneLevel == SceneLevel.SCENE_SINGLE ||
				    sceneLevel == SceneLevel.SCENE_VOICECONTROL) {
					return ;
				}
				
				lorvovanFlightBG.SetActive(true);
				lorvovanGuardModel.gameObject.SetActive(true);
				break;
			default:
				if (sceneLevel == SceneLevel.SCENE_BATTLE ||
				    sceneLevel == SceneLevel.SCENE_FOLLOWME ||
				    sceneLevel == SceneLevel.SCENE_PATTERN ||
				    sceneLevel == SceneLevel.SCENE_SINGLE ||
				    sceneLevel == SceneLevel.SCENE_VOICECONTROL) {
					return ;
				}
				
				lorvovanNormalBG.SetActive(true);
				break;
			}
		}

		/// <summary>
		/// Checks at the end of each frame for an object named "Pairing(Clone)". The loop ends only
		/// when that object is missing, and then it opens the mode-change panel.
		/// </summary>
		private IEnumerator CheckPairingMenuDestroy()
		{
			bool isEnd = false;

			while (!isEnd) {
				yield return new WaitForEndOfFrame();
				GameObject objPairing = GameObject.Find("Pairing(Clone)");
				if (objPairing == null) {
					isEnd = true;
					CreateModeChange();
				}
			}
		}

		/// <summary>
		/// Does nothing if the bar already exists. It switches the event mask to "Loading", which
		/// DestroyLoadingBar rolls back, so these two calls must come in pairs.
		/// </summary>
		private void CreateLoadingBarPercent()
		{
			if (loadingBarObject != null) {
				return ;
			}
			
			loadingBarObject = Instantiate(Resources.Load("Common/LoadingBar_Percent")) as GameObject;
			GlobalInstance. Instance.ChangeEventMask(uiCamera, "Loading");
			loadingBarObject.transform.parent = uiCamera.transform;
			loadingBarObject.transform.localScale = new Vector3(1F, 1F, 1F);
			loadingBarObject.transform.localPosition = new Vector3(0F, 0F, -700F);
		}

		/// <summary>
		/// The guard checks only modeChangeObject, which is assigned after the bundle has finished
		/// loading in LoadBundleModeChange.
		/// </summary>
		private void CreateModeChange()
		{
			if (modeChangeObject == null) {
				StartCoroutine(LoadBundleModeChange());
			}
		}

		/// <summary>
		/// Saves settings, then sends the LED for the saved device type; the 0.5 s delay before
		/// EnableChangeLorvovanLed defers the follow-up LED command to a later state packet.
		/// </summary>
		private void CloseModeChangeAction()
		{
			SecurityPlayerPrefs.Instance.SaveDroneSetting();
			
			// In the battle menu the settings are saved and the panel closed, but no LED command
			// is sent.
			if (sceneLevel == SceneLevel.SCENE_BATTLEMENU) {
				DestroyModeChange();
				return ;
			}

			// The saved device type picks the command: drive modes get a blue drive LED, and every
			// other value gets a red flight LED.
			ModeLorvovan modeLorvovan = (ModeLorvovan)SecurityPlayerPrefs.Instance.saveDroneSetting.deviceType.Value;
			if (modeLorvovan == ModeLorvovan.Drive || modeLorvovan == ModeLorvovan.DriveFPV) {
				PairingManager.instance.SendDriveModeLed(modeLorvovan, Light.Colors.Blue);
			} else {
				PairingManager.instance.SendFlightModeLed(modeLorvovan, Light.Colors.Red);
			}
			
			Invoke("EnableChangeLorvovanLed", 0.5F);
			DestroyModeChange();
		}

		/// <summary>
		/// The mask is rolled back only when a bar existed, so extra calls leave the mask alone.
		/// </summary>
		private void DestroyLoadingBar()
		{
			if (loadingBarObject != null) {
				Destroy(loadingBarObject);
				loadingBarObject = null;
				GlobalInstance. Instance.RollBackEventMask(uiCamera);
			}
		}

		/// <summary>
		/// As with the loading bar, the mask is rolled back and the sub-menu flag cleared only when
		/// a panel existed.
		/// </summary>
		private void DestroyModeChange()
		{
			if (modeChangeObject != null) {
				Destroy(modeChangeObject);
				modeChangeObject = null;
				isCreateSubMenu = false;
				GlobalInstance. Instance.RollBackEventMask(uiCamera);
			}
		}

		/// <summary>
		/// Given to MyInfo as its destoryAction. Unlike DestroyModeChange it checks nothing, so
		/// every call rolls back the event mask.
		/// </summary>
		private void DestroyMyInfo()
		{
			Destroy(myInfoObject);
			myInfoObject = null;
			isCreateSubMenu = false;
			GlobalInstance. Instance.RollBackEventMask(uiCamera);
		}

		/// <summary>
		/// Restores the disconnected look. Setting lorvovanMode to None makes the first packet
		/// after a reconnect redraw the model and icons, and unlike HideLorvovanModel this leaves
		/// the normal background visible.
		/// </summary>
		private void DisableUI()
		{
			isEnabledBatteryInfo = false;
			lorvovanMode = ModeLorvovan.None;
			batteryGaugeSpr.enabled = false;
			batteryLedSpr.enabled = false;
			batteryPoint.SetActive(false);
			batteryPercent.SetActive(false);
			signalOff.SetActive(true);
			signalOn.SetActive(false);
			iconDrive.SetActive(false);
			iconDriveFPV.SetActive(false);
			iconGuard.SetActive(false);
			iconNoGuard.SetActive(false);
			iconFlightFPV.SetActive(false);
			lorvovanNormalBG.SetActive(true);
			lorvovanDriveBG.SetActive(false);
			lorvovanFlightBG.SetActive(false);
			lorvovanDriveModel.gameObject.SetActive(false);
			lorvovanDriveFpvModel.gameObject.SetActive(false);
			lorvovanFpvModel.gameObject.SetActive(false);
			lorvovanNoGuardModel.gameObject.SetActive(false);
			lorvovanGuardModel.gameObject.SetActive(false);
			isRepeatLorvovanModelAnimation = false;
			CancelInvoke("RestartLorvovanModelAnimation");
		}

		/// <summary>
		/// Shows the battery at 100% and sets all three trackers to 100. A first packet reporting
		/// 100 therefore redraws no digits, while one reporting 95 redraws the digits and plays the
		/// 90 point clip.
		/// </summary>
		private void EnableBattery()
		{
			isEnabledBatteryInfo = true;
			batteryGaugeSpr.enabled = true;
			batteryLedSpr.enabled = true;
			batteryPoint.SetActive(true);
			batteryPercent.SetActive(true);
			batteryNum_HundredSpr.enabled = true;
			batteryNum_TenSpr.enabled = true;
			batteryLedSpr.spriteName = "Battery_led_green";
			batteryNum_HundredSpr.spriteName = "Battery_01";
			batteryNum_TenSpr.spriteName = "Battery_00";
			batteryNum_OneSpr.spriteName = "Battery_00";
			nBatteryLedState = 100;
			nBatteryRemains = 100;
			nPointBatteryRemains = 100;
			batteryGaugeSpr.fillAmount = 1F;
		}

		private void EnableChangeLorvovanLed()
		{
			isChangeLorvovanLed = true;
		}

		private void EnableSignalIcon()
		{
			signalOff.SetActive(false);
			signalOn.SetActive(true);
		}

		public void EnableWorkPairing()
		{
			isWorkPairing = true;
		}

		/// <summary>
		/// The first byte is a type tag and the remaining bytes are handed to State.parse. Null
		/// input or a non-state tag returns null, and an empty array fails when data[0] is read.
		/// </summary>
		private State GetStateData(byte[] data)
		{
			if (data == null) {
				return null;
			}
			
			DataType dataType = (DataType)data[0];
			if (dataType != DataType.State) {
				return null;
			}
			
			byte[] array = new byte[data.Length - 1];
			Array.ConstrainedCopy(data, 1, array, 0, data.Length - 1);
			return State.parse(array);
		}

		/// <summary>
		/// Clears the model area completely, normal background included, and stops the repeating
		/// animation restart.
		/// </summary>
		private void HideLorvovanModel()
		{
			lorvovanNormalBG.SetActive(false);
			lorvovanDriveBG.SetActive(false);
			lorvovanFlightBG.SetActive(false);
			lorvovanDriveModel.gameObject.SetActive(false);
			lorvovanDriveFpvModel.gameObject.SetActive(false);
			lorvovanFpvModel.gameObject.SetActive(false);
			lorvovanNoGuardModel.gameObject.SetActive(false);
			lorvovanGuardModel.gameObject.SetActive(false);
			isRepeatLorvovanModelAnimation = false;
			CancelInvoke("RestartLorvovanModelAnimation");
		}

		/// <summary>
		/// Loads the panel from BundlePath, gives it CloseModeChangeAction as its close callback,
		/// moves the event mask to "SubMenu2" and parents the panel under the UI root. If loading
		/// fails, nothing is created and the sub-menu flag is unchanged. The WWW object is disposed
		/// on both paths.
		/// </summary>
		private IEnumerator LoadBundleModeChange()
		{
			string stpath = Path.Combine (GlobalInstance.Instance.BundlePath, "ModeChange.unity3d");
			WWW wSeleceDevice = new WWW(stpath);
			yield return wSeleceDevice;
			
			if (wSeleceDevice. error == null) {
				modeChangeObject = Instantiate(wSeleceDevice.assetBundle.mainAsset) as GameObject;
				modeChangeObject. GetComponent<SubMenu.ModeChange>().m_CloseAction = CloseModeChangeAction;
				isCreateSubMenu = true;
				GlobalInstance. Instance.ChangeEventMask(uiCamera, "SubMenu2");
				SetTransform(modeChangeObject.transform);
				// Unloading with false frees the bundle but keeps the instantiated panel and the
				// assets it uses.
				wSeleceDevice.assetBundle.Unload(false);
			}
			
			wSeleceDevice.Dispose();
		}

		/// <summary>
		/// Follows the same steps as LoadBundleModeChange with the "SubMenu1" mask, and waits one
		/// more frame before it finishes.
		/// </summary>
		private IEnumerator LoadBundleMyInfo()
		{
			string stpath = Path.Combine (GlobalInstance.Instance.BundlePath , "MyInfo.unity3d");
			WWW wMyInfo = new WWW(stpath);
			yield return wMyInfo;
			if (wMyInfo. error == null) {
				myInfoObject = Instantiate(wMyInfo.assetBundle.mainAsset) as GameObject;
				myInfoObject. GetComponent<MyInfo>().destoryAction = DestroyMyInfo;
				SetTransform(myInfoObject.transform);
				isCreateSubMenu = true;
				GlobalInstance. Instance.ChangeEventMask(uiCamera, "SubMenu1");
				wMyInfo.assetBundle.Unload(false);
			}
			
			wMyInfo.Dispose();
			yield return 0;
		}

		/// <summary>
		/// The mode-change panel is destroyed before the UI reset, so its event mask is rolled back
		/// first. After that the battle hook is notified, a popup is shown and background Bluetooth
		/// work starts again.
		/// </summary>
		private void PairingDisconnectAction()
		{
			Debug.Log("1.PairingDisconnectAction");
			DestroyModeChange();
			DisableUI();
			
			if (battleMainDisconnectPairingAction != null) {
				battleMainDisconnectPairingAction();
			}
			
			PopupManager.instance.CreateAutoPopup(PopupMessage.DisconnectLorvovan, uiCamera, trUiRoot);
			PairingManager.instance.StartBackgroundWork(PairingManager.PairingMode.PairingBluetooth);
		}

		/// <summary>
		/// Acts only during an attempt, and clears the flag so that later failures raise no further
		/// popup. Background Bluetooth work starts again.
		/// </summary>
		private void PairingFailAction()
		{
			Debug.Log("1.PairingFailAction - StatusBar");
			if (!isWorkPairing) {
				return ;
			}
			
			isWorkPairing = false;
			PopupManager.instance.CreateAutoPopup(PopupMessage.Pairing_Fail, uiCamera, trUiRoot);
			PairingManager.instance.StartBackgroundWork(PairingManager.PairingMode.PairingBluetooth);
		}

		/// <summary>
		/// If the pairing menu is still open, the mode-change panel waits for it to close.
		/// Otherwise, outside the battle menu and battle scenes, an open normal or select popup is
		/// destroyed first and the panel opens half a second later. The battle success hook is
		/// called on every path.
		/// </summary>
		private void PairingSuccessAction()
		{
			isWorkPairing = false;
			DestroyLoadingBar();
			EnableBattery();
			EnableSignalIcon();

			GameObject objPairing = GameObject.Find("Pairing(Clone)");

			if (objPairing == null) {
				if (sceneLevel != SceneLevel.SCENE_BATTLEMENU && sceneLevel != SceneLevel.SCENE_BATTLE) {
					GameObject objPopupNormal = GameObject.Find("Popup_Normal(Clone)");
					GameObject objPopupSelect = GameObject.Find("Popup_Select(Clone)");

					if (objPopupNormal != null || objPopupSelect != null) {
						PopupManager.instance.DestoryPopup();
						Invoke("CreateModeChange", 0.5F);
					} else {
						CreateModeChange();
					}
				}
			} else {
				StartCoroutine(CheckPairingMenuDestroy());
			}

			if (battleMainPairingSuccessAction != null) {
				battleMainPairingSuccessAction();
			}
		}

		/// <summary>
		/// Entry point for every packet from PairingManager. Anything GetStateData rejects is
		/// ignored.
		/// </summary>
		private void ReceiveLorvovanData(byte[] data)
		{
			State stateData = GetStateData(data);

			if (stateData != null) {
				UpdateUI(stateData);
				
				if (sceneLevel == SceneLevel.SCENE_BATTLE ||
				    sceneLevel == SceneLevel.SCENE_FOLLOWME ||
				    sceneLevel == SceneLevel.SCENE_PATTERN ||
				    sceneLevel == SceneLevel.SCENE_SINGLE ||
				    sceneLevel == SceneLevel.SCENE_VOICECONTROL) {
					
					// Applies only to non-drive modes in the play scenes. Ready after Flight
					// restores the back button to white and enables the quick menu, and Flight
					// after Ready greys it to 0.39 and disables the quick menu. quickMenu is
					// assigned in StartScene, in the same call that registers this handler.
					if (stateData.modeLorvovan != ModeLorvovan.Drive && stateData.modeLorvovan != ModeLorvovan.DriveFPV) {
						
						if (stateData.modeFlight == ModeFlight.Ready && flightState == StatusBar.FlightState.Flight_Flight) {
							flightState = StatusBar.FlightState.Flight_Ready;
							buttonBack.GetComponent<UISprite>().color = new Color(1F, 1F, 1F);
							quickMenu.EnableOpenButton();
							
						} else if (stateData.modeFlight == ModeFlight.Flight && flightState == StatusBar.FlightState.Flight_Ready) {
							flightState = StatusBar.FlightState.Flight_Flight;
							buttonBack.GetComponent<UISprite>().color = new Color(0.39F, 0.39F, 0.39F);
							quickMenu.DisableOpenButton();
						}
					}
				}
				
				// Each packet sends at most one command: a pending LED change comes first, and
				// trim data waits for a later packet.
				if (isChangeLorvovanLed) {
					isChangeLorvovanLed = false;
					
					if (stateData.modeLorvovan == ModeLorvovan.Drive || stateData.modeLorvovan == ModeLorvovan.DriveFPV) {
						PairingManager.instance.SendDriveLed();
					} else {
						PairingManager.instance.SendFlightLed();
					}
				} else if (isSendTrimData) {
					isSendTrimData = false;
					PairingManager.instance.SendTrimData();
				}
			}
		}

		/// <summary>
		/// Each assignment replaces whatever delegate PairingManager held before, so only the
		/// StatusBar that registered last receives these events.
		/// </summary>
		private void RegistryPairingNotification()
		{
			PairingManager.instance.statusBarReceiveData = new Action<byte[]> (ReceiveLorvovanData);
			PairingManager.instance.statusBarBtCompleteAction = new Action (PairingSuccessAction);
			PairingManager.instance. statusBarBtBackgroundCompleteAction = new Action (BackgroundPairingSuccessAction);
			PairingManager.instance.statusBarBtConnectFailAction = new Action (PairingFailAction);
			PairingManager.instance.statusBarBtDisconnectAction = new Action (PairingDisconnectAction);
			PairingManager.instance.statusBarBtEndScanAction = new Action (EndSearchAction);
			PairingManager.instance.statusBarWifiCompleteAction = new Action (WifiConnectSuccessAction);
			PairingManager.instance.statusBarWifiConnectFailAction = new Action (WifiConnectFailAction);
			PairingManager.instance.statusBarWifiDisconnectAction = new Action (WifiDisconnectAction);
		}

		/// <summary>
		/// Replays the animation for the mode PairingManager currently holds, which may differ from
		/// lorvovanMode; any mode not listed restarts the guard model.
		/// </summary>
		private void RestartLorvovanModelAnimation()
		{
			// The case is chosen from the mode PairingManager currently holds, so it can differ
			// from the model ChangeLorvovanModel last showed.
			switch (PairingManager. instance.m_ModeLorvovan) {
			case ModeLorvovan.Drive:
				lorvovanDriveModel.ResetToBeginning();
				lorvovanDriveModel.Play();
				break;
			case ModeLorvovan.DriveFPV:
				lorvovanDriveFpvModel.ResetToBeginning();
				lorvovanDriveFpvModel.Play();
				break;
			case ModeLorvovan.FlightFPV:
				lorvovanFpvModel.ResetToBeginning();
				lorvovanFpvModel.Play();
				break;
			case ModeLorvovan.FlightNoGuard:
				lorvovanNoGuardModel.ResetToBeginning();
				lorvovanNoGuardModel.Play();
				break;
			default:
				lorvovanGuardModel.ResetToBeginning();
				lorvovanGuardModel.Play();
				break;
			}
		}

		/// <summary>
		/// Acts only when an attempt is running and the scan found no device, either a null list or
		/// an empty one. If devices were found, nothing happens here and isWorkPairing stays true.
		/// </summary>
		private void EndSearchAction()
		{
			if (!isWorkPairing) {
				return ;
			}
			
			if (PairingManager.instance.bluetoothScanDevices.listDevices == null ||
			    PairingManager.instance.bluetoothScanDevices.listDevices.Count == 0) {
				isWorkPairing = false;
				DestroyLoadingBar();
				PopupManager.instance.CreateAutoPopup(PopupMessage.NoSearchLanneBex, uiCamera, trUiRoot);
				PairingManager.instance.StartBackgroundWork(PairingManager.PairingMode.PairingBluetooth);
			}
		}

		/// <summary>
		/// Shows the byte as decimal text, for example 7 as "7".
		/// </summary>
		public void SetLevel (byte bLevel )
		{ 
			levelLabel.text = bLevel.ToString();
		}

		/// <summary>
		/// Places a loaded panel under the UI root at unit scale and at the local origin.
		/// </summary>
		private void SetTransform(  Transform trans )
		{
			trans.parent = trUiRoot;
			trans.localScale = new Vector3( 1F, 1F, 1F );
			trans.localPosition = new Vector3( 0F, 0F, 0F );
		}

		/// <summary>
		/// Runs through Invoke, so the mode is read when it fires, not when it was scheduled.
		/// lorvovanMode is left unchanged, so a later packet reporting a different mode still
		/// redraws.
		/// </summary>
		private void ShowLorvovanModel()
		{
			ChangeLorvovanModel(PairingManager.instance.m_ModeLorvovan);
		}

		/// <summary>
		/// Needs an object named "QuickMenu(Clone)" under the UI root. On the first run
		/// PairingManager is started and, if a pairing was saved, the first saved entry decides the
		/// connection: connectType 2 auto-connects over Wi-Fi and any other value starts a
		/// Bluetooth scan.
		/// </summary>
		public void StartScene()
		{
			RegistryPairingNotification();
			quickMenu = trUiRoot.FindChild("QuickMenu(Clone)").GetComponent<QuickMenu>();
			quickMenu.statusBarModeChangeAction = CreateModeChange;

			if (GlobalInstance.Instance.IsLogin) {
				SetLevel(GlobalInstance.Instance.m_Login.UserLv);
			}

			if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None) {
				EnableSignalIcon();
				EnableBattery();
				signalOn.SetActive(true);
			} else {
				signalOff.SetActive(true);
			}

			signalBG.SetActive(true);
			
			if (GlobalInstance.Instance.IsFirstRun) {
				PairingManager.instance.StartUp();
				
				if (SecurityPlayerPrefs.Instance.IsExistPairing()) {
					SecurityPlayerPrefs.Instance.LoadPairing();
					isWorkPairing = true;
				
					if (SecurityPlayerPrefs.Instance.m_Pairing[0].connectType.Value == 2) {
						PairingManager.instance.WifiAutoConnect(trUiRoot, uiCamera);
					} else {
						PairingManager.instance.BluetoothAutoScan(trUiRoot, uiCamera);
					}
				}
			}
		}

		/// <summary>
		/// Builds the digit sprite names as "Battery_0" plus a digit. For 57, tens is 5 and ones is
		/// 7, giving "Battery_05" and "Battery_07" with a fill of 0.57. 100 or more shows 1, 0, 0,
		/// and 0 to 9 shows only the ones digit.
		/// </summary>
		private void UpdateUI(State state)
		{
			uint tens = 0U;
			uint ones = 0U;

			if (nBatteryRemains != state.battery) {
				if (state.battery >= 100) {
					batteryNum_HundredSpr.enabled = true;
					batteryNum_HundredSpr.spriteName = "Battery_01";
					batteryNum_TenSpr.spriteName = "Battery_00";
					batteryNum_OneSpr.spriteName = "Battery_00";
				} else if (state.battery > 9) {
					batteryNum_HundredSpr.enabled = false;
					batteryNum_TenSpr.enabled = true;
					batteryNum_OneSpr.enabled = true;
					tens = (uint)(state.battery * 0.1F);
					ones = (uint)(state.battery % 10);
					batteryNum_TenSpr.spriteName = "Battery_0" + tens;
					batteryNum_OneSpr.spriteName = "Battery_0" + ones;
				} else {
					batteryNum_HundredSpr.enabled = false;
					batteryNum_TenSpr.enabled = false;
					batteryNum_OneSpr.enabled = true;
					batteryNum_OneSpr.spriteName = "Battery_0" + state.battery;
				}
				
				batteryGaugeSpr.fillAmount = state.battery * 0.01F;
			}

			nBatteryRemains = state.battery;
			// The LED and point checks run on every packet, but each one draws only when its own
			// tracker shows a change.
			ChangeBatteryLed();
			ChangeBatteryPoint();
			
			// Model and icons are rebuilt only when the reported mode differs from the last one;
			// DisableUI resets lorvovanMode to None so the first state after reconnect always
			// redraws.
			if (state.modeLorvovan != lorvovanMode) {
				// The model and icons are redrawn only when the mode differs from the last
				// packet's mode.
				ChangeLorvovanModel(state.modeLorvovan);
				ChangeModeVehicle(state.modeLorvovan);
			}
			
			lorvovanMode = state.modeLorvovan;
		}

		/// <summary>
		/// The same gate as PairingFailAction, but background work restarts in Wi-Fi mode.
		/// </summary>
		private void WifiConnectFailAction()
		{
			if (!isWorkPairing) {
				return ;
			}
			
			isWorkPairing = false;
			PopupManager.instance.CreateAutoPopup(PopupMessage.Pairing_Fail, uiCamera, trUiRoot);
			PairingManager.instance.StartBackgroundWork(PairingManager.PairingMode.PairingWifi);
		}

		/// <summary>
		/// Unlike the Bluetooth path, this skips the popup check and does not call
		/// battleMainPairingSuccessAction. In the battle menu and battle scenes it shows the model
		/// after one second instead of opening the panel.
		/// </summary>
		private void WifiConnectSuccessAction()
		{
			isWorkPairing = false;
			DestroyLoadingBar();
			EnableBattery();
			EnableSignalIcon();
			GameObject objPairing = GameObject.Find("Pairing(Clone)");

			if (objPairing == null) {
				if (sceneLevel != SceneLevel.SCENE_BATTLEMENU && sceneLevel != SceneLevel.SCENE_BATTLE) {
					CreateModeChange();
				} else {
					Invoke("ShowLorvovanModel", 1F);
				}
			} else {
				StartCoroutine(CheckPairingMenuDestroy());
			}
		}

		/// <summary>
		/// Works like PairingDisconnectAction, but it does not call the battle disconnect hook and
		/// restarts background work in Wi-Fi mode.
		/// </summary>
		private void WifiDisconnectAction()
		{
			DestroyModeChange();
			DisableUI();
			PopupManager.instance.CreateAutoPopup(PopupMessage.DisconnectLorvovan, uiCamera, trUiRoot);
			PairingManager.instance.StartBackgroundWork(PairingManager.PairingMode.PairingWifi);
		}
	}
}
