using UnityEngine;
using System;
using System.Collections.Generic;
using BLE.Bridge;
using Core.Communication;
using Core.Lorvovan;
using Core.Lorvovan.Protocol;
using LanneBex.Global;
using LanneBex.Security;
using Network;
using Light = Core.Lorvovan.Protocol.Light;
using DeviceType = Core.Lorvovan.Firmware.Updater.DeviceType;

namespace LanneBex.Manager
{
	/// <summary>
	/// Keeps the link to the drone (Bluetooth through BluetoothBridge, or Wi-Fi through the FPV
	/// camera module), sends every frame to it and hands each received frame on by its first byte.
	/// Lives on a first-scene object and survives scene loads.
	/// </summary>
	public class PairingManager : MonoBehaviour
	{
		/// <summary>
		/// The link state; None is every "not paired" case.
		/// </summary>
		public enum PairingMode
		{
			None = 0,
			PairingBluetooth,
			PairingWifi
		}

		// Seconds a first scan runs, between background reconnects and between state requests.
		private const float SCAN_TIME = 3f;
		private const float BACKGROUND_TIME = 5f;
		private const float STATE_COMMAND_TIME = 0.5f;

		// Saved connect types (SecurityPlayerPrefs.PlayerPrefsPairing.connectType); 2 is Wi-Fi.
		private const int CONNECT_TYPE_BLUETOOTH = 1;
		private const int CONNECT_TYPE_WIFI = 2;

		// Commands of the camera module's settings link (type 0x01).
		private const byte FPV_SETTING_VERSION = 0x01;
		private const byte FPV_SETTING_RESOLUTION = 0x02;

		public static PairingManager instance = null;

		public PairingMode pairingMode = PairingMode.None;
		public ModeLorvovan m_ModeLorvovan = ModeLorvovan.None;
		public State m_LorvovanState = null;
		public Core.Lorvovan.Devices bluetoothScanDevices = new Core.Lorvovan.Devices();

		public Action<byte[]> sceneReceiveData;
		public Action<byte[]> statusBarReceiveData;

		public Action pairingMenuBtCompleteAction;
		public Action pairingMenuBtConnectFailAction;
		public Action pairingMenuBtEndScanAction;
		public Action pairingMenuWifiCompleteAction;
		public Action pairingMenuWifiConnectFailAction;

		public Action statusBarBtCompleteAction;
		public Action statusBarBtBackgroundCompleteAction;
		public Action statusBarBtConnectFailAction;
		public Action statusBarBtDisconnectAction;
		public Action statusBarBtEndScanAction;
		public Action statusBarWifiCompleteAction;
		public Action statusBarWifiConnectFailAction;
		public Action statusBarWifiDisconnectAction;

		public Action onUpdateInformation;
		public Action onUpdateLocationCorrect;

		private UpdateInformation m_FirmwareUpdateMainInfomation;
		private UpdateInformation m_FirmwareUpdateSubInfomation;
		private UpdateLocationCorrect m_FirmwareUpdateLocationCorrect;

		private Core.Lorvovan.UUID m_UUID;
		private Action m_LorvovanInfoAction;
		private string m_ConnectAddress;
		private float m_ScanRssiTime;

		private bool isScanRssi;
		private bool isScanRssiWork;
		private bool isBackgroundPairing;
		private bool isFirmwareUpdating;
		private bool isScanning;
		private bool isScanConnect;
		private bool isConnecting;
		private bool isBackgroundConnect;
		private PairingMode backgroundMode = PairingMode.None;

		// The Wi-Fi link goes over Network.LorvovanFPVClient, which reports on socket threads;
		// the reports run on the next Update.
		private LorvovanFPVClient m_FPVClient;
		private Queue<Action> m_WifiEvents = new Queue<Action>();

		#region PROPERTY
		/// <summary>
		/// Set on every RSSI result of a scan; the pairing screen clears it when it has seen it.
		/// </summary>
		public bool IsScanRssi
		{
			get { return isScanRssi; }
			set { isScanRssi = value; }
		}

		/// <summary>
		/// While true, a lost link is looked for again by StartBackgroundWork.
		/// </summary>
		public bool BackgroundPairing
		{
			get { return isBackgroundPairing; }
			set { isBackgroundPairing = value; }
		}

		/// <summary>
		/// While a firmware upload runs, no state requests are sent.
		/// </summary>
		public bool FirmwareUpdating
		{
			get { return isFirmwareUpdating; }
			set { isFirmwareUpdating = value; }
		}

		public UpdateInformation FirmwareUpdateMainInfomation
		{
			get { return m_FirmwareUpdateMainInfomation; }
		}

		public UpdateInformation FirmwareUpdateSubInfomation
		{
			get { return m_FirmwareUpdateSubInfomation; }
		}

		public UpdateLocationCorrect FirmwareUpdateLocationCorrect
		{
			get { return m_FirmwareUpdateLocationCorrect; }
		}
		#endregion

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
				m_UUID = new Core.Lorvovan.UUID("DF00", "DF01", "DF02", "DF11", "DF12");
				DontDestroyOnLoad(this.gameObject);
			}
		}

		void Update()
		{
			UpdateWifi();
		}

		#region BLUETOOTH
		/// <summary>
		/// Starts the BLE stack and registers the stack-wide callbacks.
		/// </summary>
		public void StartUp()
		{
			BluetoothBridge.Instance.Startup(StartupComplete, BluetoothError, BluetoothStateUpdate, ReceiveRssi);
		}

		/// <summary>
		/// Scans for drones for SCAN_TIME seconds into bluetoothScanDevices. From the pairing menu the
		/// list waits for the user's choice; otherwise the saved drone is connected when it is found.
		/// trParent is the caller's page that shows the progress.
		/// </summary>
		public void BluetoothScan(Transform trParent, bool isPairingMenu, bool isBackground)
		{
			bluetoothScanDevices = new Core.Lorvovan.Devices();
			isScanning = true;
			isScanConnect = !isPairingMenu;
			isBackgroundConnect = isBackground;

			BluetoothBridge.Instance.ScanForPeripheralsWithServiceUUIDs(new string[] { m_UUID.service }, true, DiscoveredPeripheral);
			Invoke("EndScan", SCAN_TIME);
		}

		/// <summary>
		/// The status bar's first-run reconnect: a scan that connects the saved drone, which is
		/// looked for again in the background when it is not found or its link is lost.
		/// </summary>
		public void BluetoothAutoScan(Transform trUiRoot, UICamera uiCamera)
		{
			isBackgroundPairing = true;
			BluetoothScan(trUiRoot, false, false);
		}

		/// <summary>
		/// Connects GlobalInstance.PairingDevice; the link counts as up once the data
		/// characteristic is subscribed.
		/// </summary>
		public void BluetoothConnect(Transform trParent, bool isPairingMenu, bool isBackground)
		{
			isConnecting = true;
			isBackgroundConnect = isBackground;
			m_ConnectAddress = GlobalInstance.Instance.PairingDevice.address;

			BluetoothBridge.Instance.SetConnectFail(ConnectFail);
			BluetoothBridge.Instance.ConnectToPeripheralWithIdentifier(m_ConnectAddress, ConnectedPeripheral, DiscoveredService, DiscoveredCharacteristic, DiscoveredDescriptor, DisconnectedPeripheral);
		}

		/// <summary>
		/// Rescans every repeatTime seconds for scanTime seconds, to refresh the RSSI of the listed
		/// drones.
		/// </summary>
		public void StartScanRssi(float scanTime, float repeatTime)
		{
			CancelScanRssi();
			isScanRssiWork = true;
			m_ScanRssiTime = scanTime;
			InvokeRepeating("ScanRssi", 0f, repeatTime);
		}

		public void CancelScanRssi()
		{
			if (isScanRssiWork)
			{
				isScanRssiWork = false;
				CancelInvoke("ScanRssi");
				CancelInvoke("StopScanRssi");
				BluetoothBridge.Instance.StopScanning();
			}
		}

		private void ScanRssi()
		{
			BluetoothBridge.Instance.ScanForPeripheralsWithServiceUUIDs(new string[] { m_UUID.service }, false, DiscoveredPeripheral);
			Invoke("StopScanRssi", m_ScanRssiTime);
		}

		private void StopScanRssi()
		{
			BluetoothBridge.Instance.StopScanning();
		}

		private void EndScan()
		{
			isScanning = false;
			BluetoothBridge.Instance.StopScanning();

			if (isBackgroundConnect == false)
			{
				if (pairingMenuBtEndScanAction != null)
					pairingMenuBtEndScanAction();
				if (statusBarBtEndScanAction != null)
					statusBarBtEndScanAction();
			}

			// The first saved drone in the list is connected.
			if (isScanConnect && bluetoothScanDevices.listDevices != null)
			{
				for (int i = 0; i < SecurityPlayerPrefs.Instance.m_Pairing.Count; i++)
				{
					foreach (Device device in bluetoothScanDevices.listDevices)
					{
						if (device.address.Equals(SecurityPlayerPrefs.Instance.m_Pairing[i].macAddress.Value))
						{
							Device pairingDevice = (Device)device.Clone();
							pairingDevice.name = SecurityPlayerPrefs.Instance.m_Pairing[i].nickName.Value;
							GlobalInstance.Instance.PairingDevice = pairingDevice;
							BluetoothConnect(null, false, isBackgroundConnect);
							return;
						}
					}
				}
			}
		}

		private void StartupComplete()
		{
			GlobalInstance.Instance.IsBleStartUp = true;
		}

		private void BluetoothError(string error)
		{
			Debug.Log("PairingManager BLE error : " + error);
		}

		private void BluetoothStateUpdate(string state)
		{
			Debug.Log("PairingManager BLE state : " + state);
		}

		private void DiscoveredPeripheral(string address, string name, string rssi)
		{
			bluetoothScanDevices.add(name, address);
			bluetoothScanDevices.update(address, rssi);
			isScanRssi = true;
		}

		private void ReceiveRssi(string address, string rssi)
		{
			bluetoothScanDevices.update(address, rssi);
			isScanRssi = true;
		}

		private void ConnectedPeripheral(string address, string name)
		{
			Debug.Log("PairingManager connected : " + address);
		}

		private void DiscoveredService(string address, string service)
		{
		}

		/// <summary>
		/// Subscribing to the data characteristic finishes the connect.
		/// </summary>
		private void DiscoveredCharacteristic(string address, string service, string characteristic)
		{
			if (string.Equals(characteristic, m_UUID.data, StringComparison.OrdinalIgnoreCase))
			{
				BluetoothBridge.Instance.SubscribeToCharacteristicWithIdentifiers(address, m_UUID.service, m_UUID.data, SubscribedCharacteristic, ReceiveCharacteristicValue, false);
			}
		}

		private void DiscoveredDescriptor(string address, string service, string characteristic, string descriptor)
		{
		}

		private void SubscribedCharacteristic(string address, string service, string characteristic)
		{
			if (isConnecting == false)
				return;

			isConnecting = false;
			pairingMode = PairingMode.PairingBluetooth;
			GlobalInstance.Instance.IsBluetoothConnect = true;
			SavePairing(CONNECT_TYPE_BLUETOOTH);
			StopBackgroundWork();
			StartSendStateCommand();

			if (isBackgroundConnect)
			{
				if (statusBarBtBackgroundCompleteAction != null)
					statusBarBtBackgroundCompleteAction();
			}
			else
			{
				if (pairingMenuBtCompleteAction != null)
					pairingMenuBtCompleteAction();
				if (statusBarBtCompleteAction != null)
					statusBarBtCompleteAction();
			}
		}

		private void ConnectFail()
		{
			isConnecting = false;
			pairingMode = PairingMode.None;

			// A background try fails quietly and is repeated by the background work.
			if (isBackgroundConnect)
				return;

			if (pairingMenuBtConnectFailAction != null)
				pairingMenuBtConnectFailAction();
			if (statusBarBtConnectFailAction != null)
				statusBarBtConnectFailAction();
		}

		/// <summary>
		/// A drop before the link was up is a failed connect; a drop after it is a disconnect.
		/// </summary>
		private void DisconnectedPeripheral(string address, string name)
		{
			if (isConnecting)
			{
				ConnectFail();
				return;
			}

			if (pairingMode != PairingMode.PairingBluetooth)
				return;

			pairingMode = PairingMode.None;
			m_LorvovanState = null;
			GlobalInstance.Instance.IsBluetoothConnect = false;
			StopSendStateCommand();

			if (statusBarBtDisconnectAction != null)
				statusBarBtDisconnectAction();
		}

		private void ReceiveCharacteristicValue(string address, string characteristic, byte[] data)
		{
			ReceiveData(data);
		}
		#endregion

		#region WIFI
		/// <summary>
		/// Connects the FPV camera module over Wi-Fi.
		/// </summary>
		public void WifiConnect(Transform trParent, bool isPairingMenu, bool isBackground)
		{
			isBackgroundConnect = isBackground;
			ConnectWifi();
		}

		/// <summary>
		/// The status bar's first-run reconnect over Wi-Fi, repeated in the background as above.
		/// </summary>
		public void WifiAutoConnect(Transform trUiRoot, UICamera uiCamera)
		{
			isBackgroundPairing = true;
			WifiConnect(trUiRoot, false, false);
		}

		private void WifiConnected()
		{
			pairingMode = PairingMode.PairingWifi;
			SavePairing(CONNECT_TYPE_WIFI);
			StopBackgroundWork();
			StartSendStateCommand();

			if (isBackgroundConnect)
				return;

			if (pairingMenuWifiCompleteAction != null)
				pairingMenuWifiCompleteAction();
			if (statusBarWifiCompleteAction != null)
				statusBarWifiCompleteAction();
		}

		private void WifiConnectFail()
		{
			pairingMode = PairingMode.None;

			if (isBackgroundConnect)
				return;

			if (pairingMenuWifiConnectFailAction != null)
				pairingMenuWifiConnectFailAction();
			if (statusBarWifiConnectFailAction != null)
				statusBarWifiConnectFailAction();
		}

		private void WifiDisconnected()
		{
			if (pairingMode != PairingMode.PairingWifi)
				return;

			pairingMode = PairingMode.None;
			m_LorvovanState = null;
			StopSendStateCommand();

			if (statusBarWifiDisconnectAction != null)
				statusBarWifiDisconnectAction();
		}

		/// <summary>
		/// Sends the saved camera resolution (droneSetting.resolution) to the camera module.
		/// </summary>
		public void ChangeResolution()
		{
			SendSettingWifi(FPV_SETTING_RESOLUTION, new byte[] { (byte)GlobalInstance.Instance.droneSetting.resolution });
		}

		/// <summary>
		/// Asks the camera module for its firmware version.
		/// </summary>
		public void SendCheckFPVFirmVersion()
		{
			SendSettingWifi(FPV_SETTING_VERSION, new byte[] { 0 });
		}

		private void ConnectWifi()
		{
			if (m_FPVClient == null)
			{
				m_FPVClient = new LorvovanFPVClient();
				m_FPVClient.connectAction = delegate { PostWifiEvent(WifiConnected); };
				m_FPVClient.errorAction = delegate { PostWifiEvent(WifiConnectFail); };
				m_FPVClient.closeAction = delegate { PostWifiEvent(WifiDisconnected); };
				m_FPVClient.actionFPVRecv = delegate(string address, string characteristic, byte[] data)
				{
					PostWifiEvent(delegate { ReceiveData(data); });
				};
			}

			m_FPVClient.Connect();
		}

		private void UpdateWifi()
		{
			while (true)
			{
				Action wifiEvent;
				lock (m_WifiEvents)
				{
					if (m_WifiEvents.Count == 0)
						return;
					wifiEvent = m_WifiEvents.Dequeue();
				}
				wifiEvent();
			}
		}

		private void SendDataWifi(byte[] data)
		{
			if (m_FPVClient != null)
				m_FPVClient.SendPacket(data);
		}

		private void SendFirmwareWifi(byte command, byte[] firmware)
		{
			if (m_FPVClient != null)
				m_FPVClient.SendFirmware(command, firmware);
		}

		private void SendSettingWifi(byte command, byte[] data)
		{
			if (m_FPVClient != null)
				m_FPVClient.SendPacketSetting(command, data);
		}

		private void PostWifiEvent(Action wifiEvent)
		{
			lock (m_WifiEvents)
			{
				m_WifiEvents.Enqueue(wifiEvent);
			}
		}
		#endregion

		#region BACKGROUND
		/// <summary>
		/// While BackgroundPairing is on and nothing is paired, the last drone is looked for again
		/// every BACKGROUND_TIME seconds over the given link.
		/// </summary>
		public void StartBackgroundWork(PairingMode mode)
		{
			if (isBackgroundPairing == false)
				return;

			backgroundMode = mode;
			CancelInvoke("BackgroundWork");
			InvokeRepeating("BackgroundWork", BACKGROUND_TIME, BACKGROUND_TIME);
		}

		public void StopBackgroundWork()
		{
			CancelInvoke("BackgroundWork");
		}

		private void BackgroundWork()
		{
			if (pairingMode != PairingMode.None || isConnecting || isScanning)
				return;

			// With no drone connected yet in this run, the saved ones are scanned for.
			if (backgroundMode == PairingMode.PairingWifi)
				WifiConnect(null, false, true);
			else if (string.IsNullOrEmpty(GlobalInstance.Instance.PairingDevice.address))
				BluetoothScan(null, false, true);
			else
				BluetoothConnect(null, false, true);
		}
		#endregion

		/// <summary>
		/// Drops every screen callback; called before a scene change destroys the screens.
		/// </summary>
		public void ClearPairingNotification()
		{
			sceneReceiveData = null;
			statusBarReceiveData = null;

			pairingMenuBtCompleteAction = null;
			pairingMenuBtConnectFailAction = null;
			pairingMenuBtEndScanAction = null;
			pairingMenuWifiCompleteAction = null;
			pairingMenuWifiConnectFailAction = null;

			statusBarBtCompleteAction = null;
			statusBarBtBackgroundCompleteAction = null;
			statusBarBtConnectFailAction = null;
			statusBarBtDisconnectAction = null;
			statusBarBtEndScanAction = null;
			statusBarWifiCompleteAction = null;
			statusBarWifiConnectFailAction = null;
			statusBarWifiDisconnectAction = null;
		}

		/// <summary>
		/// Puts the paired drone first in the saved pairings, with its (possibly edited) name.
		/// </summary>
		private void SavePairing(int connectType)
		{
			Device device = GlobalInstance.Instance.PairingDevice;
			string address = (connectType == CONNECT_TYPE_WIFI) ? "FPV" : device.address;
			List<SecurityPlayerPrefs.PlayerPrefsPairing> list = SecurityPlayerPrefs.Instance.m_Pairing;

			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].macAddress.Value == address)
				{
					list.RemoveAt(i);
					break;
				}
			}

			SecurityPlayerPrefs.PlayerPrefsPairing pairing = new SecurityPlayerPrefs.PlayerPrefsPairing();
			pairing.macAddress.Value = address;
			pairing.nickName.Value = (connectType == CONNECT_TYPE_WIFI || string.IsNullOrEmpty(device.name)) ? address : device.name;
			pairing.connectType.Value = connectType;
			list.Insert(0, pairing);

			SecurityPlayerPrefs.Instance.SavePairing();
		}

		#region SEND
		/// <summary>
		/// Sends one frame ([type][body]) over the current link; with no link it is dropped.
		/// </summary>
		public void SendData(byte[] data)
		{
			if (data == null)
				return;

			if (pairingMode == PairingMode.PairingBluetooth)
			{
				BluetoothBridge.Instance.WriteCharacteristicWithIdentifiers(m_ConnectAddress, m_UUID.service, m_UUID.data, data);
			}
			else if (pairingMode == PairingMode.PairingWifi)
			{
				SendDataWifi(data);
			}
		}

		/// <summary>
		/// Sends a protocol object; a null one (nothing to send) is skipped.
		/// </summary>
		public void SendData(ITransferable data)
		{
			if (data == null)
				return;

			SendData(data.ToTransferDataBlock());
		}

		public void SendTrimData()
		{
			TrimAll trim = new TrimAll();
			trim.flight.roll = (short)GlobalInstance.Instance.droneSetting.flightTrimRoll;
			trim.flight.pitch = (short)GlobalInstance.Instance.droneSetting.flightTrimPitch;
			trim.flight.yaw = (short)GlobalInstance.Instance.droneSetting.flightTrimYaw;
			trim.flight.throttle = (short)GlobalInstance.Instance.droneSetting.flightTrimThrottle;
			trim.drive.wheel = (short)GlobalInstance.Instance.droneSetting.driveTrimwheel;

			SendData(trim.ToTransferDataBlock());
		}

		/// <summary>
		/// Sends the saved trims and makes the current mode's saved colours the drone's defaults.
		/// </summary>
		public void SendSetting()
		{
			SendTrimData();

			GlobalInstance.DroneSetting setting = GlobalInstance.Instance.droneSetting;
			LedModeDefaultColor2 led = new LedModeDefaultColor2();

			if (m_ModeLorvovan == ModeLorvovan.Drive || m_ModeLorvovan == ModeLorvovan.DriveFPV)
			{
				SetLedModeColor(led.ledModeColorBase1, Light.Mode.EyeHold, setting.driveEyeColorRed, setting.driveEyeColorGreen, setting.driveEyeColorBlue);
				SetLedModeColor(led.ledModeColorBase2, Light.Mode.ArmHold, setting.driveArmColorRed, setting.driveArmColorGreen, setting.driveArmColorBlue);
			}
			else
			{
				SetLedModeColor(led.ledModeColorBase1, Light.Mode.EyeHold, setting.flightEyeColorRed, setting.flightEyeColorGreen, setting.flightEyeColorBlue);
				SetLedModeColor(led.ledModeColorBase2, Light.Mode.ArmHold, setting.flightArmColorRed, setting.flightArmColorGreen, setting.flightArmColorBlue);
			}

			SendData(led.ToTransferDataBlock());
		}

		/// <summary>
		/// Shows the given eye and arm colours (a preview; SendDriveLed/SendFlightLed restore the
		/// saved ones).
		/// </summary>
		public void SendChangeLedColor(byte eyeRed, byte eyeGreen, byte eyeBlue, byte armRed, byte armGreen, byte armBlue)
		{
			LedModeColor2 led = new LedModeColor2();
			SetLedModeColor(led.ledModeColorBase1, Light.Mode.EyeHold, eyeRed, eyeGreen, eyeBlue);
			SetLedModeColor(led.ledModeColorBase2, Light.Mode.ArmHold, armRed, armGreen, armBlue);

			SendData(led.ToTransferDataBlock());
		}

		public void SendDriveLed()
		{
			GlobalInstance.DroneSetting setting = GlobalInstance.Instance.droneSetting;
			SendChangeLedColor(setting.driveEyeColorRed, setting.driveEyeColorGreen, setting.driveEyeColorBlue, setting.driveArmColorRed, setting.driveArmColorGreen, setting.driveArmColorBlue);
		}

		public void SendFlightLed()
		{
			GlobalInstance.DroneSetting setting = GlobalInstance.Instance.droneSetting;
			SendChangeLedColor(setting.flightEyeColorRed, setting.flightEyeColorGreen, setting.flightEyeColorBlue, setting.flightArmColorRed, setting.flightArmColorGreen, setting.flightArmColorBlue);
		}

		/// <summary>
		/// Switches the drone to a drive mode and lights its arms in the given colour.
		/// </summary>
		public void SendDriveModeLed(ModeLorvovan mode, Light.Colors color)
		{
			SendModeLed(mode, color);
		}

		/// <summary>
		/// Switches the drone to a flight mode and lights its arms in the given colour.
		/// </summary>
		public void SendFlightModeLed(ModeLorvovan mode, Light.Colors color)
		{
			SendModeLed(mode, color);
		}

		private void SendModeLed(ModeLorvovan mode, Light.Colors color)
		{
			LedModeCommand command = new LedModeCommand();
			command.ledMode.mode = Light.Mode.ArmHold;
			command.ledMode.color = color;
			command.ledMode.interval = 255;
			command.command.commandType = CommandType.ModeChange;
			command.command.option = (byte)mode;

			SendData(command.ToTransferDataBlock());
		}

		private void SetLedModeColor(LedModeColorBase led, Light.Mode mode, byte red, byte green, byte blue)
		{
			led.mode = mode;
			led.color.r = red;
			led.color.g = green;
			led.color.b = blue;
			led.interval = 255;
		}

		/// <summary>
		/// Asks the drone for its main and sub firmware; the answers fill the firmware infos.
		/// </summary>
		public void SendBLELookup()
		{
			UpdateLookupTarget lookup = new UpdateLookupTarget();
			lookup.deviceType = DeviceType.LorvovanMain;
			SendData(lookup.ToTransferDataBlock());

			lookup.deviceType = DeviceType.LorvovanSub;
			SendData(lookup.ToTransferDataBlock());
		}

		/// <summary>
		/// Asks for every firmware version of the paired drone (the camera module's too over Wi-Fi).
		/// </summary>
		public void SendCheckFirmVersion()
		{
			if (pairingMode == PairingMode.PairingWifi)
				SendCheckFPVFirmVersion();

			SendBLELookup();
		}

		/// <summary>
		/// Asks the drone for a counter (DataType.CountFlight or CountDrive); complete is called
		/// once GlobalInstance.lorvovanInfo holds the answer.
		/// </summary>
		public void SendLorvovanInfo(DataType dataType, Action complete)
		{
			m_LorvovanInfoAction = complete;

			Request request = new Request();
			request.dataType = dataType;
			SendData(request.ToTransferDataBlock());
		}

		/// <summary>
		/// The FPV camera module's firmware goes over the Wi-Fi settings link.
		/// </summary>
		public void SendFirmware(byte command, byte[] firmware)
		{
			SendFirmwareWifi(command, firmware);
		}

		public void StopSendStateCommand()
		{
			CancelInvoke("SendStateCommand");
		}

		private void StartSendStateCommand()
		{
			CancelInvoke("SendStateCommand");
			InvokeRepeating("SendStateCommand", 0f, STATE_COMMAND_TIME);
		}

		/// <summary>
		/// Asks the drone for its State; skipped while a firmware upload uses the link.
		/// </summary>
		private void SendStateCommand()
		{
			if (isFirmwareUpdating)
				return;

			Request request = new Request();
			request.dataType = DataType.State;
			SendData(request.ToTransferDataBlock());
		}
		#endregion

		#region FIRMWARE
		public void ResetMainInfomation()
		{
			m_FirmwareUpdateMainInfomation = null;
		}

		public void ResetSubInfomation()
		{
			m_FirmwareUpdateSubInfomation = null;
		}

		public void ResetUpdateLocationCorrect()
		{
			m_FirmwareUpdateLocationCorrect = null;
		}
		#endregion

		#region RECEIVE
		/// <summary>
		/// Hands a received frame on by its first byte (DataType); the rest is the body.
		/// </summary>
		private void ReceiveData(byte[] data)
		{
			if (data == null || data.Length < 1)
				return;

			byte[] body = new byte[data.Length - 1];
			Array.Copy(data, 1, body, 0, body.Length);

			switch ((DataType)data[0])
			{
			case DataType.State:
				State state = State.parse(body);
				if (state != null)
				{
					m_LorvovanState = state;
					m_ModeLorvovan = state.modeLorvovan;
				}

				if (statusBarReceiveData != null)
					statusBarReceiveData(data);
				if (sceneReceiveData != null)
					sceneReceiveData(data);
				break;

			case DataType.UpdateInformation:
				UpdateInformation information = UpdateInformation.parse(body);
				if (information == null)
					break;

				if (information.deviceType == DeviceType.LorvovanMain)
					m_FirmwareUpdateMainInfomation = information;
				else if (information.deviceType == DeviceType.LorvovanSub)
					m_FirmwareUpdateSubInfomation = information;

				if (onUpdateInformation != null)
					onUpdateInformation();
				break;

			case DataType.UpdateLocationCorrect:
				UpdateLocationCorrect locationCorrect = UpdateLocationCorrect.parse(body);
				if (locationCorrect == null)
					break;

				m_FirmwareUpdateLocationCorrect = locationCorrect;
				if (onUpdateLocationCorrect != null)
					onUpdateLocationCorrect();
				break;

			case DataType.CountFlight:
				CountFlight countFlight = CountFlight.parse(body);
				if (countFlight == null)
					break;

				GlobalInstance.Instance.lorvovanInfo.flightTime = countFlight.timeFlight;
				GlobalInstance.Instance.lorvovanInfo.flightTakeoff = countFlight.countTakeOff;
				GlobalInstance.Instance.lorvovanInfo.flightLanding = countFlight.countLanding;
				GlobalInstance.Instance.lorvovanInfo.flightCrash = countFlight.countAccident;
				CompleteLorvovanInfo();
				break;

			case DataType.CountDrive:
				CountDrive countDrive = CountDrive.parse(body);
				if (countDrive == null)
					break;

				GlobalInstance.Instance.lorvovanInfo.driveTime = countDrive.timeDrive;
				GlobalInstance.Instance.lorvovanInfo.driveCrash = countDrive.countAccident;
				CompleteLorvovanInfo();
				break;

			default:
				if (sceneReceiveData != null)
					sceneReceiveData(data);
				break;
			}
		}

		private void CompleteLorvovanInfo()
		{
			Action complete = m_LorvovanInfoAction;
			m_LorvovanInfoAction = null;

			if (complete != null)
				complete();
		}
		#endregion
	}
}
