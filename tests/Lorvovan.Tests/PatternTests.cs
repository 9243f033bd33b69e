using System.Collections.Generic;
using System.IO;
using Core.Lorvovan.Protocol;
using LanneBex.Common;
using LanneBex.Control;
using LanneBex.Flight;
using LanneBex.Global;
using LanneBex.Manager;
using Stubs.Devices;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Pattern flight: on the Pattern screen the user draws a path with a finger; once the drone
    /// flies, Run replays it through PatternFlightController as Control frames (pitch and roll are
    /// the steps between path points) to the paired drone.
    /// </summary>
    [Collection("Engine")]
    public class PatternTests
    {
        Drone drone;
        Pattern pattern;
        PatternFlightController flight;
        Vector2 finger;

        // A paired drone in flight mode, and the Pattern scene started up to its fade's end.
        void StartScreen()
        {
            drone = new Drone("LanneBex_01", "C3:20:DF:00:00:01", -48);
            PairingTests pairing = new PairingTests();
            pairing.Start(drone);
            pairing.ScanAndConnectFirst();
            GlobalInstance.Instance.ApplyDroneSetting();
            Assert.True(EngineHost.RunUntil(() => PairingManager.instance.m_ModeLorvovan == ModeLorvovan.Flight, 60));

            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_PATTERN, "Pattern");

            // The UI bundles the screen loads: the quick menu and the status bar prefabs; and the
            // line the stroke is drawn with (Resources "Flight/DrawLine").
            string bundles = Path.Combine(Application.persistentDataPath, "bundles");
            Directory.CreateDirectory(bundles);
            GlobalInstance.Instance.BundlePath = bundles;
            TestScene.MenuBundles(bundles);
            GameObject drawLine = new GameObject("DrawLine");
            drawLine.AddComponent<LineRenderer>();
            EngineHost.RegisterPrefab("Flight/DrawLine", drawLine);

            // The scene: load manager, UI root with its camera (one world unit per screen pixel,
            // centred at 0) and fade screen, the SFX source, the flight controller with its levers
            // and buttons, and the Pattern screen with its draw area in the middle of the screen.
            FadeScreen fade = TestScene.Scene("Pattern", "Pattern BG", 1, out GameObject uiRoot);
            uiRoot.transform.FindChild("Camera").gameObject.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
            new GameObject("SFX").AddComponent<AudioSource>();

            GameObject flightObject = TestScene.Child(uiRoot, "FlightControl");
            flight = flightObject.AddComponent<PatternFlightController>();
            flight.leftLever = FlightTests.Lever(flightObject, "LeftLever", -Screen.width / 4f);
            flight.rightLever = FlightTests.Lever(flightObject, "RightLever", Screen.width / 4f);
            flight.rightLeverArea = TestScene.Child(flightObject, "RightArea");
            flight.rightLeverArea.transform.localPosition = new Vector3(Screen.width / 4f, 0f, 0f);
            flight.rightLeverArea.AddComponent<BoxCollider2D>().size = new Vector2(Screen.width / 2f, Screen.height);
            TestScene.Fill(flight);

            GameObject screen = TestScene.Child(uiRoot, "Pattern");
            screen.AddComponent<StringManager>();
            pattern = screen.AddComponent<Pattern>();
            pattern.flightControl = flight;
            pattern.drawArea = TestScene.Child(screen, "DrawArea");
            pattern.drawArea.AddComponent<BoxCollider2D>().size = new Vector2(800f, 500f);
            pattern.drawArea.AddComponent<Animation>();
            pattern.pointer = TestScene.Child(uiRoot, "Pointer").transform;
            pattern.clipSfx = new[] { new AudioClip() };
            pattern.maxLoadAssetCount = 1;
            TestScene.Fill(pattern);

            // The fade plays once the screen has loaded; its end is an animation event.
            Assert.True(EngineHost.RunUntil(() => !fade.m_LoadingScene.activeSelf, 100));
            fade.SendMessage("EndFade");
            EngineHost.Advance(1f);
        }

        // The draw button, then a finger down in the middle of the draw area, moved by each step
        // (screen pixels), one frame each, and lifted.
        void Draw(params float[] steps)
        {
            pattern.ButtonDraw();
            finger = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Input.touches = new[] { new Touch { fingerId = 0, position = finger, phase = TouchPhase.Began } };
            pattern.PressDrawArea();
            EngineHost.Frame();
            for (int i = 0; i < steps.Length; i += 2)
            {
                finger += new Vector2(steps[i], steps[i + 1]);
                Input.touches = new[] { new Touch { fingerId = 0, position = finger, phase = TouchPhase.Moved } };
                EngineHost.Frame();
            }
            pattern.DrawDragOut();
            Input.touches = new Touch[0];
        }

        void TakeOff()
        {
            flight.ButtonTakeoff();
            Assert.Equal(1, drone.TakeOffCount);
            Assert.True(EngineHost.RunUntil(() => flight.IsEnabled(), 60));
            EngineHost.Advance(0.5f);
        }

        // Roll and pitch of the Control frames the drone got from the given index on.
        List<int[]> Sent(int from)
        {
            List<int[]> sent = new List<int[]>();
            for (int i = from; i < drone.Received.Count; i++)
                if (drone.Received[i][0] == Drone.TypeControl)
                    sent.Add(new int[] { (sbyte)drone.Received[i][1], (sbyte)drone.Received[i][2] });
            return sent;
        }

        [Fact]
        public void ADrawnPathFliesTheDrone()
        {
            StartScreen();
            // Right 3 and up 9, right 5 and down 7, left 9 and down 1: each step x 3.5 is sent
            // (roll from x, pitch from y), after one tick of zero for the path's first point.
            Draw(3f, 9f, 5f, -7f, -9f, -1f);
            TakeOff();

            int from = drone.Received.Count;
            pattern.ButtonPatternStart();
            EngineHost.Advance(1f);
            List<int[]> sent = Sent(from);
            Assert.Equal(new[] { 0, 0 }, sent[0]);
            Assert.Equal(new[] { 10, 31 }, sent[1]);
            Assert.Equal(new[] { 17, -24 }, sent[2]);
            Assert.Equal(new[] { -31, -3 }, sent[3]);
            // The path is done: the sticks (at rest) steer again.
            Assert.All(sent.GetRange(4, sent.Count - 4), s => Assert.Equal(new[] { 0, 0 }, s));
        }

        // How a stroke becomes path points: a move under 1 px on both axes adds none; a move over
        // 10 px is split along its longer axis into steps of about 10 (a remainder over 6 adds a
        // step), all of the same length.
        [Theory]
        [InlineData(0.5f, 0.5f, 0, 0, 0)]
        [InlineData(0f, 15.5f, 1, 0, 54)]
        [InlineData(0f, -16.5f, 2, 0, -28)]
        [InlineData(47f, 5f, 5, 32, 3)]
        public void AStrokeIsSplitIntoEvenSteps(float dx, float dy, int steps, int roll, int pitch)
        {
            StartScreen();
            Draw(dx, dy);
            TakeOff();

            int from = drone.Received.Count;
            pattern.ButtonPatternStart();
            EngineHost.Advance(1f);
            List<int[]> sent = Sent(from);
            Assert.Equal(new[] { 0, 0 }, sent[0]);
            for (int i = 1; i <= steps; i++)
                Assert.Equal(new[] { roll, pitch }, sent[i]);
            Assert.Equal(new[] { 0, 0 }, sent[steps + 1]);
        }

        // Run does nothing until the drone reports Flight; in flight, a finger on the right stick
        // cancels the replay at once.
        [Fact]
        public void RunOnlyInFlightAndTheRightStickCancelsIt()
        {
            StartScreen();
            Draw(0f, 9f, 0f, 9f, 0f, 9f, 0f, 9f, 0f, 9f, 0f, 9f);
            pattern.ButtonPatternStart();
            TakeOff();
            Assert.All(Sent(0), s => Assert.Equal(new[] { 0, 0 }, s));

            pattern.ButtonPatternStart();
            EngineHost.Advance(0.15f);
            Assert.Contains(Sent(0), s => s[1] == 31);
            Input.touches = new[] { new Touch { fingerId = 1, position = new Vector2(Screen.width * 3f / 4f, Screen.height / 2f), phase = TouchPhase.Began } };
            flight.OnRightLeverDrag();
            int from = drone.Received.Count;
            EngineHost.Advance(0.5f);
            Assert.All(Sent(from), s => Assert.Equal(new[] { 0, 0 }, s));
        }
    }
}
