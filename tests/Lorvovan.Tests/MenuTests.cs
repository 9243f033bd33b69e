using System;
using System.IO;
using BLE.Bridge;
using Core.Lorvovan.Protocol;
using LanneBex.Common;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Security;
using Lorvovan.Menu;
using Stubs.Devices;
using UnityEngine;
using Xunit;
using Light = Core.Lorvovan.Protocol.Light;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The main menu hub at the app's first run, its status bar (which starts BLE and reconnects the
    /// saved drone) and the device-mode picker the status bar opens after pairing.
    /// </summary>
    [Collection("Engine")]
    public class MenuTests
    {
        internal const string DroneAddress = "C3:20:DF:00:00:01";

        internal readonly Drone drone = new Drone("LanneBex_01", DroneAddress, -48);
        internal DroneBlePlugin plugin;
        internal MainMenu menu;
        internal StatusBar statusBar;

        // A new app start with the drone in range (a saved pairing: it was paired in an earlier run):
        // the first scene's managers, then the MainMenu scene (load manager, UI root with camera and
        // fade screen, the MainMenu object) with its bundles, run up to the fade's end.
        internal void OpenMainMenu(bool savedPairing)
        {
            StateTests.StartApp(Path.Combine(Path.GetTempPath(), "lorvovan-menu-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(Application.persistentDataPath);
            PairingTests.ResetSingleton(typeof(BluetoothBridge));
            PairingTests.ResetSingleton(typeof(ADBleBridge));
            StateTests.ClearSingleton(typeof(PopupManager));
            StateTests.ClearSingleton(typeof(ItemManager));
            PairingManager.instance = null;
            plugin = DroneBlePlugin.Register(drone);
            if (savedPairing)
            {
                SecurityPlayerPrefs.PlayerPrefsPairing pairing = new SecurityPlayerPrefs.PlayerPrefsPairing();
                pairing.macAddress.Value = DroneAddress;
                pairing.nickName.Value = "My drone";
                pairing.connectType.Value = 1;
                SecurityPlayerPrefs.Instance.m_Pairing.Add(pairing);
                SecurityPlayerPrefs.Instance.SavePairing();
                StateTests.ClearSingleton(typeof(SecurityPlayerPrefs));
            }

            EngineHost.RegisterPrefab("Common/Popup_Normal", ManagerTests.PopupPrefab("Popup_Normal"));
            EngineHost.RegisterPrefab("Common/Popup_Select", ManagerTests.PopupPrefab("Popup_Select"));
            string bundles = Path.Combine(Application.persistentDataPath, "bundles");
            Directory.CreateDirectory(bundles);
            QuickMenu quickMenu = VoiceTests.Prefab<QuickMenu>("QuickMenu");
            quickMenu.gameObject.AddComponent<Animation>();
            VoiceTests.Bundle(bundles, quickMenu.gameObject);
            StatusBar bar = VoiceTests.Prefab<StatusBar>("StatusBar");
            bar.buttonBack.AddComponent<UISprite>();
            bar.batteryPoint.AddComponent<Animation>();
            VoiceTests.Bundle(bundles, bar.gameObject);
            Lorvovan.SubMenu.ModeChange modeChange = VoiceTests.Prefab<Lorvovan.SubMenu.ModeChange>("ModeChange");
            modeChange.gameObject.AddComponent<Animation>();
            modeChange.viewBluetooth.SetActive(false); // Start turns on one of the two views
            modeChange.viewWifi.SetActive(false);
            VoiceTests.Bundle(bundles, modeChange.gameObject);

            // Init: the persistent managers, and the first-run flag it sets.
            EngineHost.SetLoadedLevel(0, "Init");
            new GameObject("Popup Manager").AddComponent<PopupManager>().textAsset = Resources.Load("Common/PopupMessage") as TextAsset;
            new GameObject("Pairing Manager").AddComponent<PairingManager>();
            GlobalInstance.Instance.IsFirstRun = true;
            GlobalInstance.Instance.BundlePath = bundles;

            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_MAINMENU, "MainMenu");
            LoadSceneManager loadManager = new GameObject("Load Manager").AddComponent<LoadSceneManager>();
            loadManager.m_sScene = new[] { "MainMenu" };
            loadManager.m_MaxInitScript = 2;
            GameObject uiRoot = new GameObject("UI Root");
            VoiceTests.Child(uiRoot, "Camera").AddComponent<UICamera>();
            GameObject fadeObject = VoiceTests.Child(uiRoot, "FadeScreen");
            fadeObject.AddComponent<Animation>();
            FadeScreen fade = fadeObject.AddComponent<FadeScreen>();
            fade.m_LoadingScene = VoiceTests.Child(fadeObject, "Loading");
            menu = new GameObject("MainMenu").AddComponent<MainMenu>();

            Assert.True(EngineHost.RunUntil(() => fade.GetComponent<Animation>().IsPlaying("FadeScreen"), 300));
            fade.EndFade(); // the fade clip's end event
            statusBar = uiRoot.GetComponentInChildren<StatusBar>();
        }

        internal static Popup ShownPopup()
        {
            return GameObject.Find("UI Root").GetComponentInChildren<Popup>();
        }

        internal static Lorvovan.SubMenu.ModeChange ShownModeChange()
        {
            return GameObject.Find("UI Root").GetComponentInChildren<Lorvovan.SubMenu.ModeChange>();
        }

        // Solo play needs a paired drone: unpaired it only asks for pairing; paired it moves to the
        // Single scene through the load manager, which notes MainMenu as the scene left.
        [Fact]
        public void SoloPlayNeedsAPairedDroneThenMovesToSingle()
        {
            OpenMainMenu(false);
            Assert.NotNull(statusBar);
            Assert.True(statusBar.signalOff.activeSelf);

            menu.ButtonSoloPlay();
            Assert.Equal("Please pair a drone first.", ShownPopup().messageLabel.text);
            Assert.Null(EngineHost.RequestedLevel);

            PairingTests pairing = new PairingTests { plugin = plugin, manager = PairingManager.instance };
            pairing.ScanAndConnectFirst();
            menu.ButtonSoloPlay();
            Assert.Equal("Single", EngineHost.RequestedLevel);
            Assert.Equal(SceneLevel.SCENE_MAINMENU, GlobalInstance.Instance.PrevScene);
            Assert.Null(PairingManager.instance.statusBarReceiveData);
        }

        // After pairing, the picker opens on the Bluetooth view; the mode picked goes to the drone
        // (mode-change command, then its colours once it reports), and is saved for the next start.
        [Theory]
        [InlineData("ButtonDrive", ModeLorvovan.Drive)]
        [InlineData("ButtonNoGuard", ModeLorvovan.FlightNoGuard)]
        public void PickedModeGoesToTheDroneAndIsSaved(string button, ModeLorvovan mode)
        {
            OpenMainMenu(true);
            Lorvovan.SubMenu.ModeChange picker = null;
            Assert.True(EngineHost.RunUntil(() => (picker = ShownModeChange()) != null, 300));
            EngineHost.Frame();
            Assert.True(picker.viewBluetooth.activeSelf);
            Assert.False(picker.viewWifi.activeSelf);

            picker.SendMessage(button);
            Assert.True(picker.GetComponent<Animation>().IsPlaying("SelectDevice_close"));
            picker.CloseView(); // the close clip's end event
            // The mode-change command, with the arm colour of the mode: blue to drive, red to fly.
            byte[] command = drone.Received.FindLast(f => f[0] == Drone.TypeLedModeCommand);
            Assert.Equal((byte)(mode == ModeLorvovan.Drive ? Light.Colors.Blue : Light.Colors.Red), command[2]);
            Assert.Equal((byte)mode, drone.ModeLorvovan);
            Assert.True(ShownModeChange() == null);

            int before = drone.Received.Count;
            EngineHost.Advance(1f);
            Assert.Contains(drone.Received.GetRange(before, drone.Received.Count - before), f => f[0] == Drone.TypeLedModeColor2);
            Assert.True((mode == ModeLorvovan.Drive ? statusBar.iconDrive : statusBar.iconNoGuard).activeSelf);

            StateTests.ClearSingleton(typeof(SecurityPlayerPrefs));
            SecurityPlayerPrefs.Instance.LoadDroneSetting();
            Assert.Equal((uint)mode, SecurityPlayerPrefs.Instance.saveDroneSetting.deviceType.Value);
        }
    }
}
