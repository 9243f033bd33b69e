// The host's part of a start, as Unity would do it: stand-in settings, the first scene's objects,
// frames, and the next scene when one is asked for. Scenes that are more than a script are not
// written, so the run stops at the first of those and names it.
using System;
using System.IO;
using Stubs.Devices;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Menu;
using UnityEngine;

static class Program
{
    // Scene build order (LanneBex.Manager.SceneLevel): Init and Intro first.
    static readonly string[] Scenes =
    {
        "Init", "Intro", "Login", "MainMenu", "BattleMenu", "SpecialMenu", "SimulatorMenu",
        "Single", "Battle", "Tutorial", "VoiceControl", "FollowMe", "Pattern",
    };

    const int MaxFramesPerScene = 30 * 60;

    static int Main(string[] args)
    {
        // Settings: the data folder (persistentDataPath) is the first argument, or one under the
        // user's folder so that a second run finds the first run's files.
        string dataFolder = args.Length > 0
            ? Path.GetFullPath(args[0])
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lorvovan", "data");
        Directory.CreateDirectory(dataFolder);

        Application.platform = RuntimePlatform.Android;
        Application.persistentDataPath = dataFolder;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        EngineHost.LevelNames = Scenes;
        // The fixed addresses in the code (game and web server, update check, FPV camera) are this machine.
        foreach (string fixedHost in new[] { "203.0.113.10", "192.168.0.56", "192.168.100.1" })
            EngineHost.HostMap[fixedHost] = "127.0.0.1";
        AndroidActivity.Register();
        // The BLE plugin stand-in with one simulated drone in range.
        Stubs.Devices.DroneBlePlugin.Register(new Stubs.Devices.Drone("LanneBex_01", "C3:20:DF:00:00:01", -48));
        Console.WriteLine("Data folder: " + dataFolder);

        LoadInit();

        string current = "Init";
        while (true)
        {
            EngineHost.RequestedLevel = null;
            if (!EngineHost.RunUntil(() => EngineHost.RequestedLevel != null || EngineHost.QuitRequested, MaxFramesPerScene))
            {
                Console.WriteLine("Stopped in scene \"" + current + "\": it asked for no next scene.");
                return 1;
            }
            // Application.Quit (e.g. a tamper check of a secured value) ends the run, as it ends the app.
            if (EngineHost.QuitRequested)
            {
                Console.WriteLine("Quit in scene \"" + current + "\": the app called Application.Quit.");
                return 1;
            }

            string next = EngineHost.RequestedLevel;
            if (next == "Intro")
            {
                LoadIntro();
                ReportSettings();
                current = next;
                continue;
            }

            Console.WriteLine("Stopped at scene \"" + next + "\": it is not written here (only Init and Intro are scripts alone).");
            return 0;
        }
    }

    static void LoadLevel(string name)
    {
        EngineHost.SetLoadedLevel(Array.IndexOf(Scenes, name), name);
        Console.WriteLine("Scene " + Application.loadedLevel + " \"" + name + "\" loaded");
    }

    // The first scene: Init and the persistent managers that it holds.
    static void LoadInit()
    {
        LoadLevel("Init");

        PopupManager popupManager = new GameObject("Popup Manager").AddComponent<PopupManager>();
        popupManager.textAsset = Resources.Load("Common/PopupMessage") as TextAsset;

        new GameObject("Shop Manager").AddComponent<ShopManager>();

        new GameObject("Pairing Manager").AddComponent<PairingManager>();

        new GameObject("ItemManager").AddComponent<ItemManager>();

        new GameObject("Network Manager").AddComponent<Network.NetworkManager>();

        new GameObject("Init").AddComponent<Init>();
    }

    // Intro is a script on a black quad; its inspector gives the offline version.
    static void LoadIntro()
    {
        LoadLevel("Intro");

        GameObject intro = new GameObject("Intro");
        intro.SetActive(false);
        intro.AddComponent<MeshRenderer>();
        Intro script = intro.AddComponent<Intro>();
        script.offlineVersion = Application.version;
        intro.SetActive(true);
    }

    static void ReportSettings()
    {
        GlobalInstance gi = GlobalInstance.Instance;
        GlobalInstance.DroneSetting s = gi.droneSetting;
        Console.WriteLine("Drone setting: flight control type " + s.flightControlType + ", mode " + s.flightControlMode
            + ", drive control type " + s.driveControlType + ", mode " + s.driveControlMode
            + ", flight mode " + s.flightMode + ", resolution " + s.resolution
            + ", flight speed " + s.flightSpeedThrottle + "/" + s.flightSpeedPitch + "/" + s.flightSpeedRoll + "/" + s.flightSpeedYaw
            + ", flight eye RGB " + s.flightEyeColorRed + "," + s.flightEyeColorGreen + "," + s.flightEyeColorBlue);
        Console.WriteLine("App version " + gi.AppVersion + ", user level " + gi.m_Login.UserLv
            + ", tiger ATK/DEF/TP/HP " + gi.offlineTigerStatus.ATK + "/" + gi.offlineTigerStatus.DEF + "/" + gi.offlineTigerStatus.TP + "/" + gi.offlineTigerStatus.HP);
    }
}
