/*
 * Forwards Bluetooth LE requests from Unity to an Android Java object through AndroidJavaObject
 * calls. Most requests first store their callback delegates on the shared static
 * BluetoothLeDevice, then call the Java method of the same name. Service, characteristic and
 * descriptor identifiers are lowercased before they are sent, and Startup sets isLowerCaseUUID to
 * match. init must run first, on Android, because it is the only place adObject is set; any method
 * that calls adObject before that throws NullReferenceException.
 */
using System;
using UnityEngine;

namespace BLE.Bridge
{
	public class ADBleBridge : IBleBridge
	{
		public static ADBleBridge instance;
		private AndroidJavaObject adObject = null;
		/// <summary>
		/// Static, so every ADBleBridge shares the one device set by the first init that reached
		/// the setup code; the delegate assignments below are skipped while it is null.
		/// </summary>
		private static BluetoothLeDevice bluetoothDevice;

		public ADBleBridge() {

		}

		/// <summary>
		/// Does nothing off Android or when instance is non-null. Otherwise it attaches the current
		/// thread to the Java VM and reads UnityPlayer.currentActivity. It then takes the object
		/// returned by the Bridge class's static instance method, gives it the activity, and calls
		/// startup with the name of the device's GameObject.
		/// </summary>
		public void init(BluetoothLeDevice bluDevice)
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				if(instance == null)
				{
					AndroidJavaObject activity = null;				
					bluetoothDevice = bluDevice;

					AndroidJNI.AttachCurrentThread();
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
					}

					using(AndroidJavaClass jc = new AndroidJavaClass("co.kr.selmevia.ublebridge.Bridge"))
					{
						if (jc != null)
						{
							adObject = jc.CallStatic<AndroidJavaObject>("instance");
							adObject.Call("setContext", new object[] { activity });
							adObject.Call("startup", new object[] {bluetoothDevice.gameObject.name});
						}
						else
							Debug.Log("ADBleBridge: Error creating Android objects...");
					}
				}
			}
		}

		/// <summary>
		/// Stores the four delegates and sets isLowerCaseUUID, matching the ToLower calls in this
		/// class; it makes no Java call, because init already called startup.
		/// </summary>
		public void Startup (System.Action action, System.Action<string> errorAction, System.Action<string> stateUpdateAction, System.Action<string, string> rssiUpdateAction)
		{
			if(bluetoothDevice != null)
			{
				bluetoothDevice.isLowerCaseUUID = true;
				bluetoothDevice.StartupAction = action;
				bluetoothDevice.ErrorAction = errorAction;
				bluetoothDevice.StateUpdateAction = stateUpdateAction;
				bluetoothDevice.DidUpdateRssiAction = rssiUpdateAction;
			}
		}

		/// <summary>
		/// The Java shutdown call is made even when no device is stored; in that case no
		/// ShutdownAction is registered.
		/// </summary>
		public void Shutdown(System.Action action)
		{
			if(bluetoothDevice != null)
				bluetoothDevice.ShutdownAction = action;
			
			adObject.Call("shutdown");
		}

		/// <summary>
		/// Destroys the GameObject named BleBridge, which is the object BluetoothBridge.Instance
		/// creates with both components on it. adObject and the static device field keep their
		/// values.
		/// </summary>
		public void Cleanup()
		{
			GameObject gameObj = GameObject.Find ("BleBridge");

			if (gameObj != null) {
				UnityEngine.Object.Destroy (gameObj);
			}
		}
	
		public void PauseWithState(bool isPaused)
		{
			adObject.Call("pauseWithState", new object[] { isPaused });
		}

		public void ScanForPeripheralsWithServiceUUIDs (string[] serviceUUIDs, bool isFirst, System.Action<string, string, string> action)
		{
			if(bluetoothDevice != null)
				bluetoothDevice.DiscoveredPeripheralAction = action;

			// A null or empty array sends null. Otherwise the IDs are lowercased and joined with "|", for
			// example {"180A","FFF0"} gives "180a|fff0".
			string serviceList = null;

			if (serviceUUIDs != null)
			{
				serviceList = serviceUUIDs.Length > 0 ? string.Empty : null;
				foreach (string sUUID in serviceUUIDs)
				{
					serviceList += (sUUID.ToLower() + "|");
				}
				// Drops the trailing "|" left by the last pass; a null element in the array throws
				// from ToLower before this point.
				if (serviceList != null)
					serviceList = serviceList.Substring(0, serviceList.Length - 1);
			}

			adObject.Call("scanForPeripheralsWithServiceUUIDs", new object[] { serviceList, isFirst });
		}

		/// <summary>
		/// All five connection delegates are replaced on every call, including with null, before
		/// the Java connect call.
		/// </summary>
		public void ConnectToPeripheralWithIdentifier (string peripheralId, System.Action<string, string> connectAction, System.Action<string, string> serviceAction, System.Action<string, string, string> characteristicAction, System.Action<string, string, string, string> descriptorAction, System.Action<string, string> disconnectAction)
		{
			if(bluetoothDevice != null)
			{
				bluetoothDevice.ConnectedPeripheralAction = connectAction;
				bluetoothDevice.DiscoveredServiceAction = serviceAction;
				bluetoothDevice.DiscoveredCharacteristicAction = characteristicAction;
				bluetoothDevice.DiscoveredDescriptorAction = descriptorAction;
				bluetoothDevice.DisconnectedPeripheralAction = disconnectAction;
			}

			adObject.Call("connectToPeripheralWithIdentifier", new object[] { peripheralId });
		}

		public void DeleteUpdateCharacteristicValueAction ()
		{
			if(bluetoothDevice != null)
				bluetoothDevice.DidUpdateCharacteristicValueAction = null;
		}
			
		public void DeleteUpdateRssiAction ()
		{
			if(bluetoothDevice != null)
				bluetoothDevice.DidUpdateRssiAction = null;
		}

		/// <summary>
		/// Writes the same DisconnectedPeripheralAction slot as ConnectToPeripheralWithIdentifier
		/// and BluetoothBridge.SetDisconnectAction, so the delegate from the latest call is the one
		/// kept.
		/// </summary>
		public void DisconnectFromPeripheralWithIdentifier (string peripheralId, System.Action<string, string> action)
		{
			if (bluetoothDevice != null)
				bluetoothDevice.DisconnectedPeripheralAction = action;
			
			adObject.Call("disconnectFromPeripheralWithIdentifier", new object[] { peripheralId });
		}

		/// <summary>
		/// The Java method returns an int; any nonzero value, such as 1 or -1, reads as enabled.
		/// </summary>
		public bool IsEnabled ()
		{
			int isEnable = adObject.Call<int>("isEnabled", new object[] { });
			if (isEnable == 0)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Joins identifiers the same way as ScanForPeripheralsWithServiceUUIDs: {"FFF0"} sends
		/// "fff0", and null or an empty array sends null.
		/// </summary>
		public void RetrieveListOfPeripheralsWithServiceUUIDs (string[] serviceUUIDs, System.Action<string, string> action)
		{
			if(bluetoothDevice != null)
				bluetoothDevice.RetrievedPeripheralWithServiceAction = action;

			string serviceList = null;
			
			if (serviceUUIDs != null)
			{
				serviceList = serviceUUIDs.Length > 0 ? string.Empty : null;
				
				foreach (string sUUID in serviceUUIDs)
				{
					serviceList += (sUUID.ToLower() + "|");
				}
				if (serviceList != null)
					serviceList = serviceList.Substring(0, serviceList.Length - 1);
			}

			adObject.Call("retrieveListOfPeripheralsWithServiceUUIDs", new object[] { serviceList });		
		}
		
		/// <summary>
		/// Uses the same join for peripheral UUIDs, so {"AB","CD"} sends "ab|cd". The delegate goes
		/// into RetrievedPeripheralWithUUIDAction, a slot separate from the one used by the
		/// service-based lookup.
		/// </summary>
		public void RetrieveListOfPeripheralsWithUUIDs (string[] uuids, System.Action<string, string> action)
		{
			if(bluetoothDevice != null)
				bluetoothDevice.RetrievedPeripheralWithUUIDAction = action;

			string uuidList = null;
			
			if (uuids != null)
			{
				uuidList = uuids.Length > 0 ? string.Empty : null;
				
				foreach (string sUUID in uuids)
				{
					uuidList += (sUUID.ToLower() + "|");
				}
				if (uuidList != null)
					uuidList = uuidList.Substring(0, uuidList.Length - 1);
			}

			adObject.Call("retrieveListOfPeripheralsWithUUIDs", new object[] { uuidList });		
		}
		
		public void StopScanning ()
		{
			adObject.Call("stopScanning");
		}
		
		/// <summary>
		/// DidUpdateCharacteristicValueAction is one slot shared with
		/// ReadCharacteristicWithIdentifiers and the callback overload of
		/// WriteCharacteristicWithIdentifiers, so whichever of them ran last decides the stored
		/// delegate. peripheralId is sent as given; only the service and characteristic IDs are
		/// lowercased.
		/// </summary>
		public void SubscribeToCharacteristicWithIdentifiers (string peripheralId, string serviceId, string characteristicId, System.Action<string, string, string> notificationAction, System.Action<string, string, byte[]> action, bool isIndication)
		{
			if(bluetoothDevice != null)
			{
				bluetoothDevice.DidUpdateNotificationStateForCharacteristicAction = notificationAction;
				bluetoothDevice.DidUpdateCharacteristicValueAction = action;
			}

			adObject.Call("subscribeToCharacteristicWithIdentifiers", new object[] { peripheralId, serviceId.ToLower(), characteristicId.ToLower(), isIndication });
		}

		public void UnSubscribeFromCharacteristicWithIdentifiers (string peripheralId, string serviceId, string characteristicId, System.Action<string, string, string> action)
		{
			adObject.Call("unSubscribeFromCharacteristicWithIdentifiers", new object[] { peripheralId, serviceId.ToLower(), characteristicId.ToLower() });
		}

		public void ReadCharacteristicWithIdentifiers (string peripheralId, string serviceId, string characteristicId, System.Action<string, string, byte[]> action)
		{
			if(bluetoothDevice != null)
				bluetoothDevice.DidUpdateCharacteristicValueAction = action;

			adObject.Call("readCharacteristicWithIdentifiers", new object[] { peripheralId, serviceId.ToLower(), characteristicId.ToLower() });
		}

		/// <summary>
		/// This overload leaves DidUpdateCharacteristicValueAction untouched, so a delegate stored
		/// by an earlier read, write or subscribe stays in place.
		/// </summary>
		public void WriteCharacteristicWithIdentifiers (string peripheralId, string serviceId, string characteristicId, byte[] data)
		{
			adObject.Call ("writeCharacteristicWithIdentifiers", new object[] { peripheralId, serviceId.ToLower (), characteristicId.ToLower (), data });

		}
		public void WriteCharacteristicWithIdentifiers (string peripheralId, string serviceId, string characteristicId, byte[] data, System.Action<string, string, byte[]> action)
		{
			if(bluetoothDevice != null)
				bluetoothDevice.DidUpdateCharacteristicValueAction = action;

			adObject.Call ("writeCharacteristicWithIdentifiers", new object[] { peripheralId, serviceId.ToLower (), characteristicId.ToLower (), data });
		}

		public void ReadDescriptorWithIdentifiers (string peripheralId, string serviceId, string characteristicId, string descriptorId, Action<string, string, string, string, byte[]> action)
		{
			if(bluetoothDevice != null)
				bluetoothDevice.DidReadDescriptorValueAction = action;

			adObject.Call ("readDescriptorWithIdentifiers", new object[] { peripheralId, serviceId.ToLower(), characteristicId.ToLower(), descriptorId.ToLower () });
		}

		/// <summary>
		/// length is sent as its own argument beside data; this method does not compare it with
		/// data.Length.
		/// </summary>
		public void WriteDescriptorWithIdentifiers (string peripheralId, string serviceId, string characteristicId, string descriptorId, byte[] data, int length, System.Action<string, string, string> action)
		{
			if (bluetoothDevice != null)
				bluetoothDevice.DidWriteDescriptorAction = action;

			adObject.Call ("writeDescriptorWithIdentifiers", new object[] { peripheralId, serviceId.ToLower (), characteristicId.ToLower (), descriptorId.ToLower (), data, length });
		}
		
		/// <summary>
		/// Registers no delegate of its own, unlike most calls here; the RSSI slot is written by
		/// Startup, DeleteUpdateRssiAction and BluetoothBridge.SetUpdateRssiAction.
		/// </summary>
		public void ReadRssiWithIdentifier (string peripheralId)
		{
			adObject.Call("readRssiWithIdentifier", new object[] { peripheralId });			
		}

		public void IsEnabledCheckDelay (bool isEnabled)
		{
			adObject.Call("isEnabledCheckDelay", new object[] { isEnabled });	
		}
	}
}
