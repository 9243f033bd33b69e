using System;
using System.IO;
using System.Reflection;
using System.Text;
using Core.Lorvovan.Protocol;
using LanneBex.Manager;
using Network;
using Stubs.Devices;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The FPV camera module over Wi-Fi: PairingManager -> LorvovanFPVClient -> the camera stand-in on
    /// 127.0.0.1:23000/23001 (the code's 192.168.100.1) with a simulated drone behind it, and the
    /// camera's firmware update from the web server stand-in.
    /// </summary>
    [Collection("Engine")]
    public class FpvTests : IDisposable
    {
        const string CameraHost = "192.168.100.1";
        const string WebHost = "203.0.113.10";

        readonly Drone drone = new Drone("LanneBex_FPV", "C3:20:DF:00:00:09", -40);
        FpvCamera camera;
        WebServer web;

        public void Dispose()
        {
            if (camera != null)
                camera.Dispose();
            if (web != null)
                web.Dispose();
            EngineHost.HostMap.Remove(CameraHost);
            EngineHost.HostMap.Remove(WebHost);
            EngineHost.Reset();
        }

        // The app with its Pairing Manager (no drone in BLE range) and the camera's address mapped here.
        internal static PairingManager StartApp()
        {
            new PairingTests().Start();
            EngineHost.HostMap[CameraHost] = "127.0.0.1";
            return PairingManager.instance;
        }

        // The pairing menu's Wi-Fi connect; true once the menu is told it is paired.
        internal static bool WifiConnect(PairingManager manager)
        {
            bool connected = false;
            manager.pairingMenuWifiCompleteAction = () => connected = true;
            manager.WifiConnect(null, true, false);
            return TestScene.RunUntil(() => connected);
        }

        // Paired over Wi-Fi with the settings link up too.
        PairingManager StartPaired()
        {
            PairingManager manager = StartApp();
            camera = new FpvCamera(drone);
            Assert.True(WifiConnect(manager));
            // The client's settings link is up (the camera accepting it is not enough: the client
            // learns of it a frame later).
            FieldInfo field = typeof(PairingManager).GetField("m_FPVClient", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(TestScene.RunUntil(() => ((LorvovanFPVClient)field.GetValue(manager)).IsConnectedAPSetting));
            return manager;
        }

        [Fact]
        public void WifiPairingRelaysFramesThroughTheCameraToTheDroneAndBack()
        {
            PairingManager manager = StartApp();
            camera = new FpvCamera(drone);
            drone.ModeLorvovan = (byte)ModeLorvovan.Drive;
            drone.Battery = 57;

            Assert.True(WifiConnect(manager));
            Assert.Equal(PairingManager.PairingMode.PairingWifi, manager.pairingMode);

            byte[] frame = new Control { roll = -20, pitch = 35, yaw = 0, throttle = 100 }.ToTransferDataBlock();
            manager.SendData(frame);
            Assert.True(TestScene.RunUntil(() => drone.LastControl != null));
            Assert.Contains(drone.Received, r => ((ReadOnlySpan<byte>)r).SequenceEqual(frame));
            Assert.Equal(new sbyte[] { -20, 35, 0, 100 }, drone.LastControl);

            byte[] sceneFrame = null;
            manager.sceneReceiveData = data => { if (data[0] == (byte)DataType.State) sceneFrame = data; };
            drone.SendState();
            Assert.True(TestScene.RunUntil(() => sceneFrame != null));
            Assert.Equal(57, manager.m_LorvovanState.battery);
            Assert.Equal(ModeLorvovan.Drive, manager.m_ModeLorvovan);
        }

        // Over Wi-Fi the drone's two lookup answers come back together; both are taken.
        [Fact]
        public void WifiLookupFillsBothTheMainAndTheSubVersion()
        {
            PairingManager manager = StartPaired();
            manager.ResetMainInfomation();
            manager.ResetSubInfomation();

            manager.SendBLELookup();
            Assert.True(TestScene.RunUntil(() => manager.FirmwareUpdateMainInfomation != null && manager.FirmwareUpdateSubInfomation != null));
            Assert.Equal(3, manager.FirmwareUpdateMainInfomation.imageVersion);
            Assert.Equal(2, manager.FirmwareUpdateSubInfomation.imageVersion);
        }

        // The firmware screen as its scene holds it, checked: the server's version is offered.
        FPVFirmwareUpdateManager OpenFirmwareScreen()
        {
            FPVFirmwareUpdateManager update = new GameObject("FPV Firmware Update").AddComponent<FPVFirmwareUpdateManager>();
            update.downloader = new GameObject("Downloader").AddComponent<FPVFirmwareDownloader>();
            update.btnUpdate = new GameObject("Button Update").AddComponent<UIButton>();
            update.btnCheck = new GameObject("Button Check").AddComponent<UIButton>();
            update.btnDone = new GameObject("Button Done").AddComponent<UIButton>();
            update.btnUpdate.gameObject.SetActive(false);
            EngineHost.Frame();

            update.FPVVersionCheck();
            update.VersionCheck();
            Assert.True(TestScene.RunUntil(() => update.btnUpdate.gameObject.activeSelf));
            Assert.False(update.btnCheck.gameObject.activeSelf);
            update.StartDownload();
            Assert.False(update.btnUpdate.gameObject.activeSelf);
            return update;
        }

        // A download that fails offers no update; then two updates in one session (a popup each),
        // each downloaded, saved and uploaded whole to the camera.
        [Fact]
        public void FirmwareUpdatesUploadEachImageToTheCameraAndAFailedDownloadOffersNone()
        {
            StartPaired();
            web = new WebServer();
            EngineHost.HostMap[WebHost] = "127.0.0.1:" + web.Port;
            web.AddFile("/Lorvovan/firmwareFPV.php", Encoding.UTF8.GetBytes(
                "{\"version\":3,\"url\":\"http://" + WebHost + "/Lorvovan/fpv\",\"filename\":\"fpv_3.bin\"}"));

            FPVFirmwareUpdateManager update = OpenFirmwareScreen();
            Assert.True(TestScene.RunUntil(() => update.downloader.ErrorCode != 0));
            EngineHost.Frame();
            Assert.False(update.btnUpdate.gameObject.activeSelf);
            Assert.False(update.ValidUpdate());

            // Two whole 1024-byte chunks and a short last one; then one and a short one.
            foreach (int size in new[] { 2500, 1500 })
            {
                byte[] image = new byte[size];
                new System.Random(size).NextBytes(image);
                web.AddFile("/Lorvovan/fpv/fpv_3.bin", image);

                update = OpenFirmwareScreen();
                Assert.True(TestScene.RunUntil(() => update.ValidUpdate()));
                Assert.True(update.btnUpdate.gameObject.activeSelf);
                Assert.Equal(image, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "fpv", "fpv_3.bin")));

                update.StartDownload();
                Assert.True(TestScene.RunUntil(() => image.AsSpan().SequenceEqual(camera.Firmware)));
                Assert.True(update.btnDone.gameObject.activeSelf);
            }
        }

        [Fact]
        public void WifiConnectFailsWithoutTheCameraThenRetriesAndLosesTheLinkWhenItGoes()
        {
            PairingManager manager = StartApp();
            bool failed = false;
            manager.pairingMenuWifiConnectFailAction = () => failed = true;
            manager.WifiConnect(null, true, false);
            Assert.True(TestScene.RunUntil(() => failed));
            Assert.Equal(PairingManager.PairingMode.None, manager.pairingMode);

            camera = new FpvCamera(drone);
            Assert.True(WifiConnect(manager));

            bool lost = false;
            manager.statusBarWifiDisconnectAction = () => lost = true;
            camera.Dispose();
            camera = null;
            Assert.True(TestScene.RunUntil(() => lost));
            Assert.Equal(PairingManager.PairingMode.None, manager.pairingMode);
        }
    }
}
