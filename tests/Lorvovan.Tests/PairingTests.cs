/*
 * Checks PairingManager against a simulated BLE plugin and scripted drones: scanning, connecting,
 * data in both directions, a failed connect, a lost link, and firmware and counter lookups. Start
 * runs first in each test. It clears the engine host and the static state of the singletons, sets
 * up an Android platform with a fresh data folder, registers the activity and plugin stubs, and
 * starts a new PairingManager. Scan and ScanAndConnectFirst set the manager's menu callbacks and
 * then run the engine with RunUntil under a limit; a false return means the callback never fired.
 * PatternTests and SettingTests reuse Start and ScanAndConnectFirst to reach a paired drone.
 */
using System;
using System.Reflection;
using BLE.Bridge;
using Core.Lorvovan;
using Core.Lorvovan.Protocol;
using Stubs.Devices;
using LanneBex.Global;
using LanneBex.Manager;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Pairing through PairingManager -> BluetoothBridge -> ADBleBridge -> the BLE plugin, with a
    /// simulated drone on the other side.
    /// </summary>
    [Collection("Engine")]
    public class PairingTests
    {
        /// <summary>
        /// Address of the first simulated drone; tests pick scan results by it.
        /// </summary>
        const string DroneAddress = "C3:20:DF:00:00:01";

        /// <summary>
        /// Set by Start; the plugin is kept so a test can cut a drone's link.
        /// </summary>
        internal DroneBlePlugin plugin;
        internal Stubs.Devices.AndroidActivity activity;
        internal PairingManager manager;

        internal void Start(params Drone[] drones)
        {
            EngineHost.Reset();
            // The singletons outlive the engine's objects, as they would a Unity player restart.
            ResetSingleton(typeof(BluetoothBridge));
            ResetSingleton(typeof(ADBleBridge));
            ResetSingleton(typeof(GlobalInstance));
            ResetSingleton(typeof(LanneBex.Security.SecurityPlayerPrefs));
            ResetSingleton(typeof(LanneBex.Etc.NativeMainBridge));
            // Cleared on its own, since PairingManager is not passed to ResetSingleton.
            PairingManager.instance = null;

            Application.platform = RuntimePlatform.Android;
            // A new folder on each Start, so settings saved in one test are not seen by the next;
            // the Guid's "N" form has no dashes. SettingTests reads this path back to restart the
            // app on the same data.
            Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lorvovan-pairing-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            activity = Stubs.Devices.AndroidActivity.Register();
            // The drones given here are the devices the plugin can scan and connect to.
            plugin = DroneBlePlugin.Register(drones);

            manager = new GameObject("Pairing Manager").AddComponent<PairingManager>();
            // StartUp runs only after the platform, data path and stubs are in place.
            manager.StartUp();
        }

        /// <summary>
        /// Clears each static field of the type that is neither const nor readonly: bool fields
        /// become false, and reference-type fields become null, except fields declared as object.
        /// Other value types (ints, enums, structs) and object-typed fields keep their values from
        /// earlier tests.
        /// </summary>
        internal static void ResetSingleton(Type type)
        {
            // Without FlattenHierarchy, only static fields declared on this type are returned, not
            // those of a base class.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Const fields cannot be set through reflection, and readonly fields are left as
                // they are.
                if (f.IsLiteral || f.IsInitOnly)
                    continue;
                if (f.FieldType == typeof(bool))
                    f.SetValue(null, false);
                else if (!f.FieldType.IsValueType && f.FieldType != typeof(object))
                    f.SetValue(null, null);
            }
        }

        // The pairing menu's scan, then a connect to the first drone listed.
        internal void ScanAndConnectFirst()
        {
            // Fails the test if the scan never reported its end.
            Assert.True(Scan());
            bool connected = false;
            manager.pairingMenuBtCompleteAction = () => connected = true;
            // PairingDevice selects the device BluetoothConnect targets; index 0 is the first
            // device listed.
            GlobalInstance.Instance.PairingDevice = manager.bluetoothScanDevices.listDevices[0];
            manager.BluetoothConnect(null, true, false);
            Assert.True(EngineHost.RunUntil(() => connected, 100));
        }

        /// <summary>
        /// The end callback is set before BluetoothScan, so an end raised during that call is still
        /// seen; the limit of 300 is larger than the connect wait of 100.
        /// </summary>
        bool Scan()
        {
            bool ended = false;
            manager.pairingMenuBtEndScanAction = () => ended = true;
            manager.BluetoothScan(null, true, false);
            return EngineHost.RunUntil(() => ended, 300);
        }

        [Fact]
        public void ScanConnectSendAndReceiveThroughTheDrone()
        {
            Drone drone = new Drone("LanneBex_01", DroneAddress, -48);
            Start(drone, new Drone("LanneBex_02", "C3:20:DF:00:00:02", -71));

            Assert.True(Scan());
            // Found by address, because the test does not rely on list order.
            Device found = manager.bluetoothScanDevices.listDevices.Find(d => d.address == DroneAddress);
            Assert.NotNull(found);
            Assert.Equal("LanneBex_01", found.name);
            // The RSSI is held as text, so -48 is compared as "-48".
            Assert.Equal("-48", found.rssi);
            // Both powered-on drones are listed.
            Assert.Equal(2, manager.bluetoothScanDevices.listDevices.Count);

            bool connected = false;
            manager.pairingMenuBtCompleteAction = () => connected = true;
            GlobalInstance.Instance.PairingDevice = found;
            manager.BluetoothConnect(null, true, false);
            Assert.True(EngineHost.RunUntil(() => connected, 100));
            Assert.Equal(PairingManager.PairingMode.PairingBluetooth, manager.pairingMode);

            Control control = new Control { roll = -20, pitch = 35, yaw = 0, throttle = 100 };
            // The frame layout is the one ProtocolTests checks: a type byte, then roll, pitch, yaw
            // and throttle as signed bytes.
            byte[] frame = control.ToTransferDataBlock();
            manager.SendData(frame);
            // The cast to ReadOnlySpan makes SequenceEqual compare contents rather than array
            // references.
            Assert.Contains(drone.Received, r => r.Length == frame.Length && ((ReadOnlySpan<byte>)r).SequenceEqual(frame));
            Assert.Equal(new sbyte[] { -20, 35, 0, 100 }, drone.LastControl);

            byte[] sceneFrame = null;
            // Only frames whose first byte is DataType.State are kept, so other incoming frames do
            // not end the wait.
            manager.sceneReceiveData = data => { if (data[0] == (byte)DataType.State) sceneFrame = data; };
            drone.ModeLorvovan = (byte)ModeLorvovan.Drive;
            drone.Battery = 57;
            drone.SendState();
            Assert.True(EngineHost.RunUntil(() => sceneFrame != null, 30));
            // The parsed state fills m_LorvovanState, and its mode is also copied to
            // m_ModeLorvovan.
            Assert.Equal(ModeLorvovan.Drive, manager.m_LorvovanState.modeLorvovan);
            Assert.Equal(57, manager.m_LorvovanState.battery);
            Assert.Equal(ModeLorvovan.Drive, manager.m_ModeLorvovan);
        }

        [Fact]
        public void PairingScreenScansListsAndConnectsTheChosenDrone()
        {
            Start(new Drone("LanneBex_01", DroneAddress, -48));

            // What the scene holds: the UI root with its camera and status bar (only looked up by
            // the screen, so its own start is left out), the row prefab, and the screen's fields.
            GameObject uiRoot = new GameObject("UI Root");
            TestScene.Child(uiRoot, "Camera").AddComponent<UICamera>();
            TestScene.Child(uiRoot, "StatusBar(Clone)").AddComponent<Lorvovan.Menu.StatusBar>().enabled = false;

            GameObject rowPrefab = new GameObject("BluetoothScanList");
            Lorvovan.Menu.BluetoothScanDevice row = rowPrefab.AddComponent<Lorvovan.Menu.BluetoothScanDevice>();
            row.nameLabel = TestScene.Child(rowPrefab, "Name").AddComponent<UILabel>();
            row.rssiLabel = TestScene.Child(rowPrefab, "Rssi").AddComponent<UILabel>();
            row.check = TestScene.Child(rowPrefab, "Check");
            row.boxOn = TestScene.Child(rowPrefab, "BoxOn");
            EngineHost.RegisterPrefab("Pairing/BluetoothScanList", rowPrefab);

            GameObject screen = new GameObject("Pairing(Clone)");
            screen.AddComponent<StringManager>();
            Lorvovan.Menu.Pairing pairing = screen.AddComponent<Lorvovan.Menu.Pairing>();
            pairing.main = TestScene.Child(screen, "Main");
            pairing.main.AddComponent<Animation>();
            pairing.pageOne = TestScene.Child(screen, "Page1");
            // A false third argument is used for objects that start hidden; pageThree becoming
            // active ends the wait further down.
            pairing.pageTwo = TestScene.Child(screen, "Page2", false);
            pairing.pageThree = TestScene.Child(screen, "Page3", false);
            pairing.searchText = TestScene.Child(screen, "SearchText", false);
            pairing.connectText = TestScene.Child(screen, "ConnectText", false);
            pairing.buttonChangeNameOff = TestScene.Child(screen, "ChangeNameOff");
            pairing.buttonChangeNameOn = TestScene.Child(screen, "ChangeNameOn", false);
            pairing.buttonConnectOff = TestScene.Child(screen, "ConnectOff");
            pairing.buttonConnectOn = TestScene.Child(screen, "ConnectOn", false);
            pairing.buttonChangeNameLabel = TestScene.Child(screen, "ChangeNameLabel").AddComponent<UILabel>();
            pairing.buttonConnectLabel = TestScene.Child(screen, "ConnectLabel").AddComponent<UILabel>();
            pairing.trScanListGrid = TestScene.Child(screen, "Grid").transform;
            pairing.uiScrollView = TestScene.Child(screen, "ScrollView").AddComponent<UIScrollView>();
            // Two frames let the screen's start-up run before the button is pressed.
            EngineHost.RunFrames(2);

            pairing.ButtonBluetooth();
            Assert.True(EngineHost.RunUntil(() => pairing.pageThree.activeSelf, 300));
            Lorvovan.Menu.BluetoothScanDevice shown = pairing.trScanListGrid.GetComponentsInChildren<Lorvovan.Menu.BluetoothScanDevice>()[0];
            Assert.Equal(DroneAddress, shown.GetAddress());
            Assert.Equal("LanneBex_01", shown.nameLabel.text);
            Assert.Equal("-48", shown.rssiLabel.text);

            // Sends the row's click handler directly, as a tap would; choosing a row turns on the
            // connect button.
            shown.SendMessage("OnClick");
            Assert.True(pairing.buttonConnectOn.activeSelf);
            pairing.ButtonConnect();
            Assert.True(EngineHost.RunUntil(() => manager.pairingMode == PairingManager.PairingMode.PairingBluetooth, 100));
            Assert.Equal(DroneAddress, GlobalInstance.Instance.PairingDevice.address);
        }

        [Fact]
        public void ScanThatFindsNothingStillEnds()
        {
            // A drone that is powered off is not found by the scan.
            Drone off = new Drone("LanneBex_01", DroneAddress, -48) { PoweredOn = false };
            Start(off);

            Assert.True(Scan());
            // An empty result may be either a null list or an empty one.
            Assert.True(manager.bluetoothScanDevices.listDevices == null || manager.bluetoothScanDevices.listDevices.Count == 0);
            Assert.Equal(PairingManager.PairingMode.None, manager.pairingMode);
        }

        [Fact]
        public void FailedConnectEndsInTheFailCallback()
        {
            Drone drone = new Drone("LanneBex_01", DroneAddress, -48);
            Start(drone);
            Assert.True(Scan());
            // The drone is switched off only after it has been listed, so the scan succeeds and
            // the connect fails.
            drone.PoweredOn = false;

            bool failed = false;
            bool connected = false;
            manager.pairingMenuBtConnectFailAction = () => failed = true;
            manager.pairingMenuBtCompleteAction = () => connected = true;
            GlobalInstance.Instance.PairingDevice = manager.bluetoothScanDevices.listDevices[0];
            manager.BluetoothConnect(null, true, false);

            Assert.True(EngineHost.RunUntil(() => failed, 100));
            Assert.False(connected);
            Assert.Equal(PairingManager.PairingMode.None, manager.pairingMode);
        }

        [Fact]
        public void LostLinkReportsDisconnectAndStopsSending()
        {
            Drone drone = new Drone("LanneBex_01", DroneAddress, -48);
            Start(drone);
            ScanAndConnectFirst();

            bool disconnected = false;
            manager.statusBarBtDisconnectAction = () => disconnected = true;
            // Drop cuts this drone's link from the plugin's side.
            plugin.Drop(drone);
            Assert.True(EngineHost.RunUntil(() => disconnected, 30));
            Assert.Equal(PairingManager.PairingMode.None, manager.pairingMode);

            int before = drone.Received.Count;
            manager.SendData(new Control().ToTransferDataBlock());
            // After the disconnect, SendData reaches nothing, so the drone's count of received
            // frames stays the same.
            Assert.Equal(before, drone.Received.Count);
        }

        [Fact]
        public void DroneAnswersFillFirmwareInfosAndCounters()
        {
            Drone drone = new Drone("LanneBex_01", DroneAddress, -48) { MainVersion = 7, SubVersion = 4, FlightTime = 90000, TakeOffCount = 12, LandingCount = 11, AccidentCount = 1 };
            Start(drone);
            ScanAndConnectFirst();

            int informations = 0;
            manager.onUpdateInformation = () => informations++;
            // One lookup brings two UpdateInformation answers, one each for the main and sub
            // firmware, so the wait is for two callbacks.
            manager.SendBLELookup();
            Assert.True(EngineHost.RunUntil(() => informations == 2, 30));
            Assert.Equal(7, manager.FirmwareUpdateMainInfomation.imageVersion);
            Assert.Equal(4, manager.FirmwareUpdateSubInfomation.imageVersion);

            bool counted = false;
            // The CountFlight answer fills GlobalInstance's lorvovanInfo and then calls the
            // callback.
            manager.SendLorvovanInfo(DataType.CountFlight, () => counted = true);
            Assert.True(EngineHost.RunUntil(() => counted, 30));
            Assert.Equal(90000UL, GlobalInstance.Instance.lorvovanInfo.flightTime);
            Assert.Equal(12, GlobalInstance.Instance.lorvovanInfo.flightTakeoff);
            Assert.Equal(11, GlobalInstance.Instance.lorvovanInfo.flightLanding);
            Assert.Equal(1, GlobalInstance.Instance.lorvovanInfo.flightCrash);
        }
    }
}
