/*
 * Holds the app's process-wide state in one Unity component reached through the static Instance
 * accessor: login and progress data, per-character combat stats, drone control settings, UI
 * event-mask history, flags and version strings. The first access finds or creates the component,
 * and init builds every nested object once and keeps the GameObject alive across scene loads.
 * Stats flow in one order: InitDefaultCharacterStatus fills base values, InitOnlineCharacterStatus
 * scales them by level, and SaveCharacterStatus writes them through SecurityPlayerPrefs. The
 * PlayerPrefs helpers at the end store values under MD5-derived key names and TripleDES-encrypted,
 * Base64-encoded values.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using LanneBex.Manager;
using System.Collections.Generic;
using LanneBex.Security;
using System;

namespace LanneBex.Global
{
	/// <summary>
	/// Only one copy is meant to exist; other code reaches it through Instance rather than keeping
	/// its own reference.
	/// </summary>
	public class GlobalInstance : MonoBehaviour
	{
		/// <summary>
		/// Keeps the logged-in user's profile. Numeric fields sit inside SecurityUInt32 or
		/// SecurityByte wrappers, so every property reads or writes the wrapper's Value rather than
		/// a plain field. NickName is a plain public field and is separate from
		/// GlobalInstance.NickName; setting one does not change the other.
		/// </summary>
		public class LoginInfo {
			private SecurityUInt32 userIndex;
			private SecurityUInt32 userKey;
			private SecurityByte droneType;
			private SecurityByte userLv;
			private SecurityUInt32 userExp;
			private SecurityUInt32 lvUpPoint;
			private SecurityUInt32 score;
			private SecurityUInt32 battleCount;
			private SecurityUInt32 battleWin;
			private SecurityUInt32 battleLose;
			private SecurityUInt32 battleDraw;
			private SecurityUInt32 battleKill;
			private SecurityUInt32 flightTime;
			private SecurityUInt32 driveTime;
			private SecurityUInt32 dronePoint;
			private SecurityUInt32 unixTimestamp;
			public string NickName;

			/// <summary>
			/// Every wrapper has to be created here because the properties and Init call .Value on
			/// them. UserLv starts at 0 here and only becomes 1 after Init; NickName stays null
			/// until Init or a caller sets it.
			/// </summary>
			public LoginInfo () {
				userIndex = new SecurityUInt32(0);
				userKey = new SecurityUInt32(0);
				droneType = new SecurityByte(0);
				userLv = new SecurityByte (0);
				userExp = new SecurityUInt32 (0);
				lvUpPoint = new SecurityUInt32 (0);
				score = new SecurityUInt32 (0);
				battleCount = new SecurityUInt32 (0);
				battleWin = new SecurityUInt32 (0);
				battleLose = new SecurityUInt32 (0);
				battleDraw = new SecurityUInt32 (0);
				battleKill = new SecurityUInt32 (0);
				flightTime = new SecurityUInt32 (0);
				driveTime = new SecurityUInt32 (0);
				dronePoint = new SecurityUInt32 (0);
				unixTimestamp = new SecurityUInt32 (0);
			}

			public uint UserIndex { 
				get { 
					return userIndex.Value; 
				}
				set { 
					userIndex.Value = value; 
				}
			}

			public uint UserKey { 
				get { 
					return userKey.Value; 
				}
				set { 
					userKey.Value = value; 
				}
			}

			public uint UserExp { 
				get { 
					return userExp.Value; 
				}
				set { 
					userExp.Value = value; 
				}
			}

			public uint Score { 
				get { 
					return score.Value; 
				}
				set { 
					score.Value = value; 
				}
			}

			public uint BattleCount { 
				get { 
					return battleCount.Value; 
				}
				set { 
					battleCount.Value = value; 
				}
			}

			public uint BattleWin { 
				get { 
					return battleWin.Value; 
				}
				set { 
					battleWin.Value = value; 
				}
			}

			public uint BattleLose { 
				get { 
					return battleLose.Value; 
				}
				set { 
					battleLose.Value = value; 
				}
			}

			public uint BattleDraw { 
				get { 
					return battleDraw.Value; 
				}
				set { 
					battleDraw.Value = value; 
				}
			}

			public uint BattleKill { 
				get { 
					return battleKill.Value; 
				}
				set { 
					battleKill.Value = value; 
				}
			}

			public uint FlightTime { 
				get { 
					return flightTime.Value; 
				}
				set { 
					flightTime.Value = value; 
				}
			}

			public uint DriveTime { 
				get { 
					return driveTime.Value; 
				}
				set { 
					driveTime.Value = value; 
				}
			}

			/// <summary>
			/// Reads and writes the dronePoint wrapper.
			/// </summary>
			public uint DP { 
				get { 
					return dronePoint.Value; 
				}
				set { 
					dronePoint.Value = value; 
				}
			}

			public uint LvUPPoint { 
				get { 
					return lvUpPoint.Value; 
				}
				set { 
					lvUpPoint.Value = value; 
				}
			}

			public uint UnixTime { 
				get { 
					return unixTimestamp.Value; 
				}
				set { 
					unixTimestamp.Value = value; 
				}
			}

			public byte DroneType { 
				get { 
					return droneType.Value; 
				}
				set { 
					droneType.Value = value; 
				}
			}

			public byte UserLv { 
				get { 
					return userLv.Value; 
				}
				set { 
					userLv.Value = value; 
				}
			}

			/// <summary>
			/// Resets the profile to its logged-out values on the existing wrappers instead of
			/// replacing them, with level 1 and an empty nickname.
			/// </summary>
			public void Init () {
				userIndex.Value = 0;
				userKey.Value = 0;
				droneType.Value = 0;
				userLv.Value = 1;
				userExp.Value = 0;
				lvUpPoint.Value = 0;
				score.Value = 0;
				battleCount.Value = 0;
				battleWin.Value = 0;
				battleLose.Value = 0;
				battleDraw.Value = 0;
				flightTime.Value = 0;
				dronePoint.Value = 0;
				unixTimestamp.Value = 0;
				NickName = string.Empty;
			}
		}

		/// <summary>
		/// Per-character combat stats. Each value is kept as decimal text, so the setter turns the
		/// uint into a string and the getter parses it back.
		/// </summary>
		public class PetStatus
		{
			/// <summary>
			/// All four strings start as "0", so each getter returns 0 before anything is set.
			/// </summary>
			private string sAtk;
			private string sDef;
			private string sHp;
			private string sTp;

			public PetStatus() {
				sAtk = "0";
				sDef = "0";
				sHp = "0";
				sTp = "0";
			}

			/// <summary>
			/// The getter parses with Convert.ToUInt16, which throws OverflowException above 65535.
			/// Any value stored here must be in 0..65535 to be read back; the defaults of 200 or
			/// 1000 fit.
			/// </summary>
			public uint ATK {
				get
				{
					return System.Convert.ToUInt16(sAtk);
				}
				set
				{
					sAtk = value.ToString ();
				}
			}

			public uint DEF {
				get
				{
					return System.Convert.ToUInt16(sDef);
				}
				set
				{
					sDef = value.ToString ();
				}
			}

			public uint HP {
				get
				{
					return System.Convert.ToUInt16(sHp);
				}
				set
				{
					sHp = value.ToString ();
				}
			}

			public uint TP {
				get
				{
					return System.Convert.ToUInt16(sTp);
				}
				set
				{
					sTp = value.ToString ();
				}
			}
		}

		/// <summary>
		/// Plain copy of the saved drive and flight control options. ApplyDroneSetting fills it
		/// from SecurityPlayerPrefs; until then every field keeps its default of 0.
		/// </summary>
		public class DroneSetting
		{
			public uint driveControlMode;
			public uint flightControlMode;
			public uint driveControlType;
			public uint flightControlType;
			public uint flightMode;
			public uint resolution;

			public float driveSpeedPitch;
			public float driveSpeedRoll;

			public float flightSpeedThrottle;
			public float flightSpeedPitch;
			public float flightSpeedRoll;
			public float flightSpeedYaw;

			public float driveTrimwheel;

			public float flightTrimThrottle;
			public float flightTrimPitch;
			public float flightTrimRoll;
			public float flightTrimYaw;

			public byte driveEyeColorRed;
			public byte driveEyeColorGreen;
			public byte driveEyeColorBlue;

			public byte driveArmColorRed;
			public byte driveArmColorGreen;
			public byte driveArmColorBlue;

			public byte flightEyeColorRed;
			public byte flightEyeColorGreen;
			public byte flightEyeColorBlue;

			public byte flightArmColorRed;
			public byte flightArmColorGreen;
			public byte flightArmColorBlue;
		}

		/// <summary>
		/// Plain counters for takeoffs, landings, crashes, time and sensor values. init creates it
		/// with every field at 0.
		/// </summary>
		public class LorvovanInfo
		{
			public ushort flightTakeoff;
			public ushort flightLanding;
			public ushort flightStop;
			public ushort flightCrash;
			public ulong flightTime;
			public ulong driveTime;
			public ushort driveCrash;
			public uint sensorGyro;
			public uint camera;
			public uint pressure;
		}

		/// <summary>
		/// Public so other scripts can read the profile directly; init creates it when it is null.
		/// </summary>
		public LoginInfo m_Login;
		public Font m_Font;
		public DroneSetting droneSetting;
		public LorvovanInfo lorvovanInfo;
		/// <summary>
		/// The online set holds level-scaled stats and is what SaveCharacterStatus writes. The
		/// offline set holds the unscaled base values that the scaling and the GetCharacter methods
		/// read.
		/// </summary>
		public PetStatus onlineRhinoStatus;
		public PetStatus onlineTigerStatus;
		public PetStatus onlineWolfStatus;
		public PetStatus offlineRhinoStatus;
		public PetStatus offlineTigerStatus;
		public PetStatus offlineWolfStatus;

		private string m_sSerial = "DroneFigher";
		/// <summary>
		/// Stack of earlier UICamera event masks. ChangeEventMask pushes, RollBackEventMask pops
		/// and restores, DeleteEventMask pops without restoring, and ClearEventMask empties it.
		/// </summary>
		private List<LayerMask> prevEventMaskList;
		private Core.Lorvovan.Device m_PairingDevice;
		private SceneLevel mPrevScene;
		private string m_sEmail;
		private string m_sPassword;
		private string m_sNickName;
		private string m_sBundlePath;
		private string sAppVersion;
		private string sFirmwareVersion;
		/// <summary>
		/// Created in init; the LoginTime property dereferences it, so it must not be read before
		/// init has run.
		/// </summary>
		private SecurityFloat m_fLoginTime;
		private uint m_nUserIndex;
		private uint m_nRoomKey;
		private uint nCurrentFlightTime;

		private int m_nInitScriptMaxCount = 0;
		private int m_nInitScriptCurrentCount = 0;
		private int nChannelCount = 0;
		private int nLoginChannel = 0;
		private int webVersionCode = 0;

		private byte m_nLoginType;
		private bool m_isBleStartUp;
		private bool m_isBluetoothConnect;
		private bool m_isFirstRun;
		private bool m_isItemListRequest;
		private bool m_isLogin;
		private bool m_isSceneLoadComplete;

		private bool m_isBattleOnline;
		private bool m_isLevelUP;
		private bool m_isCheckUpdateVersion;
		private bool m_isReadVersion;
		private bool m_isReturnBattleMenu;

		private bool isLogout;
		private bool isInitSensor = false;

		private bool isCheckBluetoothPermission = false;
		private bool isShowBluetoothPermissionPopup = false;

		/// <summary>
		/// Highest level used by InitOnlineCharacterStatus; any UserLv at or above this value is
		/// scaled as this value.
		/// </summary>
		public byte MaxLevel = 50;
		
		/// <summary>
		/// Serializes the lookup and creation in Instance, so two threads cannot each create a
		/// GlobalInstance.
		/// </summary>
		private static object _lock = new object();

		private static GlobalInstance _instance;
		/// <summary>
		/// Static, so init's body runs once per process, no matter how many components call it.
		/// </summary>
		private static bool _isInitComplete = false;
		/// <summary>
		/// 싱글톤 초기화.
		/// </summary>
		public static GlobalInstance Instance
		{
			get
			{
				// Finding an existing component first lets a GlobalInstance placed in a scene be
				// used; a new "Global Instance" GameObject is made only when none exists.
				lock (_lock)
				{
					if (_instance == null)
					{
						_instance = FindObjectOfType(typeof(GlobalInstance)) as GlobalInstance;

						if (_instance == null)
						{
							GameObject singleton = new GameObject("Global Instance");
							// AddComponent runs Awake at once on an active GameObject, so init
							// usually runs there, and the explicit init call below returns early
							// on the flag.
							_instance = singleton.AddComponent<GlobalInstance>();
							_instance.init();
						}else {
							_instance.init ();
						}
					}

					return _instance;
				}
			}
		}

		/// <summary>
		/// Builds every nested object that is still null, sets the firmware string, works out the
		/// bundle path and marks the GameObject to survive scene loads. Because the guard flag is
		/// static, only the first component to run init is set up this way; a second GlobalInstance
		/// keeps its unset fields.
		/// </summary>
		void init(){
			if( _isInitComplete )
				return;
			
			// The flag is set before the work, so a call to init made during the work returns at
			// once instead of running it again.
			_isInitComplete = true;
			
			// A font assigned in the Inspector is kept; the named resource is loaded only when
			// none is set.
			if( m_Font == null )
				m_Font = Resources.Load("SourceHanSansK") as Font;

			if( prevEventMaskList == null )
				prevEventMaskList = new List<LayerMask>();

			if( droneSetting == null)
				droneSetting = new DroneSetting();

			if(m_PairingDevice ==null)
				m_PairingDevice = new Core.Lorvovan.Device ();

			if(m_Login==null)
				m_Login = new LoginInfo();

			if( onlineRhinoStatus == null )
				onlineRhinoStatus = new PetStatus();

			if( onlineTigerStatus == null )
				onlineTigerStatus = new PetStatus();

			if( onlineWolfStatus == null )
				onlineWolfStatus = new PetStatus();

			if( offlineRhinoStatus == null )
				offlineRhinoStatus = new PetStatus();

			if( offlineTigerStatus == null )
				offlineTigerStatus = new PetStatus();

			if( offlineWolfStatus == null )
				offlineWolfStatus = new PetStatus();

			if (m_fLoginTime == null)
				m_fLoginTime = new SecurityFloat (0);
			

			if( prevEventMaskList == null )
				prevEventMaskList = new List<LayerMask>();

			if( lorvovanInfo == null )
				lorvovanInfo = new LorvovanInfo ();


			// Overwrites any earlier value each time init's body runs; callers can change it later
			// through FirmVersion.
			sFirmwareVersion = "1.0";

			// Must run before anything reads BundlePath, since m_sBundlePath is only set here or
			// through the setter.
			SetDataPath();

			// Without this the object and all its state would be destroyed on the next scene load,
			// and Instance would then build a fresh, empty one.
			DontDestroyOnLoad( this.gameObject );


		}
		/// <summary>
		/// Covers components placed in a scene, which may be used before anyone touches Instance.
		/// </summary>
		void Awake(){
			init ();
		}

		/// <summary>
		/// Copies each saved drone option from SecurityPlayerPrefs into droneSetting, unwrapping
		/// each .Value. If nothing has been saved, it logs and returns, leaving the current
		/// droneSetting unchanged.
		/// </summary>
		public void ApplyDroneSetting() {
			if(SecurityPlayerPrefs.Instance.saveDroneSetting == null) {
				Debug.Log ("SecurityPlayerPrefs.Instance.saveDroneSetting NULL");

				return;
			}
			
			// Recreated here because droneSetting is public and may have been set to null by
			// another script.
			if(droneSetting == null) {
				droneSetting = new DroneSetting ();
			}
			
			droneSetting.driveControlMode = SecurityPlayerPrefs.Instance.saveDroneSetting.driveControlMode.Value;
			droneSetting.flightControlMode = SecurityPlayerPrefs.Instance.saveDroneSetting.flightControlMode.Value;
			droneSetting.driveControlType = SecurityPlayerPrefs.Instance.saveDroneSetting.driveControlType.Value;
			droneSetting.flightControlType = SecurityPlayerPrefs.Instance.saveDroneSetting.flightControlType.Value;
			droneSetting.flightMode = SecurityPlayerPrefs.Instance.saveDroneSetting.flightMode.Value;
			droneSetting.resolution = SecurityPlayerPrefs.Instance.saveDroneSetting.resolution.Value;
			
			droneSetting.driveSpeedPitch = SecurityPlayerPrefs.Instance.saveDroneSetting.driveSpeedPitch.Value;
			droneSetting.driveSpeedRoll = SecurityPlayerPrefs.Instance.saveDroneSetting.driveSpeedRoll.Value;
			
			droneSetting.flightSpeedThrottle = SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedThrottle.Value;
			droneSetting.flightSpeedPitch = SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedPitch.Value;
			droneSetting.flightSpeedRoll = SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedRoll.Value;
			droneSetting.flightSpeedYaw = SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedYaw.Value;
			
			droneSetting.driveTrimwheel = SecurityPlayerPrefs.Instance.saveDroneSetting.driveTrimWheel.Value;
			
			droneSetting.flightTrimThrottle = SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimThrottle.Value;
			droneSetting.flightTrimPitch = SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimPitch.Value;
			droneSetting.flightTrimRoll = SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimRoll.Value;
			droneSetting.flightTrimYaw = SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimYaw.Value;
			
			droneSetting.driveEyeColorRed = SecurityPlayerPrefs.Instance.saveDroneSetting.driveEyeColorRed.Value;
			droneSetting.driveEyeColorGreen = SecurityPlayerPrefs.Instance.saveDroneSetting.driveEyeColorGreen.Value;
			droneSetting.driveEyeColorBlue = SecurityPlayerPrefs.Instance.saveDroneSetting.driveEyeColorBlue.Value;
			
			droneSetting.driveArmColorRed = SecurityPlayerPrefs.Instance.saveDroneSetting.driveArmColorRed.Value;
			droneSetting.driveArmColorGreen = SecurityPlayerPrefs.Instance.saveDroneSetting.driveArmColorGreen.Value;
			droneSetting.driveArmColorBlue = SecurityPlayerPrefs.Instance.saveDroneSetting.driveArmColorBlue.Value;
			
			droneSetting.flightEyeColorRed = SecurityPlayerPrefs.Instance.saveDroneSetting.flightEyeColorRed.Value;
			droneSetting.flightEyeColorGreen = SecurityPlayerPrefs.Instance.saveDroneSetting.flightEyeColorGreen.Value;
			droneSetting.flightEyeColorBlue = SecurityPlayerPrefs.Instance.saveDroneSetting.flightEyeColorBlue.Value;
			
			droneSetting.flightArmColorRed = SecurityPlayerPrefs.Instance.saveDroneSetting.flightArmColorRed.Value;
			droneSetting.flightArmColorGreen = SecurityPlayerPrefs.Instance.saveDroneSetting.flightArmColorGreen.Value;
			droneSetting.flightArmColorBlue = SecurityPlayerPrefs.Instance.saveDroneSetting.flightArmColorBlue.Value;
		}

		/// <summary>
		/// Saves the camera's current mask, then limits the camera to the single named layer.
		/// Example: on Default, calling with "Popup" pushes Default; a later RollBackEventMask
		/// restores it. NameToLayer returns -1 for an unknown name, and C# masks the shift count to
		/// 31, so the mask becomes int.MinValue.
		/// </summary>
		public void ChangeEventMask( UICamera _camera, string maskName )
		{
			// The push must come before the assignment, or the previous mask would be lost.
			prevEventMaskList.Add( _camera.eventReceiverMask );	
			_camera.eventReceiverMask = 1 <<  LayerMask.NameToLayer(maskName);
		}

		public Core.Lorvovan.Device PairingDevice
		{
			get { return m_PairingDevice; }
			set { m_PairingDevice = value; }
		}

		public SceneLevel PrevScene
		{
			get { return mPrevScene; }
			set { mPrevScene = value; }
		}


		public string Serial
		{
			get { return m_sSerial; }
			set { m_sSerial = value; }
		}

		public string Email
		{
			get { return m_sEmail; }
			set { m_sEmail = value; }
		}

		public string Password
		{
			get { return m_sPassword; }
			set { m_sPassword = value; }
		}

		/// <summary>
		/// Separate from m_Login.NickName; both are kept independently.
		/// </summary>
		public string NickName
		{
			get { return m_sNickName; }
			set { m_sNickName = value; }
		}

		public string BundlePath
		{
			get { return m_sBundlePath; }
			set { m_sBundlePath = value; }
		}

		public string AppVersion
		{
			get { return sAppVersion; }
			set{ sAppVersion = value;}
		}

		public string FirmVersion
		{
			get { return sFirmwareVersion; }
			set{ sFirmwareVersion = value;}
		}

		/// <summary>
		/// Separate from m_Login.UserIndex; the two are not synchronized.
		/// </summary>
		public uint UserIndex
		{
			get { return m_nUserIndex; }
			set { m_nUserIndex = value; }
		}

		public uint RoomKey
		{
			get { return m_nRoomKey; }
			set { m_nRoomKey = value; }
		}

		public uint CurrentFlightTime
		{
			get { return nCurrentFlightTime; }
			set { nCurrentFlightTime = value; }
		}

		/// <summary>
		/// Backed by the SecurityFloat wrapper created in init.
		/// </summary>
		public float LoginTime
		{
			get { return m_fLoginTime.Value; }
			set { m_fLoginTime.Value = value; }
		}

		public int InitScriptCurrentCount
		{
			get { return m_nInitScriptCurrentCount; }
			set { m_nInitScriptCurrentCount = value; }
		}

		public int InitScriptMaxCount
		{
			get { return m_nInitScriptMaxCount; }
			set { m_nInitScriptMaxCount = value; }
		}

		public int ChannelCount
		{
			get { return nChannelCount; }
			set { nChannelCount = value; }
		}

		public int LoginChannel
		{
			get { return nLoginChannel; }
			set { nLoginChannel = value; }
		}

		public int WebVersionCode
		{
			get { return webVersionCode; }
			set { webVersionCode = value; }
		}

		public byte LoginType
		{
			get { return m_nLoginType; }
			set { m_nLoginType = value; }
		}

		public bool IsLogin
		{
			get { return m_isLogin; }
			set{ m_isLogin = value;}
		}

		public bool IsSceneLoadComplete
		{
			get { return m_isSceneLoadComplete; }
			set{ m_isSceneLoadComplete = value;}
		}

		public bool IsBluetoothConnect
		{
			get { return m_isBluetoothConnect; }
			set{ m_isBluetoothConnect = value;}
		}

		public bool IsBleStartUp
		{
			get { return m_isBleStartUp; }
			set{ m_isBleStartUp = value;}
		}

		public bool IsFirstRun
		{
			get { return m_isFirstRun; }
			set{ m_isFirstRun = value;}
		}

		public bool IsItemListRequest
		{
			get { return m_isItemListRequest; }
			set{ m_isItemListRequest = value;}
		}

		public bool IsBattleOnline
		{
			get { return m_isBattleOnline; }
			set{ m_isBattleOnline = value;}
		}

		public bool IsLevelUP
		{
			get { return m_isLevelUP; }
			set{ m_isLevelUP = value;}
		}

		public bool IsReadVersion
		{
			get { return m_isReadVersion; }
			set{ m_isReadVersion = value;}
		}

		public bool IsCheckUpdateVersion
		{
			get { return m_isCheckUpdateVersion; }
			set{ m_isCheckUpdateVersion = value;}
		}

		public bool IsReturnBattleMenu
		{
			get { return m_isReturnBattleMenu; }
			set{ m_isReturnBattleMenu = value;}
		}

		public bool Logout
		{
			get { return isLogout; }
			set{isLogout = value;}
		}

		public bool InitSensor
		{
			get { return isInitSensor; }
			set{isInitSensor = value;}
		}

		public bool CheckBluetoothPermission
		{
			get { return isCheckBluetoothPermission; }
			set{isCheckBluetoothPermission = value;}
		}
		public bool ShowBluetoothPermissionPopup
		{
			get { return isShowBluetoothPermissionPopup; }
			set{isShowBluetoothPermissionPopup = value;}
		}

		/// <summary>
		/// Stores a purchased item in the flight list when ItemManager reports the Flight equip
		/// style, and in the drive list for any other style, then persists the lists. Duplicates
		/// are not checked, so buying the same item twice stores two entries.
		/// </summary>
		public void AddBuyItem( SecurityPlayerPrefs.PlayerPrefsBuyItem item ) {
			if(ItemManager.Instance.GetEquipStyle(item.itemNum.Value) == LanneBex.Item.EquipStyle.Flight) {
				SecurityPlayerPrefs.Instance.buyFlightItem.Add( item );
			}
			else {
				SecurityPlayerPrefs.Instance.buyDriveItem.Add( item );
			}
			
			SecurityPlayerPrefs.Instance.SaveBuyItem ();
		}

		/// <summary>
		/// Linear search of the drive list, then the flight list. It returns true on the first
		/// match, so duplicate entries do not change the result.
		/// </summary>
		public bool CheckOwnedItem( uint itemNum )
		{
			for( int i = 0; i < SecurityPlayerPrefs.Instance.buyDriveItem.Count; i++ )
			{
				if( itemNum == SecurityPlayerPrefs.Instance.buyDriveItem[i].itemNum.Value )
					return true;
			}

			for( int i = 0; i < SecurityPlayerPrefs.Instance.buyFlightItem.Count; i++ )
			{
				if( itemNum == SecurityPlayerPrefs.Instance.buyFlightItem[i].itemNum.Value )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Gives the name only when the camera's mask is exactly one bit of a listed layer. Any
		/// combined mask or unlisted layer gives "None", and if two names share a layer index, the
		/// earlier check wins.
		/// </summary>
		public string GetCurrentLayerName( UICamera _uiCamera )
		{
			string result = "None";
			if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Default") )
				result = "Default" ;
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Popup") )
				result = "Popup";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Ready") )
				result = "Ready";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Inventory") )
				result = "Inventory";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("SubMenu1") )
				result = "SubMenu1";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("SubMenu2") )
				result = "SubMenu2";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("QuickMenu") )
				result = "QuickMenu";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("DragButton") )
				result = "DragButton";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("FadeScreen") )
				result = "FadeScreen";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Loading") )
				result = "Loading";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Drone") )
				result = "Drone";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Hide") )
				result = "Hide";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Arrow") )
				result = "Arrow";
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Flight") )
				result = "Flight";			
			else if( _uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Landing") )
				result = "Landing";	
			return result;
		}

		/// <summary>
		/// Picks by character type: tiger, then rhino, and any other value falls through to wolf.
		/// It reads the offline (base) stats, not the level-scaled online ones. The three methods
		/// that follow use the same selection.
		/// </summary>
		public uint GetCharacterAttack( byte droneType )
		{
			return droneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER ? 	    offlineTigerStatus.ATK : 
									   (droneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO ? offlineRhinoStatus.ATK :
										offlineWolfStatus.ATK);
		}

		public uint GetCharacterDefense( byte droneType )
		{
			return droneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER ? 	    offlineTigerStatus.DEF : 
									   (droneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO ? offlineRhinoStatus.DEF :
										offlineWolfStatus.DEF);
		}

		public uint GetCharacterHP( byte droneType )
		{
			return droneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER ? 	    offlineTigerStatus.HP : 
									   (droneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO ? offlineRhinoStatus.HP :
										offlineWolfStatus.HP);
		}

		public uint GetCharacterTP( byte droneType )
		{
			return droneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER ? 	    offlineTigerStatus.TP : 
									   (droneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO ? offlineRhinoStatus.TP :
										offlineWolfStatus.TP);
		}

		/// <summary>
		/// Drops all saved masks without restoring any of them to a camera.
		/// </summary>
		public void ClearEventMask()
		{
			if( prevEventMaskList.Count > 0 )
			{
				prevEventMaskList.Clear ();
			}
		}

		public int GetPrevEventMaskCount()
		{
			return prevEventMaskList.Count;
		}

		/// <summary>
		/// Same mapping as GetCurrentLayerName, for a raw bitmask. Example: if "Popup" were layer
		/// 8, 256 (1 &lt;&lt; 8) returns "Popup" and 8 returns "None".
		/// </summary>
		public string GetEventMaskLayerName( int layerMask )
		{
			string result = "None";
			if( layerMask == 1 << LayerMask.NameToLayer("Default") )
				result = "Default" ;
			else if( layerMask == 1 << LayerMask.NameToLayer("Popup") )
				result = "Popup";
			else if( layerMask == 1 << LayerMask.NameToLayer("Ready") )
				result = "Ready";
			else if( layerMask == 1 << LayerMask.NameToLayer("Inventory") )
				result = "Inventory";
			else if( layerMask == 1 << LayerMask.NameToLayer("SubMenu1") )
				result = "SubMenu1";
			else if( layerMask == 1 << LayerMask.NameToLayer("SubMenu2") )
				result = "SubMenu2";
			else if( layerMask == 1 << LayerMask.NameToLayer("QuickMenu") )
				result = "QuickMenu";
			else if( layerMask == 1 << LayerMask.NameToLayer("DragButton") )
				result = "DragButton";
			else if( layerMask == 1 << LayerMask.NameToLayer("FadeScreen") )
				result = "FadeScreen";
			else if( layerMask == 1 << LayerMask.NameToLayer("Loading") )
				result = "Loading";
			else if( layerMask == 1 << LayerMask.NameToLayer("Drone") )
				result = "Drone";
			else if( layerMask == 1 << LayerMask.NameToLayer("Hide") )
				result = "Hide";
			else if( layerMask == 1 << LayerMask.NameToLayer("Arrow") )
				result = "Arrow";
			else if( layerMask == 1 << LayerMask.NameToLayer("Flight") )
				result = "Flight";			
			else if( layerMask == 1 << LayerMask.NameToLayer("Landing") )
				result = "Landing";	
			return result;
		}

		/// <summary>
		/// Takes a layer index, as in GameObject.layer, not a bitmask. Example: if "Popup" were
		/// layer 8, passing 8 returns "Popup".
		/// </summary>
		public string GetObjectLayerName( int layerMask )
		{
			string result = "None";
			if( layerMask == LayerMask.NameToLayer("Default") )
				result = "Default" ;
			else if( layerMask == LayerMask.NameToLayer("Popup") )
				result = "Popup";
			else if( layerMask == LayerMask.NameToLayer("Ready") )
				result = "Ready";
			else if( layerMask == LayerMask.NameToLayer("Inventory") )
				result = "Inventory";
			else if( layerMask == LayerMask.NameToLayer("SubMenu1") )
				result = "SubMenu1";
			else if( layerMask == LayerMask.NameToLayer("SubMenu2") )
				result = "SubMenu2";
			else if( layerMask == LayerMask.NameToLayer("QuickMenu") )
				result = "QuickMenu";
			else if( layerMask == LayerMask.NameToLayer("DragButton") )
				result = "DragButton";
			else if( layerMask == LayerMask.NameToLayer("FadeScreen") )
				result = "FadeScreen";
			else if( layerMask == LayerMask.NameToLayer("Loading") )
				result = "Loading";
			else if( layerMask == LayerMask.NameToLayer("Drone") )
				result = "Drone";
			else if( layerMask == LayerMask.NameToLayer("Hide") )
				result = "Hide";
			else if( layerMask == LayerMask.NameToLayer("Arrow") )
				result = "Arrow";
			else if( layerMask == LayerMask.NameToLayer("Flight") )
				result = "Flight";			
			else if( layerMask == LayerMask.NameToLayer("Landing") )
				result = "Landing";	
			return result;
		}

		/// <summary>
		/// Reads every line of a text file into an array of exactly that many entries. Errors from
		/// opening the file, such as a missing path, reach the caller. An empty file gives a
		/// zero-length array.
		/// </summary>
		public string[] ReadTextFile( string sPath )
		{
			int length = 0;
			// Growth buffer: it starts at 64 and doubles when full. Example: 100 lines grow it to
			// 128, then the final copy trims it to 100.
			string[] textLines = new string[64];
			
			StreamReader inputFile;
			inputFile = System.IO.File.OpenText(sPath);
			string inputString = string.Empty;
			
			while ((inputString = inputFile.ReadLine()) != null) {
				if (length >= textLines.Length)
					System.Array.Resize(ref textLines, textLines.Length * 2);
				textLines[length] = inputString;
				length++;
			}
			inputFile.Close();
			
			string[] realTextLines = new string[length];
			
			System.Array.Copy(textLines, 0, realTextLines, 0, length);
			
			return realTextLines;

		}

		/// <summary>
		/// Pops the most recent mask pushed by ChangeEventMask and puts it back on the given
		/// camera. With an empty stack it does nothing and the camera keeps its current mask.
		/// </summary>
		public void RollBackEventMask( UICamera uiCamera )
		{
			if( prevEventMaskList.Count > 0 )
			{
				int _index = prevEventMaskList.Count - 1;
				uiCamera.eventReceiverMask = prevEventMaskList[_index];
				prevEventMaskList.RemoveAt( _index );
			}
		}

		/// <summary>
		/// Discards the most recent saved mask without applying it. Use it when a layer change
		/// should become permanent.
		/// </summary>
		public void DeleteEventMask(){
			if( prevEventMaskList.Count > 0 )
			{
				int _index = prevEventMaskList.Count - 1;
				prevEventMaskList.RemoveAt( _index );
			}
		}

		private void SetDataPath() {

			if( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				m_sBundlePath = "file://"+ Application.streamingAssetsPath;
			}
			else if( Application.platform == RuntimePlatform.Android )
			{
				m_sBundlePath = UnityEngine.Application.streamingAssetsPath;
			}
			else if(Application.platform == RuntimePlatform.WindowsEditor || 
			        Application.platform == RuntimePlatform.WindowsPlayer)
			{
				m_sBundlePath = "file://"+ UnityEngine.Application.dataPath + "/StreamingAssets";
			}
			else
			{            
				m_sBundlePath = "file://"+UnityEngine.Application.streamingAssetsPath;
			}         
		}



		/// <summary>
		/// Sets the fixed base stats for each character, copies them into the online set and
		/// reloads the saved drone type. It depends on init having created every PetStatus, and it
		/// should run before InitOnlineCharacterStatus, which scales from these bases.
		/// </summary>
		public void InitDefaultCharacterStatus()
		{
			if( m_Login == null )
			{
				m_Login = new LoginInfo();
			}

			m_Login.DroneType = SecurityPlayerPrefs.Instance.saveGame.droneType.Value;
			offlineTigerStatus.ATK = 200;
			offlineTigerStatus.DEF = 170;
			offlineTigerStatus.TP = 500;
			offlineTigerStatus.HP = 500;

			offlineRhinoStatus.ATK = 150;
			offlineRhinoStatus.DEF = 250;
			offlineRhinoStatus.TP = 500;
			offlineRhinoStatus.HP = 500;

			offlineWolfStatus.ATK = 165;
			offlineWolfStatus.DEF = 170;
			offlineWolfStatus.TP = 1000;
			offlineWolfStatus.HP = 500;

			// Online stats start equal to the bases, so TP and HP, which InitOnlineCharacterStatus
			// never touches, keep these values.
			onlineTigerStatus.ATK =offlineTigerStatus.ATK;
			onlineTigerStatus.DEF =offlineTigerStatus.DEF;
			onlineTigerStatus.TP = offlineTigerStatus.TP;
			onlineTigerStatus.HP = offlineTigerStatus.HP;
			
			
			onlineRhinoStatus.ATK =offlineRhinoStatus.ATK;
			onlineRhinoStatus.DEF =offlineRhinoStatus.DEF;
			onlineRhinoStatus.TP = offlineRhinoStatus.TP;
			onlineRhinoStatus.HP = offlineRhinoStatus.HP;
			
			
			onlineWolfStatus.ATK =offlineWolfStatus.ATK;
			onlineWolfStatus.DEF =offlineWolfStatus.DEF;
			onlineWolfStatus.TP = offlineWolfStatus.TP;
			onlineWolfStatus.HP = offlineWolfStatus.HP;
		}

		/// <summary>
		/// Adds 2% of base ATK and DEF per level to each character's online stats, reading the
		/// level from the Instance singleton. TP and HP are not changed.
		/// </summary>
		public void InitOnlineCharacterStatus()
		{
			// Level used for scaling is UserLv - 1, capped at MaxLevel. Example: UserLv 11 gives
			// 10, a 20% bonus. UserLv 50 or higher gives 50, a 100% bonus, which doubles the base.
			// This assumes UserLv is at least 1.
			byte level = Instance.m_Login.UserLv >= Instance.MaxLevel ? Instance.MaxLevel : (byte)(Instance.m_Login.UserLv - 1);
			uint att = 0;
			uint def = 0;
			float addedAtt = 0;
			float addedDef = 0;

			// Example at level 10: tiger 200 ATK gains 200 * 0.2 = 40 and 170 DEF gains 34, giving
			// 240 and 204.
			addedAtt = offlineTigerStatus.ATK * ( level * 0.02f );
			addedDef = offlineTigerStatus.DEF * ( level * 0.02f );

			// The uint cast truncates, so a fractional bonus is rounded down, e.g. rhino 150 at
			// level 3 gives 150 + 9 = 159.
			att = (uint)(offlineTigerStatus.ATK + addedAtt);
			def = (uint)(offlineTigerStatus.DEF + addedDef);
			
			onlineTigerStatus.ATK = att;
			onlineTigerStatus.DEF = def;


			addedAtt = offlineRhinoStatus.ATK * ( level * 0.02f );
			addedDef = offlineRhinoStatus.DEF * ( level * 0.02f );
			
			att = (uint)(offlineRhinoStatus.ATK + addedAtt);
			def = (uint)(offlineRhinoStatus.DEF + addedDef);
			
			onlineRhinoStatus.ATK = att;
			onlineRhinoStatus.DEF = def;


			addedAtt = offlineWolfStatus.ATK * ( level * 0.02f );
			addedDef = offlineWolfStatus.DEF * ( level * 0.02f );
			
			att = (uint)(offlineWolfStatus.ATK + addedAtt);
			def = (uint)(offlineWolfStatus.DEF + addedDef);
			
			onlineWolfStatus.ATK = att;
			onlineWolfStatus.DEF = def;
		}

		/// <summary>
		/// Writes the drone type and all online stats into the save object, then calls SaveGame.
		/// The final call is what writes the values to storage; without it, only the in-memory save
		/// changes.
		/// </summary>
		public void SaveCharacterStatus()
		{
			SecurityPlayerPrefs.Instance.saveGame.droneType.Value = m_Login.DroneType;
			SecurityPlayerPrefs.Instance.saveGame.tigerAttack.Value = onlineTigerStatus.ATK;
			SecurityPlayerPrefs.Instance.saveGame.tigerDefense.Value = onlineTigerStatus.DEF;
			SecurityPlayerPrefs.Instance.saveGame.tigerTP.Value = onlineTigerStatus.TP;
			SecurityPlayerPrefs.Instance.saveGame.tigerHP.Value = onlineTigerStatus.HP;
			
			SecurityPlayerPrefs.Instance.saveGame.rhinoAttack.Value = onlineRhinoStatus.ATK;
			SecurityPlayerPrefs.Instance.saveGame.rhinoDefense.Value = onlineRhinoStatus.DEF;
			SecurityPlayerPrefs.Instance.saveGame.rhinoTP.Value = onlineRhinoStatus.TP;
			SecurityPlayerPrefs.Instance.saveGame.rhinoHP.Value = onlineRhinoStatus.HP;
			
			SecurityPlayerPrefs.Instance.saveGame.wolfAttack.Value = onlineWolfStatus.ATK;
			SecurityPlayerPrefs.Instance.saveGame.wolfDefense.Value = onlineWolfStatus.DEF;
			SecurityPlayerPrefs.Instance.saveGame.wolfTP.Value = onlineWolfStatus.TP;
			SecurityPlayerPrefs.Instance.saveGame.wolfHP.Value = onlineWolfStatus.HP;
			SecurityPlayerPrefs.Instance.SaveGame ();
		}

		/// <summary>
		/// A slotType of 0 selects flight slots and any other value selects drive slots. slotNum 0
		/// to 2 pick slots one to three, and any other number, including negative ones, goes to
		/// slot four. The whole slot set is saved afterwards.
		/// </summary>
		public void SetSlotItem(int slotType, int slotNum, uint itemNum) {
			if (slotType == 0) {
				if (slotNum == 0) {
					SecurityPlayerPrefs.Instance.saveSlot.flightOneItemNum.Value = itemNum;
				} else if (slotNum == 1) {
					SecurityPlayerPrefs.Instance.saveSlot.flightTwoItemNum.Value = itemNum;
				} else if (slotNum == 2) {
					SecurityPlayerPrefs.Instance.saveSlot.flightThreeItemNum.Value = itemNum;
				} else {
					SecurityPlayerPrefs.Instance.saveSlot.flightFourItemNum.Value = itemNum;
				}
			}else{
				if (slotNum == 0) {
					SecurityPlayerPrefs.Instance.saveSlot.driveOneItemNum.Value = itemNum;
				} else if (slotNum == 1) {
					SecurityPlayerPrefs.Instance.saveSlot.driveTwoItemNum.Value = itemNum;
				} else if (slotNum == 2) {
					SecurityPlayerPrefs.Instance.saveSlot.driveThreeItemNum.Value = itemNum;
				} else {
					SecurityPlayerPrefs.Instance.saveSlot.driveFourItemNum.Value = itemNum;
				}
			}

			SecurityPlayerPrefs.Instance.SaveSlot ();
		}
		#region PlayerPrefs Custom

		/// <summary>
		/// Encrypts the decimal text of the value under a hashed key name. GetPrefsInt reverses it,
		/// and the key derivation must stay identical in all five helpers, or stored entries can no
		/// longer be found.
		/// </summary>
		public void SetPrefs( string sKey, int nValue )
		{
			const string sCryptoKey = "CRYPTO_KEY_PLACEHOLDER";
			string sBase64Output;
			MD5 md5 = MD5.Create();
			// The stored key name is the MD5 of the caller's key, with its 16 bytes read as UTF-8
			// text. HasKey and DeleteKey derive it the same way.
			byte[] keyArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sKey ) );
			byte[] parmArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sCryptoKey ) );

			string hashKey = UTF8Encoding.UTF8.GetString( keyArray );

			// The 16-byte MD5 of the constant serves as the TripleDES key. With ECB and the
			// default PKCS7 padding, each 8-byte block is encrypted on its own. Example: "12345"
			// pads to one 8-byte block, 12 Base64 characters; "12345678" needs two blocks, 24
			// characters.
			TripleDES tdes = new TripleDESCryptoServiceProvider();
			tdes.Key = parmArray;
			tdes.Mode = CipherMode.ECB;

			try 
			{
				string sOutput = nValue.ToString();
				byte[] parmArray2 = UTF8Encoding.UTF8.GetBytes( sOutput );
				ICryptoTransform cTransform = tdes.CreateEncryptor();
				byte[] pByte = cTransform.TransformFinalBlock(parmArray2, 0, parmArray2.Length);
				sBase64Output = Convert.ToBase64String( pByte );

				// Reached only when encryption succeeds; on an exception the error is logged and
				// nothing is stored.
				PlayerPrefs.SetString( hashKey, sBase64Output );
			} 
			catch (Exception) 
			{
				Debug.Log( "SetPrefs Error" );
			}
			finally
			{
				tdes.Clear();
				md5.Clear();
			}
		}

		/// <summary>
		/// Same scheme as the int overload, but the text is encrypted as given. Read values saved
		/// this way with GetPrefsString.
		/// </summary>
		public void SetPrefs( string sKey, string sValue )
		{
			const string sCryptoKey = "CRYPTO_KEY_PLACEHOLDER";
			string sBase64Output;
			MD5 md5 = MD5.Create();
			byte[] keyArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sKey ) );
			byte[] parmArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sCryptoKey ) );

			string hashKey = UTF8Encoding.UTF8.GetString( keyArray );

			TripleDES tdes = new TripleDESCryptoServiceProvider();
			tdes.Key = parmArray;
			tdes.Mode = CipherMode.ECB;

			try 
			{
				byte[] parmArray2 = UTF8Encoding.UTF8.GetBytes( sValue );
				ICryptoTransform cTransform = tdes.CreateEncryptor();
				byte[] pByte = cTransform.TransformFinalBlock(parmArray2, 0, parmArray2.Length);
				sBase64Output = Convert.ToBase64String( pByte );

				PlayerPrefs.SetString( hashKey, sBase64Output );
			} 
			catch (Exception) 
			{
				Debug.Log( "SetPrefs Error" );
			}
			finally
			{
				tdes.Clear();
				md5.Clear();
			}
		}

		/// <summary>
		/// Decrypts a value stored by SetPrefs. A decryption failure returns the literal text
		/// "null", which callers cannot tell apart from a stored "null".
		/// </summary>
		public string GetPrefsString( string sKey )
		{
			const string sCryptoKey = "CRYPTO_KEY_PLACEHOLDER";
			string sOutput;
			MD5 md5 = MD5.Create();
			byte[] keyArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sKey ) );
			byte[] parmArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sCryptoKey ) );
			
			string hashKey = UTF8Encoding.UTF8.GetString( keyArray );
			string sBase64Output = PlayerPrefs.GetString( hashKey );
			// Base64 decoding happens outside the try, so malformed stored text throws to the
			// caller instead of giving "null".
			byte[] pByte = Convert.FromBase64String (sBase64Output);
			
			TripleDES tdes = new TripleDESCryptoServiceProvider();
			tdes.Key = parmArray;
			tdes.Mode = CipherMode.ECB;

			try 
			{
				ICryptoTransform cTransform = tdes.CreateDecryptor();
				byte[] pByte2 = cTransform.TransformFinalBlock( pByte, 0, pByte.Length);
				sOutput = UTF8Encoding.UTF8.GetString( pByte2 );
			} 
			catch (Exception) 
			{
				sOutput = "null";
			}
			finally
			{
				tdes.Clear();
				md5.Clear();
			}
			
			return sOutput;
		}

		/// <summary>
		/// Decrypts a value stored by the int SetPrefs and parses it. A decryption failure returns
		/// -1, the same as a stored -1. The Base64 decode before the try and the final ToInt32
		/// parse can both throw to the caller.
		/// </summary>
		public int GetPrefsInt( string sKey )
		{
			bool isErrorHandle = false;
			const string sCryptoKey = "CRYPTO_KEY_PLACEHOLDER";
			string sOutput = string.Empty;
			MD5 md5 = MD5.Create();
			byte[] keyArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sKey ) );
			byte[] parmArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sCryptoKey ) );
			
			string hashKey = UTF8Encoding.UTF8.GetString( keyArray );
			string sBase64Output = PlayerPrefs.GetString( hashKey );
			byte[] pByte = Convert.FromBase64String (sBase64Output);
			
			TripleDES tdes = new TripleDESCryptoServiceProvider();
			tdes.Key = parmArray;
			tdes.Mode = CipherMode.ECB;
			
			try 
			{
				ICryptoTransform cTransform = tdes.CreateDecryptor();
				byte[] pByte2 = cTransform.TransformFinalBlock( pByte, 0, pByte.Length);
				sOutput = UTF8Encoding.UTF8.GetString( pByte2 );
			} 
			catch (Exception) 
			{
				isErrorHandle = true;
			}
			finally
			{
				tdes.Clear();
				md5.Clear();
			}
			
			if( isErrorHandle ) return -1;

			// Runs outside the try, so decrypted text that is not an integer throws
			// FormatException instead of giving -1.
			return Convert.ToInt32( sOutput );
		}

		/// <summary>
		/// Only the key name is hashed, so it reports whether any entry exists for sKey without
		/// decrypting the value.
		/// </summary>
		public bool HasKey( string sKey )
		{
			MD5 md5 = MD5.Create();
			byte[] keyArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sKey ) );
			
			string hashKey = UTF8Encoding.UTF8.GetString( keyArray );
			md5.Clear();

			return PlayerPrefs.HasKey( hashKey );
		}

		/// <summary>
		/// Removes the entry stored under the hashed name of sKey; the value itself is never read.
		/// </summary>
		public void DeleteKey( string sKey )
		{
			MD5 md5 = MD5.Create();
			byte[] keyArray = md5.ComputeHash( UTF8Encoding.UTF8.GetBytes( sKey ) );
			
			string hashKey = UTF8Encoding.UTF8.GetString( keyArray );
			PlayerPrefs.DeleteKey( hashKey );
			md5.Clear();
		}

		#endregion 

	}
}
