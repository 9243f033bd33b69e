using System;
using System.IO;
using Core.Lorvovan.Protocol;
using LanneBex.Common;
using LanneBex.Control;
using LanneBex.Global;
using LanneBex.Manager;
using Stubs.Devices;
using UnityEngine;
using Xunit;
using Light = Core.Lorvovan.Protocol.Light;
using SingleScreen = LanneBex.Flight.Single;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Flying and driving the paired drone: the Single scene's FlightController / DriveController and
    /// their Joysticks, fed by touches, sending Control frames and commands through PairingManager to
    /// the simulated drone. Most tests join the controllers as Single joins them; StartSingle builds
    /// Single's own start (quick menu and status bar bundles, FPV view, fade screen) for those that
    /// need the screen itself.
    /// </summary>
    [Collection("Engine")]
    public class FlightTests
    {
        internal Drone drone;
        internal PairingManager manager;
        internal GameObject uiRoot;
        internal AndroidActivity activity;

        // A drone paired over Bluetooth, the saved settings applied (as Intro does), the Single scene
        // loaded, and its UI camera: orthographic, one world unit per screen pixel, centred at 0.
        internal void Pair(ModeLorvovan mode)
        {
            drone = new Drone("LanneBex_01", "C3:20:DF:00:00:01", -48) { ModeLorvovan = (byte)mode };
            PairingTests pairing = new PairingTests();
            pairing.Start(drone);
            pairing.ScanAndConnectFirst();
            activity = pairing.activity;
            manager = PairingManager.instance;
            GlobalInstance.Instance.ApplyDroneSetting();
            Assert.True(EngineHost.RunUntil(() => manager.m_ModeLorvovan == mode, 60));

            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_SINGLE, "Single");
            uiRoot = new GameObject("UI Root");
            GameObject camera = TestScene.Child(uiRoot, "Camera");
            camera.AddComponent<UICamera>();
            camera.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
        }

        // The parts both controllers hold: lever areas (halves of the screen), the two levers with
        // their knob and "BG" sprite, start/stop buttons, gauges and the photo UI.
        GameObject Controller(string name, out GameObject leftArea, out GameObject rightArea, out Joystick left, out Joystick right)
        {
            GameObject go = TestScene.Child(uiRoot, name);
            leftArea = Area(go, "LeftArea", -Screen.width / 4f);
            rightArea = Area(go, "RightArea", Screen.width / 4f);
            left = Lever(go, "LeftLever", -Screen.width / 4f);
            right = Lever(go, "RightLever", Screen.width / 4f);
            return go;
        }

        internal static GameObject Area(GameObject parent, string name, float x)
        {
            GameObject area = TestScene.Child(parent, name);
            area.transform.localPosition = new Vector3(x, 0f, 0f);
            area.AddComponent<BoxCollider2D>().size = new Vector2(Screen.width / 2f, Screen.height);
            return area;
        }

        internal static Joystick Lever(GameObject parent, string tag, float x)
        {
            GameObject lever = TestScene.Child(parent, tag);
            lever.transform.localPosition = new Vector3(x, -150f, 0f);
            lever.AddComponent<Animation>();
            UISprite bg = TestScene.Child(lever, "BG").AddComponent<UISprite>();
            Joystick stick = lever.AddComponent<Joystick>();
            stick.leverSprite = bg;
            stick.m_Tag = tag;
            stick.m_Lever = TestScene.Child(lever, "Knob");
            return stick;
        }

        internal FlightController BuildFlightController()
        {
            GameObject leftArea, rightArea;
            Joystick left, right;
            GameObject go = Controller("FlightControl", out leftArea, out rightArea, out left, out right);
            FlightController flight = go.AddComponent<FlightController>();
            flight.m_LeftLeverArea = leftArea;
            flight.m_RightLeverArea = rightArea;
            flight.m_LeftLever = left;
            flight.m_RightLever = right;
            flight.buttonStart = TestScene.Child(go, "Start");
            flight.buttonStop = TestScene.Child(go, "Stop");
            flight.buttonLanding = TestScene.Child(go, "Landing", false);
            flight.buttonResetHeading = TestScene.Child(go, "ResetHeading");
            flight.buttonTurnOver = TestScene.Child(go, "TurnOver");
            flight.photoUI = TestScene.Child(go, "PhotoUI");
            flight.leftLeverGauge = new UISprite[0];
            flight.rightLeverGauge = new UISprite[0];
            flight.m_Indicator = TestScene.Child(go, "Indicator");
            flight.m_LeftGauge = TestScene.Child(go, "LeftGauge");
            flight.m_RightGauge = TestScene.Child(go, "RightGauge");
            flight.m_trIndicatorRoll = TestScene.Child(flight.m_Indicator, "Roll").transform;
            flight.m_trIndicatorPitchUp = TestScene.Child(flight.m_Indicator, "PitchUp").transform;
            flight.m_trIndicatorPitchDown = TestScene.Child(flight.m_Indicator, "PitchDown").transform;
            return flight;
        }

        // Two fingers land in the lever areas (NGUI's press calls the drag handlers), then move by
        // the given offsets in screen pixels (half a pixel further, so that the float rounding of
        // screen to world does not lose a unit when the lever truncates).
        static void Sticks(Action pressLeft, Action pressRight, Vector2 left, Vector2 right)
        {
            Vector2 l0 = new Vector2(Screen.width / 4f, Screen.height / 2f);
            Vector2 r0 = new Vector2(Screen.width * 3f / 4f, Screen.height / 2f);
            Input.touches = new[] { Finger(0, l0, TouchPhase.Began), Finger(1, r0, TouchPhase.Began) };
            pressLeft();
            pressRight();
            Input.touches = new[] { Finger(0, l0 + Beyond(left), TouchPhase.Moved), Finger(1, r0 + Beyond(right), TouchPhase.Moved) };
        }

        static Vector2 Beyond(Vector2 v)
        {
            return new Vector2(v.x + Math.Sign(v.x) * 0.5f, v.y + Math.Sign(v.y) * 0.5f);
        }

        static Touch Finger(int id, Vector2 at, TouchPhase phase)
        {
            return new Touch { fingerId = id, position = at, phase = phase };
        }

        [Fact]
        public void TakeOffFlyWithTheSticksAndLand()
        {
            Pair(ModeLorvovan.Flight);
            FlightController flight = BuildFlightController();

            // Single's own (private) take-off and landing handlers, registered as its StartScene
            // registers them; Single sits on an inactive object so its scene start does not run.
            SingleScreen single = TestScene.Child(uiRoot, "Single", false).AddComponent<SingleScreen>();
            single.flightControl = flight;
            flight.takeoffAction = (Action)Delegate.CreateDelegate(typeof(Action), single, "TakeoffAction");
            flight.landingAction = (Action)Delegate.CreateDelegate(typeof(Action), single, "LandingAction");
            // As Single.ApplyJoystickStatus: a State of TakeOff/Flight enables the sticks once.
            manager.sceneReceiveData = data =>
            {
                ModeFlight mode = manager.m_LorvovanState.modeFlight;
                if (data[0] == (byte)DataType.State && (mode == ModeFlight.TakeOff || mode == ModeFlight.Flight) && !flight.IsEnabled())
                    flight.EnableControl();
            };
            EngineHost.RunFrames(3);
            Assert.Null(drone.LastControl);

            byte[] takeoff = { Drone.TypeLedEventCommand, (byte)Light.Mode.ArmHold, (byte)Light.Colors.Red, 0, 0, (byte)CommandType.FlightEvent, (byte)FlightEvent.TakeOff };
            flight.ButtonTakeoff();
            Assert.Contains(drone.Received, r => ((ReadOnlySpan<byte>)r).SequenceEqual(takeoff));
            Assert.True(EngineHost.RunUntil(() => flight.IsEnabled(), 60));
            Assert.Equal(1, drone.TakeOffCount);

            // Mode 2 (the saved default): left lever throttle/yaw, right lever pitch/roll, each x 0.7.
            // 0.625 per pixel: left (-48, 64) gives yaw -30 throttle 40, right (96, -32) roll 60 pitch -20.
            Sticks(flight.OnLeftLeverDrag, flight.OnRightLeverDrag, new Vector2(-48f, 64f), new Vector2(96f, -32f));
            EngineHost.RunFrames(4);
            Assert.Equal(new sbyte[] { 42, -14, -21, 28 }, drone.LastControl);

            flight.OnLeftLeverRelease();
            flight.OnRightLeverRelease();
            Input.touches = new Touch[0];
            EngineHost.RunFrames(4);
            Assert.Equal(new sbyte[] { 0, 0, 0, 0 }, drone.LastControl);

            byte[] landing = { Drone.TypeLedEventCommand, (byte)Light.Mode.ArmHold, (byte)Light.Colors.Red, 0, 0, (byte)CommandType.FlightEvent, (byte)FlightEvent.Landing };
            flight.ButtonLanding();
            Assert.Contains(drone.Received, r => ((ReadOnlySpan<byte>)r).SequenceEqual(landing));
            Assert.True(EngineHost.RunUntil(() => manager.m_LorvovanState.modeFlight == ModeFlight.Ready, 60));
            Assert.Equal(1, drone.LandingCount);
        }

        [Fact]
        public void DriveSendsThrottleAndRollAfterTheStartHoldBack()
        {
            Pair(ModeLorvovan.Drive);
            GameObject leftArea, rightArea;
            Joystick left, right;
            GameObject go = Controller("DriveControl", out leftArea, out rightArea, out left, out right);
            DriveController drive = go.AddComponent<DriveController>();
            drive.leftLeverArea = leftArea;
            drive.rightLeverArea = rightArea;
            drive.leftLever = left;
            drive.rightLever = right;
            drive.buttonStart = TestScene.Child(go, "Start");
            drive.buttonStop = TestScene.Child(go, "Stop", false);
            drive.leftLeverGauge = new UISprite[0];
            drive.rightLeverGauge = new UISprite[0];
            drive.leftGauge = TestScene.Child(go, "LeftGauge");
            drive.rightGauge = TestScene.Child(go, "RightGauge");
            drive.photoUI = TestScene.Child(go, "PhotoUI");
            // As Single.StartScene in drive mode with joystick control.
            drive.ChangeLever();
            EngineHost.RunFrames(3);

            drive.PressDrive();
            Assert.True(drive.buttonStop.activeSelf);
            // Layout 1 (the saved default): left lever Y is throttle, right lever X is roll, x 0.7;
            // pitch and yaw stay 0 whatever the levers' other axes do.
            Sticks(drive.OnLeftLeverDrag, drive.OnRightLeverDrag, new Vector2(40f, 80f), new Vector2(96f, -64f));
            EngineHost.Advance(0.9f);
            Assert.Null(drone.LastControl);
            EngineHost.Advance(0.3f);
            Assert.Equal(new sbyte[] { 42, 0, 0, 35 }, drone.LastControl);

            drive.PressDriveStop();
            int sent = drone.Received.Count;
            EngineHost.Advance(0.3f);
            Assert.DoesNotContain(drone.Received.GetRange(sent, drone.Received.Count - sent), r => r[0] == Drone.TypeControl);
        }

        // Stick rules of the flight stream: the mode-1 layout swaps throttle and pitch; the left
        // lever drops the cross axis within 15 degrees of an axis (the right lever does not); a
        // throw past the 160 px rim counts as full (100) instead of wrapping.
        [Theory]
        [InlineData(1u, -48f, 64f, 96f, -32f, 42, 28, -21, -14)]
        [InlineData(2u, 10f, 80f, 10f, 80f, 4, 35, 0, 35)]
        [InlineData(2u, 0f, 400f, -400f, 0f, -70, 0, 0, 70)]
        public void StickRules(uint controlMode, float lx, float ly, float rx, float ry, int roll, int pitch, int yaw, int throttle)
        {
            Pair(ModeLorvovan.Flight);
            GlobalInstance.Instance.droneSetting.flightControlMode = controlMode;
            FlightController flight = BuildFlightController();
            EngineHost.RunFrames(2);
            flight.EnableControl();

            Sticks(flight.OnLeftLeverDrag, flight.OnRightLeverDrag, new Vector2(lx, ly), new Vector2(rx, ry));
            EngineHost.RunFrames(4);
            Assert.Equal(new sbyte[] { (sbyte)roll, (sbyte)pitch, (sbyte)yaw, (sbyte)throttle }, drone.LastControl);
        }

        // A lever whose finger is gone while the other finger still holds returns to its centre.
        [Fact]
        public void ALeverWhoseTouchIsGoneReturnsToItsCentre()
        {
            Pair(ModeLorvovan.Flight);
            FlightController flight = BuildFlightController();
            EngineHost.RunFrames(2);
            flight.EnableControl();

            Sticks(flight.OnLeftLeverDrag, flight.OnRightLeverDrag, new Vector2(-48f, 64f), new Vector2(96f, -32f));
            EngineHost.RunFrames(4);
            Input.touches = new[] { Input.touches[1] };
            EngineHost.RunFrames(4);
            Assert.Equal(new sbyte[] { 42, -14, 0, 0 }, drone.LastControl);
        }

        // An alarm as the screens hold it: its animation and its two texts.
        internal static GameObject Alarm(GameObject parent, string name)
        {
            GameObject alarm = TestScene.Child(parent, name);
            alarm.AddComponent<Animation>();
            TestScene.Child(alarm, "Text 1");
            TestScene.Child(alarm, "Text 2");
            return alarm;
        }

        // Single's own start, after Pair: the load manager, the parts of the UI root it finds by name
        // (stars, SFX, fade screen), the FPV view, the quick menu and status bar bundles, and the
        // screen with its controllers (the three unused ones inactive) and alarms; the fade's end
        // starts the scene.
        internal SingleScreen StartSingle()
        {
            string bundles = Path.Combine(Application.persistentDataPath, "bundles");
            Directory.CreateDirectory(bundles);
            GlobalInstance.Instance.BundlePath = bundles;
            TestScene.MenuBundles(bundles);
            StateTests.ClearSingleton(typeof(PopupManager));
            new GameObject("Popup Manager").AddComponent<PopupManager>().textAsset = Resources.Load("Common/PopupMessage") as TextAsset;
            TestScene.Child(uiRoot, "SpaceStars");
            TestScene.Child(uiRoot, "SFX").AddComponent<AudioSource>();
            FadeScreen fade = TestScene.Scene("Single", "Single BG", 2, uiRoot);
            GameObject fpv = new GameObject("FPVController");
            fpv.AddComponent<MeshRenderer>();

            FlightController flight = BuildFlightController();
            GameObject screen = TestScene.Child(uiRoot, "Single");
            screen.AddComponent<StringManager>();
            Alarm(screen, "DroneFighter Alarm");
            Alarm(screen, "ChangeControl Alarm");
            SingleScreen single = screen.AddComponent<SingleScreen>();
            single.flightControl = flight;
            single.fpvControl = fpv.AddComponent<FPVController>();
            single.driveControl = TestScene.Child(screen, "DriveControl", false).AddComponent<DriveController>();
            single.motionFlightControl = TestScene.Child(screen, "MotionFlightControl", false).AddComponent<MotionFlightController>();
            single.motionDriveControl = TestScene.Child(screen, "MotionDriveControl", false).AddComponent<MotionDriveController>();
            single.clipSfx = new AudioClip[2];
            TestScene.Fill(single);
            Assert.True(EngineHost.RunUntil(() => !fade.m_LoadingScene.activeSelf, 300));
            fade.EndFade();
            return single;
        }

        // Upside down on the ground, the drone's State brings up the turn-over button alone; the
        // button sends the turn-over command (take-off with the red arm LED), the drone rights
        // itself without taking off, and the start button is back.
        [Fact]
        public void ATurnedOverDroneBringsUpTheTurnOverButton()
        {
            Pair(ModeLorvovan.Flight);
            SingleScreen single = StartSingle();
            FlightController flight = single.flightControl;
            drone.TurnedOver = true;
            drone.SendState();
            EngineHost.Frame();
            Assert.True(flight.IsEnabledTurnOver());
            Assert.True(flight.buttonTurnOver.activeSelf);
            Assert.False(flight.buttonStart.activeSelf);

            flight.ButtonTurnover();
            byte[] turnOver = { Drone.TypeLedEventCommand, (byte)Light.Mode.ArmHold, (byte)Light.Colors.Red, 0, 0, (byte)CommandType.FlightEvent, (byte)FlightEvent.TakeOff };
            Assert.Contains(drone.Received, r => ((ReadOnlySpan<byte>)r).SequenceEqual(turnOver));
            drone.SendState();
            EngineHost.Frame();
            Assert.False(flight.buttonTurnOver.activeSelf);
            Assert.True(flight.buttonStart.activeSelf);
            Assert.Equal(0, drone.TakeOffCount);
        }
    }
}
