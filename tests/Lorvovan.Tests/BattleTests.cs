using System;
using System.Collections.Generic;
using LanneBex.BattleMenu;
using LanneBex.Common;
using LanneBex.Global;
using LanneBex.Item;
using LanneBex.Manager;
using Stubs.Devices;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// An online battle on the game server stand-in: room and lobby (BattleSubMenu, BattleMenu)
    /// with a second player (RemotePlayer), then the war (BattleMain) with the simulated drone.
    /// </summary>
    [Collection("Engine")]
    public class BattleTests : IDisposable
    {
        const ushort PcsRoomIn = 18;
        const ushort PcsWarReady = 22;
        const ushort PcsLoadingEnd = 25;
        const ushort PcsWarAttack = 26;
        const ushort PscRoomIn = 24;
        const ushort PscWarStart = 32;
        const ushort PscWarAttack = 35;

        readonly LoginTests login = new LoginTests();
        readonly List<IDisposable> others = new List<IDisposable>();
        readonly Drone drone = new Drone("LanneBex_01", "C3:20:DF:00:00:01", -48);
        GameServer.Account ace;
        string bundles;

        public BattleTests()
        {
            ace = login.server.AddAccount("ace@example.com", "pass1234", "Ace");
            ace.AddItem((uint)Item_Number.ItemNum_Cure);
            ace.FlightSlots[0] = (ushort)Item_Number.ItemNum_Cure;
            login.server.AddAccount("bot@example.com", "pass1234", "Bot");
        }

        public void Dispose()
        {
            foreach (IDisposable d in others)
                d.Dispose();
            login.Dispose();
        }

        // Logged in (ShopTests.LogInToMainMenu) and paired with the simulated drone, which reports
        // flight mode.
        void LogInAndPair()
        {
            bundles = ShopTests.LogInToMainMenu(login, "ace@example.com", "pass1234");
            PairingTests.ResetSingleton(typeof(BLE.Bridge.BluetoothBridge));
            PairingTests.ResetSingleton(typeof(BLE.Bridge.ADBleBridge));
            PairingTests pairing = new PairingTests();
            pairing.plugin = DroneBlePlugin.Register(drone);
            pairing.manager = PairingManager.instance;
            pairing.manager.StartUp();
            pairing.ScanAndConnectFirst();
            drone.SendState();
            Assert.True(EngineHost.RunUntil(() => PairingManager.instance.m_LorvovanState != null, 50));
        }

        // A scene's common part: load manager, UI root with camera and fade screen.
        static FadeScreen Scene(int level, string name)
        {
            EngineHost.SetLoadedLevel(level, name);
            FadeScreen fade = TestScene.Scene(name, null, 1, out GameObject uiRoot);
            uiRoot.transform.FindChild("Camera").gameObject.AddComponent<Camera>();
            return fade;
        }

        // The fade ends (its clip's end event) once the scene's scripts are set up.
        static void EndFade(FadeScreen fade)
        {
            Assert.True(EngineHost.RunUntil(() => fade.GetComponent<Animation>().IsPlaying("FadeScreen"), 300));
            fade.EndFade();
        }

        // The bundles the battle screens load: BattleSubMenu (with the animations its buttons
        // play), the quick menu and the status bar.
        GameObject MenuBundles()
        {
            BattleSubMenu subMenu = TestScene.Prefab<BattleSubMenu>("BattleSubMenu");
            subMenu.gameObject.AddComponent<StringManager>();
            foreach (GameObject view in new[] { subMenu.m_Mode, subMenu.m_CreateRoom, subMenu.m_Password, subMenu.m_Channel })
                view.AddComponent<Animation>();
            TestScene.Bundle(bundles, subMenu.gameObject);
            TestScene.MenuBundles(bundles);
            return subMenu.gameObject;
        }

        static Participant[] Members(GameObject parent, string team)
        {
            Participant[] members = new Participant[4];
            for (int i = 0; i < 4; i++)
            {
                members[i] = TestScene.Child(parent, team + " " + (i + 1)).AddComponent<Participant>();
                TestScene.Fill(members[i]);
            }
            return members;
        }

        static UISprite[] Sprites(GameObject parent, string name)
        {
            UISprite[] sprites = new UISprite[4];
            for (int i = 0; i < 4; i++)
                sprites[i] = TestScene.Child(parent, name + " " + (i + 1)).AddComponent<UISprite>();
            return sprites;
        }

        // MainMenu's battle button opens BattleSubMenu; offline, or online with one channel, goes on
        // to the BattleMenu scene, with the objects that scene holds (GlobalBattle and the lobby screen).
        BattleMenu OpenBattleMenu(bool online = true)
        {
            GameObject subMenuPrefab = MenuBundles();
            Scene((int)SceneLevel.SCENE_MAINMENU, "MainMenu");
            BattleSubMenu mode = UnityEngine.Object.Instantiate(subMenuPrefab).GetComponent<BattleSubMenu>();
            mode.EnableBattleMode();
            EngineHost.RunFrames(2);
            if (online)
                mode.ButtonOnline();
            else
                mode.ButtonOffline();
            Assert.True(mode.m_Mode.GetComponent<Animation>().IsPlaying("BattleMode_close"));
            mode.EndBattleModeCloseAni();
            Assert.Equal("BattleMenu", EngineHost.RequestedLevel);
            Assert.Equal(online, GlobalInstance.Instance.IsBattleOnline);

            FadeScreen fade = Scene((int)SceneLevel.SCENE_BATTLEMENU, "BattleMenu");
            StateTests.ClearSingleton(typeof(GlobalBattle));
            new GameObject("Global Battle").AddComponent<GlobalBattle>();
            GameObject screen = new GameObject("BattleMenu");
            screen.AddComponent<StringManager>();
            BattleMenu menu = screen.AddComponent<BattleMenu>();
            menu.m_RedMember = Members(screen, "Red");
            menu.m_BlueMember = Members(screen, "Blue");
            menu.m_QuickSlot = TestScene.Child(screen, "Quick Slot").AddComponent<RoomQuickSlot>();
            menu.m_QuickSlot.m_Slot = Sprites(screen, "Slot Icon");
            menu.m_ItemIcon = Sprites(screen, "Item Icon");
            menu.m_StatusSlot = Sprites(screen, "Status Slot");
            menu.maxLoadAssetCount = 1;
            TestScene.Fill(menu);
            menu.m_ButtonBattleStart.AddComponent<UISprite>();
            EndFade(fade);
            return menu;
        }

        // The leader makes a room; a second player joins it by key (blue team) and gets ready; the
        // leader's Start sends WAR_START and, with the server's OK, the battle scene is asked for
        // with both teams and the server's values.
        RemotePlayer MakeRoomAndStart()
        {
            LogInAndPair();
            BattleMenu menu = OpenBattleMenu();
            BattleSubMenu subMenu = null;
            Assert.True(TestScene.RunUntil(() => (subMenu = GameObject.Find("UI Root").GetComponentInChildren<BattleSubMenu>()) != null && subMenu.m_CreateRoom.activeSelf, sleepMs: 2));
            EngineHost.RunFrames(2);
            subMenu.ButtonCreateRoom();
            Assert.True(TestScene.RunUntil(() => subMenu.m_CreateRoom.GetComponent<Animation>().IsPlaying("CreateRoom_close"), sleepMs: 2));
            subMenu.EndRoomCloseAni();
            uint roomKey = GlobalBattle.instance.m_Room.roomKey;
            Assert.NotEqual(0u, roomKey);
            Assert.Equal(roomKey.ToString(), menu.m_PasswordLabel.text);
            Assert.Equal("Ace", menu.m_RedMember[0].m_NameLabel.text);

            RemotePlayer bot = new RemotePlayer(login.server, "bot@example.com", "pass1234");
            others.Add(bot);
            bot.Send(PcsRoomIn, BitConverter.GetBytes(roomKey));
            Assert.Equal(1, bot.Take(PscRoomIn)[0]);
            Assert.True(TestScene.RunUntil(() => GlobalBattle.instance.roomInfoBlue.Count == 1, sleepMs: 2));
            Assert.True(TestScene.RunUntil(() => menu.m_BlueMember[0].gameObject.activeSelf, sleepMs: 2));
            Assert.Equal("Bot", menu.m_BlueMember[0].m_NameLabel.text);

            bot.Send(PcsWarReady, 1);
            Assert.True(TestScene.RunUntil(() => GlobalBattle.instance.roomInfoBlue[0].ready == 1, sleepMs: 2));
            EngineHost.RunFrames(2);
            menu.ButtonStart();
            Assert.True(TestScene.RunUntil(() => EngineHost.RequestedLevel == "Battle", sleepMs: 2));
            byte[] start = bot.Take(PscWarStart);
            Assert.Equal(1, start[0]);
            Assert.Equal(start[1], GlobalBattle.instance.GroupKey);
            Assert.Single(GlobalBattle.instance.m_RedTeam);
            Assert.Single(GlobalBattle.instance.m_BlueTeam);
            Assert.Equal(200u, GlobalBattle.instance.m_RedTeam[0].attack);
            return bot;
        }

        static T[] Parts<T>(GameObject parent, string name, int count) where T : Component
        {
            T[] parts = new T[count];
            for (int i = 0; i < count; i++)
            {
                parts[i] = TestScene.Child(parent, name + " " + (i + 1)).AddComponent<T>();
                if (parts[i] is MonoBehaviour script)
                    TestScene.Fill(script);
            }
            return parts;
        }

        // The Battle scene (level 8): its UI root with the two effect sound sources, and the
        // battle screen with member widgets, item slots, the flight and drive controls and the
        // item effect manager.
        LanneBex.Battle.BattleMain OpenBattle()
        {
            FadeScreen fade = Scene((int)SceneLevel.SCENE_BATTLE, "Battle");
            GameObject.Find("Load Manager").GetComponent<LoadSceneManager>().m_sBG = new[] { "Battle BG" };
            GameObject uiRoot = GameObject.Find("UI Root");
            uiRoot.transform.FindChild("Camera").gameObject.AddComponent<AudioListener>();
            TestScene.Child(uiRoot, "Sound_Effect 1").AddComponent<AudioSource>();
            TestScene.Child(uiRoot, "Sound_Effect 2").AddComponent<AudioSource>();
            LanneBex.Battle.ValueEffect number = TestScene.Prefab<LanneBex.Battle.ValueEffect>("ValueEffect");
            number.gameObject.AddComponent<Animation>();
            EngineHost.RegisterPrefab("Battle/ValueEffect", number.gameObject);

            GameObject screen = new GameObject("Battle");
            screen.AddComponent<Animation>();
            FlightTests.Alarm(screen, "DroneFighter Alarm");
            LanneBex.Battle.BattleMain battle = screen.AddComponent<LanneBex.Battle.BattleMain>();
            battle.m_BlueTeam = Parts<LanneBex.Battle.Member>(screen, "Blue", 4);
            battle.m_RedTeam = Parts<LanneBex.Battle.Member>(screen, "Red", 4);
            battle.m_ItemCooltime = Parts<LanneBex.Common.Cooltime>(screen, "Cooltime", 4);
            battle.m_TimeSecSprite = Parts<UISprite>(screen, "Time Sec", 2);
            battle.itemSlotBG = Parts<UISprite>(screen, "Slot BG", 4);
            battle.m_ItemSlotIcon = Parts<UISprite>(screen, "Slot Icon", 4);
            battle.itemSlotOff = Array.ConvertAll(Parts<Transform>(screen, "Slot Off", 4), t => t.gameObject);
            battle.clipSfx = new AudioClip[15];
            battle.TPBarSprite = TestScene.Child(TestScene.Child(screen, "TP Bar"), "TPBarSprite").AddComponent<UISprite>();
            battle.maxLoadAssetCount = 1;
            TestScene.Fill(battle);
            battle.flightControl.leftLeverGauge = Parts<UISprite>(battle.flightControl.gameObject, "Left Gauge", 4);
            battle.flightControl.rightLeverGauge = Parts<UISprite>(battle.flightControl.gameObject, "Right Gauge", 4);
            TestScene.Fill(battle.flightControl);
            battle.driveControl.leftLeverGauge = Parts<UISprite>(battle.driveControl.gameObject, "Left Gauge", 4);
            TestScene.Fill(battle.driveControl);
            TestScene.Fill(battle.itemEffect);
            foreach (LanneBex.Control.Joystick lever in screen.GetComponentsInChildren<LanneBex.Control.Joystick>())
            {
                TestScene.Fill(lever);
                TestScene.Child(lever.gameObject, "BG").AddComponent<UISprite>();
                lever.m_Tag = lever.name.StartsWith("m_Left") || lever.name.StartsWith("left") ? "LeftLever" : "RightLever";
            }
            foreach (GameObject text in new[] { battle.m_TextWait, battle.m_TextReady, battle.m_TextStart, battle.m_TextVictory, battle.m_TextDefeat, battle.m_TextDraw, battle.textGameOver, battle.m_DamageEffect })
                text.SetActive(false);
            EndFade(fade);
            return battle;
        }

        // The war: both loaded (LOADING_END), the ready count, take-off; the drone's IR receiver
        // reports a hit from the blue player, the app works out the damage and reports it
        // (WAR_ATTACK), the server's HP comes back to every member; a Cure heals it up to full HP;
        // then the blue player reports the red player's hit that takes its last HP: the server ends
        // the war, red wins.
        [Fact]
        public void ABattleIsPlayedFromTheRoomToTheWarsEnd()
        {
            RemotePlayer bot = MakeRoomAndStart();
            LanneBex.Battle.BattleMain battle = OpenBattle();
            Assert.True(battle.m_TextWait.activeSelf);
            bot.Send(PcsLoadingEnd);
            Assert.True(TestScene.RunUntil(() => battle.m_TextReady.activeSelf, sleepMs: 2));
            Assert.Equal(login.server.ReadyTime, GlobalBattle.instance.battleReadyTime);
            Assert.Equal("Bot", battle.m_BlueTeam[0].UserName);
            EngineHost.Advance(login.server.ReadyTime + 1f);
            Assert.True(battle.m_TextStart.activeSelf);

            battle.flightControl.ButtonTakeoff();
            drone.SendState();
            EngineHost.Frame();
            Assert.Equal(Core.Lorvovan.Protocol.ModeFlight.Flight, PairingManager.instance.m_LorvovanState.modeFlight);

            // IR data: [blue team << 4 | place 0][group key][drone type][item].
            byte groupKey = GlobalBattle.instance.GroupKey;
            drone.SendIrMessage(0, BitConverter.ToUInt32(new byte[] { 2 << 4, groupKey, 1, 0 }, 0));
            Assert.True(TestScene.RunUntil(() => GlobalBattle.instance.m_RedTeam[0].hp < 500, sleepMs: 2));
            byte[] hit = bot.Take(PscWarAttack);
            uint hp = BitConverter.ToUInt32(hit, 8);
            Assert.Equal(bot.UserIndex, BitConverter.ToUInt32(hit, 0));
            Assert.Equal(ace.UserIndex, BitConverter.ToUInt32(hit, 4));
            Assert.InRange(hp, 400u, 499u);
            Assert.Equal(hp, GlobalBattle.instance.m_RedTeam[0].hp);
            Assert.Equal(hp, battle.m_RedTeam[0].CurrentHP);

            // Cure (+100) from the first slot once the hit's cover is off: the HP kept and the HP
            // reported to the server are both the full 500.
            Assert.True(EngineHost.RunUntil(() => { battle.ButtonSlotOne(); return GlobalBattle.instance.m_RedTeam[0].hp != hp; }, 600));
            Assert.Equal(500u, GlobalBattle.instance.m_RedTeam[0].hp);
            Assert.Equal(500u, Network.NetworkManager.instance.m_unParameter[1]);

            List<byte> report = new List<byte>(BitConverter.GetBytes(500u));
            report.AddRange(BitConverter.GetBytes((ushort)0));
            report.AddRange(BitConverter.GetBytes(ace.UserIndex));
            bot.Send(PcsWarAttack, report.ToArray());
            Assert.True(TestScene.RunUntil(() => GlobalBattle.instance.isBattleEnd, sleepMs: 2));
            Assert.True(battle.m_TextVictory.activeSelf);
            Assert.True(battle.GetComponent<Animation>().IsPlaying("BattleText_Victory"));
            Assert.Equal(1, GlobalBattle.instance.winTeam);
            Assert.Equal(1u, GlobalBattle.instance.m_RedTeam[0].ranking);
            Assert.Equal(1, GlobalBattle.instance.m_RedTeam[0].killCount);
            Assert.Equal(1u, ace.Win);
        }

        // An offline battle with the drone in drive mode: the battle's search finds the DroneFighter
        // pad plugged in, its first report shows the alarm, and once driving its sticks steer the
        // drone (full throttle, full roll, x 0.7).
        [Fact]
        public void ADroneFighterPadSteersTheDroneInADriveBattle()
        {
            drone.ModeLorvovan = (byte)Core.Lorvovan.Protocol.ModeLorvovan.Drive;
            LogInAndPair();
            GlobalInstance.Instance.ApplyDroneSetting(); // the saved speeds, as Intro applies them
            OpenBattleMenu(online: false).ButtonOfflineStart();
            Assert.Equal("Battle", EngineHost.RequestedLevel);
            PairingTests.ResetSingleton(typeof(LanneBex.Etc.NativeMainBridge));
            AndroidActivity activity = AndroidActivity.Register();
            activity.DroneFighterAttached = true;
            LanneBex.Battle.BattleMain battle = OpenBattle();
            EngineHost.Advance(5f);
            Assert.True(activity.IsDroneFighterStarted);

            activity.PushSerial("0", "0", "0", "0", "-128", "-1", "-128", "0", "0", "0");
            EngineHost.Frame();
            Transform alarm = battle.transform.FindChild("DroneFighter Alarm");
            Assert.True(alarm.gameObject.activeSelf);
            Assert.True(alarm.FindChild("Text 1").gameObject.activeSelf);
            battle.driveControl.PressDrive();
            EngineHost.Advance(1.2f);
            Assert.Equal(new sbyte[] { 70, 0, 0, 70 }, drone.LastControl);
        }
    }
}
