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

        // A new app start with the drone in range (a saved pairing: it was paired in an earlier run)
        // in a new data folder, or the given one: the first scene's managers for its 2 s, then the
        // MainMenu scene (load manager, UI root with camera and fade screen, the MainMenu object)
        // with its bundles and tables, run up to the fade's end.
        internal void OpenMainMenu(bool savedPairing, Action<string> moreBundles = null, string dataFolder = null)
        {
            StateTests.StartApp(dataFolder ?? Path.Combine(Path.GetTempPath(), "lorvovan-menu-" + Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(Application.persistentDataPath);
            PairingTests.ResetSingleton(typeof(BluetoothBridge));
            PairingTests.ResetSingleton(typeof(ADBleBridge));
            StateTests.ClearSingleton(typeof(PopupManager));
            PairingManager.instance = null;
            plugin = DroneBlePlugin.Register(drone);
            if (savedPairing)
            {
                SecurityPlayerPrefs.PlayerPrefsPairing pairing = new SecurityPlayerPrefs.PlayerPrefsPairing();
                pairing.macAddress.Value = DroneAddress;
                pairing.nickName.Value = "My drone";
                pairing.connectType.Value = (int)LanneBex.Etc.NativeMainBridge.ConnectType.DEVICE;
                SecurityPlayerPrefs.Instance.m_Pairing.Add(pairing);
                SecurityPlayerPrefs.Instance.SavePairing();
                StateTests.ClearSingleton(typeof(SecurityPlayerPrefs));
            }

            EngineHost.RegisterPrefab("Common/Popup_Normal", ManagerTests.PopupPrefab("Popup_Normal"));
            EngineHost.RegisterPrefab("Common/Popup_Select", ManagerTests.PopupPrefab("Popup_Select"));
            string bundles = Path.Combine(Application.persistentDataPath, "bundles");
            Directory.CreateDirectory(bundles);
            TestScene.DataBundles(bundles);
            TestScene.MenuBundles(bundles);
            Lorvovan.SubMenu.ModeChange modeChange = TestScene.Prefab<Lorvovan.SubMenu.ModeChange>("ModeChange");
            modeChange.gameObject.AddComponent<Animation>();
            modeChange.viewBluetooth.SetActive(false); // Start turns on one of the two views
            modeChange.viewWifi.SetActive(false);
            TestScene.Bundle(bundles, modeChange.gameObject);
            if (moreBundles != null)
                moreBundles(bundles);

            // Init: the persistent managers, and the first-run flag it sets.
            EngineHost.SetLoadedLevel(0, "Init");
            new GameObject("Popup Manager").AddComponent<PopupManager>().textAsset = Resources.Load("Common/PopupMessage") as TextAsset;
            new GameObject("Pairing Manager").AddComponent<PairingManager>();
            GlobalInstance.Instance.IsFirstRun = true;
            GlobalInstance.Instance.BundlePath = bundles;
            new GameObject("ItemManager").AddComponent<ItemManager>();
            Network.NetworkManager.instance = null;
            new GameObject("Network Manager").AddComponent<Network.NetworkManager>();
            EngineHost.Advance(2f); // the Init scene's 2 s

            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_MAINMENU, "MainMenu");
            FadeScreen fade = TestScene.Scene("MainMenu", null, 2, out GameObject uiRoot);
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

        // A menu scene opened from the main menu: load manager, UI root with camera and fade screen,
        // then what the scene adds, run up to the fade's end.
        static GameObject OpenScene(SceneLevel level, string name, int maxInitScript, Action<GameObject> build)
        {
            EngineHost.SetLoadedLevel((int)level, name);
            FadeScreen fade = TestScene.Scene(name, name + " BG", maxInitScript, out GameObject uiRoot);
            build(uiRoot);

            Assert.True(EngineHost.RunUntil(() => fade.GetComponent<Animation>().IsPlaying("FadeScreen"), 300));
            fade.EndFade();
            EngineHost.RequestedLevel = null;
            return uiRoot;
        }

        // The simulator scene with its status bar, three stage icons (the left arrow hidden on the
        // first) and the stage table in the bundle folder.
        internal SimulatorMenu OpenSimulatorMenu()
        {
            menu.ButtonSimulator();
            Assert.Equal("SimulatorMenu", EngineHost.RequestedLevel);

            SimulatorMenu simulator = null;
            OpenScene(SceneLevel.SCENE_SIMULATORMENU, "SimulatorMenu", 1, uiRoot =>
            {
                statusBar = TestScene.Prefab<StatusBar>("StatusBar");
                statusBar.transform.parent = uiRoot.transform;
                GameObject screen = TestScene.Child(uiRoot, "SimulatorMenu");
                simulator = screen.AddComponent<SimulatorMenu>();
                simulator.stage = new StageInfo[3];
                for (int i = 0; i < 3; i++)
                {
                    simulator.stage[i] = TestScene.Prefab<StageInfo>("Stage " + (i + 1));
                    simulator.stage[i].transform.parent = screen.transform;
                    simulator.stage[i].iconStage.gameObject.AddComponent<BoxCollider2D>();
                }
                TestScene.Fill(simulator);
                simulator.buttonLeft.SetActive(false);
                simulator.maxLoadAssetCount = 2;
            });
            return simulator;
        }

        // The stages come from the table (stage 1 open, 2 and 3 locked); the scene's status bar shows
        // the level once logged in; the centred open stage moves to the Tutorial scene.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SimulatorListsTheTableStagesAndTheFirstOpensTheTutorial(bool loggedIn)
        {
            OpenMainMenu(false);
            GlobalInstance.Instance.IsLogin = loggedIn;
            GlobalInstance.Instance.m_Login.UserLv = 7;
            SimulatorMenu simulator = OpenSimulatorMenu();

            Assert.Equal("Stage 1", simulator.stageNameLabel.text);
            Assert.True(simulator.stageCursor.activeSelf);
            Assert.Equal("Stage_02", simulator.stage[1].iconStage.spriteName);
            Assert.True(simulator.stage[1].IsLock());
            Assert.Equal(loggedIn ? "7" : "", statusBar.levelLabel.text);

            simulator.stage[0].ButtonIcon();
            Assert.Equal("Tutorial", EngineHost.RequestedLevel);
            Assert.Equal(SceneLevel.SCENE_SIMULATORMENU, GlobalInstance.Instance.PrevScene);
        }

        // The arrows move the centre and hide at the ends; a locked stage or one off the centre
        // does not open the tutorial; Escape goes back to the main menu.
        [Fact]
        public void OnlyTheCentredOpenStageStartsTheTutorial()
        {
            OpenMainMenu(false);
            SimulatorMenu simulator = OpenSimulatorMenu();

            simulator.ButtonRight();
            Assert.Equal("Stage 2", simulator.stageNameLabel.text);
            Assert.False(simulator.stageCursor.activeSelf);
            Assert.True(simulator.buttonLeft.activeSelf);
            simulator.stage[1].ButtonIcon();
            simulator.stage[0].ButtonIcon();
            Assert.Null(EngineHost.RequestedLevel);

            simulator.ButtonRight();
            Assert.Equal("Stage 3", simulator.stageNameLabel.text);
            Assert.False(simulator.buttonRight.activeSelf);
            simulator.ButtonLeft();
            simulator.ButtonLeft();
            Assert.False(simulator.buttonLeft.activeSelf);
            Assert.True(simulator.stageCursor.activeSelf);

            Input.PressKey(KeyCode.Escape);
            EngineHost.Frame();
            Assert.Equal("MainMenu", EngineHost.RequestedLevel);
        }

        // The special-features scene with its quick menu and status bar bundles.
        SpecialMenu OpenSpecialMenu()
        {
            menu.ButtonSpecial();
            Assert.Equal("SpecialMenu", EngineHost.RequestedLevel);
            SpecialMenu special = null;
            OpenScene(SceneLevel.SCENE_SPECIALMENU, "SpecialMenu", 2, uiRoot => special = new GameObject("SpecialMenu").AddComponent<SpecialMenu>());
            return special;
        }

        // Each feature asks for a paired drone first; once paired it opens its scene.
        [Theory]
        [InlineData("ButtonFollowMe", "FollowMe")]
        [InlineData("ButtonPattern", "Pattern")]
        [InlineData("ButtonVoice", "VoiceControl")]
        public void SpecialFeaturesNeedAPairedDroneThenOpenTheirScene(string button, string scene)
        {
            OpenMainMenu(false);
            SpecialMenu special = OpenSpecialMenu();

            special.SendMessage(button);
            Assert.Equal("Please pair a drone first.", ShownPopup().messageLabel.text);
            Assert.Null(EngineHost.RequestedLevel);

            new PairingTests { plugin = plugin, manager = PairingManager.instance }.ScanAndConnectFirst();
            special.SendMessage(button);
            Assert.Equal(scene, EngineHost.RequestedLevel);
            Assert.Equal(SceneLevel.SCENE_SPECIALMENU, GlobalInstance.Instance.PrevScene);
        }

        // Patterns fly: a drone that reports a drive mode gets the change-mode popup instead.
        [Fact]
        public void PatternIsRefusedWhileTheDroneDrives()
        {
            OpenMainMenu(false);
            SpecialMenu special = OpenSpecialMenu();
            drone.ModeLorvovan = (byte)ModeLorvovan.Drive;
            new PairingTests { plugin = plugin, manager = PairingManager.instance }.ScanAndConnectFirst();
            EngineHost.Advance(1f); // a State report of the drone

            special.ButtonPattern();
            Assert.Equal("Please change the drone to flight mode.", ShownPopup().messageLabel.text);
            Assert.Null(EngineHost.RequestedLevel);
        }

        // The first run records every item of the table (loaded by the first scene's ItemManager) as
        // owned; a second start finds them saved, records nothing again and loads them.
        [Fact]
        public void FirstRunRecordsTheOwnedItemsOnceAndASecondStartLoadsThem()
        {
            OpenMainMenu(false);
            string dir = Application.persistentDataPath, file = Path.Combine(dir, "\\sdata_4.dat");
            DateTime written = File.GetLastWriteTimeUtc(file);
            uint[] items = new uint[ItemManager.Instance.GetCount()];
            for (int i = 0; i < items.Length; i++)
                items[i] = ItemManager.Instance.GetItemNum(i);
            Assert.Equal(21, items.Length);

            OpenMainMenu(false, null, dir);
            Assert.Equal(written, File.GetLastWriteTimeUtc(file));
            SecurityPlayerPrefs.Instance.LoadBuyItem();
            Assert.Equal(items, SecurityPlayerPrefs.Instance.buyFlightItem.ConvertAll(i => i.itemNum.Value).ToArray());
        }
    }
}
