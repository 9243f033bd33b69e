/*
 * Keeps the app's saved user data (account, pairing list, drone settings, bought items, item
 * slots, shop item numbers, game stats, tutorial values, voice words and extra values) in memory
 * on one persistent component, and stores each group in its own encrypted file under the
 * persistent data folder. Each Save method writes its group as text, one value per line, through a
 * StreamWriter on a Rijndael CryptoStream over a MemoryStream, then passes the bytes to the native
 * bridge's SaveFile. Each Load method first asks the bridge whether that group's file exists. It
 * then fetches the bytes, decrypts them and parses the lines back in the order the matching Save
 * wrote them, so a Save and its Load must list fields identically. Callers reach the data through
 * Instance, which finds or creates the component and runs init once to build the default groups
 * and record the data path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;        //rijndael 암호화  
using System.IO;

namespace LanneBex.Security
{
	/// <summary>
	/// Unity component that owns every saved group. The nested classes define the groups and their
	/// defaults. The public fields hold the live values that the Load methods overwrite and the
	/// Save methods serialize.
	/// </summary>
	public class SecurityPlayerPrefs : MonoBehaviour {

		/// <summary>
		/// Account group, saved as three lines: auto, email, password. The constructor's defaults
		/// are 0 and the literal text "null", while ClearAccount uses empty strings. An unsaved
		/// account and a cleared one therefore hold different string values.
		/// </summary>
		public class PlayerPrefsAccount
		{
			public SecurityInt32 auto;
			public SecurityString email;
			public SecurityString password;

			public PlayerPrefsAccount()
			{
				// These defaults stay in place when no account file exists, because LoadAccount
				// returns before touching the fields.
				auto = new SecurityInt32 (0);
				email = new SecurityString ("null");
				password = new SecurityString ("null");
			}
		}

		/// <summary>
		/// One pairing entry. SavePairing writes macAddress, nickName and connectType as three
		/// lines per entry. connectType starts at the DEVICE value, and entries read from the
		/// two-line pairing format keep that default, because LoadPairing reads no type for them.
		/// </summary>
		public class PlayerPrefsPairing
		{
			public SecurityString macAddress;
			public SecurityString nickName;
			public SecurityInt32 connectType;
			public PlayerPrefsPairing()
			{
				macAddress = new SecurityString ("null");
				nickName = new SecurityString ("null");
				connectType = new SecurityInt32 ((int)LanneBex.Etc.NativeMainBridge.ConnectType.DEVICE);
			}
		}

		/// <summary>
		/// Drone settings group: seven unsigned ints, six floats, five signed ints and twelve
		/// bytes, 30 values in all. SaveDroneSetting writes them and LoadDroneSetting reads them in
		/// the order they are declared here. Adding a field means adding a line in the same
		/// position in both methods.
		/// </summary>
		public class PlayerPrefsSetting
		{
			public SecurityUInt32 deviceType;
			public SecurityUInt32 driveControlMode;
			public SecurityUInt32 driveControlType;
			public SecurityUInt32 flightControlMode;
			public SecurityUInt32 flightControlType;
			public SecurityUInt32 flightMode;
			public SecurityUInt32 resolution;
			public SecurityFloat flightSpeedThrottle;
			public SecurityFloat flightSpeedPitch;
			public SecurityFloat flightSpeedRoll;
			public SecurityFloat flightSpeedYaw;
			public SecurityFloat driveSpeedPitch;
			public SecurityFloat driveSpeedRoll;
			public SecurityInt32 flightTrimThrottle;
			public SecurityInt32 flightTrimPitch;
			public SecurityInt32 flightTrimRoll;
			public SecurityInt32 flightTrimYaw;
			public SecurityInt32 driveTrimWheel;
			public SecurityByte flightEyeColorRed;
			public SecurityByte flightEyeColorGreen;
			public SecurityByte flightEyeColorBlue;
			public SecurityByte flightArmColorRed;
			public SecurityByte flightArmColorGreen;
			public SecurityByte flightArmColorBlue;
			public SecurityByte driveEyeColorRed;
			public SecurityByte driveEyeColorGreen;
			public SecurityByte driveEyeColorBlue;
			public SecurityByte driveArmColorRed;
			public SecurityByte driveArmColorGreen;
			public SecurityByte driveArmColorBlue;

			public PlayerPrefsSetting()
			{
				// Only the constructor's assignment order differs from the file order. The file
				// follows the declaration order above, not this sequence.
				deviceType = new SecurityUInt32 (0);
				flightControlMode = new SecurityUInt32 (2);
				driveControlMode = new SecurityUInt32 ((uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1);
				driveControlType = new SecurityUInt32 ((uint)LanneBex.Etc.NativeMainBridge.DriveControlType.ARM);
				flightControlType = new SecurityUInt32 ((uint)LanneBex.Etc.NativeMainBridge.FlightControlType.MODE_TWO);
				flightMode = new SecurityUInt32 ((uint)LanneBex.Etc.NativeMainBridge.LorvovanMode.FLIGHT);
				resolution = new SecurityUInt32 ((uint)LanneBex.Etc.NativeMainBridge.Resolution.LOW);
				// Speed values default to 0.7. They are written with the current culture's number
				// format and parsed back with Convert.ToSingle under the culture in effect at
				// load. A round trip is therefore exact only when both sides use the same decimal
				// separator.
				flightSpeedThrottle = new SecurityFloat (0.7f);
				flightSpeedPitch = new SecurityFloat (0.7f);
				flightSpeedRoll = new SecurityFloat (0.7f);
				flightSpeedYaw = new SecurityFloat (0.7f);
				driveSpeedPitch = new SecurityFloat (0.7f);
				driveSpeedRoll = new SecurityFloat (0.7f);
				// Trim values start at zero and are signed, so negative offsets survive a save and
				// load as text such as "-3".
				flightTrimThrottle = new SecurityInt32 (0);
				flightTrimPitch = new SecurityInt32 (0);
				flightTrimRoll = new SecurityInt32 (0);
				flightTrimYaw = new SecurityInt32 (0);
				driveTrimWheel = new SecurityInt32 (0);
				// Default colours as red, green and blue bytes: flight eye and arm are (255, 0,
				// 0), and drive eye and arm are (0, 0, 255).
				flightEyeColorRed = new SecurityByte (255);
				flightEyeColorGreen = new SecurityByte (0);
				flightEyeColorBlue = new SecurityByte (0);
				flightArmColorRed = new SecurityByte (255);
				flightArmColorGreen = new SecurityByte (0);
				flightArmColorBlue = new SecurityByte (0);
				driveEyeColorRed = new SecurityByte (0);
				driveEyeColorGreen = new SecurityByte (0);
				driveEyeColorBlue = new SecurityByte (255);
				driveArmColorRed = new SecurityByte (0);
				driveArmColorGreen = new SecurityByte (0);
				driveArmColorBlue = new SecurityByte (255);

			}
		}

		/// <summary>
		/// One bought item: two unsigned numbers stored as consecutive lines in the item-list file.
		/// Both default to 0 and are overwritten right after construction in LoadBuyItem.
		/// </summary>
		public class PlayerPrefsBuyItem
		{
			public SecurityUInt32 itemDBNum;
			public SecurityUInt32 itemNum;

			public PlayerPrefsBuyItem()
			{
				itemDBNum = new SecurityUInt32 (0);
				itemNum = new SecurityUInt32 (0);
			}
		}

		/// <summary>
		/// Eight slot item numbers, four for flight and four for drive. They are saved and loaded
		/// in declaration order, and each defaults to 0.
		/// </summary>
		public class PlayerPrefsSlot
		{
			public SecurityUInt32 flightOneItemNum;
			public SecurityUInt32 flightTwoItemNum;
			public SecurityUInt32 flightThreeItemNum;
			public SecurityUInt32 flightFourItemNum;
			public SecurityUInt32 driveOneItemNum;
			public SecurityUInt32 driveTwoItemNum;
			public SecurityUInt32 driveThreeItemNum;
			public SecurityUInt32 driveFourItemNum;

			public PlayerPrefsSlot()
			{
				flightOneItemNum = new SecurityUInt32 (0);
				flightTwoItemNum = new SecurityUInt32 (0);
				flightThreeItemNum = new SecurityUInt32 (0);
				flightFourItemNum = new SecurityUInt32 (0);
				driveOneItemNum = new SecurityUInt32 (0);
				driveTwoItemNum = new SecurityUInt32 (0);
				driveThreeItemNum = new SecurityUInt32 (0);
				driveFourItemNum = new SecurityUInt32 (0);
			}
		}

		/// <summary>
		/// Game group, saved in declaration order. droneType is a byte: SaveGame casts it to int
		/// and LoadGame parses it with Convert.ToByte, so its line must hold a number from 0 to 255
		/// or the parse throws OverflowException.
		/// </summary>
		public class PlayerPrefsGame
		{
			public SecurityByte droneType;
			public SecurityInt32 voiceCheckCommand;
			public SecurityUInt32 tigerAttack;
			public SecurityUInt32 tigerDefense;
			public SecurityUInt32 tigerTP;
			public SecurityUInt32 tigerHP;
			public SecurityUInt32 rhinoAttack;
			public SecurityUInt32 rhinoDefense;
			public SecurityUInt32 rhinoTP;
			public SecurityUInt32 rhinoHP;
			public SecurityUInt32 wolfAttack;
			public SecurityUInt32 wolfDefense;
			public SecurityUInt32 wolfTP;
			public SecurityUInt32 wolfHP;

			public PlayerPrefsGame()
			{
				droneType = new SecurityByte (0);
				voiceCheckCommand = new SecurityInt32 (1);
				// Starting stats per type (attack, defense, TP, HP). They apply until LoadGame
				// overwrites them from an existing game file.
				tigerAttack = new SecurityUInt32 (100);
				tigerDefense = new SecurityUInt32 (50);
				tigerTP = new SecurityUInt32 (500);
				tigerHP = new SecurityUInt32 (300);
				rhinoAttack = new SecurityUInt32 (75);
				rhinoDefense = new SecurityUInt32 (100);
				rhinoTP = new SecurityUInt32 (500);
				rhinoHP = new SecurityUInt32 (300);
				wolfAttack = new SecurityUInt32 (75);
				wolfDefense = new SecurityUInt32 (50);
				wolfTP = new SecurityUInt32 (1000);
				wolfHP = new SecurityUInt32 (300);
			}
		}

		/// <summary>
		/// Twenty-two unsigned values, each starting at 0 and saved one per line in declaration
		/// order. Inserting a field anywhere except the end shifts every later value when an older
		/// file is loaded.
		/// </summary>
		public class PlayerPrefsTutorial
		{
			public SecurityUInt32 tutorialVoiceControl;
			public SecurityUInt32 tutorialPattern;
			public SecurityUInt32 tutorialFlightJoystick;
			public SecurityUInt32 tutorialFlightMotion;
			public SecurityUInt32 tutorialDriveJoystick;
			public SecurityUInt32 tutorialDriveMotion;
			public SecurityUInt32 tutorialBattleRoom;
			public SecurityUInt32 tutorialBattle;
			public SecurityUInt32 tutorialSetting;
			public SecurityUInt32 tutorialPairing;
			public SecurityUInt32 tutorialMyInfo;
			public SecurityUInt32 tutorialInventory;
			public SecurityUInt32 tutorialOne;
			public SecurityUInt32 tutorialTwo;
			public SecurityUInt32 tutorialThree;
			public SecurityUInt32 tutorialFour;
			public SecurityUInt32 tutorialFive;
			public SecurityUInt32 tutorialSix;
			public SecurityUInt32 tutorialSeven;
			public SecurityUInt32 tutorialEight;
			public SecurityUInt32 tutorialNine;
			public SecurityUInt32 tutorialTen;

			public PlayerPrefsTutorial()
			{
				tutorialVoiceControl = new SecurityUInt32 (0);
				tutorialPattern = new SecurityUInt32 (0);
				tutorialFlightJoystick = new SecurityUInt32 (0);
				tutorialFlightMotion = new SecurityUInt32 (0);
				tutorialDriveJoystick = new SecurityUInt32 (0);
				tutorialDriveMotion = new SecurityUInt32 (0);
				tutorialBattleRoom = new SecurityUInt32 (0);
				tutorialBattle = new SecurityUInt32 (0);
				tutorialSetting = new SecurityUInt32 (0);
				tutorialPairing = new SecurityUInt32 (0);
				tutorialMyInfo = new SecurityUInt32 (0);
				tutorialInventory = new SecurityUInt32 (0);
				tutorialOne = new SecurityUInt32 (0);
				tutorialTwo = new SecurityUInt32 (0);
				tutorialThree = new SecurityUInt32 (0);
				tutorialFour = new SecurityUInt32 (0);
				tutorialFive = new SecurityUInt32 (0);
				tutorialSix = new SecurityUInt32 (0);
				tutorialSeven = new SecurityUInt32 (0);
				tutorialEight = new SecurityUInt32 (0);
				tutorialNine = new SecurityUInt32 (0);
				tutorialTen = new SecurityUInt32 (0);
			}
		}

		/// <summary>
		/// Voice group: one registration byte plus twelve word lists. The file holds the byte, then
		/// for each list its count followed by that many words. The list order is takeoff, landing,
		/// up, down, forward, backward, left, right, turn left, turn right, stop, hover.
		/// </summary>
		public class PlayerPrefsVoice
		{
			public SecurityByte voiceRegist;
			public List<string> wordTakeoff = new List<string>();
			public List<string> wordLanding = new List<string>();
			public List<string> wordUp = new List<string>();
			public List<string> wordDown = new List<string>();
			public List<string> wordForward = new List<string>();
			public List<string> wordBackward = new List<string>();
			public List<string> wordLeft = new List<string>();
			public List<string> wordRight = new List<string>();
			public List<string> wordTurnLeft = new List<string>();
			public List<string> wordTurnRight = new List<string>();
			public List<string> wordStop = new List<string>();
			public List<string> wordHover = new List<string>();

			public PlayerPrefsVoice()
			{
				// Registration defaults to the ON value. SaveVoiceControl writes it as an int, and
				// LoadVoiceControl reads it back with Convert.ToByte.
				voiceRegist = new SecurityByte ((byte)LanneBex.Etc.NativeMainBridge.VoiceRegist.ON);
				// The constructor replaces the lists built by the field initializers, so a new
				// group always starts with twelve empty lists.
				wordTakeoff = new List<string> ();
				wordLanding = new List<string> ();
				wordUp = new List<string> ();
				wordDown = new List<string> ();
				wordForward = new List<string> ();
				wordBackward = new List<string> ();
				wordLeft = new List<string> ();
				wordRight = new List<string> ();
				wordTurnLeft = new List<string> ();
				wordTurnRight = new List<string> ();
				wordStop = new List<string> ();
				wordHover = new List<string> ();
			}
		}

		/// <summary>
		/// Eleven signed values, each starting at 0, saved and loaded in declaration order by
		/// SaveEtc and LoadEtc.
		/// </summary>
		public class PlayerPrefsEtc
		{
			public SecurityInt32 changeControlAlarm;
			public SecurityInt32 etcOne;
			public SecurityInt32 etcTwo;
			public SecurityInt32 etcThree;
			public SecurityInt32 etcFour;
			public SecurityInt32 etcFive;
			public SecurityInt32 etcSix;
			public SecurityInt32 etcSeven;
			public SecurityInt32 etcEight;
			public SecurityInt32 etcNine;
			public SecurityInt32 etcTen;

			public PlayerPrefsEtc()
			{
				changeControlAlarm = new SecurityInt32 (0);
				etcOne = new SecurityInt32 (0);
				etcTwo = new SecurityInt32 (0);
				etcThree = new SecurityInt32 (0);
				etcFour = new SecurityInt32 (0);
				etcFive = new SecurityInt32 (0);
				etcSix = new SecurityInt32 (0);
				etcSeven = new SecurityInt32 (0);
				etcEight = new SecurityInt32 (0);
				etcNine = new SecurityInt32 (0);
				etcTen = new SecurityInt32 (0);
			}
		}

		/// <summary>
		/// Pairing entries. LoadPairing empties this list before refilling it from the file, and
		/// SavePairing writes it in list order.
		/// </summary>
		public List<PlayerPrefsPairing> m_Pairing = new List<PlayerPrefsPairing>();
		/// <summary>
		/// Bought items for flight and drive. SaveBuyItem writes them to one file as two
		/// count-prefixed sections, flight first. LoadBuyItem clears both lists before reading.
		/// </summary>
		public List<PlayerPrefsBuyItem> buyFlightItem = new List<PlayerPrefsBuyItem>();
		public List<PlayerPrefsBuyItem> buyDriveItem = new List<PlayerPrefsBuyItem>();
		/// <summary>
		/// Shop item numbers. The file holds a count line followed by one number per entry.
		/// </summary>
		public List<SecurityUInt32> shopItemNumList = new List<SecurityUInt32>();

		/// <summary>
		/// The group objects are null until init runs. Every Load and Save for a group dereferences
		/// its object, so those methods need an initialized component.
		/// </summary>
		public PlayerPrefsAccount saveAccount;
		public PlayerPrefsSetting saveDroneSetting;
		public PlayerPrefsSlot saveSlot;
		public PlayerPrefsGame saveGame;
		public PlayerPrefsTutorial saveTutorial;
		public PlayerPrefsVoice saveVoiceControl;
		public PlayerPrefsEtc saveEtc;

		/// <summary>
		/// Persistent data folder recorded by init. LoadFile reads it from this object, while the
		/// IsExist checks and SaveFile read it through the static _instance.
		/// </summary>
		private SecurityString m_Path;

		/// <summary>
		/// One file name per group. Each is used as the second argument of Path.Combine with
		/// m_Path. Changing a name means an existing file under the old name is no longer found by
		/// its Load method.
		/// </summary>
		private string saveNameAccount = "\\sdata_1.dat";
		private string saveNamePairing = "\\sdata_2.dat";
		private string saveNameDroneSetting = "\\sdata_3.dat";
		private string saveNameItemList = "\\sdata_4.dat";
		private string saveNameSlot = "\\sdata_5.dat";
		private string saveNameShopItemList = "\\sdata_6.dat";
		private string saveNameGame = "\\sdata_7.dat";
		private string saveNameTutorial = "\\sdata_8.dat";
		private string saveNameVoiceControl = "\\sdata_9.dat";
		private string saveNameEtc = "\\sdata_10.dat";

		/// <summary>
		/// Shared singleton state. _instance is set only by the Instance getter. _lock guards that
		/// first lookup or creation.
		/// </summary>
		private static SecurityPlayerPrefs _instance = null;
		private static object _lock = new System.Object ();
		/// <summary>
		/// Static, so init does its work once per process. A later component's Awake returns
		/// immediately, which leaves only the first initialized component holding groups and a
		/// path.
		/// </summary>
		private static bool _isInitComplete = false;

		/// <summary>
		/// Returns the single component. It searches the loaded scenes first and creates a new
		/// GameObject only when none is found, so a component placed in a scene is reused rather
		/// than duplicated.
		/// </summary>
		public static SecurityPlayerPrefs Instance
		{
			get
			{
				// The lock keeps two first calls from both seeing a null _instance and each
				// creating a component.
				lock (_lock) 
				{
					if (_instance == null)
					{
						_instance = FindObjectOfType(typeof(SecurityPlayerPrefs)) as SecurityPlayerPrefs;

						if (_instance == null)
						{
							// AddComponent runs the new component's Awake right away, so init has
							// already run here. The explicit init call below then returns at its
							// guard.
							GameObject obj = new GameObject("SecurityPlayerPrefs");
							_instance = obj.AddComponent<SecurityPlayerPrefs>();
						}
						// Covers a component that was found but has not yet run Awake. Once any
						// component has finished init, the static flag makes this a no-op.
						_instance.init ();
					}
					return _instance;
				}
			}
		}

		/// <summary>
		/// Lets a component placed in a scene set itself up before anyone calls Instance. It does
		/// not assign _instance, which stays null until the Instance getter finds this component.
		/// </summary>
		void Awake () 
		{
			init ();
		}

		/// <summary>
		/// Builds default objects for the seven single-value groups and records the data path. The
		/// list fields are already empty lists from their initializers.
		/// </summary>
		void init()
		{
			// Set before any other work, so a second call, from Awake or from Instance, returns
			// early.
			if (_isInitComplete)
				return;
			
			_isInitComplete = true;
			// Turns off the GUI layout pass Unity would otherwise run for this component's OnGUI.
			useGUILayout = false;

			saveAccount = new PlayerPrefsAccount ();
			saveDroneSetting = new PlayerPrefsSetting ();
			saveSlot = new PlayerPrefsSlot ();
			saveGame = new PlayerPrefsGame ();
			saveTutorial = new PlayerPrefsTutorial ();
			saveVoiceControl = new PlayerPrefsVoice ();
			saveEtc = new PlayerPrefsEtc ();


			// Application.persistentDataPath is the per-app writable folder. Every file name above
			// is combined with this value.
			m_Path = new SecurityString (Application.persistentDataPath);

 			// Keeps the component and its loaded data alive across scene loads, so one load at
 			// startup serves later scenes.
 			DontDestroyOnLoad(gameObject);
		}

		// 기본 계정 정보 저장
		public void SetAccount()
		{
			saveAccount.auto.Value = 99;
			saveAccount.email.Value = "111";
			saveAccount.password.Value = "222";
		}

		// 기본 계정 정보 삭제
		public void ClearAccount()
		{
			saveAccount.auto.Value = 0;
			saveAccount.email.Value = string.Empty;
			saveAccount.password.Value = string.Empty;
		}

		// 기본 구매 아이템 정보 삭제
		public void ClearBuyItem()
		{
			buyFlightItem.Clear ();
			buyDriveItem.Clear ();
		}


		#region 파일 존재 여부


		/// <summary>
		/// Takes a full path, unlike the named checks below that build it from m_Path. Any positive
		/// result from the bridge counts as present, and zero or negative counts as absent.
		/// </summary>
		public bool IsExist(string path)
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (path);
		}

		// 계정 정보 파일 존재여부
		public bool IsExistAccount()
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNameAccount));
		}

		// 구매 목록 정보 파일 존재여부
		public bool IsExistBuyItem()
		{		
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNameItemList));
		}

		// 드론 세팅 정보 파일 존재여부
		public bool IsExistDroneSetting()
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNameDroneSetting));
		}

		// 기타 정보 파일 존재여부
		public bool IsExistEtc()
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNameEtc));
		}

		// 기본 게임 정보 파일 존재여부 
		public bool IsExistGame()
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNameGame));
		}

		// 페어링 정보 파일 존재여부
		public bool IsExistPairing()
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNamePairing));
		}

		// 상점 구매 목록 정보 파일 존재여부
		public bool IsExistShopItemList()
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNameShopItemList));
		}

		// 아이템 슬롯 정보 파일 존재여부
		public bool IsExistSlotItem()
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNameSlot));
		}

		// 튜토리얼 정보 파일 존재여부
		public bool IsExistTutorial()
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNameTutorial));
		}

		// 보이스컨트롤 정보 파일 존재여부
		public bool IsExistVoiceControl()
		{
			return 0 < LanneBex.Etc.NativeMainBridge.Instance.IsFileExist (Path.Combine (_instance.m_Path.Value, saveNameVoiceControl));
		}

		#endregion

		#region 로드

		/// <summary>
		/// Reads auto, email and password from the account file into saveAccount. If the file is
		/// absent, the constructor or ClearAccount values stay untouched.
		/// </summary>
		public void LoadAccount()
		{
			if (!IsExistAccount ())
				return;

			// The same IV and key strings appear in every Load and Save. Their UTF-8 bytes must
			// match on both sides, and the Rijndael setters below reject byte lengths it does not
			// support.
			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			byte[] data = LoadFile (saveNameAccount);

			// Rijndael.Create uses CBC mode with PKCS7 padding by default, matching the encryptor
			// built the same way in the Save methods. A file written with other bytes usually
			// fails with a CryptographicException while reading.
			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				// Decryption streams from memory: MemoryStream over the file bytes, then
				// CryptoStream to decrypt, then StreamReader to split lines. The reader's default
				// UTF-8 matches the writer used in SaveAccount.
				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							// Lines are read in the exact order SaveAccount wrote them. At end of
							// stream ReadLine returns null, which Convert.ToInt32 turns into 0,
							// while the string fields become null.
							saveAccount.auto.Value = Convert.ToInt32(sw.ReadLine ());
							saveAccount.email.Value = sw.ReadLine ();
							saveAccount.password.Value = sw.ReadLine ();
						}
					}
				}
			}	
		}

		/// <summary>
		/// Rebuilds both bought-item lists from the item-list file. The file layout is a flight
		/// count, then that many number pairs, then a drive count and its pairs.
		/// </summary>
		public void LoadBuyItem()
		{
			if (!IsExistBuyItem())
				return;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			byte[] data = LoadFile (saveNameItemList);

			// Both lists are cleared before the null check below. A file that exists but returns
			// no bytes therefore leaves the lists empty rather than keeping old entries.
			if (buyFlightItem.Count > 0)
				buyFlightItem.Clear ();
			if (buyDriveItem.Count > 0)
				buyDriveItem.Clear ();


			// Guards against the bridge returning null bytes for an existing file, since
			// MemoryStream throws on a null buffer.
			if (data == null) {
				Debug.Log ("2.LoadBuyItem : null");
				return;
			}

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							PlayerPrefsBuyItem addItem;
							int numCount;

							// Example: lines "1", "5", "2", "0" give one flight item with
							// itemDBNum 5 and itemNum 2. The final "0" means no drive items.
							numCount = Convert.ToInt32 (sw.ReadLine ());
							for (int i = 0; i < numCount; i++) 
							{
								addItem = new PlayerPrefsBuyItem ();
								// Each pair is the item's database number followed by its item
								// number, the order SaveBuyItem writes them in.
								addItem.itemDBNum.Value = Convert.ToUInt32 (sw.ReadLine ());
								addItem.itemNum.Value = Convert.ToUInt32 (sw.ReadLine ());
								buyFlightItem.Add (addItem);
							}

							numCount = Convert.ToInt32 (sw.ReadLine ());
							for (int i = 0; i < numCount; i++) 
							{
								addItem = new PlayerPrefsBuyItem ();
								addItem.itemDBNum.Value = Convert.ToUInt32 (sw.ReadLine ());
								addItem.itemNum.Value = Convert.ToUInt32 (sw.ReadLine ());
								buyDriveItem.Add (addItem);
							}
						}
					}
				}
			}		
		}

		/// <summary>
		/// Fills every field of saveDroneSetting from the settings file, in declaration order. It
		/// logs and returns when the file is absent or the bridge returns null bytes.
		/// </summary>
		public void LoadDroneSetting()
		{
			if (!IsExistDroneSetting()) {
				Debug.Log ("2.LoadLorvovanSetting");
				return;
			}

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			// Read only after the existence check. The null test below covers the case where the
			// bridge still returns nothing.
			byte[] data = LoadFile (saveNameDroneSetting);

			if (data == null) {
				Debug.Log ("3.LoadLorvovanSetting bytes is null");
				return;
			}

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							// The seven unsigned fields come first. Convert.ToUInt32 throws
							// OverflowException on a negative number.
							saveDroneSetting.deviceType.Value = Convert.ToUInt32(sw.ReadLine());
							saveDroneSetting.driveControlMode.Value = Convert.ToUInt32(sw.ReadLine());
							saveDroneSetting.driveControlType.Value = Convert.ToUInt32(sw.ReadLine());
							saveDroneSetting.flightControlMode.Value = Convert.ToUInt32(sw.ReadLine());
							saveDroneSetting.flightControlType.Value = Convert.ToUInt32(sw.ReadLine());
							saveDroneSetting.flightMode.Value = Convert.ToUInt32(sw.ReadLine());
							saveDroneSetting.resolution.Value = Convert.ToUInt32(sw.ReadLine());
							// Floats are parsed with the current culture, so they must be read
							// under the same decimal separator they were written with.
							saveDroneSetting.flightSpeedThrottle.Value = Convert.ToSingle(sw.ReadLine());
							saveDroneSetting.flightSpeedPitch.Value = Convert.ToSingle(sw.ReadLine());
							saveDroneSetting.flightSpeedRoll.Value = Convert.ToSingle(sw.ReadLine());
							saveDroneSetting.flightSpeedYaw.Value = Convert.ToSingle(sw.ReadLine());
							saveDroneSetting.driveSpeedPitch.Value = Convert.ToSingle(sw.ReadLine());
							saveDroneSetting.driveSpeedRoll.Value = Convert.ToSingle(sw.ReadLine());
							// Trims are signed, so text such as "-3" parses to -3.
							saveDroneSetting.flightTrimThrottle.Value = Convert.ToInt32(sw.ReadLine());
							saveDroneSetting.flightTrimPitch.Value = Convert.ToInt32(sw.ReadLine());
							saveDroneSetting.flightTrimRoll.Value = Convert.ToInt32(sw.ReadLine());
							saveDroneSetting.flightTrimYaw.Value = Convert.ToInt32(sw.ReadLine());
							saveDroneSetting.driveTrimWheel.Value = Convert.ToInt32(sw.ReadLine());
							// The twelve colour lines were written as ints. Convert.ToByte accepts
							// 0 to 255 and throws OverflowException above that.
							saveDroneSetting.flightEyeColorRed.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.flightEyeColorGreen.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.flightEyeColorBlue.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.flightArmColorRed.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.flightArmColorGreen.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.flightArmColorBlue.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.driveEyeColorRed.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.driveEyeColorGreen.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.driveEyeColorBlue.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.driveArmColorRed.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.driveArmColorGreen.Value = Convert.ToByte(sw.ReadLine());
							saveDroneSetting.driveArmColorBlue.Value = Convert.ToByte(sw.ReadLine());
						}
					}
				}
			}		
		}

		/// <summary>
		/// Fills the eleven values of saveEtc from the extra-values file. It logs and returns when
		/// the file is absent or its bytes are null.
		/// </summary>
		public void LoadEtc()
		{
			if (!IsExistEtc()) {
				Debug.Log ("2.LoadEtc");
				return;
			}

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			byte[] data = LoadFile (saveNameEtc);

			if (data == null) {
				Debug.Log ("3.LoadEtc bytes is null");
				return;
			}

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							saveEtc.changeControlAlarm.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcOne.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcTwo.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcThree.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcFour.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcFive.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcSix.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcSeven.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcEight.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcNine.Value = Convert.ToInt32(sw.ReadLine());
							saveEtc.etcTen.Value = Convert.ToInt32(sw.ReadLine());
						}
					}
				}
			}		
		}

		/// <summary>
		/// Resolves a file name against this component's m_Path and returns whatever bytes the
		/// native bridge provides.
		/// </summary>
		byte[] LoadFile(string path)
		{
			return LanneBex.Etc.NativeMainBridge.Instance.LoadFile (Path.Combine (m_Path.Value, path));
		}

		/// <summary>
		/// Fills saveGame from the game file in the order SaveGame wrote it: droneType,
		/// voiceCheckCommand, then attack, defense, TP and HP for tiger, rhino and wolf.
		/// </summary>
		public void LoadGame()
		{
			if (!IsExistGame()) {
				Debug.Log ("2.LoadGame");
				return;
			}

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			byte[] data = LoadFile (saveNameGame);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							// droneType was saved as an int, so parsing it as a byte only succeeds
							// for values from 0 to 255.
							saveGame.droneType.Value = Convert.ToByte (sw.ReadLine ());
							saveGame.voiceCheckCommand.Value = Convert.ToInt32 (sw.ReadLine ());
							saveGame.tigerAttack.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.tigerDefense.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.tigerTP.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.tigerHP.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.rhinoAttack.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.rhinoDefense.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.rhinoTP.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.rhinoHP.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.wolfAttack.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.wolfDefense.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.wolfTP.Value = Convert.ToUInt32 (sw.ReadLine ());
							saveGame.wolfHP.Value = Convert.ToUInt32 (sw.ReadLine ());
						}
					}
				}
			}		
		}

		/// <summary>
		/// Rebuilds m_Pairing from the pairing file. The second line decides the layout: "3" means
		/// three lines per entry, and anything else is read as the older two-line layout whose
		/// first entry starts on that same line.
		/// </summary>
		public void LoadPairing()
		{
			if (!IsExistPairing())
				return;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			// The list is emptied before decryption starts, so any exception below leaves
			// m_Pairing empty or partly filled.
			if (m_Pairing.Count > 0)
				m_Pairing.Clear ();

			byte[] data = LoadFile (saveNamePairing);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							PlayerPrefsPairing addPairing;
							int pairingNum;
							string strBuffer = string.Empty;

							// The first line is the entry count. The second line is read before
							// the layout is known, and strBuffer keeps it so it can be reused as
							// the first MAC address.
							pairingNum = Convert.ToInt32 (sw.ReadLine ());
							strBuffer = sw.ReadLine ();

							// Example of the three-line layout: lines "2", "3", "m1", "n1", "1",
							// "m2", "n2", "0". These give entries (m1, n1, 1) and (m2, n2, 0).
							if (strBuffer.Equals("3")) {
								for (int i = 0; i < pairingNum; i++) {
									addPairing = new PlayerPrefsPairing ();
									addPairing.macAddress.Value = sw.ReadLine ();
									addPairing.nickName.Value = sw.ReadLine ();
									addPairing.connectType.Value = Convert.ToInt32 (sw.ReadLine ());

									m_Pairing.Add (addPairing);
								}
							}
							else {
								// Example of the two-line layout: lines "2", "m1", "n1", "m2",
								// "n2". Here strBuffer is "m1", so entry 0 takes it as its MAC
								// address and reads "n1". Entry 1 reads "m2" and "n2". connectType
								// keeps the DEVICE default.
								Debug.Log("7.LoadPairing");
								for (int i = 0; i < pairingNum; i++) {
									addPairing = new PlayerPrefsPairing ();
									// Only the first entry uses the buffered line. Reading a fresh
									// line for it would shift every later MAC and name by one.
									if (i == 0) {
										addPairing.macAddress.Value = strBuffer;
										addPairing.nickName.Value = sw.ReadLine ();
									} else {
										addPairing.macAddress.Value = sw.ReadLine ();
										addPairing.nickName.Value = sw.ReadLine ();
									}
									m_Pairing.Add (addPairing);
								}
							}
						}
					}
				}
			}		
		}

		/// <summary>
		/// Fills the eight slot item numbers, flight one to four then drive one to four, from the
		/// slot file.
		/// </summary>
		public void LoadSlot()
		{
			if (!IsExistSlotItem())
				return;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			byte[] data = LoadFile (saveNameSlot);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							// Any missing trailing lines read as null and convert to 0, the same
							// value as the defaults.
							saveSlot.flightOneItemNum.Value = Convert.ToUInt32(sw.ReadLine());
							saveSlot.flightTwoItemNum.Value = Convert.ToUInt32(sw.ReadLine());
							saveSlot.flightThreeItemNum.Value = Convert.ToUInt32(sw.ReadLine());
							saveSlot.flightFourItemNum.Value = Convert.ToUInt32(sw.ReadLine());
							saveSlot.driveOneItemNum.Value = Convert.ToUInt32(sw.ReadLine());
							saveSlot.driveTwoItemNum.Value = Convert.ToUInt32(sw.ReadLine());
							saveSlot.driveThreeItemNum.Value = Convert.ToUInt32(sw.ReadLine());
							saveSlot.driveFourItemNum.Value = Convert.ToUInt32(sw.ReadLine());
						}
					}
				}
			}		
		}

		/// <summary>
		/// Rebuilds shopItemNumList from the shop file. The file layout is a count line followed by
		/// that many unsigned numbers. It logs on entry, when the file is absent, and with the
		/// final count.
		/// </summary>
		public void LoadShopItemNumList()
		{
			Debug.Log("1.LoadShopItemList");

			if (!IsExistShopItemList()){
				Debug.Log("2.LoadShopItemList");
				return;
			}
				
			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			byte[] data = LoadFile (saveNameShopItemList);

			// The list is cleared after the bytes are fetched but before parsing, so it is empty
			// if parsing throws.
			if (shopItemNumList.Count > 0)
				shopItemNumList.Clear ();
			
			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							int listCount;
							uint buffer;
							// Example: lines "3", "10", "11", "12" give a list of three entries:
							// 10, 11 and 12.
							listCount = Convert.ToInt32(sw.ReadLine());
							for (int i = 0; i < listCount; i++) {
								buffer = Convert.ToUInt32(sw.ReadLine());
								shopItemNumList.Add(new SecurityUInt32(buffer));
							}
						}
					}
				}
			}
			// Logs the count after the streams close, so it reflects every entry added by the
			// loop.
			Debug.Log("100.LoadShopItemList : " + shopItemNumList.Count);
		}

		/// <summary>
		/// Fills the twenty-two tutorial values from the tutorial file, in the order SaveTutorial
		/// wrote them.
		/// </summary>
		public void LoadTutorial()
		{
			if (!IsExistTutorial())
				return;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			byte[] data = LoadFile (saveNameTutorial);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							saveTutorial.tutorialVoiceControl.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialPattern.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialFlightJoystick.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialFlightMotion.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialDriveJoystick.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialDriveMotion.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialBattleRoom.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialBattle.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialSetting.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialPairing.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialMyInfo.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialInventory.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialOne.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialTwo.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialThree.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialFour.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialFive.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialSix.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialSeven.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialEight.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialNine.Value = Convert.ToUInt32(sw.ReadLine());
							saveTutorial.tutorialTen.Value = Convert.ToUInt32(sw.ReadLine());
						}
					}
				}
			}		
		}

		/// <summary>
		/// Reads the registration byte, then twelve count-prefixed word groups, into
		/// saveVoiceControl's lists in the fixed order shared with SaveVoiceControl.
		/// </summary>
		public void LoadVoiceControl()
		{
			if (!IsExistVoiceControl())
				return;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			byte[] data = LoadFile (saveNameVoiceControl);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform decryptor = rijndael.CreateDecryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msDecrypt = new MemoryStream (data))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader sw = new StreamReader (csDecrypt))
						{	
							int i,listCount;
							// Saved as an int, so the line must hold 0 to 255 to parse as a byte.
							saveVoiceControl.voiceRegist.Value = Convert.ToByte(sw.ReadLine());

							// Each group starts with its word count. Example: "2", "go", "up" adds
							// two takeoff words, and the next line is the landing count.
							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								// Words are added with Add to the lists as they stand when this
								// method starts.
								saveVoiceControl.wordTakeoff.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordLanding.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordUp.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordDown.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordForward.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordBackward.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordLeft.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordRight.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordTurnLeft.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordTurnRight.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordStop.Add(sw.ReadLine());
								i++;
							}

							listCount = Convert.ToInt32 (sw.ReadLine ());
							i = 0;
							while (i < listCount) {
								saveVoiceControl.wordHover.Add(sw.ReadLine());
								i++;
							}
						}
					}
				}
			}		
		}

		#endregion


		#region 저장

		/// <summary>
		/// Encrypts the three account values and writes them to the account file through SaveFile.
		/// An existing file is handed to the bridge for replacement with these bytes.
		/// </summary>
		public void SaveAccount()
		{
			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					// Encryption mirrors the load path: StreamWriter produces text, CryptoStream
					// encrypts it, and MemoryStream collects the cipher bytes.
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							// Each WriteLine adds one line. LoadAccount reads auto, email and
							// password in this same order.
							sw.WriteLine (saveAccount.auto.Value);
							sw.WriteLine (saveAccount.email.Value);
							sw.WriteLine (saveAccount.password.Value);
						}

						// Runs after the StreamWriter is disposed. Disposal flushes the writer and
						// closes the CryptoStream, which writes the final padded block. Calling
						// ToArray earlier would give truncated data that fails to decrypt.
						encrypted = msEncrypt.ToArray ();
					}
				}
			}
			// Called outside the using blocks, once all streams are closed and the full cipher
			// text is in hand.
			SaveFile (saveNameAccount, encrypted);
		}	

		/// <summary>
		/// Writes both bought-item lists as count-prefixed sections, flight first then drive. Each
		/// item takes two lines: itemDBNum then itemNum.
		/// </summary>
		public void SaveBuyItem()
		{
			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							// The count must come before its entries, because LoadBuyItem reads it
							// to know how many pairs follow. An empty list writes just "0".
							sw.WriteLine (buyFlightItem.Count);
							for (int i = 0; i < buyFlightItem.Count; i++) {
								sw.WriteLine (buyFlightItem [i].itemDBNum.Value);
								sw.WriteLine (buyFlightItem [i].itemNum.Value);
							}
							sw.WriteLine (buyDriveItem.Count);
							for (int i = 0; i < buyDriveItem.Count; i++) {
								sw.WriteLine (buyDriveItem [i].itemDBNum.Value);
								sw.WriteLine (buyDriveItem [i].itemNum.Value);
							}
						}

						encrypted = msEncrypt.ToArray ();
					}
				}
			}

			SaveFile (saveNameItemList, encrypted);
		}

		/// <summary>
		/// Writes all 30 drone settings, one per line, in the order LoadDroneSetting reads them
		/// back.
		/// </summary>
		public void SaveDroneSetting()
		{
			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							sw.WriteLine (saveDroneSetting.deviceType.Value);
							sw.WriteLine (saveDroneSetting.driveControlMode.Value);
							sw.WriteLine (saveDroneSetting.driveControlType.Value);
							sw.WriteLine (saveDroneSetting.flightControlMode.Value);
							sw.WriteLine (saveDroneSetting.flightControlType.Value);
							sw.WriteLine (saveDroneSetting.flightMode.Value);
							sw.WriteLine (saveDroneSetting.resolution.Value);
							// Floats are formatted with the current culture. LoadDroneSetting
							// parses them the same way.
							sw.WriteLine (saveDroneSetting.flightSpeedThrottle.Value);
							sw.WriteLine (saveDroneSetting.flightSpeedPitch.Value);
							sw.WriteLine (saveDroneSetting.flightSpeedRoll.Value);
							sw.WriteLine (saveDroneSetting.flightSpeedYaw.Value);
							sw.WriteLine (saveDroneSetting.driveSpeedPitch.Value);
							sw.WriteLine (saveDroneSetting.driveSpeedRoll.Value);
							sw.WriteLine (saveDroneSetting.flightTrimThrottle.Value);
							sw.WriteLine (saveDroneSetting.flightTrimPitch.Value);
							sw.WriteLine (saveDroneSetting.flightTrimRoll.Value);
							sw.WriteLine (saveDroneSetting.flightTrimYaw.Value);
							sw.WriteLine (saveDroneSetting.driveTrimWheel.Value);
							// Colour bytes are cast to int, so each line holds a plain number from
							// 0 to 255. LoadDroneSetting reads it back with Convert.ToByte.
							sw.WriteLine ((int)saveDroneSetting.flightEyeColorRed.Value);
							sw.WriteLine ((int)saveDroneSetting.flightEyeColorGreen.Value);
							sw.WriteLine ((int)saveDroneSetting.flightEyeColorBlue.Value);
							sw.WriteLine ((int)saveDroneSetting.flightArmColorRed.Value);
							sw.WriteLine ((int)saveDroneSetting.flightArmColorGreen.Value);
							sw.WriteLine ((int)saveDroneSetting.flightArmColorBlue.Value);
							sw.WriteLine ((int)saveDroneSetting.driveEyeColorRed.Value);
							sw.WriteLine ((int)saveDroneSetting.driveEyeColorGreen.Value);
							sw.WriteLine ((int)saveDroneSetting.driveEyeColorBlue.Value);
							sw.WriteLine ((int)saveDroneSetting.driveArmColorRed.Value);
							sw.WriteLine ((int)saveDroneSetting.driveArmColorGreen.Value);
							sw.WriteLine ((int)saveDroneSetting.driveArmColorBlue.Value);
						}

						encrypted = msEncrypt.ToArray ();
					}
				}
			}

			SaveFile (saveNameDroneSetting, encrypted);
		}

		/// <summary>
		/// Writes the eleven extra values in declaration order for LoadEtc.
		/// </summary>
		public void SaveEtc()
		{
			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							sw.WriteLine (saveEtc.changeControlAlarm.Value);
							sw.WriteLine (saveEtc.etcOne.Value);
							sw.WriteLine (saveEtc.etcTwo.Value);
							sw.WriteLine (saveEtc.etcThree.Value);
							sw.WriteLine (saveEtc.etcFour.Value);
							sw.WriteLine (saveEtc.etcFive.Value);
							sw.WriteLine (saveEtc.etcSix.Value);
							sw.WriteLine (saveEtc.etcSeven.Value);
							sw.WriteLine (saveEtc.etcEight.Value);
							sw.WriteLine (saveEtc.etcNine.Value);
							sw.WriteLine (saveEtc.etcTen.Value);
						}

						encrypted = msEncrypt.ToArray ();
					}
				}
			}

			SaveFile (saveNameEtc, encrypted);
		}

		/// <summary>
		/// Resolves the name against m_Path read through the static _instance, then hands the path
		/// and bytes to the native bridge.
		/// </summary>
		void SaveFile(string path, byte[] data)
		{
			LanneBex.Etc.NativeMainBridge.Instance.SaveFile (Path.Combine (_instance.m_Path.Value, path), data);
		}

		/// <summary>
		/// Writes the fourteen game values in the order LoadGame reads them.
		/// </summary>
		public void SaveGame()
		{
			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							// The byte is cast to int so it is written as a number that
							// Convert.ToByte can parse on load.
							sw.WriteLine ((int)saveGame.droneType.Value);
							sw.WriteLine (saveGame.voiceCheckCommand.Value);
							sw.WriteLine (saveGame.tigerAttack.Value);
							sw.WriteLine (saveGame.tigerDefense.Value);
							sw.WriteLine (saveGame.tigerTP.Value);
							sw.WriteLine (saveGame.tigerHP.Value);
							sw.WriteLine (saveGame.rhinoAttack.Value);
							sw.WriteLine (saveGame.rhinoDefense.Value);
							sw.WriteLine (saveGame.rhinoTP.Value);
							sw.WriteLine (saveGame.rhinoHP.Value);
							sw.WriteLine (saveGame.wolfAttack.Value);
							sw.WriteLine (saveGame.wolfDefense.Value);
							sw.WriteLine (saveGame.wolfTP.Value);
							sw.WriteLine (saveGame.wolfHP.Value);
						}

						encrypted = msEncrypt.ToArray ();
					}
				}
			}

			SaveFile (saveNameGame, encrypted);
		}

		/// <summary>
		/// Writes the entry count, the layout marker 3, then three lines per entry. LoadPairing
		/// uses the marker to pick the three-line layout.
		/// </summary>
		public void SavePairing()
		{
			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							sw.WriteLine (m_Pairing.Count);
							// The marker is always 3 here. Files written by this method are
							// therefore always read back with connectType included.
							int i = 3;
							sw.WriteLine (i);
							// The marker's variable is reused as the loop index. The marker line
							// is already written when the loop resets it to 0.
							for (i = 0; i < m_Pairing.Count; i++) {
								sw.WriteLine (m_Pairing[i].macAddress.Value);
								sw.WriteLine (m_Pairing[i].nickName.Value);
								sw.WriteLine (m_Pairing[i].connectType.Value);
							}
						}

						encrypted = msEncrypt.ToArray ();
					}
				}
			}

			SaveFile (saveNamePairing, encrypted);
		}	

		/// <summary>
		/// Writes the eight slot item numbers, flight then drive, in the order LoadSlot reads them.
		/// </summary>
		public void SaveSlot()
		{
			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							sw.WriteLine (saveSlot.flightOneItemNum.Value);
							sw.WriteLine (saveSlot.flightTwoItemNum.Value);
							sw.WriteLine (saveSlot.flightThreeItemNum.Value);
							sw.WriteLine (saveSlot.flightFourItemNum.Value);
							sw.WriteLine (saveSlot.driveOneItemNum.Value);
							sw.WriteLine (saveSlot.driveTwoItemNum.Value);
							sw.WriteLine (saveSlot.driveThreeItemNum.Value);
							sw.WriteLine (saveSlot.driveFourItemNum.Value);
						}

						encrypted = msEncrypt.ToArray ();
					}
				}
			}

			SaveFile (saveNameSlot, encrypted);
		}

		/// <summary>
		/// Writes the shop list as a count followed by one unsigned number per line, for
		/// LoadShopItemNumList.
		/// </summary>
		public void SaveShopItemNumList()
		{
			Debug.Log("1.SaveShopItemList");

			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							// An empty list produces a single "0" line, which LoadShopItemNumList
							// turns back into an empty list.
							sw.WriteLine(shopItemNumList.Count);
							for (int i = 0; i < shopItemNumList.Count; i++) {
								sw.WriteLine(shopItemNumList[i].Value);
							}
						}

						encrypted = msEncrypt.ToArray ();
					}
				}
			}
			SaveFile (saveNameShopItemList, encrypted);
		}

		/// <summary>
		/// Writes the twenty-two tutorial values in declaration order for LoadTutorial.
		/// </summary>
		public void SaveTutorial()
		{
			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							sw.WriteLine (saveTutorial.tutorialVoiceControl.Value);
							sw.WriteLine (saveTutorial.tutorialPattern.Value);
							sw.WriteLine (saveTutorial.tutorialFlightJoystick.Value);
							sw.WriteLine (saveTutorial.tutorialFlightMotion.Value);
							sw.WriteLine (saveTutorial.tutorialDriveJoystick.Value);
							sw.WriteLine (saveTutorial.tutorialDriveMotion.Value);
							sw.WriteLine (saveTutorial.tutorialBattleRoom.Value);
							sw.WriteLine (saveTutorial.tutorialBattle.Value);
							sw.WriteLine (saveTutorial.tutorialSetting.Value);
							sw.WriteLine (saveTutorial.tutorialPairing.Value);
							sw.WriteLine (saveTutorial.tutorialMyInfo.Value);
							sw.WriteLine (saveTutorial.tutorialInventory.Value);
							sw.WriteLine (saveTutorial.tutorialOne.Value);
							sw.WriteLine (saveTutorial.tutorialTwo.Value);
							sw.WriteLine (saveTutorial.tutorialThree.Value);
							sw.WriteLine (saveTutorial.tutorialFour.Value);
							sw.WriteLine (saveTutorial.tutorialFive.Value);
							sw.WriteLine (saveTutorial.tutorialSix.Value);
							sw.WriteLine (saveTutorial.tutorialSeven.Value);
							sw.WriteLine (saveTutorial.tutorialEight.Value);
							sw.WriteLine (saveTutorial.tutorialNine.Value);
							sw.WriteLine (saveTutorial.tutorialTen.Value);

						}

						encrypted = msEncrypt.ToArray ();
					}
				}
			}

			SaveFile (saveNameTutorial, encrypted);
		}

		/// <summary>
		/// Writes the registration byte, then for each of the twelve word lists its count followed
		/// by its words, in the order LoadVoiceControl expects.
		/// </summary>
		public void SaveVoiceControl()
		{
			byte[] encrypted;

			string data_1234567890123456, data_12345678901234567890123456789012;
			data_1234567890123456 = "IV_PLACEHOLDER16";
			data_12345678901234567890123456789012 = "ENCRYPTION_KEY_PLACEHOLDER_32BYT";

			byte[] saveIV = Encoding.UTF8.GetBytes (data_1234567890123456);
			byte[] saveKey = Encoding.UTF8.GetBytes (data_12345678901234567890123456789012);

			using (Rijndael rijndael = Rijndael.Create ()) 
			{
				rijndael.Key = saveKey;
				rijndael.IV = saveIV;

				ICryptoTransform encryptor = rijndael.CreateEncryptor (rijndael.Key, rijndael.IV);

				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter sw = new StreamWriter (csEncrypt))
						{	
							int i = 0;
							// Cast to int so the byte is written as a number that Convert.ToByte
							// can parse on load.
							sw.WriteLine ((int)saveVoiceControl.voiceRegist.Value);

							// Each group is its count followed by that many words, one per line.
							// An empty list writes just "0", so the next group still lines up on
							// load.
							sw.WriteLine (saveVoiceControl.wordTakeoff.Count);
							i = 0;
							while (i < saveVoiceControl.wordTakeoff.Count) {
								sw.WriteLine (saveVoiceControl.wordTakeoff [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordLanding.Count);
							i = 0;
							while (i < saveVoiceControl.wordLanding.Count) {
								sw.WriteLine (saveVoiceControl.wordLanding [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordUp.Count);
							i = 0;
							while (i < saveVoiceControl.wordUp.Count) {
								sw.WriteLine (saveVoiceControl.wordUp [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordDown.Count);
							i = 0;
							while (i < saveVoiceControl.wordDown.Count) {
								sw.WriteLine (saveVoiceControl.wordDown [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordForward.Count);
							i = 0;
							while (i < saveVoiceControl.wordForward.Count) {
								sw.WriteLine (saveVoiceControl.wordForward [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordBackward.Count);
							i = 0;
							while (i < saveVoiceControl.wordBackward.Count) {
								sw.WriteLine (saveVoiceControl.wordBackward [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordLeft.Count);
							i = 0;
							while (i < saveVoiceControl.wordLeft.Count) {
								sw.WriteLine (saveVoiceControl.wordLeft [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordRight.Count);
							i = 0;
							while (i < saveVoiceControl.wordRight.Count) {
								sw.WriteLine (saveVoiceControl.wordRight [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordTurnLeft.Count);
							i = 0;
							while (i < saveVoiceControl.wordTurnLeft.Count) {
								sw.WriteLine (saveVoiceControl.wordTurnLeft [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordTurnRight.Count);
							i = 0;
							while (i < saveVoiceControl.wordTurnRight.Count) {
								sw.WriteLine (saveVoiceControl.wordTurnRight [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordStop.Count);
							i = 0;
							while (i < saveVoiceControl.wordStop.Count) {
								sw.WriteLine (saveVoiceControl.wordStop [i]);
								i++;
							}

							sw.WriteLine (saveVoiceControl.wordHover.Count);
							i = 0;
							while (i < saveVoiceControl.wordHover.Count) {
								sw.WriteLine (saveVoiceControl.wordHover [i]);
								i++;
							}
						}

						// Taken after the writer's disposal has closed the CryptoStream, so the
						// final padded block is included.
						encrypted = msEncrypt.ToArray ();
					}
				}
			}

			// Hands the voice file's cipher bytes to the bridge through SaveFile, using the same
			// path rule as every other group.
			SaveFile (saveNameVoiceControl, encrypted);
		}

		#endregion
	}

}
