/*
 * Declares the Bluetooth LE requests a platform layer must answer: starting and stopping the
 * stack, scanning, connecting, subscribing, and reading or writing characteristics and
 * descriptors. Each Action argument is a result callback whose parameter list matches the
 * BluetoothLeDevice slot of the same kind; for example, Startup's four callbacks have the same
 * types as its startup, error, state and RSSI slots.
 */
using System;

namespace BLE.Bridge
{
	/// <summary>
	/// A platform's BLE bridge: the requests BluetoothBridge forwards. Callbacks are kept on the
	/// BluetoothLeDevice given to init.
	/// </summary>
	public interface IBleBridge
	{
		void init(BluetoothLeDevice bluDevice);
		void Startup(System.Action action, System.Action<string> errorAction, System.Action<string> stateUpdateAction, System.Action<string, string> rssiUpdateAction);
		void Shutdown(System.Action action);
		void Cleanup();
		void PauseWithState(bool isPaused);
		/// <summary>
		/// PairingManager passes true for its first timed scan and false for the repeated RSSI
		/// rescans.
		/// </summary>
		void ScanForPeripheralsWithServiceUUIDs(string[] serviceUUIDs, bool isFirst, System.Action<string, string, string> action);
		void ConnectToPeripheralWithIdentifier(string peripheralId, System.Action<string, string> connectAction, System.Action<string, string> serviceAction, System.Action<string, string, string> characteristicAction, System.Action<string, string, string, string> descriptorAction, System.Action<string, string> disconnectAction);
		void DeleteUpdateCharacteristicValueAction();
		void DeleteUpdateRssiAction();
		void DisconnectFromPeripheralWithIdentifier(string peripheralId, System.Action<string, string> action);
		bool IsEnabled();
		void RetrieveListOfPeripheralsWithServiceUUIDs(string[] serviceUUIDs, System.Action<string, string> action);
		void RetrieveListOfPeripheralsWithUUIDs(string[] uuids, System.Action<string, string> action);
		void StopScanning();
		/// <summary>
		/// PairingManager subscribes with isIndication false; incoming data goes to the byte[]
		/// callback.
		/// </summary>
		void SubscribeToCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, System.Action<string, string, string> notificationAction, System.Action<string, string, byte[]> action, bool isIndication);
		void UnSubscribeFromCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, System.Action<string, string, string> action);
		void ReadCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, System.Action<string, string, byte[]> action);
		void WriteCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, byte[] data);
		/// <summary>
		/// The form without a callback is the one PairingManager.SendData uses; a write answer
		/// arrives as a characteristic value message.
		/// </summary>
		void WriteCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, byte[] data, System.Action<string, string, byte[]> action);
		void ReadDescriptorWithIdentifiers(string peripheralId, string serviceId, string characteristicId, string descriptorId, Action<string, string, string, string, byte[]> action);
		void WriteDescriptorWithIdentifiers(string peripheralId, string serviceId, string characteristicId, string descriptorId, byte[] data, int length, System.Action<string, string, string> action);
		/// <summary>
		/// Takes no callback; the only slot with a matching type is the RSSI callback given to
		/// Startup.
		/// </summary>
		void ReadRssiWithIdentifier(string peripheralId);
		void IsEnabledCheckDelay(bool isEnabled);
	}
}
