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
    /// Follow-me: the FollowMe screen tracks the phone camera's picture with optical flow (the
    /// OpenCV stand-in, on OpenCvSharp's linux-x64 runtime) and its FollowMeFlightController steers
    /// the paired drone with Control frames through PairingManager.
    /// </summary>
    [Collection("Engine")]
    public class FollowMeTests
    {
        const int Width = 240;
        const int Height = 256;

        Drone drone;
        FollowMeFlightController flight;
        FollowMeDriveController drive;
        GameObject arrowLeft;
        GameObject arrowRight;
        int targetX = 20;
        int targetY = 96;

        // A paired drone in the given mode, and the FollowMe scene started up to its fade's end
        // while the camera shows the target standing still.
        void StartScreen(ModeLorvovan mode)
        {
            drone = new Drone("LanneBex_01", "C3:20:DF:00:00:01", -48) { ModeLorvovan = (byte)mode };
            PairingTests pairing = new PairingTests();
            pairing.Start(drone);
            pairing.ScanAndConnectFirst();
            GlobalInstance.Instance.ApplyDroneSetting();
            Assert.True(EngineHost.RunUntil(() => PairingManager.instance.m_ModeLorvovan == mode, 60));
            // The first scene's popup manager, which outlives it.
            StateTests.ClearSingleton(typeof(PopupManager));
            new GameObject("Popup Manager").AddComponent<PopupManager>().textAsset = Resources.Load("Common/PopupMessage") as TextAsset;

            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_FOLLOWME, "FollowMe");
            // The tracking needs OpenCvSharp's native runtime, served for linux-x64 only: fail here,
            // loudly, where it cannot load (the screen's own script errors are only logged).
            new OpenCV.Mat().Dispose();

            // The UI bundles the screen loads: the quick menu and the status bar prefabs.
            string bundles = Path.Combine(Application.persistentDataPath, "bundles");
            Directory.CreateDirectory(bundles);
            GlobalInstance.Instance.BundlePath = bundles;
            TestScene.MenuBundles(bundles);

            // The scene: load manager, UI root with camera and fade screen, the camera view, the
            // direction arrows, the camera sign, the SFX source, both controllers with their own
            // follow buttons (each finds them by name while the other is inactive; the one the
            // mode does not use starts inactive, as FollowMe.Start leaves it), and the FollowMe
            // object.
            FadeScreen fade = TestScene.Scene("FollowMe", "FollowMe BG", 1, out GameObject uiRoot);
            new GameObject("SFX").AddComponent<AudioSource>();
            new GameObject("CameraView").AddComponent<MeshRenderer>();
            foreach (string name in new[] { "Arrow BG", "Arrow Front", "Arrow Back" })
                TestScene.Child(uiRoot, name);
            arrowLeft = TestScene.Child(uiRoot, "Arrow Left");
            arrowRight = TestScene.Child(uiRoot, "Arrow Right");
            TestScene.Child(uiRoot, "Camera Sign").AddComponent<Animation>();

            bool flightMode = mode == ModeLorvovan.Flight;
            GameObject flightObject = TestScene.Child(uiRoot, "FlightControl", flightMode);
            flight = flightObject.AddComponent<FollowMeFlightController>();
            flight.m_LeftLever = FlightTests.Lever(flightObject, "LeftLever", -Screen.width / 4f);
            flight.m_RightLever = FlightTests.Lever(flightObject, "RightLever", Screen.width / 4f);
            TestScene.Child(flightObject, "Follow On");
            TestScene.Child(flightObject, "Follow Off");
            TestScene.Fill(flight);
            GameObject driveObject = TestScene.Child(uiRoot, "DriveControl", !flightMode);
            drive = driveObject.AddComponent<FollowMeDriveController>();
            drive.leftLever = FlightTests.Lever(driveObject, "LeftLever", -Screen.width / 4f);
            drive.rightLever = FlightTests.Lever(driveObject, "RightLever", Screen.width / 4f);
            TestScene.Child(driveObject, "Follow On");
            TestScene.Child(driveObject, "Follow Off");
            TestScene.Fill(drive);

            GameObject screen = TestScene.Child(uiRoot, "FollowMe");
            screen.AddComponent<StringManager>();
            FollowMe followMe = screen.AddComponent<FollowMe>();
            followMe.flightControl = flight;
            followMe.driveControl = drive;
            followMe.clipSfx = new[] { new AudioClip(), new AudioClip() };
            followMe.maxLoadAssetCount = 2;

            // The camera opens on its first picture; the fade plays once the screen has loaded and
            // its end is an animation event.
            for (int i = 0; i < 100 && fade.m_LoadingScene.activeSelf; i++)
                Show(0, 0);
            Assert.False(fade.m_LoadingScene.activeSelf);
            fade.SendMessage("EndFade");
            EngineHost.Advance(1f);
        }

        // Take-off; the drone's Flight report turns the sticks on; then, if asked, the follow
        // button (follow starts one second later).
        void TakeOff(bool follow)
        {
            flight.ButtonTakeoff();
            Assert.True(EngineHost.RunUntil(() => flight.IsEnabled(), 60));
            if (follow)
                flight.StartFollowMe();
            EngineHost.Advance(1.1f);
            Assert.Equal(follow, flight.IsFollowMe());
        }

        // One camera picture, then one frame: a grey background and a 64 px target of random grey
        // squares, moved by (dx, dy) first, in the engine's pixel order (rows bottom to top).
        void Show(int dx, int dy)
        {
            targetX += dx;
            targetY += dy;
            System.Random random = new System.Random(7);
            Color32[] pixels = new Color32[Width * Height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color32(128, 128, 128, 255);
            for (int cy = 0; cy < 8; cy++)
            {
                for (int cx = 0; cx < 8; cx++)
                {
                    byte v = (byte)random.Next(0, 256);
                    for (int y = 0; y < 8; y++)
                        for (int x = 0; x < 8; x++)
                            pixels[(targetY + cy * 8 + y) * Width + targetX + cx * 8 + x] = new Color32(v, v, v, 255);
                }
            }
            EngineHost.SetCameraFrame(pixels, Width, Height);
            EngineHost.Frame();
        }

        // 30 camera frames of the target moving (dx, dy) each; the Control frames sent meanwhile.
        List<sbyte[]> Track(int dx, int dy)
        {
            int before = drone.Received.Count;
            for (int i = 0; i < 30; i++)
                Show(dx, dy);
            return drone.Received.GetRange(before, drone.Received.Count - before)
                .FindAll(f => f[0] == Drone.TypeControl)
                .ConvertAll(f => new sbyte[] { (sbyte)f[1], (sbyte)f[2], (sbyte)f[3], (sbyte)f[4] });
        }

        [Fact]
        public void TargetMovingRightRollsTheDroneRight()
        {
            StartScreen(ModeLorvovan.Flight);
            TakeOff(true);
            // The phone is carried (its accelerometer is not at rest) and not turned.
            Input.acceleration = new Vector3(0f, 0.3f, -1f);

            List<sbyte[]> sent = Track(3, 0);

            // The front camera's picture is mirrored, so the target's flow is to the left; the
            // controller turns that into roll direction 4 (the right arrow) and a positive roll.
            Assert.Equal(4, flight.GetRollDirection());
            Assert.True(arrowRight.activeSelf);
            Assert.False(arrowLeft.activeSelf);
            Assert.True(drone.LastControl[0] > 0, "roll " + drone.LastControl[0]);
            Assert.All(sent, c => Assert.True(c[0] >= 0 && c[1] == 0));
        }

        // The target moves right, yet no steering reaches the drone (after the first frames) when
        // follow is off, when the phone is at rest (its accelerometer reads the resting 0.98 g for
        // more than 5 frames), or when the phone turns faster than the flow can be corrected (a
        // gyro rate past 10/21 rad/s about its y axis drops the x flow).
        [Theory]
        [InlineData(false, 1.04f, 0f)]
        [InlineData(true, 0.98f, 0f)]
        [InlineData(true, 1.04f, 1f)]
        public void NoSteeringWithoutFollowableMotion(bool follow, float accel, float turnRate)
        {
            StartScreen(ModeLorvovan.Flight);
            TakeOff(follow);
            Input.acceleration = new Vector3(0f, 0f, -accel);
            Input.gyro.rotationRate = new Vector3(0f, turnRate, 0f);

            List<sbyte[]> sent = Track(3, 0);

            Assert.Equal(0, flight.GetRollDirection());
            Assert.False(arrowRight.activeSelf || arrowLeft.activeSelf);
            Assert.All(sent.GetRange(sent.Count - 5, 5), c => Assert.Equal(new sbyte[] { 0, 0, 0, 0 }, c));
        }

        // Follow turned off again within the second before it starts stays off.
        [Fact]
        public void FollowTurnedOffBeforeItStartsStaysOff()
        {
            StartScreen(ModeLorvovan.Flight);
            TakeOff(false);
            flight.StartFollowMe();
            EngineHost.Advance(0.5f);
            flight.StopFollowMe();
            EngineHost.Advance(1f);
            Assert.False(flight.IsFollowMe());
        }

        // Driving follows the vertical flow only, as throttle: the target going down the picture
        // drives forward at the start speed 30, going up backs at -50; sideways motion is ignored.
        [Theory]
        [InlineData(0, -3, 30)]
        [InlineData(0, 3, -50)]
        [InlineData(3, 0, 0)]
        public void DrivingFollowsVerticalMotionWithThrottle(int dx, int dy, int throttle)
        {
            StartScreen(ModeLorvovan.Drive);
            drive.PressDrive();
            drive.StartFollowMe();
            EngineHost.Advance(1.1f);
            Input.acceleration = new Vector3(0f, 0.3f, -1f);

            List<sbyte[]> sent = Track(dx, dy);

            Assert.Contains(sent, c => c[3] == throttle);
            Assert.All(sent, c => Assert.True(c[0] == 0 && c[1] == 0 && c[2] == 0 && (c[3] == 0 || c[3] == throttle), string.Join(",", c)));
        }
    }
}
