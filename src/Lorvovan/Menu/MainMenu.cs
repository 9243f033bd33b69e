/*
 * Drives the main menu scene. Awake finds the scene loader and UI root, and on first run seeds the
 * saved purchase list. Start hands StartScene to the fade screen as its m_StartScene callback,
 * sets up network callbacks or resets login, initializes the sensor once, and starts two
 * coroutines. LoadSceneBundle builds the quick menu and status bar from asset bundles, and
 * WaitLoadScene waits for scene loading; each of them, and StartScene, increments
 * InitScriptCurrentCount. Update stays idle until StartScene sets isStartScene, then offers a quit
 * popup on Escape or runs the update check when no overlay is open.
 */
using UnityEngine;
using System;
using System.Collections;

using Network;
using static Network.DorreniaPacket;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Common;
using LanneBex.Security;

using Lorvovan;

namespace Lorvovan.Menu
{
	public class MainMenu : MonoBehaviour 
	{
		// object -----------------------------------------------------
		GameObject quickMenuObject = null;
		GameObject statusBarObject = null;
		GameObject selectDeviceObject = null;
		GameObject tutorialPairingObject = null;
		/// <summary>
		/// Non-null while the battle submenu is open; Update treats a non-null value here, in
		/// selectDeviceObject or in tutorialPairingObject as an open overlay and suppresses the
		/// quit popup and the version check.
		/// </summary>
		GameObject battleSubMenu = null;

		// transform --------------------------------------------	
		Transform trUiRoot;
		
		// script -----------------------------------------------------	
		LoadSceneManager sceneManager;
		Core.Lorvovan.Devices m_ScanDevices = null;
		FadeScreen m_FadeScreen = null;
		QuickMenu quickMenu = null;
		StatusBar uiStatusBar = null;

		// ui object -----------------------------------------------------
		UICamera uiCamera;
		
		// text ---------------------------------------
		TextAsset m_Text = null;
		
		// flag =====================
		bool isStartScene = false;
		/// <summary>
		/// Set only by PopupYesAppUpdate and read in OnApplicationQuit to decide whether to open
		/// the store page.
		/// </summary>
		bool isAppUpdate = false;
		/// <summary>
		/// True while a bundle coroutine is loading; Update skips the version check while it is
		/// set.
		/// </summary>
		bool isLoadBundle = false;

		// int ================
		int maskCount = 0;

		/// <summary>
		/// Lookups happen in Awake so that the references already exist when Start and the button
		/// handlers use them.
		/// </summary>
		void Awake()
		{
			// GameObject
			sceneManager = GameObject.Find ("Load Manager").GetComponent<LoadSceneManager>();
			
			// transform
			trUiRoot = GameObject.Find ("UI Root").transform;

			uiCamera = trUiRoot.FindChild ("Camera").GetComponent<UICamera>();
			
			ItemPaid();
		}
		
		// Use this for initialization
		void Start () 
		{
			// == Component ==============================================
			m_FadeScreen = trUiRoot.FindChild ("FadeScreen").GetComponent<FadeScreen>();
			// StartScene reads components from quickMenuObject and statusBarObject, so it depends
			// on LoadSceneBundle having created both objects first.
			m_FadeScreen.m_StartScene = StartScene;
			
			m_ScanDevices = new Core.Lorvovan.Devices ();

			// == Start ==================================================

			// 통신준비
			if(GlobalInstance.Instance.IsLogin)
			{
				// When already logged in, network results go to ReceiveDone and failures to
				// ErrorDone.
				SetNetworkReceiveDone();
			}
			else
			{
				// Login 하면 안됨.
				GlobalInstance.Instance.m_Login.Init();
			}
			
			if(!GlobalInstance.Instance.InitSensor)
			{
				// The flag is set before the native call, so sensor initialization runs once per
				// GlobalInstance even if this scene loads again.
				GlobalInstance.Instance.InitSensor = true;

				LanneBex.Etc.NativeMainBridge.Instance.InitSensor();
			}

			// 스크립트 로딩 시작
			StartCoroutine(LoadSceneBundle());
			// 스크린 렌더링 작업이 모두 완료되었는지 체크
			StartCoroutine(WaitLoadScene());
		}
		
		// Update is called once per frame
		void Update () 
		{
			// Before StartScene runs, quickMenu and uiStatusBar are null, so returning here keeps
			// the version-check branch from touching them.
			if(!isStartScene)
			{
				return;
			}

			if(Input.GetKeyDown(KeyCode.Escape)) 
			{
				// The quit prompt appears only when no popup is open, the quick menu and its
				// submenu are hidden and no overlay object exists; choosing Yes calls GameExit.
				if(isStartScene && !PopupManager.instance.IsShow() && quickMenu != null &&
				   !quickMenu.IsSubMenuShow() && !quickMenu.IsShow() && 
						selectDeviceObject == null && battleSubMenu == null && tutorialPairingObject == null)
				{
					PopupManager.instance.CreatePopup(PopupMessage.WouldQuit,uiCamera,trUiRoot,null,
					                                  GameExit,null);
				}
			}
			// 업데이트 버전 확인 하기위해 웹서버에서 읽어옴
            // 팝업창이 띄어진 상태에서는 업데이트를 확인하지 않음.
			else if(GlobalInstance.Instance.IsReadVersion && selectDeviceObject == null && battleSubMenu == null && 
			   		!quickMenu.IsShow() && !isLoadBundle && tutorialPairingObject == null && !uiStatusBar.WorkPairing)
			{
				// The flag is cleared before the check, so each version read leads to at most one
				// comparison and popup.
				GlobalInstance.Instance.IsReadVersion = false;
				CheckUpdatedVersion();
			}
		}
		
		// FadeScreen  -------------------------------------------------------
		void StartScene()
		{
			quickMenu = quickMenuObject.GetComponent<QuickMenu>();
			quickMenu.rollBackNetworkReceiveDone = SetNetworkReceiveDone;
			
			uiStatusBar = statusBarObject.GetComponent<StatusBar>();
			// The StatusBar component is stored before StartScene is called on it; Update later
			// reads its WorkPairing flag.
			uiStatusBar.StartScene ();
			
			// 퀵 슬롯
			if(!GlobalInstance.Instance.IsLogin)
			{
				// 저장된 슬롯 정보를 갱신
				SecurityPlayerPrefs.Instance.LoadSlot();
				// Only when not logged in are quick slots rebuilt from locally saved data.
				QuickSlotManager.instance.ApplySlot();
			}

			GlobalInstance.Instance.IsBattleOnline = false;

			// 스크립트 렌더링 작업이 완료됨을 알림.
			GlobalInstance.Instance.InitScriptCurrentCount++;

			if(GlobalInstance.Instance.IsFirstRun)
			{
				GlobalInstance.Instance.IsFirstRun = false;
				
				// The pairing tutorial loads only on first run, when no pairing is active or saved
				// and the tutorial flag is still 0.
				if(!uiStatusBar.WorkPairing && !SecurityPlayerPrefs.Instance.IsExistPairing() &&
						SecurityPlayerPrefs.Instance.saveTutorial.tutorialPairing.Value == 0)
				{
					StartCoroutine(LoadBundleTutorialPairing());
				}
			}
			// 웹버전 체크 ------------------
			if(GlobalInstance.Instance.IsCheckUpdateVersion && LanneBex.Etc.NativeMainBridge.Instance.IsNetworkOn())
			{
				// The flag is cleared before the request is sent, so at most one version read is
				// started; Update runs CheckUpdatedVersion once IsReadVersion becomes true.
				GlobalInstance.Instance.IsCheckUpdateVersion = false;
				Network.NetworkManager.instance.StartReadVersion();
			}

			// Set last, so Update acts only after every component reference above is bound.
			isStartScene = true;
		}
		
		// Button  -------------------------------------------------------
		public void ButtonBattle()
		{
			// The "Loading" event mask is applied during the load; LoadBundleSelectBattle either
			// replaces it on success or rolls it back on failure.
			GlobalInstance.Instance.ChangeEventMask(uiCamera,"Loading");

			GlobalInstance.Instance.IsReturnBattleMenu = false;
			StartCoroutine (LoadBundleSelectBattle ());
		}
		
		public void ButtonExit()
		{
			Application.Quit();
		}
		
		public void ButtonSimulator() 
		{
			sceneManager.MoveScene("SimulatorMenu");
		}
		
		public void ButtonSoloPlay() 
		{
			// 페어링이 안되어있으면 솔로 플레이 못함.
			if(PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
			{
				// A popup asks the player to pair instead of starting single play.
				PopupManager.instance.CreatePopup(PopupMessage.PleasePairing,uiCamera,trUiRoot,
				                                  null,null,null);
			}
			else
			{
				sceneManager.MoveScene("Single");
			}
		}
		
		public void ButtonSpecial() 
		{
			sceneManager.MoveScene("SpecialMenu");
		}
		
		// 최근 다운받은 버전과 앱버전을 체크
		void CheckUpdatedVersion()
		{
			// string 타입 숫자로 바꾸기.
			int appVersion = 1;

			int convertIndex = 0;
			string str = string.Empty;
			
			// Only the part after the last dot is compared. For example, "1.2.15" gives index 3,
			// str "15" and appVersion 15. A version with no dot gives index -1, so the whole
			// string is parsed, and a non-numeric part makes Convert.ToInt32 throw.
			convertIndex = Application.version.LastIndexOf('.');
			str = Application.version.Substring(convertIndex+1);
			
			appVersion = Convert.ToInt32(str);

			// The update popup appears only when the web version code is greater than the local
			// number; choosing Yes calls PopupYesAppUpdate.
			if(appVersion < GlobalInstance.Instance.WebVersionCode)
			{
				PopupManager.instance.CreatePopup(PopupMessage.AppUpdate,uiCamera,trUiRoot,
				                                  null,PopupYesAppUpdate,null);
			}
		}
		
		void OnApplicationQuit()
		{
			// The store page opens only after the player accepted the update, because
			// PopupYesAppUpdate sets isAppUpdate before quitting.
			if(isAppUpdate)
			{
				// 마켓으로 이동시커준다.
				Application.OpenURL("market://details?id=co.kr.selmevia.lorvovan");
			}
		}
		
		void DestroySceneObject()
		{
			// Both objects are destroyed and their references cleared, so null checks on them stay
			// accurate.
			Destroy(quickMenuObject);
			
			quickMenuObject = null;
			
			Destroy(statusBarObject);
			
			statusBarObject = null;
		}
		
		void DestroySelectBattle()
		{
			Destroy(battleSubMenu);
			
			// Used as the battle submenu's DestroyAction; clearing the field lets Update handle
			// Escape and the version check again.
			battleSubMenu = null;
		}
		
		void EndTutorialPairingAction()
		{
			// Used as the tutorial's endTutorialAction; the null field reopens Update's Escape and
			// version-check branches.
			Destroy(tutorialPairingObject);
			
			tutorialPairingObject = null;
		}
		
		/// <summary>
		/// Used as the network error callback: it logs out, resets login, and shows the disconnect
		/// popup.
		/// </summary>
		void ErrorDone()
		{
			// 로그아웃을 시킨다.
			GlobalInstance.Instance.IsLogin = false;
			GlobalInstance.Instance.m_Login.Init();
			
			// 퀵 메뉴에서 서버에 연결 끊김을 발생시킴.
			PopupManager.instance.CreatePopup(PopupMessage.ServerDisconnected,uiCamera,trUiRoot,
			                                  null,null,null);
		}
		
		void GameExit()
		{
			Application.Quit();
		}
		
		// ------------------------------------------------
		void ItemPaid()
		{
			// 다운 받은 아이템 동기화
			if(GlobalInstance.Instance.IsFirstRun && !SecurityPlayerPrefs.Instance.IsExistBuyItem())
			{
				// On first run, when no purchase data is saved, one record is added for each item
				// index in ItemManager and the list is saved once; with zero items an empty list
				// is saved.
				for(int i=0; i<ItemManager.Instance.GetCount();++i)
				{
					SecurityPlayerPrefs.PlayerPrefsBuyItem item = new SecurityPlayerPrefs.PlayerPrefsBuyItem();
					
					item.itemNum.Value = ItemManager.Instance.GetItemNum(i);
					
					SecurityPlayerPrefs.Instance.buyFlightItem.Add(item);
				}
				SecurityPlayerPrefs.Instance.SaveBuyItem();
			}
		}
		
		void PopupYesAppUpdate()
		{
			isAppUpdate = true;
			Application.Quit();
		}
		
		void ReceiveDone()
		{
			// 중복 로그인 처리
			// 서버에서 로그인이 성공하고 PSC_OVERLAP_CONNECT 을 받는다. 
			// -> PSC_CLIENT_DISCONNECT 신고한 후 -> 중복 로그인으로 메인 메시지창에 메시지 박스를 띄운다.
			// "계정이 중복로그인 되어 연결과 저장을 중단합니다."
			// 정상 종료 시 응답을 받지만 딱히 할 건 없음.
			if(NetworkManager.instance.m_ResultCommand == SC_Packet.PSC_OVERLAP_CONNECT)
			{
				// After a duplicate-login result, a disconnect packet is sent before the popup is
				// shown.
				NetworkManager.instance.KeepConnect (
					new object [] { 
					CS_Packet.PCS_CLIENT_DISCONNECT
				});
				
				PopupManager.instance.CreatePopup(
					PopupMessage.OutInDuplicateLogin,uiCamera,trUiRoot,
					null,null,null);
			}
			// 아이템 구매 관련 처리
			// 구매자가 있으면 서버에서 PSC_SHOP_ITEM보등으로 받는다.
			// -> 구매자의 아이템 정보 갱신으로 ui에 적용
			else if(NetworkManager.instance.m_ResultCommand == SC_Packet.PSC_SHOP_ITEM)
			{
				// A shop-item result reloads shop data; any other command is ignored.
				ShopManager.instance.LoadShopFile();
			}
		}
		
		void SetNetworkReceiveDone()
		{
			NetworkManager.instance.SetDoneDelegate(ReceiveDone,ErrorDone);
		}
		
		// Transform parent 설정 함수
		void SetTransform(Transform trans)
		{
			// The object is placed under the UI root at the local origin with unit scale, so the
			// bundle prefab lines up with the menu.
			trans.parent = trUiRoot;
			trans.localScale = new Vector3(1f, 1f, 1f);
			trans.localPosition = new Vector3(0f, 0f, 0f);
		}

		IEnumerator LoadBundleSelectBattle()
		{
			isLoadBundle = true;
			
			string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "BattleSubMenu.unity3d");
			WWW wSubMenu = new WWW( stpath );
			
			yield return wSubMenu;
			
			if (wSubMenu.error == null) 
			{
				// Instantiation and setup happen only when the download has no error.
				battleSubMenu = Instantiate(wSubMenu.assetBundle.mainAsset) as GameObject;
				
				battleSubMenu.GetComponent<LanneBex.BattleMenu.BattleSubMenu>().EnableBattleMode();
				battleSubMenu.GetComponent<LanneBex.BattleMenu.BattleSubMenu>().DestroyAction = DestroySelectBattle;
				
				SetTransform(battleSubMenu.transform);

				// Only the SubMenu1 layer receives UI events, so the menu buttons behind the
				// submenu stop responding.
				uiCamera.eventReceiverMask = (1 << LayerMask.NameToLayer("SubMenu1"));
				
				// Unload(false) frees the bundle while keeping the instantiated object alive.
				wSubMenu.assetBundle.Unload(false);	
			}	
			else
			{
				GlobalInstance.Instance.RollBackEventMask(uiCamera);
			}
			wSubMenu.Dispose();

			isLoadBundle = false;
		}
		
		// 페어링 튜토리얼 생성.
		IEnumerator LoadBundleTutorialPairing()
		{
			isLoadBundle = true;
			
			string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Tutorial_Pairing.unity3d");
			WWW wTutorial = new WWW( stpath );
			yield return wTutorial;
			
			if (wTutorial.error == null) 
			{
				tutorialPairingObject = Instantiate(wTutorial.assetBundle.mainAsset) as GameObject;
				
				tutorialPairingObject.GetComponent<AppGuide.TutorialPairing>().endTutorialAction = 
					EndTutorialPairingAction;
				
				tutorialPairingObject.GetComponent<AppGuide.TutorialPairing>().SetQuickMenu(quickMenu);
				tutorialPairingObject.GetComponent<AppGuide.TutorialPairing>().SetUICamera(uiCamera);
				
				// The tutorial switches the event mask to the FadeScreen layer; on a failed
				// download nothing is changed.
				GlobalInstance.Instance.ChangeEventMask(uiCamera, "FadeScreen");
				SetTransform(tutorialPairingObject.transform);
				
				wTutorial.assetBundle.Unload(false);
			}
			wTutorial.Dispose();
			
			isLoadBundle = false;
		}
		
		// 화면에 표시될 모든 스크린을 미리 로딩한다.
		IEnumerator LoadSceneBundle()
		{
			isLoadBundle = true;
			
			// The quick menu loads first and the status bar after it, with one frame between them
			// because of the yield return 0.
			string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
			WWW wsubMenu = new WWW(stpath);
			yield return wsubMenu;
			
			if (wsubMenu.error == null) 
			{
				quickMenuObject = Instantiate(wsubMenu.assetBundle.mainAsset) as GameObject;
				
				SetTransform(quickMenuObject.transform);
				
				wsubMenu.assetBundle.Unload(false);
			}
			wsubMenu.Dispose();
			wsubMenu = null;
			yield return 0;
			
			stpath = System.IO.Path.Combine( GlobalInstance.Instance.BundlePath, "StatusBar.unity3d" );
			wsubMenu = new WWW(stpath);
			yield return wsubMenu;
			
			if (wsubMenu.error == null) 
			{
				statusBarObject = Instantiate(wsubMenu.assetBundle.mainAsset) as GameObject;
				
				SetTransform(statusBarObject.transform);
				
				wsubMenu.assetBundle.Unload(false);
			}
			wsubMenu.Dispose();
			
			isLoadBundle = false;

			// 번들이 다 로딩되었음을 메인 스레드에 알림
			GlobalInstance.Instance.InitScriptCurrentCount++;

			yield break;
		}
		
		IEnumerator LoadStringData()
		{
			// The loaded text asset is stored in m_Text; UnloadUnusedAssets runs before
			// instantiation.
			string stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath,"Data/MainMenu.unity3d");
			WWW wData = new WWW( stpath );
			yield return wData;
			
			if (wData.error == null) 
			{
				Resources.UnloadUnusedAssets();
				m_Text = Instantiate( wData.assetBundle.mainAsset ) as TextAsset;

				wData.assetBundle.Unload(false);
			}
			wData.Dispose();
		}
		
		// 스크립트 렌더링 작업이 완료 될 때 까지 대기
		IEnumerator WaitLoadScene()
		{
			while(true)
			{
				// Polls every 0.1 seconds until IsSceneLoadComplete becomes true, then increments
				// InitScriptCurrentCount once.
				yield return new WaitForSeconds( 0.1f );
				if ( GlobalInstance.Instance.IsSceneLoadComplete )
				{
					break;
				}
			}

			GlobalInstance.Instance.InitScriptCurrentCount++;
			
			yield break;
		}
	}
}
