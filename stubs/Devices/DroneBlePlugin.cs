// Stands in for the Android BLE plugin co.kr.selmevia.ublebridge.Bridge and the radio: drones in
// range are Drone objects. It answers the way the plugin does, by UnitySendMessage to the
// GameObject named in startup, with the messages and string forms BLE.Bridge.BluetoothLeDevice
// reads ("address|rssi|name", byte values as Base64).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs.Devices
{
    /// <summary>
    /// Simulates a BLE bridge over in-process Drone objects, answering each call with messages to
    /// the GameObject named in startup; before startup, Send drops every message. A scan reports
    /// the powered drones in Drones, and a connect records the drone in _connected by Address,
    /// where the per-peripheral calls look it up. Subscribing to the data characteristic sets the
    /// drone's Notify, so each frame it sends comes back Base64-encoded as
    /// OnUpdateCharacteristicValue, while writes to that characteristic go to Drone.Receive. Drop,
    /// reached from disconnect, shutdown or the host, clears Notify and reports the disconnect.
    /// </summary>
    public class DroneBlePlugin
    {
        public const string JavaName = "co.kr.selmevia.ublebridge.Bridge";

        // The drone's GATT service and characteristics (frames go over "data").
        public const string ServiceId = "c320df00-7891-11e5-8bcf-feff819cdc9f";
        public const string DataId = "c320df01-7891-11e5-8bcf-feff819cdc9f";
        static readonly string[] CharacteristicIds =
        {
            DataId,
            "c320df02-7891-11e5-8bcf-feff819cdc9f",
            "c320df11-7891-11e5-8bcf-feff819cdc9f",
            "c320df12-7891-11e5-8bcf-feff819cdc9f"
        };

        public readonly List<Drone> Drones = new List<Drone>();
        public bool BluetoothEnabled = true;
        public bool IsScanning;
        public string GameObjectName;
        public object Context;

        readonly Dictionary<string, Drone> _connected = new Dictionary<string, Drone>();

        /// <summary>
        /// Makes a plugin with the given drones in range and registers it for the Java class name.
        /// </summary>
        public static DroneBlePlugin Register(params Drone[] drones)
        {
            DroneBlePlugin plugin = new DroneBlePlugin();
            plugin.Drones.AddRange(drones);
            EngineHost.RegisterAndroidPlugin(JavaName, plugin);
            return plugin;
        }

        // ---- the plugin's Java methods ----

        public object instance()
        {
            return this;
        }

        public void setContext(object context)
        {
            Context = context;
        }

        public void startup(string gameObjectName)
        {
            GameObjectName = gameObjectName;
            Send("OnStartup", string.Empty);
            Send("OnStateUpdate", BluetoothEnabled ? "PoweredOn" : "PoweredOff");
        }

        public void shutdown()
        {
            foreach (Drone drone in new List<Drone>(_connected.Values))
                Drop(drone);
            IsScanning = false;
            Send("OnShutdown", string.Empty);
        }

        public void pauseWithState(bool isPaused)
        {
        }

        public int isEnabled()
        {
            return BluetoothEnabled ? 1 : 0;
        }

        public void isEnabledCheckDelay(bool isEnabled)
        {
        }

        /// <summary>
        /// Reports each powered drone that offers one of the services ("a|b", null for all).
        /// </summary>
        public void scanForPeripheralsWithServiceUUIDs(string serviceList, bool isFirst)
        {
            if (!BluetoothEnabled)
            {
                Send("OnError", "Bluetooth is off");
                return;
            }

            IsScanning = true;
            foreach (Drone drone in Drones)
            {
                if (drone.PoweredOn && OffersService(serviceList))
                    Send("OnDiscoveredPeripheral", drone.Address + "|" + drone.Rssi + "|" + drone.Name);
            }
        }

        public void stopScanning()
        {
            IsScanning = false;
        }

        /// <summary>
        /// Connects, then reports the service and its characteristics; an unknown or powered-off
        /// drone fails.
        /// </summary>
        public void connectToPeripheralWithIdentifier(string peripheralId)
        {
            Drone drone = Find(peripheralId);
            if (drone == null || !drone.PoweredOn || !BluetoothEnabled)
            {
                Send("OnConnectFail", peripheralId ?? string.Empty);
                return;
            }

            _connected[drone.Address] = drone;
            Send("OnConnectedPeripheral", drone.Address + "|" + drone.Name);
            Send("OnDiscoveredService", drone.Address + "|" + ServiceId);
            foreach (string id in CharacteristicIds)
                Send("OnDiscoveredCharacteristic", drone.Address + "|" + ServiceId + "|" + id);
        }

        public void disconnectFromPeripheralWithIdentifier(string peripheralId)
        {
            Drone drone;
            if (peripheralId != null && _connected.TryGetValue(peripheralId, out drone))
                Drop(drone);
        }

        public void retrieveListOfPeripheralsWithServiceUUIDs(string serviceList)
        {
            foreach (Drone drone in _connected.Values)
                if (OffersService(serviceList))
                    Send("OnRetrievedPeripheralWithService", drone.Address + "|" + drone.Name);
        }

        public void retrieveListOfPeripheralsWithUUIDs(string uuidList)
        {
            foreach (Drone drone in _connected.Values)
                if (uuidList == null || Array.IndexOf(uuidList.Split('|'), drone.Address.ToLower()) >= 0)
                    Send("OnRetrievedPeripheralWithUUID", drone.Address + "|" + drone.Name);
        }

        /// <summary>
        /// Subscribing to the data characteristic routes the drone's frames to the phone.
        /// </summary>
        public void subscribeToCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, bool isIndication)
        {
            Drone drone = Connected(peripheralId);
            if (drone == null || serviceId != ServiceId || Array.IndexOf(CharacteristicIds, characteristicId) < 0)
            {
                Send("OnError", "subscribe: no such characteristic " + characteristicId);
                return;
            }

            if (characteristicId == DataId)
            {
                string address = drone.Address;
                drone.Notify = delegate(byte[] frame)
                {
                    Send("OnUpdateCharacteristicValue", address + "|" + DataId + "|" + Convert.ToBase64String(frame));
                };
            }
            Send("OnUpdateNotificationState", drone.Address + "|" + serviceId + "|" + characteristicId);
        }

        public void unSubscribeFromCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId)
        {
            Drone drone = Connected(peripheralId);
            if (drone != null && characteristicId == DataId)
                drone.Notify = null;
        }

        /// <summary>
        /// A read of the data characteristic gives the drone's State frame.
        /// </summary>
        public void readCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId)
        {
            Drone drone = Connected(peripheralId);
            if (drone == null)
                return;
            Send("OnUpdateCharacteristicValue", drone.Address + "|" + characteristicId + "|" + Convert.ToBase64String(drone.StateFrame()));
        }

        public void writeCharacteristicWithIdentifiers(string peripheralId, string serviceId, string characteristicId, byte[] data)
        {
            Drone drone = Connected(peripheralId);
            if (drone == null)
            {
                Send("OnError", "write: not connected " + peripheralId);
                return;
            }
            if (characteristicId == DataId && data != null)
                drone.Receive(data);
        }

        public void readDescriptorWithIdentifiers(string peripheralId, string serviceId, string characteristicId, string descriptorId)
        {
            Drone drone = Connected(peripheralId);
            if (drone == null)
                return;
            byte[] value = { (byte)(drone.Notify != null ? 1 : 0), 0 };
            Send("OnReadDescriptorValue", drone.Address + "|" + serviceId + "|" + characteristicId + "|" + descriptorId + "|" + Convert.ToBase64String(value));
        }

        public void writeDescriptorWithIdentifiers(string peripheralId, string serviceId, string characteristicId, string descriptorId, byte[] data, int length)
        {
            Drone drone = Connected(peripheralId);
            if (drone == null)
                return;
            Send("OnWriteDescriptor", drone.Address + "|" + serviceId + "|" + characteristicId);
        }

        public void readRssiWithIdentifier(string peripheralId)
        {
            Drone drone = Connected(peripheralId);
            if (drone != null)
                Send("OnUpdateRssi", drone.Address + "|" + drone.Rssi);
        }

        // ---- host side ----

        /// <summary>
        /// The link to a drone drops (out of range, battery out).
        /// </summary>
        public void Drop(Drone drone)
        {
            if (!_connected.Remove(drone.Address))
                return;
            drone.Notify = null;
            Send("OnDisconnectedPeripheral", drone.Address + "|" + drone.Name);
        }

        Drone Find(string address)
        {
            foreach (Drone drone in Drones)
                if (drone.Address == address)
                    return drone;
            return null;
        }

        Drone Connected(string address)
        {
            Drone drone;
            return address != null && _connected.TryGetValue(address, out drone) ? drone : null;
        }

        static bool OffersService(string serviceList)
        {
            return serviceList == null || Array.IndexOf(serviceList.Split('|'), ServiceId) >= 0;
        }

        void Send(string method, string message)
        {
            if (GameObjectName != null)
                EngineHost.UnitySendMessage(GameObjectName, method, message);
        }
    }
}
