using UnityEngine;
using System;
using System.Collections.Generic;
using Network;

namespace LanneBex.Manager
{
	/// <summary>
	/// The Wi-Fi link of PairingManager: the FPV camera module's control link carries the same
	/// frames as BLE ([type][body]); its settings link carries settings and firmware.
	/// </summary>
	public partial class PairingManager
	{
		private LorvovanFPVClient m_FPVClient;
		// The client reports on socket threads; the reports run on the next Update.
		private Queue<Action> m_WifiEvents = new Queue<Action>();

		partial void ConnectWifi()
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

		partial void UpdateWifi()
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

		partial void SendDataWifi(byte[] data)
		{
			if (m_FPVClient != null)
				m_FPVClient.SendPacket(data);
		}

		partial void SendFirmwareWifi(byte command, byte[] firmware)
		{
			if (m_FPVClient != null)
				m_FPVClient.SendFirmware(command, firmware);
		}

		partial void SendSettingWifi(byte command, byte[] data)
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
	}
}
