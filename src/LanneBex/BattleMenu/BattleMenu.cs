/*
 * Runs the pre-battle lobby screen, both for online rooms and for offline play against a paired
 * device. Start looks up scene objects, hands network callbacks to this screen and starts two
 * coroutines. LoadSceneBundle loads the text, quick menu and status bar bundles and then bumps
 * currentLoadAssetCount. WaitLoadScene polls until that count and the global load flag are ready,
 * then sets initial state. StartScene is later called through the FadeScreen delegate: online it
 * redraws an existing room or opens the create/enter submenu, offline it sets the red team and
 * LEDs. Server replies reach ReceiveDone, and JoinAndOutMember rebuilds every member slot from the
 * shared GlobalBattle room lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Core.Lorvovan;
using Core.Lorvovan.Protocol;
using Light = Core.Lorvovan.Protocol.Light;

using LanneBex.Manager;
using LanneBex.Common;
using LanneBex.Global;
using LanneBex.Security;

using Lorvovan.Menu;

using LanneBex.Slot;
using LanneBex.Item;

using Network;
using static Network.DorreniaPacket;

namespace LanneBex.BattleMenu
{
	public class BattleMenu : MonoBehaviour
	{
		public System.Action<int> m_SelectDroneAction;

		/// <summary>
		/// Number of member slots per team that AllDisableMember hides, so m_RedMember and
		/// m_BlueMember need at least this many entries.
		/// </summary>
		private const int memberMax = 4;

		/// <summary>
		/// Start activates exactly one of these two roots, chosen by GlobalInstance.IsBattleOnline.
		/// </summary>
		public GameObject m_Online;
		public GameObject m_Offline;

		public GameObject m_ButtonBlueTeam;
		public GameObject m_ButtonRedTeam;
		/// <summary>
		/// JoinAndOutMember shows the start button to the room leader and hides ready and
		/// ready-cancel for them; non-leaders toggle between ready and ready-cancel in
		/// BattleReadyReceiveDone.
		/// </summary>
		public GameObject m_ButtonBattleReady;
		public GameObject m_ButtonBattleStart;
		public GameObject m_ButtonReadyCancel;

		/// <summary>
		/// Panel showing one member's level, nick, HP, TP, ATK, DEF and item icons, filled by
		/// EnableStatusBox.
		/// </summary>
		public GameObject m_StatusBox;
		
		public GameObject buttonInventory;
		
		/// <summary>
		/// Slot i of each array displays entry i of GlobalBattle.roomInfoRed or roomInfoBlue, so
		/// the room lists must not hold more entries than these arrays.
		/// </summary>
		public Participant[] m_RedMember;
		public Participant[] m_BlueMember;

		public RoomQuickSlot m_QuickSlot;
		/// <summary>
		/// Refreshed by CheckItemSlot from quick slot set 0 in Normal battle mode and set 1
		/// otherwise.
		/// </summary>
		public UISprite[] m_ItemIcon;
		public UISprite[] m_StatusSlot;

		public UILabel m_StatusLevelLabel;
		public UILabel m_StatusNickLabel;
		public UILabel m_StatusHPLabel;
		public UILabel m_StatusTPLabel;
		public UILabel m_StatusATKLabel;
		public UILabel m_StatusDEFLabel;
		public UILabel m_PasswordLabel;

		/// <summary>
		/// These three are created by LoadSceneBundle and stay null until their bundles load;
		/// StartScene reads the quick menu and status bar components from them.
		/// </summary>
		private GameObject quickMenuObject;
		private GameObject selectDeviceObject;
		private GameObject statusBarObject;

		private Transform trUiRoot;
		private UICamera uiCamera;

		private LoadSceneManager sceneManager;

		/// <summary>
		/// Instance of the BattleSubMenu bundle; while non-null, Escape does not trigger the back
		/// action.
		/// </summary>
		private GameObject subMenu;

		private FadeScreen m_FadeScreen;
		private QuickMenu quickMenu;

		/// <summary>
		/// Non-null while the inventory is open; ButtonInventory and the Escape handler both check
		/// it.
		/// </summary>
		private GameObject m_Inventory;
		/// <summary>
		/// Non-null while a request is pending; it blocks ButtonBackAction and Escape, and keeps
		/// CreateLoadingBar from making a second bar.
		/// </summary>
		private GameObject m_LoadingBar;

		private List<byte> m_DeleteQuickSlotNum = new List<byte>();
		
		private StatusBar uiStatusBar;
		private StringManager textManager;

		private UUID m_UUID;

		/// <summary>
		/// Last State parsed from the paired device. ButtonBackAction and RoomOutReceiveDone use
		/// its mode to pick drive or flight LEDs on exit.
		/// </summary>
		private State prevLorvovanMode;
		
		/// <summary>
		/// Local player's team. Offline it is set by the team buttons; online it is set by
		/// JoinAndOutMember from whichever room list holds the logged-in user.
		/// </summary>
		private TYPE_TEAM m_MyTeam;

		/// <summary>
		/// User whose stats the status box shows, with 0 meaning none; JoinAndOutMember re-runs
		/// CheckStatusBoxAction when it meets this user.
		/// </summary>
		private uint useStatusBoxUserIndex;

		private string m_sInvenAtlasName;

		private int m_nCurrentDeleteSlotNum;

		/// <summary>
		/// Raised once when LoadSceneBundle finishes, even if some bundles failed; WaitLoadScene
		/// waits until it reaches maxLoadAssetCount, which is set in the inspector.
		/// </summary>
		private int currentLoadAssetCount;

		public int maxLoadAssetCount;
		
		/// <summary>
		/// ButtonChangeTeam refuses to run while this is true; WaitLoadScene clears it.
		/// </summary>
		private bool m_isChangeTeam;
		/// <summary>
		/// Set only for the room leader by JoinAndOutMember; ButtonStart does nothing while it is
		/// false.
		/// </summary>
		private bool m_isAllReady;
		/// <summary>
		/// One-second debounce for the drone, team and ready buttons, set by the button and cleared
		/// by EnableButton through Invoke.
		/// </summary>
		private bool isDisabledButton;
		private bool m_isRequest;

		/// <summary>
		/// Set at the end of StartScene, so Escape is ignored while the scene is still starting.
		/// </summary>
		private bool	isStartScene;

		// ========================================

		private void Start()
		{
			// These lookups use object names, so the scene must contain "Load Manager", "UI Root"
			// with a "Camera" child, and "FadeScreen"; otherwise GetComponent is called on null.
			sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();
			
			trUiRoot = GameObject.Find("UI Root").transform;
			uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();

			m_FadeScreen = GameObject.Find("FadeScreen").GetComponent<FadeScreen>();
			// FadeScreen later invokes StartScene through this delegate rather than Start calling
			// it directly.
			m_FadeScreen.m_StartScene = StartScene;

			textManager = this.GetComponent<StringManager>();
			
			// Network replies only route to ReceiveDone and ErrorDone when logged in.
			if(GlobalInstance.Instance.IsLogin)
				NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);

			if(GlobalInstance.Instance.IsBattleOnline)
				m_Online.SetActive(true);
			else
				m_Offline.SetActive(true);

			// Drive mode has no quick slot or inventory in the lobby, so both are hidden from the
			// start; ApplyStatus toggles them later as the device mode changes.
			if(PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Drive)
			{
				m_QuickSlot.gameObject.SetActive(false);
				buttonInventory.SetActive(false);
			}

			// The two coroutines run side by side: WaitLoadScene cannot finish until
			// LoadSceneBundle has raised currentLoadAssetCount.
			StartCoroutine(LoadSceneBundle());
			StartCoroutine(WaitLoadScene());
		}

		private void Update()
		{
			// Escape acts as the back button only when the scene has started and no quick menu,
			// submenu, device picker, inventory or loading bar is showing.
			if (Input.GetKeyDown(KeyCode.Escape) == true && isStartScene == true && quickMenu != null && quickMenu.IsSubMenuShow() == false && quickMenu.IsShow() == false && selectDeviceObject == null && m_Inventory == null && subMenu == null && m_LoadingBar == null)
			{
				ButtonBackAction();
			}

			// Runs every frame while no device is paired. CancelBattleReady only sends an unready
			// request when the local player's room entry still has ready == 1.
			if(PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
				CancelBattleReady();
		}

		private void StartScene()
		{
			// Expects quickMenuObject and statusBarObject to have been instantiated by
			// LoadSceneBundle, since GetComponent is called on them directly.
			quickMenu = quickMenuObject.GetComponent<QuickMenu>();
			// The quick menu calls SetNetworkDoneDelegate to give network callbacks back to this
			// screen and redraw the members.
			quickMenu.rollBackNetworkReceiveDone = SetNetworkDoneDelegate;

			uiStatusBar = statusBarObject.GetComponent<StatusBar>();
			uiStatusBar.buttonBackAction = ButtonBackAction;
			uiStatusBar.battleMainDisconnectPairingAction = DisconnectPairingAction;
			uiStatusBar.StartScene();

			// Every data packet from the paired device now goes to ApplyStatus, which ignores all
			// but State packets.
			PairingManager.instance.sceneReceiveData = ApplyStatus;

			if (GlobalInstance.Instance.IsBattleOnline == true)
			{
				// A room already marked as created is redrawn in place; otherwise the create/enter
				// submenu bundle is loaded.
				if (GlobalBattle.instance.m_Room.isCreate == true)
				{
					ReEnterRoom();
				}
				else
				{
					StartCoroutine(LoadBundleCreateRoom());
				}
			}
			else
			{
				m_QuickSlot.EnableSlotIcon();

				// The drone selection submenu opens on first arrival only, not when
				// IsReturnBattleMenu is set.
				if(GlobalInstance.Instance.IsReturnBattleMenu == false)
					StartCoroutine(LoadBundleChangeDrone());

				m_MyTeam = TYPE_TEAM.TYPE_TEAM_RED;

				GlobalBattle.instance.OFFLineTeam = (byte)TYPE_TEAM.TYPE_TEAM_RED;

				// Offline play starts on the red team, so the arm LED is red and the eye white;
				// SetLedTeam builds the same two blocks later with team and drone colours.
				LedMode2 ledMode = new LedMode2();
				ledMode.ledMode1.mode = Light.Mode.EyeHold;
				ledMode.ledMode1.color = Light.Colors.White;
				ledMode.ledMode1.interval = 255;
		
				ledMode.ledMode2.mode = Light.Mode.ArmHold;
				ledMode.ledMode2.color = Light.Colors.Red;
				ledMode.ledMode2.interval = 255;

				PairingManager.instance.SendData(ledMode.ToTransferDataBlock());
			}

			// Escape handling in Update is enabled from here on.
			isStartScene = true;
		}

		/// <summary>
		/// Hides all member slots of both teams so that JoinAndOutMember only re-shows slots that
		/// have a room entry.
		/// </summary>
		private void AllDisableMember()
		{
			for (int i = 0; i < memberMax; i++)
			{
				m_RedMember[i].gameObject.SetActive(false);
				m_BlueMember[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Reacts to device state. An FPV mode, or Drive mode online, opens a popup whose OK leaves
		/// the lobby and returns early. If a popup is already open, processing falls through to the
		/// visibility update below.
		/// </summary>
		private void ApplyStatus(byte[] data)
		{
			State state = GetStateData(data);

			if(state != null && quickMenu != null)
			{
				if(state.modeLorvovan == ModeLorvovan.FlightFPV || state.modeLorvovan == ModeLorvovan.DriveFPV)
				{
					if(!PopupManager.instance.IsShow())
					{
						PopupManager.instance.CreatePopup(PopupMessage.CantUseBattleInFPV, uiCamera, trUiRoot, PopupOkCantUseBattle);
						return;
					}
				}

				if(GlobalInstance.Instance.IsBattleOnline && state.modeLorvovan == ModeLorvovan.Drive)
				{
					if(!PopupManager.instance.IsShow())
					{
						PopupManager.instance.CreatePopup(PopupMessage.CantUseBattleInDrive, uiCamera, trUiRoot, PopupOkCantUseBattle);
						return;
					}
				}

				// prevLorvovanMode starts as None in WaitLoadScene, so the first State received
				// always sets the quick slot and inventory visibility.
				if(state.modeLorvovan != prevLorvovanMode.modeLorvovan)
				{
					if(state.modeLorvovan == ModeLorvovan.Drive)
					{
						m_QuickSlot.gameObject.SetActive(false);
						buttonInventory.SetActive(false);
					}
					else
					{
						m_QuickSlot.gameObject.SetActive(true);
						buttonInventory.SetActive(true);
					}
				}
				
				// Stored even when the mode did not change, so the exit paths always see the
				// latest device state.
				prevLorvovanMode = state;
			}
		}

		/// <summary>
		/// Handles the server's reply to a ready or unready request. Only non-leaders swap buttons;
		/// the leader's buttons are handled in JoinAndOutMember.
		/// </summary>
		private void BattleReadyReceiveDone()
		{
			TYPE_PSC_WAR_READY res = (TYPE_PSC_WAR_READY)NetworkManager.instance.m_nResult;
			if (res == TYPE_PSC_WAR_READY.TYPE_PCS_WAR_READY_ME)
			{
				if (GlobalBattle.instance.m_Room.leaderIndex != GlobalInstance.Instance.m_Login.UserIndex)
				{
					m_ButtonBattleReady.SetActive(false);

					m_ButtonReadyCancel.SetActive(true);

					// The input mask becomes a one-bit mask for the "Ready" layer (1 << layer,
					// e.g. layer 8 gives 256), so only objects on that layer receive clicks while
					// this player is ready.
					uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Ready");
				}
			}
			else
			{
				if (res == TYPE_PSC_WAR_READY.TYPE_PCS_WAR_READY_NO_ME)
				{
					if (GlobalBattle.instance.m_Room.leaderIndex != GlobalInstance.Instance.m_Login.UserIndex)
					{
						m_ButtonBattleReady.SetActive(true);

						m_ButtonReadyCancel.SetActive(false);

						// Default input is restored only when no popup is open, so a popup's own
						// mask is not overwritten.
						if(!PopupManager.instance.IsShow())
							uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
					}
				}
			}

			JoinAndOutMember();
		}

		/// <summary>
		/// Handles the battle-start reply. The loading bar is removed for any result, but only OK
		/// clears ready flags, copies the teams and moves to the Battle scene.
		/// </summary>
		private void BattleStartReceiveDone()
		{
			DestroyLoadingBar();

			TYPE_PSC_WAR_START res = (TYPE_PSC_WAR_START)NetworkManager.instance.m_nResult;

			if (res == TYPE_PSC_WAR_START.TYPE_PSC_WAR_START_OK)
			{
				int i = 0;

				// Clears the ready flag of every member in both room lists, so no one is left
				// marked ready after the battle starts.
				for (i = 0 ; i < GlobalBattle.instance.roomInfoBlue.Count; i++)
				{
					Global.BattlePlayer temp = GlobalBattle.instance.roomInfoBlue[i];
					temp.ready = 0;
					GlobalBattle.instance.roomInfoBlue[i] = temp;
				}

				for(i = 0 ; i < GlobalBattle.instance.roomInfoRed.Count; i++)
				{
					Global.BattlePlayer temp = GlobalBattle.instance.roomInfoRed[i];
					temp.ready = 0;
					GlobalBattle.instance.roomInfoRed[i] = temp;
				}

				// Must run before the scene change so the Battle scene finds the filled m_BlueTeam
				// and m_RedTeam lists.
				SetBattleMember();

				GlobalInstance.Instance.ClearEventMask();

				sceneManager.MoveScene("Battle");
			}
		}

		/// <summary>
		/// Sends ready = 0; the reply is routed through ReceiveDone to BattleReadyReceiveDone.
		/// </summary>
		public void ButtonReadyCancel()
		{
			CreateLoadingBar();
			byte ready = 0;
			NetworkManager.instance.KeepConnect(CS_Packet.PCS_WAR_READY, ready);
		}

		/// <summary>
		/// Leaves the lobby. Online, the scene change waits for the server's room-out reply in
		/// RoomOutReceiveDone. Offline, it happens here at once.
		/// </summary>
		private void ButtonBackAction()
		{
			if (m_LoadingBar != null)
				return;

			if (GlobalInstance.Instance.IsBattleOnline == true)
			{
				CreateLoadingBar();

				NetworkManager.instance.KeepConnect(CS_Packet.PCS_ROOM_OUT);
			}
			else
			{
				if(PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
				{
					// Restores the device LEDs for its last known mode family: drive LEDs for
					// Drive or DriveFPV, flight LEDs for everything else, including None.
					if(prevLorvovanMode.modeLorvovan == ModeLorvovan.Drive || prevLorvovanMode.modeLorvovan == ModeLorvovan.DriveFPV)
						PairingManager.instance.SendDriveLed();
					else
						PairingManager.instance.SendFlightLed();
				}

				GlobalInstance.Instance.ClearEventMask();
				GlobalBattle.instance.DestroyObject();

				sceneManager.MoveScene("MainMenu");
			}
		}

		public void ButtonBattleOut()
		{
		}

		public void ButtonChangeDrone()
		{
			if (isDisabledButton == true)
				return;

			isDisabledButton = true;
			// Invoke finds the method by its name string, so renaming EnableButton would silently
			// break the one-second re-enable.
			Invoke("EnableButton", 1);

			StartCoroutine(LoadBundleChangeDrone());
		}

		public void ButtonChangeTeam()
		{
			if (m_isChangeTeam == true || isDisabledButton == true)
				return;

			isDisabledButton = true;

			CreateLoadingBar();
			Invoke("EnableButton", 1);

			// Requests the other team: Blue asks for Red, and Red (or any other value) asks for
			// Blue. The reply goes through ChangeTeamReceiveDone.
			byte changeTeam = m_MyTeam == TYPE_TEAM.TYPE_TEAM_BLUE ? (byte)TYPE_TEAM.TYPE_TEAM_RED : (byte)TYPE_TEAM.TYPE_TEAM_BLUE;
			NetworkManager.instance.KeepConnect(CS_Packet.PCS_TEAM_CHANGE, changeTeam);
		}

		public void ButtonInventory()
		{
			if (m_Inventory != null)
				return;

			// Only one inventory may be open, but m_Inventory is only set once the bundle has
			// loaded.
			StartCoroutine(LoadBundleInventory());
		}

		public void ButtonMainMenu()
		{
			CreateLoadingBar();
			NetworkManager.instance.KeepConnect(CS_Packet.PCS_ROOM_OUT);
		}
		
		/// <summary>
		/// Offline start needs a paired device. Drive maps to the Drive battle type, and Flight or
		/// FlightNoGuard to Normal; any other mode shows the change-mode popup and stays here.
		/// </summary>
		public void ButtonOfflineStart()
		{
			if(PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
			{
				PopupManager.instance.CreatePopup(PopupMessage.PleasePairing, uiCamera, trUiRoot);
				return;
			}

			if(PairingManager.instance.m_LorvovanState.modeLorvovan == ModeLorvovan.Drive)
			{
				GlobalBattle.instance.battleMode = (int)LanneBex.Etc.BattleType.Drive;
			}else if(PairingManager.instance.m_LorvovanState.modeLorvovan == ModeLorvovan.Flight || PairingManager.instance.m_LorvovanState.modeLorvovan == ModeLorvovan.FlightNoGuard)
			{
				GlobalBattle.instance.battleMode = (int)LanneBex.Etc.BattleType.Normal;
			}else
			{
				PopupManager.instance.CreatePopup(PopupMessage.ChangeFlightMode, uiCamera, trUiRoot);
				return;
			}

			sceneManager.MoveScene("Battle");
		}

		/// <summary>
		/// Offline team choice updates the local team, the global offline team and the arm LED
		/// colour.
		/// </summary>
		public void ButtonOfflineTeamBlue()
		{
			m_MyTeam = TYPE_TEAM.TYPE_TEAM_BLUE;

			GlobalBattle.instance.OFFLineTeam = (byte)TYPE_TEAM.TYPE_TEAM_BLUE;

			SetLedTeam();
		}

		public void ButtonOfflineTeamRed()
		{
			m_MyTeam = TYPE_TEAM.TYPE_TEAM_RED;

			GlobalBattle.instance.OFFLineTeam = (byte)TYPE_TEAM.TYPE_TEAM_RED;

			SetLedTeam();
		}

		/// <summary>
		/// Online ready is allowed in Flight, FlightNoGuard and FlightFPV. A paired device is
		/// required, and the one-second debounce applies.
		/// </summary>
		public void ButtonBattleReady()
		{
			if(isDisabledButton == true)
				return;

			if(PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
			{
				PopupManager.instance.CreatePopup(PopupMessage.PleasePairing, uiCamera, trUiRoot);
				return;
			}
			
			if(PairingManager.instance.m_LorvovanState.modeLorvovan != ModeLorvovan.Flight && PairingManager.instance.m_LorvovanState.modeLorvovan != ModeLorvovan.FlightNoGuard && PairingManager.instance.m_LorvovanState.modeLorvovan != ModeLorvovan.FlightFPV)
			{
				PopupManager.instance.CreatePopup(PopupMessage.ChangeFlightMode, uiCamera, trUiRoot);
				return;
			}

			isDisabledButton = true;

			CreateLoadingBar();
			Invoke("EnableButton", 1);
		
			byte ready = 1;
			NetworkManager.instance.KeepConnect(CS_Packet.PCS_WAR_READY, ready);
		}

		/// <summary>
		/// Only the leader can pass the m_isAllReady check, because JoinAndOutMember sets it only
		/// in the leader branch. The same pairing and flight-mode checks as ButtonBattleReady
		/// follow.
		/// </summary>
		public void ButtonStart()
		{
			if(m_isAllReady == false)
				return;

			if(PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
			{
				PopupManager.instance.CreatePopup(PopupMessage.PleasePairing, uiCamera, trUiRoot);
				return;
			}

			if(PairingManager.instance.m_LorvovanState.modeLorvovan != ModeLorvovan.Flight && PairingManager.instance.m_LorvovanState.modeLorvovan != ModeLorvovan.FlightNoGuard && PairingManager.instance.m_LorvovanState.modeLorvovan != ModeLorvovan.FlightFPV)
			{
				PopupManager.instance.CreatePopup(PopupMessage.ChangeFlightMode, uiCamera, trUiRoot);
				return;
			}

			CreateLoadingBar();
			NetworkManager.instance.KeepConnect(CS_Packet.PCS_WAR_START);
		}

		/// <summary>
		/// Appends Clone results of every room entry to the battle team lists; it does not clear
		/// those lists first.
		/// </summary>
		private void SetBattleMember()
		{
			int i = 0;
			for (i = 0 ; i < GlobalBattle.instance.roomInfoBlue.Count ; i++)
			{
				GlobalBattle.instance.m_BlueTeam.Add((Global.BattlePlayer)GlobalBattle.instance.roomInfoBlue[i].Clone());
			}

			for (i = 0 ; i < GlobalBattle.instance.roomInfoRed.Count ; i++)
			{
				GlobalBattle.instance.m_RedTeam.Add((Global.BattlePlayer)GlobalBattle.instance.roomInfoRed[i].Clone());
			}
		}

		/// <summary>
		/// Eye colour comes from the drone type (GetEyeLed) and arm colour from m_MyTeam: Blue
		/// gives blue, any other team red. Both blocks hold at interval 255, as in StartScene.
		/// </summary>
		private void SetLedTeam()
		{
			LedMode2 ledMode = new LedMode2();

			ledMode.ledMode1.mode = Light.Mode.EyeHold;
			ledMode.ledMode1.color = GetEyeLed();
			ledMode.ledMode1.interval = 255;
		
			ledMode.ledMode2.mode = Light.Mode.ArmHold;
			ledMode.ledMode2.color = m_MyTeam == TYPE_TEAM.TYPE_TEAM_BLUE ? Light.Colors.Blue : Light.Colors.Red;
			ledMode.ledMode2.interval = 255;
			
			PairingManager.instance.SendData(ledMode.ToTransferDataBlock());
		}

		private void SetTrimData()
		{
			PairingManager.instance.SendTrimData();
		}

		/// <summary>
		/// Writes the local quick slots into one room entry. Set 1 fills the four drive slots and
		/// set 0 the four flight slots, at positions 0 to 3. The team list is chosen by OnLineTeam
		/// rather than m_MyTeam, and placeNum must be a valid index in it.
		/// </summary>
		private void SetMyItem(int placeNum)
		{
			if (GlobalBattle.instance.OnLineTeam == (byte)TYPE_TEAM.TYPE_TEAM_BLUE)
			{
				GlobalBattle.instance.roomInfoBlue[placeNum].driveSlotOne   = QuickSlotManager.instance.GetItemNum(1, 0); ;
				GlobalBattle.instance.roomInfoBlue[placeNum].driveSlotTwo   = QuickSlotManager.instance.GetItemNum(1, 1); ;
				GlobalBattle.instance.roomInfoBlue[placeNum].driveSlotThree = QuickSlotManager.instance.GetItemNum(1, 2); ;
				GlobalBattle.instance.roomInfoBlue[placeNum].driveSlotFour  = QuickSlotManager.instance.GetItemNum(1, 3); ;

				GlobalBattle.instance.roomInfoBlue[placeNum].flightSlotOne   = QuickSlotManager.instance.GetItemNum(0, 0); ;
				GlobalBattle.instance.roomInfoBlue[placeNum].flightSlotTwo   = QuickSlotManager.instance.GetItemNum(0, 1); ;
				GlobalBattle.instance.roomInfoBlue[placeNum].flightSlotThree = QuickSlotManager.instance.GetItemNum(0, 2); ;
				GlobalBattle.instance.roomInfoBlue[placeNum].flightSlotFour  = QuickSlotManager.instance.GetItemNum(0, 3); ;
			}
			else
			{
				GlobalBattle.instance.roomInfoRed[placeNum].driveSlotOne   = QuickSlotManager.instance.GetItemNum(1, 0); ;
				GlobalBattle.instance.roomInfoRed[placeNum].driveSlotTwo   = QuickSlotManager.instance.GetItemNum(1, 1); ;
				GlobalBattle.instance.roomInfoRed[placeNum].driveSlotThree = QuickSlotManager.instance.GetItemNum(1, 2); ;
				GlobalBattle.instance.roomInfoRed[placeNum].driveSlotFour  = QuickSlotManager.instance.GetItemNum(1, 3); ;

				GlobalBattle.instance.roomInfoRed[placeNum].flightSlotOne   = QuickSlotManager.instance.GetItemNum(0, 0); ;
				GlobalBattle.instance.roomInfoRed[placeNum].flightSlotTwo   = QuickSlotManager.instance.GetItemNum(0, 1); ;
				GlobalBattle.instance.roomInfoRed[placeNum].flightSlotThree = QuickSlotManager.instance.GetItemNum(0, 2); ;
				GlobalBattle.instance.roomInfoRed[placeNum].flightSlotFour  = QuickSlotManager.instance.GetItemNum(0, 3); ;
			}
		}

		/// <summary>
		/// Called when the quick menu closes, to redraw members and take the network callbacks
		/// back.
		/// </summary>
		private void SetNetworkDoneDelegate()
		{
			JoinAndOutMember();
			NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
		}

		/// <summary>
		/// Derives displayed stats from drone type and level. The ATK/DEF bonus is 2% per level
		/// above 1, using MaxLevel itself once level reaches MaxLevel. Example: base ATK 50 at
		/// level 3 gives addlevel 2, bonus 50 * 0.04 = 2 and attack 52. HP and TP are the unscaled
		/// base values. Results are truncated by the uint cast.
		/// </summary>
		private void UpdateMemberStatus(TYPE_TEAM team, int placeNum)
		{
			float addatk = 0;
			float adddef = 0;
			
			uint nowatk = 0;
			uint nowdef = 0;
			uint gradeatk = 0;
			uint gradedef = 0;
			uint grademaxhp = 0;
			uint grademaxtp = 0;

			if (team == TYPE_TEAM.TYPE_TEAM_BLUE)
			{
				byte addlevel = GlobalBattle.instance.roomInfoBlue[placeNum].level >= GlobalInstance.Instance.MaxLevel ? GlobalInstance.Instance.MaxLevel : (byte)(GlobalBattle.instance.roomInfoBlue[placeNum].level - 1);
				gradeatk = GlobalInstance.Instance.GetCharacterAttack(GlobalBattle.instance.roomInfoBlue[placeNum].droneType);
				gradedef = GlobalInstance.Instance.GetCharacterDefense(GlobalBattle.instance.roomInfoBlue[placeNum].droneType);
				grademaxhp = GlobalInstance.Instance.GetCharacterHP(GlobalBattle.instance.roomInfoBlue[placeNum].droneType);
				grademaxtp = GlobalInstance.Instance.GetCharacterTP(GlobalBattle.instance.roomInfoBlue[placeNum].droneType);

				addatk = gradeatk * ((float)addlevel * 0.02F);
				adddef = gradedef * ((float)addlevel * 0.02F);

				nowatk = (uint)(gradeatk + addatk);
				nowdef = (uint)(gradedef + adddef);

				GlobalBattle.instance.roomInfoBlue[placeNum].attack = nowatk;
				GlobalBattle.instance.roomInfoBlue[placeNum].defense = nowdef;

				GlobalBattle.instance.roomInfoBlue[placeNum].hp = grademaxhp;
				GlobalBattle.instance.roomInfoBlue[placeNum].tp = grademaxtp;
			}
			else
			{
				uint addlevel = GlobalBattle.instance.roomInfoRed[placeNum].level >= GlobalInstance.Instance.MaxLevel ? GlobalInstance.Instance.MaxLevel : (uint)(GlobalBattle.instance.roomInfoRed[placeNum].level - 1);
				gradeatk = GlobalInstance.Instance.GetCharacterAttack(GlobalBattle.instance.roomInfoRed[placeNum].droneType);
				gradedef = GlobalInstance.Instance.GetCharacterDefense(GlobalBattle.instance.roomInfoRed[placeNum].droneType);
				grademaxhp = GlobalInstance.Instance.GetCharacterHP(GlobalBattle.instance.roomInfoRed[placeNum].droneType);
				grademaxtp = GlobalInstance.Instance.GetCharacterTP(GlobalBattle.instance.roomInfoRed[placeNum].droneType);

				addatk = gradeatk * (addlevel * 0.02F);
				adddef = gradedef * (addlevel * 0.02F);

				nowatk = (uint)(gradeatk + addatk);
				nowdef = (uint)(gradedef + adddef);

				GlobalBattle.instance.roomInfoRed[placeNum].attack = nowatk;
				GlobalBattle.instance.roomInfoRed[placeNum].defense = nowdef;

				GlobalBattle.instance.roomInfoRed[placeNum].hp = grademaxhp;
				GlobalBattle.instance.roomInfoRed[placeNum].tp = grademaxtp;
			}
		}

		/// <summary>
		/// Finds the local user in the red list, then the blue list, and stops at the first match.
		/// Unready is only sent, and input reset to Default, if that entry is still marked ready.
		/// </summary>
		private void CancelBattleReady()
		{
			int i = 0;

			if (GlobalBattle.instance.roomInfoRed != null)
			{
				for (i = 0 ; i < GlobalBattle.instance.roomInfoRed.Count ; i++)
				{
					if (GlobalBattle.instance.roomInfoRed[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
					{
						if (GlobalBattle.instance.roomInfoRed[i].ready == 1)
						{
							uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
							byte ready = 0;
							NetworkManager.instance.KeepConnect(CS_Packet.PCS_WAR_READY, ready);
						}
						return;
					}
				}
			}

			if (GlobalBattle.instance.roomInfoBlue != null)
			{
				for (i = 0 ; i < GlobalBattle.instance.roomInfoBlue.Count ; i++)
				{
					if (GlobalBattle.instance.roomInfoBlue[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
					{
						if (GlobalBattle.instance.roomInfoBlue[i].ready == 1)
						{
							uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
							byte ready = 0;
							NetworkManager.instance.KeepConnect(CS_Packet.PCS_WAR_READY, ready);
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// Sets the layer on the whole subtree. Moving the start button between "Default" and
		/// "Ready" decides whether it can receive clicks under the current camera event mask.
		/// </summary>
		private void ChangeLayersRecursively(Transform trans, string name)
		{
			trans.gameObject.layer = LayerMask.NameToLayer(name);
			
			foreach(Transform child in trans)
			{
				ChangeLayersRecursively(child , name);
			}
		}

		/// <summary>
		/// On any non-OK result nothing is redrawn. On OK, JoinAndOutMember runs first so m_MyTeam
		/// holds the new team before SetLedTeam picks the arm colour.
		/// </summary>
		private void ChangeTeamReceiveDone()
		{
			int res = NetworkManager.instance.m_nResult;

			if (res == (int)TYPE_PSC_TEAM_CHANGE.TYPE_PSC_TEAM_CHANGE_OK)
			{
				JoinAndOutMember();
				SetLedTeam();
			}
		}

		/// <summary>
		/// Shows the quick slot icons for the current battle mode: set 0 for Normal, set 1
		/// otherwise, matching the set-to-slot mapping in SetMyItem. Empty slots are hidden.
		/// </summary>
		private void CheckItemSlot()
		{
			if(GlobalBattle.instance.battleMode == (int)LanneBex.Etc.BattleType.Normal)
			{
				for(int i = 0; i < m_ItemIcon.Length; i++)
				{
					ItemStatus status = QuickSlotManager.instance.GetItem(0, i);
					
					if(status != null)
					{
						m_ItemIcon[i].gameObject.SetActive(true);
						m_ItemIcon[i].spriteName = status.IconSpriteName;
					}
					else
					{
						m_ItemIcon[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				for(int i = 0; i < m_ItemIcon.Length; i++)
				{
					ItemStatus status = QuickSlotManager.instance.GetItem(1, i);

					if(status != null)
					{
						m_ItemIcon[i].gameObject.SetActive(true);
						m_ItemIcon[i].spriteName = status.IconSpriteName;
					}
					else
					{
						m_ItemIcon[i].gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// At most one bar exists. It switches the camera mask to "Loading" and is parented to this
		/// object; every DestroyLoadingBar call that finds a bar rolls the mask back once.
		/// </summary>
		private void CreateLoadingBar()
		{
			if (m_LoadingBar != null)
				return;

			m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;

			GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

			m_LoadingBar.transform.parent = this.transform;
			m_LoadingBar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			m_LoadingBar.transform.localPosition = new Vector3(0.0f, 0.0f, -700.0f);
		}

		/// <summary>
		/// Called by the inventory through m_DestroyAction. It reclaims network callbacks,
		/// refreshes the item icons, and online copies the local quick slots into the player's room
		/// entry and redraws. It then undoes the mask change made in LoadBundleInventory.
		/// </summary>
		private void DestroyInventory()
		{
			Destroy(m_Inventory);
			m_Inventory = null;

			if(GlobalInstance.Instance.IsLogin)
				NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);

			CheckItemSlot();

			if (GlobalInstance.Instance.IsBattleOnline == true)
			{
				int myPlace = GetMyPlace();
				SetMyItem(myPlace);

				JoinAndOutMember();
			}

			GlobalInstance.Instance.RollBackEventMask(uiCamera);
		}

		private void DestroyLoadingBar()
		{
			// The rollback happens only when a bar existed, so ChangeEventMask and
			// RollBackEventMask stay paired.
			if (m_LoadingBar != null)
			{
				Destroy(m_LoadingBar);
				m_LoadingBar = null;

				GlobalInstance.Instance.RollBackEventMask(uiCamera);
			}
		}

		private void DestroySelectDevice()
		{
			if (selectDeviceObject != null)
			{
				Destroy(selectDeviceObject);
				selectDeviceObject = null;

				GlobalInstance.Instance.RollBackEventMask(uiCamera);
			}
		}

		private void DestroySubMenu()
		{
			Destroy(subMenu);
			subMenu = null;
		}

		private void DisableStatusBox()
		{
			m_StatusBox.SetActive(false);
		}

		private void DisconnectPairingAction()
		{
			CancelBattleReady();
		}

		/// <summary>
		/// Runs from the server-disconnected popup. It clears all four team lists, logs out and
		/// returns to MainMenu.
		/// </summary>
		private void DisconnectServerAction()
		{
			GlobalBattle.instance.m_BlueTeam.Clear();
			GlobalBattle.instance.m_RedTeam.Clear();
			GlobalBattle.instance.roomInfoBlue.Clear();
			GlobalBattle.instance.roomInfoRed.Clear();

			GlobalInstance.Instance.IsLogin = false;
			GlobalInstance.Instance.m_Login.Init();

			GlobalInstance.Instance.ClearEventMask();
			GlobalBattle.instance.DestroyObject();
			
			sceneManager.MoveScene("MainMenu");
		}

		private void EnableButton()
		{
			isDisabledButton = false;
		}

		/// <summary>
		/// Fills the status box from the Participant at index, which must be a valid slot of that
		/// team. For an item slot whose sprite name is null, the slot is left as it was, neither
		/// shown nor hidden.
		/// </summary>
		private void EnableStatusBox(int index, TYPE_TEAM team)
		{
			m_StatusBox.SetActive(true);

			if (team == TYPE_TEAM.TYPE_TEAM_RED)
			{
				m_StatusLevelLabel.text = "Lv " + m_RedMember[index].GetLevel().ToString();
				m_StatusNickLabel.text = m_RedMember[index].GetNick();
				m_StatusHPLabel.text = m_RedMember[index].GetHP().ToString();
				m_StatusTPLabel.text = m_RedMember[index].GetTP().ToString();
				m_StatusATKLabel.text = m_RedMember[index].GetATK().ToString();
				m_StatusDEFLabel.text = m_RedMember[index].GetDEF().ToString();

				for (int i = 0; i < m_StatusSlot.Length; i++)
				{
					if (m_RedMember[index].IsItemExists(i))
					{
						string spriteName = ItemManager.Instance.GetSpriteName(m_RedMember[index].GetItemNum(i));

						if (spriteName != null)
						{
							m_StatusSlot[i].gameObject.SetActive(true);
							m_StatusSlot[i].spriteName = spriteName;
						}
					}
					else
					{
						m_StatusSlot[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				m_StatusLevelLabel.text = "Lv " + m_BlueMember[index].GetLevel().ToString();
				m_StatusNickLabel.text = m_BlueMember[index].GetNick();
				m_StatusHPLabel.text = m_BlueMember[index].GetHP().ToString();
				m_StatusTPLabel.text = m_BlueMember[index].GetTP().ToString();
				m_StatusATKLabel.text = m_BlueMember[index].GetATK().ToString();
				m_StatusDEFLabel.text = m_BlueMember[index].GetDEF().ToString();

				for (int i = 0; i < m_StatusSlot.Length; i++)
				{
					if (m_BlueMember[index].IsItemExists(i))
					{
						string spriteName = ItemManager.Instance.GetSpriteName(m_BlueMember[index].GetItemNum(i));
						
						if (spriteName != null)
						{
							m_StatusSlot[i].gameObject.SetActive(true);
							m_StatusSlot[i].spriteName = spriteName;
						}
					}
					else
					{
						m_StatusSlot[i].gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Triggered by clicking a member (m_CheckStatusAction) and by JoinAndOutMember. Only
		/// members of the local team open the box; a click on the other team clears the tracked
		/// user to 0 and hides it.
		/// </summary>
		private void CheckStatusBoxAction(uint userIndex, byte bTeam)
		{
			if (bTeam == (byte)m_MyTeam)
			{
				if (m_MyTeam == TYPE_TEAM.TYPE_TEAM_RED)
				{
					for (int i = 0; i < GlobalBattle.instance.roomInfoRed.Count; i++)
					{
						if (userIndex == GlobalBattle.instance.roomInfoRed[i].userIndex)
						{
							useStatusBoxUserIndex = userIndex;
							EnableStatusBox(i, TYPE_TEAM.TYPE_TEAM_RED);
							break;
						}
					}
				}
				else
				{
					for (int i = 0; i < GlobalBattle.instance.roomInfoBlue.Count; i++)
					{
						if (userIndex == GlobalBattle.instance.roomInfoBlue[i].userIndex)
						{
							useStatusBoxUserIndex = userIndex;
							EnableStatusBox(i, TYPE_TEAM.TYPE_TEAM_BLUE);
							break;
						}
					}
				}
			}
			else
			{
				useStatusBoxUserIndex = 0;
				DisableStatusBox();
			}
		}

		/// <summary>
		/// The Error handlers close the loading bar opened for the matching request.
		/// </summary>
		public void ErrorBattleStart()
		{
			DestroyLoadingBar();
		}

		public void ErrorChangeDrone()
		{
		}

		public void ErrorChangeTeam()
		{
			DestroyLoadingBar();
		}

		public void ErrorRoomOut()
		{
			DestroyLoadingBar();
		}

		/// <summary>
		/// RHINO gives a magenta eye, WOOLF yellow, and any other drone type white.
		/// </summary>
		private Light.Colors GetEyeLed()
		{
			Light.Colors color = Light.Colors.White;

			if(GlobalInstance.Instance.m_Login.DroneType == (byte)TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO)
			{
				color = Light.Colors.Magenta;
			}else if(GlobalInstance.Instance.m_Login.DroneType == (byte)TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_WOOLF)
			{
				color = Light.Colors.Yellow;
			}else{
				color = Light.Colors.White;
			}

			return color;
		}

		/// <summary>
		/// Returns the local user's index within whichever list holds them, searching red first. It
		/// gives 0 when absent, so callers cannot tell that case from the first slot.
		/// </summary>
		private int GetMyPlace()
		{
			for (int i = 0; i < GlobalBattle.instance.roomInfoRed.Count; i++)
			{
				if (GlobalBattle.instance.roomInfoRed[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
				{
					return i;
				}
			}

			for (int i = 0; i < GlobalBattle.instance.roomInfoBlue.Count; i++)
			{
				if (GlobalBattle.instance.roomInfoBlue[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
				{
					return i;
				}
			}

			return 0;
		}

		/// <summary>
		/// Expects at least one byte: the first byte is the type tag and the rest is the State
		/// body. For example, a 5-byte State packet passes bytes 1 to 4 to State.parse as a 4-byte
		/// model.
		/// </summary>
		private State GetStateData(byte[] data)
		{
			if (data == null) return null;
			DataType type = (DataType)data [0];
			if (type != DataType.State)
			{
				return null;
			}

			byte[] model = new byte[data.Length - 1];
			System.Array.ConstrainedCopy (data, 1, model, 0, (data.Length - 1));
			return State.parse (model);
		}

		/// <summary>
		/// Rebuilds both team panels from the room lists. It also sets m_MyTeam and, for the
		/// leader, decides whether Start is clickable.
		/// </summary>
		private void JoinAndOutMember()
		{
			int i = 0;

			AllDisableMember();

			m_ButtonBattleStart.SetActive(false);

			// The all-ready check starts true only if both teams have at least one member; each
			// non-leader's ready flag is then ANDed in. Example: red = leader plus A ready, blue =
			// B not ready, gives false.
			bool isEverbodyReady = GlobalBattle.instance.roomInfoBlue.Count > 0 && GlobalBattle.instance.roomInfoRed.Count > 0 ? true : false;

			for (i = 0; i < GlobalBattle.instance.roomInfoRed.Count; i++)
			{
				if (GlobalBattle.instance.roomInfoRed[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
				{
					m_MyTeam = TYPE_TEAM.TYPE_TEAM_RED;
					m_ButtonBlueTeam.SetActive(false);
					m_ButtonRedTeam.SetActive(true);

					// The leader's own ready flag is cleared here and their input reset, since the
					// leader starts rather than readies.
					if (GlobalBattle.instance.roomInfoRed[i].ready == 1 && GlobalBattle.instance.roomInfoRed[i].userIndex == GlobalBattle.instance.m_Room.leaderIndex)
					{
						GlobalBattle.instance.roomInfoRed[i].ready = 0;
						uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
					}
				}

				m_RedMember[i].DisableLeaderIcon();
				m_RedMember[i].gameObject.SetActive(true);
				UpdateMemberStatus(TYPE_TEAM.TYPE_TEAM_RED, i);
				m_RedMember[i].UpdateInfo(GlobalBattle.instance.roomInfoRed[i]);

				if (useStatusBoxUserIndex == GlobalBattle.instance.roomInfoRed[i].userIndex)
				{
					CheckStatusBoxAction(useStatusBoxUserIndex, (byte)m_MyTeam);
				}

				if (GlobalBattle.instance.roomInfoRed[i].userIndex != GlobalBattle.instance.m_Room.leaderIndex)
				{
					isEverbodyReady = isEverbodyReady && GlobalBattle.instance.roomInfoRed[i].ready == 1;
				}
			}

			// The blue list is scanned after red, so if the local user were in both, m_MyTeam
			// would end as Blue.
			for (i = 0; i < GlobalBattle.instance.roomInfoBlue.Count; i++)
			{
				if (GlobalBattle.instance.roomInfoBlue[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
				{
					m_MyTeam = TYPE_TEAM.TYPE_TEAM_BLUE;
					m_ButtonBlueTeam.SetActive(true);
					m_ButtonRedTeam.SetActive(false);

					if (GlobalBattle.instance.roomInfoBlue[i].ready == 1 && GlobalBattle.instance.roomInfoBlue[i].userIndex == GlobalBattle.instance.m_Room.leaderIndex)
					{
						GlobalBattle.instance.roomInfoBlue[i].ready = 0;
						uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
					}
				}

				m_BlueMember[i].DisableLeaderIcon();
				m_BlueMember[i].gameObject.SetActive(true);
				UpdateMemberStatus(TYPE_TEAM.TYPE_TEAM_BLUE, i);
				m_BlueMember[i].UpdateInfo(GlobalBattle.instance.roomInfoBlue[i]);

				if (useStatusBoxUserIndex == GlobalBattle.instance.roomInfoBlue[i].userIndex)
				{
					CheckStatusBoxAction(useStatusBoxUserIndex, (byte)m_MyTeam);
				}

				if (GlobalBattle.instance.roomInfoBlue[i].userIndex != GlobalBattle.instance.m_Room.leaderIndex)
				{
					isEverbodyReady = isEverbodyReady && GlobalBattle.instance.roomInfoBlue[i].ready == 1;
				}
			}

			// Only the leader sees Start; it goes on the "Default" layer when everyone is ready
			// and on the "Ready" layer otherwise.
			if (GlobalInstance.Instance.m_Login.UserIndex == GlobalBattle.instance.m_Room.leaderIndex)
			{
				m_ButtonBattleStart.SetActive(true);
				m_ButtonBattleReady.SetActive(false);
				m_ButtonReadyCancel.SetActive(false);

				if (isEverbodyReady == true)
				{
					m_isAllReady = true;
					ChangeLayersRecursively(m_ButtonBattleStart.transform, "Default");
				}
				else
				{
					m_isAllReady = false;
					ChangeLayersRecursively(m_ButtonBattleStart.transform, "Ready");
				}
			}
		}

		private void KickOutAction(uint userIndex)
		{
			Debug.Log("1.KickOutAction");
		}

		/// <summary>
		/// Loads the BattleSubMenu bundle in drone-select mode, with SelectLorvovan as its
		/// callback, and switches input to "SubMenu1". Unload(false) frees the bundle but keeps the
		/// instance. On a load error nothing is shown and the WWW is still disposed.
		/// </summary>
		private IEnumerator LoadBundleChangeDrone()
		{
			string stpath = Path.Combine (GlobalInstance.Instance.BundlePath, "BattleSubMenu.unity3d");
			WWW wSubMenu = new WWW (stpath);
			yield return wSubMenu;

			if (wSubMenu.error == null)
			{
				subMenu = Instantiate(wSubMenu.assetBundle.mainAsset) as GameObject;
				subMenu.GetComponent<BattleSubMenu>().EnableSelectLorvovan();
				subMenu.GetComponent<BattleSubMenu>().m_SelectLorvovanAction = SelectLorvovan;

				SetTransform(subMenu.transform);
				
				GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");

				wSubMenu.assetBundle.Unload(false);
			}
			
			wSubMenu.Dispose();
			
			yield return 0;
		}

		/// <summary>
		/// Same bundle as LoadBundleChangeDrone but in create-room mode. Its three callbacks decide
		/// whether the room was made, joined or only the drone was picked.
		/// </summary>
		private IEnumerator LoadBundleCreateRoom()
		{
			string stpath = Path.Combine (GlobalInstance.Instance.BundlePath, "BattleSubMenu.unity3d");
			WWW wSubMenu = new WWW (stpath);
			yield return wSubMenu;

			if (wSubMenu.error == null)
			{
				subMenu = Instantiate(wSubMenu.assetBundle.mainAsset) as GameObject;
				subMenu.GetComponent<BattleSubMenu>().EnableCreateRoom();
				subMenu.GetComponent<BattleSubMenu>().m_CreateRoomAction = SuccessMakeRoom;
				subMenu.GetComponent<BattleSubMenu>().m_EnterRoomAction = SuccessEnterRoom;
				subMenu.GetComponent<BattleSubMenu>().m_SelectLorvovanAction = SelectLorvovan;

				SetTransform(subMenu.transform);
				
				GlobalInstance.Instance.ChangeEventMask(uiCamera, "SubMenu1");

				wSubMenu.assetBundle.Unload(false);
			}
			
			wSubMenu.Dispose();
			
			yield return 0;
		}

		/// <summary>
		/// The inventory reports closing through DestroyInventory, which also undoes the
		/// "Inventory" event mask set here.
		/// </summary>
		private IEnumerator LoadBundleInventory()
		{
			string stpath = Path.Combine (GlobalInstance.Instance.BundlePath, "Inventory.unity3d");
			WWW wInventory = new WWW (stpath);
			yield return wInventory;
			
			if (wInventory.error == null)
			{
				m_Inventory = Instantiate(wInventory.assetBundle.mainAsset) as GameObject;

				m_Inventory.GetComponent<Inventory>().m_DestroyAction = DestroyInventory;
				m_Inventory.GetComponent<Inventory>().SetCamera(uiCamera);

				SetTransform(m_Inventory.transform);

				GlobalInstance.Instance.ChangeEventMask(uiCamera, "Inventory");

				wInventory.assetBundle.Unload(false);
			}

			wInventory.Dispose();
			
			yield return 0;
		}

		/// <summary>
		/// Loads three bundles one after another: the text asset for StringManager, then the quick
		/// menu, then the status bar. A failed bundle leaves its object null. The counter is raised
		/// once at the end whatever the errors.
		/// </summary>
		private IEnumerator LoadSceneBundle()
		{
			string stpath = Path.Combine (GlobalInstance.Instance.BundlePath, "Data/BattleMenu.unity3d");
			WWW wData = new WWW (stpath);
			yield return wData;
			
			if (wData.error == null)
			{
				TextAsset textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
				wData.assetBundle.Unload(false);
				textManager.SetTextAsset(textAsset);
			}
			wData.Dispose();
			wData = null;
			
			stpath = Path.Combine (GlobalInstance.Instance.BundlePath, "QuickMenu.unity3d");
			wData = new WWW (stpath);
			yield return wData;
			
			if (wData.error == null)
			{
				quickMenuObject = Instantiate(wData.assetBundle.mainAsset) as GameObject;

				SetTransform(quickMenuObject.transform);

				wData.assetBundle.Unload(false);
				
			}
			wData.Dispose();
			wData = null;
			
			yield return 0;
			
			
			stpath = Path.Combine (GlobalInstance.Instance.BundlePath, "StatusBar.unity3d");
			wData = new WWW (stpath);
			yield return wData;
			
			if (wData.error == null)
			{
				statusBarObject = Instantiate(wData.assetBundle.mainAsset) as GameObject;

				SetTransform(statusBarObject.transform);

				wData.assetBundle.Unload(false);
			}
			wData.Dispose();
			
			currentLoadAssetCount++;
		}

		/// <summary>
		/// Any network error closes the loading bar and shows a disconnect popup; its OK runs
		/// DisconnectServerAction.
		/// </summary>
		public void ErrorDone()
		{
			DestroyLoadingBar();
			PopupManager.instance.CreatePopup(PopupMessage.ServerDisconnected, uiCamera, trUiRoot, DisconnectServerAction);
		}

		/// <summary>
		/// Every reply first closes the loading bar, then dispatches on the command. Member and
		/// item-slot changes redraw the panels; game-mode and unlisted commands do nothing more.
		/// </summary>
		public void ReceiveDone()
		{
			DestroyLoadingBar();

			switch (NetworkManager.instance.m_ResultCommand)
			{
				case SC_Packet.PSC_MEMBER_IN:
				case SC_Packet.PSC_MEMBER_OUT:
				case SC_Packet.PSC_MEMBER_DRON:
				case SC_Packet.PSC_ITEM_SLOT_IN:
				case SC_Packet.PSC_ITEM_SLOT_OUT:
					JoinAndOutMember();
					break;

				case SC_Packet.PSC_TEAM_CHANGE:
					ChangeTeamReceiveDone();
					break;

				case SC_Packet.PSC_WAR_READY:
					BattleReadyReceiveDone();
					break;

				case SC_Packet.PSC_ROOM_OUT:
					RoomOutReceiveDone();
					break;

				case SC_Packet.PSC_ROOM_GAME_MODE:
					break;

				case SC_Packet.PSC_WAR_START:
					BattleStartReceiveDone();
					break;
			}
		}

		/// <summary>
		/// Redraws a room that already exists. The battle copies are cleared first so
		/// SetBattleMember starts from empty lists; the team is taken from OnLineTeam.
		/// </summary>
		private void ReEnterRoom()
		{
			GlobalBattle.instance.m_BlueTeam.Clear();
			GlobalBattle.instance.m_RedTeam.Clear();

			JoinAndOutMember();

			if (GlobalBattle.instance.OnLineTeam == (byte)TYPE_TEAM.TYPE_TEAM_RED)
			{
				m_ButtonRedTeam.SetActive(true);
			}
			else
			{
				m_ButtonBlueTeam.SetActive(true);
			}

			m_MyTeam = (TYPE_TEAM)GlobalBattle.instance.OnLineTeam;
			SetLedTeam();

			m_PasswordLabel.text = GlobalBattle.instance.m_Room.roomKey.ToString();

			if (GlobalInstance.Instance.m_Login.UserIndex == GlobalBattle.instance.m_Room.leaderIndex)
			{
				m_ButtonBattleStart.SetActive(true);
			}
			else
			{
				m_ButtonBattleReady.SetActive(true);
			}

			if(GlobalInstance.Instance.IsLogin)
				NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
		}

		/// <summary>
		/// Cancels ready only when the quick menu is hidden and the cancel button is showing,
		/// meaning this player is currently ready.
		/// </summary>
		private void PopupNoDisconnectPairingAction()
		{
			if (!quickMenu.IsShow() && m_ButtonReadyCancel.activeSelf)
			{	
				ButtonReadyCancel();
			}
		}

		private void PopupOkCantUseBattle()
		{
			ButtonBackAction();
		}

		private void PopupOkReSelectDeviceType()
		{
		}

		/// <summary>
		/// Runs on the room-out reply without checking its result. It clears the team lists,
		/// restores the device LEDs for the last mode and goes to MainMenu.
		/// </summary>
		private void RoomOutReceiveDone()
		{
			DestroyLoadingBar();

			GlobalBattle.instance.m_RedTeam.Clear();
			GlobalBattle.instance.m_BlueTeam.Clear();
			GlobalBattle.instance.DestroyObject();

			if(PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
			{
				if(prevLorvovanMode.modeLorvovan == ModeLorvovan.Drive || prevLorvovanMode.modeLorvovan == ModeLorvovan.DriveFPV)
					PairingManager.instance.SendDriveLed();
				else
					PairingManager.instance.SendFlightLed();
			}
			
			sceneManager.MoveScene("MainMenu");
		}

		/// <summary>
		/// The submenu is removed after 0.5 s. The chosen drone type is saved to preferences, and
		/// LEDs are resent so the eye colour matches the new drone.
		/// </summary>
		private void SelectLorvovan()
		{
			Invoke("DestroySubMenu", 0.5f);

			if(GlobalInstance.Instance.IsLogin)
				NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);

			if (GlobalInstance.Instance.IsBattleOnline == true)
			{
				JoinAndOutMember();
			}
			
			GlobalInstance.Instance.RollBackEventMask(uiCamera);

			SecurityPlayerPrefs.Instance.saveGame.droneType.Value = GlobalInstance.Instance.m_Login.DroneType;
			SecurityPlayerPrefs.Instance.SaveGame();

			SetLedTeam();
		}

		/// <summary>
		/// Parents an instantiated UI under UI Root at unit scale and the origin.
		/// </summary>
		private void SetTransform(Transform trans)
		{
			trans.parent = trUiRoot;
			trans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			trans.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}

		/// <summary>
		/// Called after joining an existing room. The status box opens on the local player, and
		/// since a joiner is not the leader, the Ready button is shown.
		/// </summary>
		public void SuccessEnterRoom()
		{
			NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
			Invoke("DestroySubMenu", 0.5f);

			JoinAndOutMember();

			useStatusBoxUserIndex = GlobalInstance.Instance.m_Login.UserIndex;

			if (GlobalBattle.instance.OnLineTeam == (byte)TYPE_TEAM.TYPE_TEAM_RED)
			{
				m_ButtonRedTeam.SetActive(true);
				for (int i = 0; i < GlobalBattle.instance.roomInfoRed.Count; i++)
				{
					if (GlobalBattle.instance.roomInfoRed[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
					{
						EnableStatusBox(i, TYPE_TEAM.TYPE_TEAM_RED);
						break;
					}
				}
			}
			else
			{
				m_ButtonBlueTeam.SetActive(true);
				for (int i = 0; i < GlobalBattle.instance.roomInfoBlue.Count; i++)
				{
					if (GlobalBattle.instance.roomInfoBlue[i].userIndex == GlobalInstance.Instance.m_Login.UserIndex)
					{
						EnableStatusBox(i, TYPE_TEAM.TYPE_TEAM_BLUE);
						break;
					}
				}
			}

			m_MyTeam = (TYPE_TEAM)GlobalBattle.instance.OnLineTeam;
			SetLedTeam();

			m_ButtonBattleReady.SetActive(true);

			m_PasswordLabel.text = GlobalBattle.instance.m_Room.roomKey.ToString();

			m_QuickSlot.EnableSlotIcon();

			GlobalInstance.Instance.RollBackEventMask(uiCamera);
		}

		/// <summary>
		/// Called after creating a room: the creator is alone at index 0 of their team and is the
		/// leader. Start is put on the "Ready" layer so it cannot be pressed until JoinAndOutMember
		/// finds everyone ready.
		/// </summary>
		public void SuccessMakeRoom()
		{
			NetworkManager.instance.SetDoneDelegate(ReceiveDone, ErrorDone);
			Invoke("DestroySubMenu", 0.5f);

			useStatusBoxUserIndex = GlobalInstance.Instance.m_Login.UserIndex;

			if (GlobalBattle.instance.OnLineTeam == (byte)TYPE_TEAM.TYPE_TEAM_RED)
			{
				SetMyItem(0);
				UpdateMemberStatus(TYPE_TEAM.TYPE_TEAM_RED, 0);
				m_RedMember[0].gameObject.SetActive(true);
				m_RedMember[0].EnableLeaderIcon();
				m_RedMember[0].UpdateInfo(GlobalBattle.instance.roomInfoRed[0]);

				m_ButtonRedTeam.SetActive(true);
				m_MyTeam = TYPE_TEAM.TYPE_TEAM_RED;
				EnableStatusBox(0, TYPE_TEAM.TYPE_TEAM_RED);
			}
			else
			{
				SetMyItem(0);
				UpdateMemberStatus(TYPE_TEAM.TYPE_TEAM_BLUE, 0);
				m_BlueMember[0].gameObject.SetActive(true);
				m_BlueMember[0].EnableLeaderIcon();
				m_BlueMember[0].UpdateInfo(GlobalBattle.instance.roomInfoBlue[0]);

				m_ButtonBlueTeam.SetActive(true);
				m_MyTeam = TYPE_TEAM.TYPE_TEAM_BLUE;
				EnableStatusBox(0, TYPE_TEAM.TYPE_TEAM_BLUE);
			}
		
			SetLedTeam();

			m_ButtonBattleStart.SetActive(true);


			m_PasswordLabel.text = GlobalBattle.instance.m_Room.roomKey.ToString();

			m_QuickSlot.EnableSlotIcon();

			ChangeLayersRecursively(m_ButtonBattleStart.transform , "Ready");

			GlobalInstance.Instance.RollBackEventMask(uiCamera);

		}

		/// <summary>
		/// Polls every 0.1 s until the global scene load is complete and all counted assets have
		/// loaded, then sets initial lobby state.
		/// </summary>
		private IEnumerator WaitLoadScene()
		{
			while(true)
			{
				yield return new WaitForSeconds(0.1f);
				
				if(GlobalInstance.Instance.IsSceneLoadComplete && currentLoadAssetCount >= maxLoadAssetCount)
					break;
			}
			
			m_isChangeTeam = false;
			m_isAllReady = false;
			
			m_UUID = new UUID("DF00", "DF01", "DF02", "DF11", "DF12");

			// A State with every mode set to None, so the first real device State always differs
			// from it in ApplyStatus.
			prevLorvovanMode = new State();
			prevLorvovanMode.modeLorvovan = ModeLorvovan.None;
			prevLorvovanMode.modeFlight = ModeFlight.None;
			prevLorvovanMode.modeDrive = ModeDrive.None;

			if (GlobalInstance.Instance.IsBattleOnline == true)
			{
				// Member click and kick callbacks are wired online only; m_BlueMember must be at
				// least as long as m_RedMember, because both are indexed by i.
				for (int i = 0; i < m_RedMember.Length; i++)
				{
					m_RedMember[i].m_CheckStatusAction = CheckStatusBoxAction;
					m_BlueMember[i].m_CheckStatusAction = CheckStatusBoxAction;

					m_RedMember[i].m_KickOutAction = KickOutAction;
					m_BlueMember[i].m_KickOutAction = KickOutAction;
				}
			}

			// Adds this script to the global count of initialised scripts.
			GlobalInstance.Instance.InitScriptCurrentCount++;

		}
	}
}
