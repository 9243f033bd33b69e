using System.IO;
using LanneBex.Common;
using LanneBex.Etc;
using LanneBex.Flight;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Security;
using Stubs.Devices;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Voice commands: the VoiceControl screen over a paired drone. What the user says reaches the
    /// activity stand-in, comes back to "Main Bridge" as VoiceResult, and VoiceControl matches it
    /// against the saved words and sends commands and Control frames through PairingManager.
    /// </summary>
    [Collection("Engine")]
    public class VoiceTests
    {
        Drone drone;
        AndroidActivity activity;
        VoiceControl voice;

        // A paired drone, the words of an earlier registration (unless none was done), and the
        // VoiceControl scene started up to its fade's end; with tables, the shipped text and default
        // phrase tables are in its bundle folder.
        void StartScreen(bool registered = true, bool tables = false)
        {
            drone = new Drone("LanneBex_01", "C3:20:DF:00:00:01", -48);
            PairingTests pairing = new PairingTests();
            pairing.Start(drone);
            pairing.ScanAndConnectFirst();
            activity = pairing.activity;

            if (registered)
            {
                SecurityPlayerPrefs.PlayerPrefsVoice saved = SecurityPlayerPrefs.Instance.saveVoiceControl;
                saved.voiceRegist.Value = 9;
                saved.wordTakeoff.Add("take off");
                saved.wordForward.Add("go forward");
                saved.wordLanding.Add("land now");
                saved.wordStop.Add("stop");
                saved.wordTurnLeft.Add("turn left");
            }

            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_VOICECONTROL, "VoiceControl");

            // The UI bundles the screen loads: the quick menu and the status bar prefabs.
            string bundles = Path.Combine(Application.persistentDataPath, "bundles");
            Directory.CreateDirectory(bundles);
            GlobalInstance.Instance.BundlePath = bundles;
            TestScene.MenuBundles(bundles);
            if (tables)
                TestScene.DataBundles(bundles);

            // The scene: load manager, UI root with camera and fade screen, the screen's popups and
            // menus found by name, the SFX source, and the VoiceControl object.
            FadeScreen fade = TestScene.Scene("VoiceControl", "VoiceControl BG", 1, out GameObject uiRoot);
            new GameObject("SFX").AddComponent<AudioSource>();

            GameObject checkCommand = TestScene.Child(TestScene.Child(uiRoot, "Command"), "Check Command");
            TestScene.Child(checkCommand, "Title Command").AddComponent<UILabel>();
            TestScene.Child(uiRoot, "UnAvailable Popup");
            GameObject register = TestScene.Child(uiRoot, "CommandRegister Popup");
            foreach (string name in new[] { "Button Ok", "Button Finish", "Mic", "Icon Listen", "TextBox" })
                TestScene.Child(register, name);
            TestScene.Child(register, "Text").AddComponent<UILabel>();
            GameObject textIcon = TestScene.Child(register, "Text Icon");
            textIcon.AddComponent<UISprite>();
            textIcon.AddComponent<InsertImage>();

            GameObject screen = TestScene.Child(uiRoot, "VoiceControl");
            screen.AddComponent<StringManager>();
            voice = screen.AddComponent<VoiceControl>();
            voice.checkcommandMenu = checkCommand;
            voice.clipSfx = new[] { new AudioClip(), new AudioClip() };
            voice.maxLoadAssetCount = 2;
            TestScene.Fill(voice);

            // The fade plays once the screen's script has loaded; its end is an animation event.
            Assert.True(EngineHost.RunUntil(() => !fade.m_LoadingScene.activeSelf, 100));
            fade.SendMessage("EndFade");
            // A State report of the drone (Ready) reaches the screen.
            EngineHost.Advance(1f);
        }

        // The mic button, then what the recogniser heard (best candidate first).
        void Say(params string[] heard)
        {
            voice.ButtonStartVoice();
            Assert.True(activity.IsListening);
            activity.Hear(heard);
            EngineHost.Frame();
        }

        [Fact]
        public void TakeOffWordThenMoveWordFlyTheDrone()
        {
            StartScreen();

            Say("take off");
            Assert.Equal(1, drone.TakeOffCount);
            Assert.Equal((byte)Core.Lorvovan.Protocol.ModeFlight.Flight, drone.ModeFlight);

            // Once the drone reports Flight, a move word drives the Control stream for 2 s.
            EngineHost.Advance(1f);
            Say("go forward");
            EngineHost.Advance(0.1f);
            Assert.Equal(new sbyte[] { 0, 50, 0, 0 }, drone.LastControl);
        }

        // Nothing registered and the registration declined (cancel, then close): a default phrase of
        // Voice_Command takes off; the prompts and the command label come from VoiceControl's table.
        [Fact]
        public void ADefaultPhraseFliesTheDroneWithNothingRegistered()
        {
            StartScreen(false, true);
            UILabel prompt = GameObject.Find("CommandRegister Popup").transform.FindChild("Text").GetComponent<UILabel>();
            Assert.Equal("Register your own words for the voice commands.", prompt.text);
            voice.ButtonRegisterCancel();
            Assert.Equal("Stop the registration?", prompt.text);
            voice.ButtonRegisterNext();
            EngineHost.Advance(1f); // a State report (Ready), ignored while the popup was up

            Say("take off");
            Assert.Equal(1, drone.TakeOffCount);
            Assert.Equal("Take off", voice.applyCommandLabel.text);
        }

        // On the ground only the take-off word counts. A saved phrase matches when it contains what
        // was heard, and every candidate is tried in turn.
        [Theory]
        [InlineData(true, "take")]
        [InlineData(true, "hello", "take off")]
        [InlineData(false, "hello")]
        [InlineData(false, "take off now")]
        [InlineData(false, "go forward")]
        public void OnTheGroundOnlyTheTakeOffWordIsSent(bool takesOff, params string[] heard)
        {
            StartScreen();
            int before = drone.Received.Count;

            Say(heard);
            EngineHost.Advance(0.5f);
            Assert.Equal(takesOff ? 1 : 0, drone.TakeOffCount);
            if (!takesOff)
            {
                // Nothing but PairingManager's State requests, and the fail sound.
                Assert.All(drone.Received.GetRange(before, drone.Received.Count - before), f => Assert.Equal(Drone.TypeRequest, f[0]));
                Assert.Same(voice.clipSfx[1], GameObject.Find("SFX").GetComponent<AudioSource>().clip);
            }
        }

        // A move word drives the Control stream for 2 s, then only trim is sent; landing ends the
        // stream.
        [Fact]
        public void AMoveLastsTwoSecondsAndLandingEndsTheControlStream()
        {
            StartScreen();
            Say("take off");
            EngineHost.Advance(1f);

            Say("go forward");
            EngineHost.Advance(2.1f);
            Assert.Equal(new sbyte[] { 0, 0, 0, 0 }, drone.LastControl);

            Say("land");
            Assert.Equal(1, drone.LandingCount);
            int before = drone.Received.Count;
            EngineHost.Advance(0.5f);
            Assert.DoesNotContain(drone.Received.GetRange(before, drone.Received.Count - before), f => f[0] == Drone.TypeControl);
        }

        // No result within 10 s is a timeout (fail sound); the mic can be used again after it.
        [Fact]
        public void SilenceTimesOutAndTheMicWorksAgain()
        {
            StartScreen();
            voice.ButtonStartVoice();
            EngineHost.Advance(10.1f);
            Assert.Same(voice.clipSfx[1], GameObject.Find("SFX").GetComponent<AudioSource>().clip);
            Assert.False(activity.IsListening);
            Assert.Equal(0, drone.TakeOffCount);

            Say("take off");
            Assert.Equal(1, drone.TakeOffCount);
        }

        // First run: the registration popup takes three samples per command, Takeoff to TurnRight.
        // A sample that a word already held contains is not kept but still counts. Finish saves the
        // words, and they fly the drone.
        [Fact]
        public void RegisteredWordsAreSavedAndFlyTheDrone()
        {
            StartScreen(false);
            voice.ButtonRegisterNext();
            for (int command = 1; command <= 12; command++)
            {
                for (int sample = 1; sample <= 3; sample++)
                {
                    string word = command == 1 && sample == 1 ? "take off" : command == 2 && sample == 1 ? "take" : "word " + (char)('a' + command) + sample;
                    Say(word);
                }
            }
            voice.ButtonRegisterFinish();

            SecurityPlayerPrefs.PlayerPrefsVoice saved = SecurityPlayerPrefs.Instance.saveVoiceControl;
            Assert.Equal(9, saved.voiceRegist.Value);
            Assert.Equal(new[] { "take off", "word b2", "word b3" }, saved.wordTakeoff);
            Assert.Equal(new[] { "word c2", "word c3" }, saved.wordLanding);
            Assert.Equal(new[] { "word m1", "word m2", "word m3" }, saved.wordTurnRight);

            EngineHost.Advance(1f);
            Say("take off");
            Assert.Equal(1, drone.TakeOffCount);
        }

        // Drive mode: a turn word steers on roll; "stop" sends zeros at once and ends the stream,
        // with no move after it. A phrase that is not recognised shows the fail label until the
        // next listening.
        [Fact]
        public void DriveTurnSteersStopHaltsAndAMissShowsTheFailLabel()
        {
            StartScreen();
            drone.ModeLorvovan = (byte)Core.Lorvovan.Protocol.ModeLorvovan.Drive;
            EngineHost.Advance(1f);

            Say("turn left");
            EngineHost.Advance(0.1f);
            Assert.Equal(new sbyte[] { -50, 0, 0, 0 }, drone.LastControl);

            int before = drone.Received.Count;
            Say("stop");
            Assert.Equal(new sbyte[] { 0, 0, 0, 0 }, drone.LastControl);
            EngineHost.Advance(0.5f);
            Assert.DoesNotContain(drone.Received.GetRange(before, drone.Received.Count - before), f => f[0] == Drone.TypeControl && (f[1] | f[2] | f[3] | f[4]) != 0);

            Say("hello");
            Assert.True(voice.noMatchLabel.gameObject.activeSelf);
            voice.ButtonStartVoice();
            Assert.False(voice.noMatchLabel.gameObject.activeSelf);
        }

        // Registration: cancel, then back to recording, during the second command (Landing); the
        // next samples still go to Landing.
        [Fact]
        public void RegistrationResumedAfterCancelKeepsSamplesOnTheCommandInProgress()
        {
            StartScreen(false);
            voice.ButtonRegisterNext();
            for (int i = 0; i < 4; i++)
                Say("w" + i);
            voice.ButtonRegisterCancel();
            voice.ButtonRegisterCancel();
            Say("w4");
            Say("w5");
            voice.ButtonRegisterFinish();
            Assert.Equal(new[] { "w0", "w1", "w2" }, SecurityPlayerPrefs.Instance.saveVoiceControl.wordTakeoff);
            Assert.Equal(new[] { "w3", "w4", "w5" }, SecurityPlayerPrefs.Instance.saveVoiceControl.wordLanding);
        }

        // Registration: a turn-right sample that a turn-left word contains is refused.
        [Fact]
        public void ATurnRightWordInsideTheTurnLeftWordIsRefused()
        {
            StartScreen(false);
            voice.ButtonRegisterNext();
            for (int i = 0; i < 36; i++)
                Say(i == 30 ? "turn left" : i == 33 ? "turn" : "w" + (100 + i));
            voice.ButtonRegisterFinish();
            Assert.Equal(new[] { "w134", "w135" }, SecurityPlayerPrefs.Instance.saveVoiceControl.wordTurnRight);
        }
    }
}
