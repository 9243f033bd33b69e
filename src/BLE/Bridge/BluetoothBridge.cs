/*
 * A Unity-side MonoBehaviour singleton that owns one ADBleBridge and one BluetoothLeDevice on a
 * GameObject that survives scene loads. Instance finds or creates both components under a lock,
 * then calls init. init builds the ADBleBridge once a device is known and guards itself with a
 * static flag. Most public methods forward to the bridge, so they need init to have succeeded
 * first. The Set methods instead write one delegate straight onto the device and only need that
 * device to be present.
 */
using System;
using BLE.Bridge;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BLE.Bridge
{
	public class BluetoothBridge : MonoBehaviour
	{
		private ADBleBridge bridge;
		private static BluetoothBridge _instance;
		/// <summary>
		/// Static and separate from ADBleBridge's own static device field; init passes this
		/// reference across.
		/// </summary>
		private static BluetoothLeDevice bluetoothDevice;

		private static object _lock = new object();
		/// <summary>
		/// Static, so it is shared by every BluetoothBridge; once true, init returns at once until
		/// Cleanup resets it.
		/// </summary>
		private static bool _isInitComplete = false;

		public static BluetoothBridge Instance
		{
			get
			{
				lock(_lock)
				{
					if(_instance == null)
					{
						// Unity's == treats a destroyed object as null, so after Cleanup destroys
						// BleBridge this branch searches the scene again.
						_instance = FindObjectOfType(typeof(BluetoothBridge)) as BluetoothBridge;

						if ( _instance == null)
						{
							var gameObj = new GameObject("BleBridge");
							// The device goes first: the bridge's Awake hands it to ADBleBridge.init.
							bluetoothDevice = gameObj.AddComponent<BluetoothLeDevice>();
							_instance = gameObj.AddComponent<BluetoothBridge>();
						}
						else
						{
							// A scene-placed bridge may have no device. In that case a device
							// found anywhere in the scene is used, and otherwise one is added
							// beside the bridge. If the bridge's Awake found no device, init
							// returned early, so the init call below is the one that builds
							// ADBleBridge.
							if(bluetoothDevice == null)
							{
								bluetoothDevice = FindObjectOfType(typeof(BluetoothLeDevice)) as BluetoothLeDevice;
								if(bluetoothDevice == null)
								{
									bluetoothDevice = _instance.gameObject.AddComponent<BluetoothLeDevice>();
								}
							}
						}
					}
					else
					{
						// Covers a cached instance whose device reference is still unset, using
						// the same search-then-add order.
						if(bluetoothDevice == null)
						{
							bluetoothDevice = FindObjectOfType(typeof(BluetoothLeDevice)) as BluetoothLeDevice;
							if(bluetoothDevice == null)
							{
								bluetoothDevice = _instance.gameObject.AddComponent<BluetoothLeDevice>();
							}
						}
					}

					// Called on every access; after the first success the static flag makes it
					// return immediately.
					_instance.init();
					return _instance;
				}
			}
		}

		/// <summary>
		/// Falls back to a BluetoothLeDevice on this GameObject. If none is found it returns before
		/// setting the flag, so a later call can retry. On success it creates the ADBleBridge, runs
		/// its Android setup and keeps this GameObject across scene loads.
		/// </summary>
		public void init()
		{
			if (_isInitComplete) {
				return;
			}

			if(bluetoothDevice == null)
			{
				bluetoothDevice = gameObject.GetComponent<BluetoothLeDevice>();
			}
			if(bluetoothDevice == null)
			{
				return;
			}

			// The flag is set before the bridge is built, so if ADBleBridge.init throws, later
			// calls still skip setup.
			_isInitComplete = true;
			bridge = new ADBleBridge();
			bridge.init(bluetoothDevice);

			Object.DontDestroyOnLoad(gameObject);
		}

		void Awake()
		{
			init();
		}

		/// <summary>
		/// Like every forwarding method below, this dereferences bridge, which stays null until
		/// init succeeds.
		/// </summary>
		public void Startup(System.Action action, System.Action<string> errorAction, System.Action<string> stateUpdateAction, System.Action<string, string> rssiUpdateAction)
		{
			bridge.Startup(action, errorAction, stateUpdateAction, rssiUpdateAction);
		}

		public void Shutdown(System.Action action)
		{
			bridge.Shutdown(action);
		}
		
		/// <summary>
		/// Destroys BleBridge through the bridge and clears the flag, so the next init, from
		/// Instance or Awake, builds a new ADBleBridge.
		/// </summary>
		public void Cleanup()
		{
			bridge.Cleanup();
			_isInitComplete = false;
		}

		public void PauseWithState(bool isPaused)
		{
			bridge.PauseWithState (isPaused);
		}

		public void ScanForPeripheralsWithServiceUUIDs(string[] serviceUUIDs, bool isFirst, System.Action<string, string, string> action)
		{
			bridge.ScanForPeripheralsWithServiceUUIDs(serviceUUIDs, isFirst, action);
		}
		public void StopScanning()
		{
			bridge.StopScanning();
		}

		public void ConnectToPeripheralWithIdentifier(string peripheralId, System.Action<string, string> connectAction, System.Action<string, string> serviceAction, System.Action<string, string, string> characteristicAction, System.Action<string, string, string, string> descriptorAction, System.Action<string, string> disconnectAction)
		{
			bridge.ConnectToPeripheralWithIdentifier(peripheralId, connectAction, serviceAction, characteristicAction, descriptorAction, disconnectAction);
		}
		public void DisconnectFromPeripheralWithIdentifier(string peripheralId, System.Action<string, string> action)
		{
			bridge.DisconnectFromPeripheralWithIdentifier(peripheralId, action);
		}

		public void RetrieveListOfPeripheralsWithServiceUUIDs(string[] serviceUUIDs, System.Action<string, string> action)
		{
			bridge.RetrieveListOfPeripheralsWithServiceUUIDs(serviceUUIDs, action);
		}
		public void RetrieveListOfPeripheralsWithUUIDs(string[] uuids, System.Action<string, string> action)
		{
			bridge.RetrieveListOfPeripheralsWithUUIDs(uuids, action);
		}
		public void SubscribeToCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, System.Action<string, string, string> notificationAction, System.Action<string, string, byte[]> action, bool isIndication)
		{
			bridge.SubscribeToCharacteristicWithIdentifiers(peripheralId, serviceId, characteristicId, notificationAction, action, isIndication);
		}

		public void UnSubscribeFromCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, System.Action<string, string, string> action)
		{
			bridge.UnSubscribeFromCharacteristicWithIdentifiers(peripheralId, serviceId, characteristicId, action);
		}

		public void ReadCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, System.Action<string, string, byte[]> action)
		{
			bridge.ReadCharacteristicWithIdentifiers(peripheralId, serviceId, characteristicId, action);
		}

		public void WriteCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, byte[] data)
		{
			bridge.WriteCharacteristicWithIdentifiers(peripheralId, serviceId, characteristicId, data);
		}

		public void WriteCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, byte[] data, System.Action<string, string, byte[]> action)
		{
			bridge.WriteCharacteristicWithIdentifiers(peripheralId, serviceId, characteristicId, data, action);
		}

		public void ReadDescriptorWithIdentifiers(string peripheralId, string serviceId, string characteristicId, string descriptorId, Action<string, string, string, string, byte[]> action)
		{
			bridge.ReadDescriptorWithIdentifiers (peripheralId, serviceId, characteristicId, descriptorId, action);
		}
		public void WriteDescriptorWithIdentifiers(string peripheralId, string serviceId, string characteristicId, string descriptorId, byte[] data, int length, System.Action<string, string, string> action)
		{
			bridge.WriteDescriptorWithIdentifiers (peripheralId, serviceId, characteristicId, descriptorId, data, length, action);
		}

		public void ReadRssiWithIdentifier(string peripheralId)
		{
			bridge.ReadRssiWithIdentifier (peripheralId);
		}
		/// <summary>
		/// The Set methods below skip the bridge, write directly to the device, and do nothing when
		/// no device is cached.
		/// </summary>
		public void SetDiscoveredComplete(System.Action action)
		{
			if (bluetoothDevice != null)
			{
				bluetoothDevice.DiscoveredCompleteAction = action;
			}
		}

		public void SetConnectFail(System.Action action)
		{
			if (bluetoothDevice != null)
			{
				bluetoothDevice.ConnectFailAction = action;
			}
		}

		/// <summary>
		/// Shares DisconnectedPeripheralAction with the bridge's connect and disconnect calls; the
		/// latest writer wins.
		/// </summary>
		public void SetDisconnectAction(System.Action<string, string> disconnectAction)
		{
			if(bluetoothDevice != null)
			{
				bluetoothDevice.DisconnectedPeripheralAction = disconnectAction;
			}
		}

		public void SetReScan(System.Action action)
		{
			if(bluetoothDevice != null)
			{
				bluetoothDevice.ReScanAction = action;
			}
		}

		/// <summary>
		/// This is the same single slot that the bridge's read, subscribe and write-with-callback
		/// calls replace.
		/// </summary>
		public void SetDidUpdateCharacteristicValueAction(System.Action<string, string, byte[]> action)
		{
			if(bluetoothDevice != null)
			{
				bluetoothDevice.DidUpdateCharacteristicValueAction = action;
			}

		}
		public void SetUpdateRssiAction(System.Action<string, string> action)
		{
			if(bluetoothDevice != null)
			{
				bluetoothDevice.DidUpdateRssiAction = action;
			}

		}

	}

}
