using System;
using UnityEngine;

namespace BLE.Bridge
{
	/// <summary>
	/// Sits on "BleBridge" and receives the BLE plugin's messages (UnitySendMessage to the name
	/// given at startup); each message calls the callback slot the last request stored.
	/// A message is one string of fields joined by '|', the last field taking the rest; byte
	/// values travel as Base64. For example OnDiscoveredPeripheral "address|rssi|name" and
	/// OnUpdateCharacteristicValue "address|characteristic|AQID".
	/// </summary>
	public class BluetoothLeDevice : MonoBehaviour
	{
		// Ids handed on in lower case when set, else in upper case.
		public bool isLowerCaseUUID;

		public Action StartupAction;
		public Action ShutdownAction;
		public Action DiscoveredCompleteAction;
		public Action ConnectFailAction;
		public Action ReScanAction;
		public Action<string> ErrorAction;
		public Action<string> StateUpdateAction;
		public Action<string, string> DidUpdateRssiAction;
		public Action<string, string> ConnectedPeripheralAction;
		public Action<string, string> DiscoveredServiceAction;
		public Action<string, string> DisconnectedPeripheralAction;
		public Action<string, string> RetrievedPeripheralWithServiceAction;
		public Action<string, string> RetrievedPeripheralWithUUIDAction;
		public Action<string, string, string> DiscoveredPeripheralAction;
		public Action<string, string, string> DiscoveredCharacteristicAction;
		public Action<string, string, string> DidUpdateNotificationStateForCharacteristicAction;
		public Action<string, string, string> DidWriteDescriptorAction;
		public Action<string, string, string, string> DiscoveredDescriptorAction;
		public Action<string, string, byte[]> DidUpdateCharacteristicValueAction;
		public Action<string, string, string, string, byte[]> DidReadDescriptorValueAction;

		public void OnStartup(string message)
		{
			if (StartupAction != null)
				StartupAction();
		}

		public void OnShutdown(string message)
		{
			if (ShutdownAction != null)
				ShutdownAction();
		}

		public void OnError(string message)
		{
			if (ErrorAction != null)
				ErrorAction(message);
		}

		public void OnStateUpdate(string message)
		{
			if (StateUpdateAction != null)
				StateUpdateAction(message);
		}

		/// <summary>
		/// "address|rssi|name"; the slot gets (address, name, rssi).
		/// </summary>
		public void OnDiscoveredPeripheral(string message)
		{
			string[] f = Fields(message, 3);
			if (DiscoveredPeripheralAction != null)
				DiscoveredPeripheralAction(f[0], f[2], f[1]);
		}

		public void OnDiscoveredComplete(string message)
		{
			if (DiscoveredCompleteAction != null)
				DiscoveredCompleteAction();
		}

		public void OnReScan(string message)
		{
			if (ReScanAction != null)
				ReScanAction();
		}

		/// <summary>
		/// "address|rssi".
		/// </summary>
		public void OnUpdateRssi(string message)
		{
			string[] f = Fields(message, 2);
			if (DidUpdateRssiAction != null)
				DidUpdateRssiAction(f[0], f[1]);
		}

		/// <summary>
		/// "address|name".
		/// </summary>
		public void OnConnectedPeripheral(string message)
		{
			string[] f = Fields(message, 2);
			if (ConnectedPeripheralAction != null)
				ConnectedPeripheralAction(f[0], f[1]);
		}

		public void OnConnectFail(string message)
		{
			if (ConnectFailAction != null)
				ConnectFailAction();
		}

		/// <summary>
		/// "address|name".
		/// </summary>
		public void OnDisconnectedPeripheral(string message)
		{
			string[] f = Fields(message, 2);
			if (DisconnectedPeripheralAction != null)
				DisconnectedPeripheralAction(f[0], f[1]);
		}

		/// <summary>
		/// "address|service".
		/// </summary>
		public void OnDiscoveredService(string message)
		{
			string[] f = Fields(message, 2);
			if (DiscoveredServiceAction != null)
				DiscoveredServiceAction(f[0], Id(f[1]));
		}

		/// <summary>
		/// "address|service|characteristic".
		/// </summary>
		public void OnDiscoveredCharacteristic(string message)
		{
			string[] f = Fields(message, 3);
			if (DiscoveredCharacteristicAction != null)
				DiscoveredCharacteristicAction(f[0], Id(f[1]), Id(f[2]));
		}

		/// <summary>
		/// "address|service|characteristic|descriptor".
		/// </summary>
		public void OnDiscoveredDescriptor(string message)
		{
			string[] f = Fields(message, 4);
			if (DiscoveredDescriptorAction != null)
				DiscoveredDescriptorAction(f[0], Id(f[1]), Id(f[2]), Id(f[3]));
		}

		/// <summary>
		/// "address|name".
		/// </summary>
		public void OnRetrievedPeripheralWithService(string message)
		{
			string[] f = Fields(message, 2);
			if (RetrievedPeripheralWithServiceAction != null)
				RetrievedPeripheralWithServiceAction(f[0], f[1]);
		}

		/// <summary>
		/// "address|name".
		/// </summary>
		public void OnRetrievedPeripheralWithUUID(string message)
		{
			string[] f = Fields(message, 2);
			if (RetrievedPeripheralWithUUIDAction != null)
				RetrievedPeripheralWithUUIDAction(f[0], f[1]);
		}

		/// <summary>
		/// "address|service|characteristic".
		/// </summary>
		public void OnUpdateNotificationState(string message)
		{
			string[] f = Fields(message, 3);
			if (DidUpdateNotificationStateForCharacteristicAction != null)
				DidUpdateNotificationStateForCharacteristicAction(f[0], Id(f[1]), Id(f[2]));
		}

		/// <summary>
		/// "address|characteristic|base64": a notification, a read or a write answer.
		/// </summary>
		public void OnUpdateCharacteristicValue(string message)
		{
			string[] f = Fields(message, 3);
			if (DidUpdateCharacteristicValueAction != null)
				DidUpdateCharacteristicValueAction(f[0], Id(f[1]), Convert.FromBase64String(f[2]));
		}

		/// <summary>
		/// "address|service|characteristic|descriptor|base64".
		/// </summary>
		public void OnReadDescriptorValue(string message)
		{
			string[] f = Fields(message, 5);
			if (DidReadDescriptorValueAction != null)
				DidReadDescriptorValueAction(f[0], Id(f[1]), Id(f[2]), Id(f[3]), Convert.FromBase64String(f[4]));
		}

		/// <summary>
		/// "address|service|characteristic".
		/// </summary>
		public void OnWriteDescriptor(string message)
		{
			string[] f = Fields(message, 3);
			if (DidWriteDescriptorAction != null)
				DidWriteDescriptorAction(f[0], Id(f[1]), Id(f[2]));
		}

		/// <summary>
		/// Splits into exactly count fields; missing ones are empty.
		/// </summary>
		private static string[] Fields(string message, int count)
		{
			string[] parts = (message ?? string.Empty).Split(new char[] { '|' }, count);
			string[] fields = new string[count];
			for (int i = 0; i < count; i++)
				fields[i] = i < parts.Length ? parts[i] : string.Empty;
			return fields;
		}

		private string Id(string id)
		{
			return isLowerCaseUUID ? id.ToLower() : id.ToUpper();
		}
	}
}
