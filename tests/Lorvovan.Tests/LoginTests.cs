/*
 * Runs the login flow end to end against a GameServer hosted inside the test. OpenLoginScene
 * builds the first scene's persistent managers, then the Login scene's objects, and TypeAndLogin
 * fills the inputs and presses login. Each test then waits on the requested level, the popup
 * manager or the channel picker. Each instance owns one server, one account and one temporary data
 * folder; the constructor sets them up before OpenLoginScene and Dispose tears all three down.
 */
using System;
using System.IO;
using LanneBex.Common;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Security;
using Lorvovan.Login;
using Network;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The Login scene: e-mail and password typed, login pressed; Login and NetworkManager go through
    /// the channel server and the game server (the server stand-in) and on to MainMenu.
    /// </summary>
    [Collection("Engine")]
    public class LoginTests : IDisposable
    {
        internal readonly GameServer server = new GameServer();
        /// <summary>
        /// A fresh folder per instance, handed to StartApp, so saved data from one test never
        /// reaches another; the success test reopens it to read what the login saved.
        /// </summary>
        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "lorvovan-login-" + Guid.NewGuid().ToString("N"));
        GameServer.Account account;
        internal Lorvovan.Login.Login login;
        FadeScreen fade;

        public LoginTests()
        {
            Directory.CreateDirectory(dataFolder);
            // The account values are all distinct so each is traced to one assert: Level 3, Exp
            // 120, DP 4500, FlightTime 95 and Win 7 come back as UserLv, UserExp, DP, FlightTime
            // and BattleWin.
            account = server.AddAccount("pilot@example.com", "wings123", "Pilot");
            account.Level = 3;
            account.Exp = 120;
            account.DP = 4500;
            account.FlightTime = 95;
            account.Win = 7;
            account.AddItem(1);
            account.AddItem(12);
            // Slot arrays are zero-based while the saved slots are named by ordinal, so
            // FlightSlots[0] reads back as flightOneItemNum, FlightSlots[2] as flightThreeItemNum
            // and DriveSlots[1] as driveTwoItemNum.
            account.FlightSlots[0] = 1;
            account.FlightSlots[2] = 12;
            account.DriveSlots[1] = 2002;
        }

        public void Dispose()
        {
            // The delete is recursive because the app writes its saved data under the folder.
            server.Dispose();
            EngineHost.Reset();
            Directory.Delete(dataFolder, true);
        }

        // The first scene's persistent managers, then the Login scene (index 2) with what it holds and
        // its inspector values, run until the fade ends and the login view takes input.
        internal void OpenLoginScene()
        {
            StateTests.StartApp(dataFolder);
            // Singletons from an earlier test in the shared Engine collection are cleared so the
            // managers built below can take their place.
            StateTests.ClearSingleton(typeof(PopupManager));
            NetworkManager.instance = null;
            PairingManager.instance = null;
            // Connections to the configured service address are sent to the loopback, where the
            // test server's channel port is open.
            EngineHost.HostMap["203.0.113.10"] = "127.0.0.1";
            EngineHost.RegisterPrefab("Common/Popup_Normal", ManagerTests.PopupPrefab("Popup_Normal"));
            EngineHost.RegisterPrefab("Common/LoadingBar_Normal", new GameObject("LoadingBar_Normal"));

            // Level 0 is reported as loaded while the persistent managers are created, as in the
            // first scene; only then is the Login level set.
            EngineHost.SetLoadedLevel(0, "Init");
            new GameObject("Popup Manager").AddComponent<PopupManager>().textAsset = Resources.Load("Common/PopupMessage") as TextAsset;
            new GameObject("Pairing Manager").AddComponent<PairingManager>();
            new GameObject("ItemManager").AddComponent<ItemManager>();
            NetworkManager network = new GameObject("Network Manager").AddComponent<NetworkManager>();
            network.Service_IP = "203.0.113.10";
            network.Port = server.ChannelPort;
            network.PingTime = 10f;

            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_LOGIN, "Login");
            fade = TestScene.Scene("Login", null, 2, out _);

            GameObject loginObject = new GameObject("Login");
            loginObject.AddComponent<StringManager>();
            login = loginObject.AddComponent<Lorvovan.Login.Login>();
            login.viewDefault = TestScene.Child(loginObject, "View Default");
            login.viewRegister = TestScene.Child(loginObject, "View Register");
            MemberRegistration register = login.viewRegister.AddComponent<MemberRegistration>();
            register.viewDefault = login.viewDefault;
            register.countryListGrid = TestScene.Child(login.viewRegister, "Country Grid").transform;
            TestScene.Fill(register);
            register.countryJson = Resources.Load("Login/Country") as TextAsset;
            EngineHost.RegisterPrefab("Login/Country List", TestScene.Prefab<CountryList>("Country List").gameObject);
            // The registration view starts hidden so only the default view is showing when input
            // is typed.
            login.viewRegister.SetActive(false);
            login.m_DefaultLogin = TestScene.Child(loginObject, "Default Login");
            login.m_Channel = TestScene.Child(loginObject, "Channel");
            login.m_Nickname = TestScene.Child(loginObject, "Nickname");
            login.m_InputLoginEmail = TestScene.Child(loginObject, "Input Email").AddComponent<UIInput>();
            login.m_InputLoginPwd = TestScene.Child(loginObject, "Input Password").AddComponent<UIInput>();
            login.m_InputNickname = TestScene.Child(loginObject, "Input Nickname").AddComponent<UIInput>();
            login.m_EmailInputOn = TestScene.Child(loginObject, "Email On");
            login.m_EmailInputOff = TestScene.Child(loginObject, "Email Off");
            login.m_PasswordInputOn = TestScene.Child(loginObject, "Password On");
            login.m_PasswordInputOff = TestScene.Child(loginObject, "Password Off");
            login.m_EmailText = TestScene.Child(loginObject, "Email Text");
            login.m_PasswordText = TestScene.Child(loginObject, "Password Text");
            login.verLabel = TestScene.Child(loginObject, "Version").AddComponent<UILabel>();

            // Waits up to 300 frames for the fade clip to start, then ends it by hand, since no
            // clip event fires in the test.
            Assert.True(EngineHost.RunUntil(() => fade.GetComponent<Animation>().IsPlaying("FadeScreen"), 300));
            fade.EndFade(); // the fade clip's end event
            // Init's ItemManager has its table in, as the Init scene's 2 s leave it.
            Assert.True(TestScene.RunUntil(() => ItemManager.Instance.GetCount() > 0));
        }

        // The user types into the login inputs and presses the login button.
        internal void TypeAndLogin(string email, string password)
        {
            // Each value is set between its Button and Release call, in the order tapping, typing
            // and leaving a field would give.
            login.ButtonInputEmail();
            login.m_InputLoginEmail.value = email;
            login.ReleaseInputEmail();
            login.ButtonInputPassword();
            login.m_InputLoginPwd.value = password;
            login.ReleaseInputPassword();
            login.ButtonChannelLogin();
        }

        [Fact]
        public void LoginReachesTheGameServerSavesAndEntersMainMenu()
        {
            OpenLoginScene();
            TypeAndLogin("pilot@example.com", "wings123");

            // Any level request ends the wait, so the next assert can fail with the wrong scene
            // name instead of a timeout.
            Assert.True(TestScene.RunUntil(() => EngineHost.RequestedLevel != null, sleepMs: 2));
            Assert.Equal("MainMenu", EngineHost.RequestedLevel);
            GlobalInstance.LoginInfo info = GlobalInstance.Instance.m_Login;
            Assert.True(GlobalInstance.Instance.IsLogin);
            // With only the default channel no picker opens and channel 0 is used.
            Assert.Equal(0, GlobalInstance.Instance.LoginChannel);
            Assert.Equal(account.UserIndex, info.UserIndex);
            Assert.Equal("Pilot", info.NickName);
            Assert.Equal(3, info.UserLv);
            Assert.Equal(120u, info.UserExp);
            Assert.Equal(4500u, info.DP);
            Assert.Equal(95u, info.FlightTime);
            Assert.Equal(7u, info.BattleWin);

            // What was saved is what a new start reads back: the items, the slots and the account
            // for the next auto login.
            StateTests.StartApp(dataFolder);
            SecurityPlayerPrefs prefs = SecurityPlayerPrefs.Instance;
            prefs.LoadBuyItem();
            prefs.LoadSlot();
            prefs.LoadAccount();
            Assert.Equal(new uint[] { 1, 12 }, prefs.buyFlightItem.ConvertAll(i => i.itemNum.Value).ToArray());
            Assert.Equal(new uint[] { 1, 2 }, prefs.buyFlightItem.ConvertAll(i => i.itemDBNum.Value).ToArray());
            Assert.Equal(1u, prefs.saveSlot.flightOneItemNum.Value);
            Assert.Equal(12u, prefs.saveSlot.flightThreeItemNum.Value);
            Assert.Equal(2002u, prefs.saveSlot.driveTwoItemNum.Value);
            Assert.Equal("pilot@example.com", prefs.saveAccount.email.Value);
            Assert.Equal(99, prefs.saveAccount.auto.Value);
        }

        [Fact]
        public void AWrongPasswordShowsItsPopupAndStaysOnLogin()
        {
            OpenLoginScene();
            TypeAndLogin("pilot@example.com", "wings124");

            PopupManager popups = PopupManager.instance;
            // Waits for both the popup and the dropped connection, then 60 more frames so a late
            // level request, loading bar or second popup would show up in the checks.
            Assert.True(TestScene.RunUntil(() => popups.IsShow() && !NetworkManager.instance.IsConnect(), sleepMs: 2));
            EngineHost.RunFrames(60);

            Popup popup = GameObject.Find("UI Root").GetComponentInChildren<Popup>();
            Assert.Equal("The account or password is not valid.", popup.messageLabel.text);
            Assert.Null(EngineHost.RequestedLevel);
            Assert.False(GlobalInstance.Instance.IsLogin);
            Assert.Null(GameObject.Find("LoadingBar_Normal(Clone)"));
            Assert.Single(GameObject.Find("UI Root").GetComponentsInChildren<Popup>());
        }

        // With two channels the picker opens listing both; the one the user picks is where the
        // game login goes.
        [Fact]
        public void WithTwoChannelsTheChosenOneIsLoggedInto()
        {
            // The second channel is added before the scene opens so the list sent at login holds
            // two entries.
            GameServer.Channel second = server.AddChannel("Sky");
            OpenLoginScene();
            // The picker root and its entries start hidden, so their being active below shows that
            // login opened and filled them.
            login.m_Channel.SetActive(false);
            login.m_Scroll = TestScene.Child(login.m_Channel, "Scroll").AddComponent<UIScrollView>();
            login.m_ChannelList = new ChannelList[2];
            for (int i = 0; i < 2; i++)
                login.m_ChannelList[i] = TestScene.Child(login.m_Scroll.gameObject, "List " + (i + 1), false).AddComponent<ChannelList>();
            Array.ForEach(login.m_ChannelList, TestScene.Fill);
            TypeAndLogin("pilot@example.com", "wings123");

            Assert.True(TestScene.RunUntil(() => login.m_Channel.activeSelf, sleepMs: 2));
            // Labels end in the channel's one-based number: index 0 reads Lorvovan1, the added
            // channel Sky2.
            Assert.Equal("Lorvovan1", login.m_ChannelList[0].m_NameLabel.text);
            Assert.Equal("Sky2", login.m_ChannelList[1].m_NameLabel.text);
            Assert.True(login.m_ChannelList[1].gameObject.activeSelf);

            login.SelectChannel(login.m_ChannelList[1].name);
            Assert.True(login.m_ChannelList[1].m_BarOn.activeSelf);
            login.ButtonGameLogin();
            Assert.True(TestScene.RunUntil(() => EngineHost.RequestedLevel == "MainMenu", sleepMs: 2));
            // LoginChannel is zero-based, so picking the second entry gives 1, and the server
            // counts one user on that channel.
            Assert.Equal(1, GlobalInstance.Instance.LoginChannel);
            Assert.Equal(1, server.UserCount(second));
        }
    }
}
