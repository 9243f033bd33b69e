using System;
using Core.Lorvovan.Protocol;
using LanneBex.Control;
using LanneBex.Global;
using UnityEngine;
using Xunit;
using SingleScreen = LanneBex.Flight.Single;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Motion control: the Single scene's MotionFlightController / MotionDriveController read the
    /// phone's tilt (Input.gyro.attitude, relative to how the phone was held when control began)
    /// and steer the paired drone with Control frames through PairingManager.
    /// </summary>
    [Collection("Engine")]
    public class MotionTests
    {
        FlightTests scene;

        // The phone as the user holds it when control begins: leaning back 30 degrees.
        static readonly Quaternion Held = Quaternion.Euler(30f, 0f, 0f);

        // The phone tilted from the held attitude: about its x axis (forward/back) or y (sideways).
        static Quaternion Tilt(char axis, float degrees)
        {
            return Held * Quaternion.AngleAxis(degrees, axis == 'x' ? Vector3.right : Vector3.up);
        }

        // The parts both motion controllers hold: the left lever and its area, start/stop buttons
        // with their "On" child, the right motion button and its LED, the motion texts and gauges.
        static T Build<T>(GameObject uiRoot, string name) where T : MonoBehaviour
        {
            GameObject go = TestScene.Child(uiRoot, name);
            Joystick lever = FlightTests.Lever(go, "LeftLever", -Screen.width / 4f);
            GameObject area = TestScene.Child(go, "LeftArea");
            area.AddComponent<BoxCollider2D>().size = new Vector2(Screen.width / 2f, Screen.height);
            GameObject start = TestScene.Child(go, "Start");
            TestScene.Child(start, "On");
            GameObject stop = TestScene.Child(go, "Stop", false);
            TestScene.Child(stop, "On");
            T control = go.AddComponent<T>();
            Type type = typeof(T);
            type.GetField("leftLever").SetValue(control, lever);
            type.GetField("leftLeverArea").SetValue(control, area);
            type.GetField("buttonStart").SetValue(control, start);
            type.GetField("buttonStop").SetValue(control, stop);
            type.GetField("leftLeverGauge").SetValue(control, new UISprite[0]);
            type.GetField("clipEffect").SetValue(control, new[] { new AudioClip(), new AudioClip() });
            if (type.GetField("m_Indicator") != null)
            {
                // The flight tilt indicator: its roll and pitch markers.
                GameObject indicator = TestScene.Child(go, "Indicator");
                type.GetField("m_Indicator").SetValue(control, indicator);
                foreach (string marker in new[] { "Roll", "PitchUp", "PitchDown" })
                    type.GetField("m_trIndicator" + marker).SetValue(control, TestScene.Child(indicator, marker).transform);
            }
            TestScene.Fill(control);
            new GameObject("SFX").AddComponent<AudioSource>();
            return control;
        }

        // Paired in flight mode with motion control chosen; the controller and Single's take-off
        // handler joined as Single joins them; a Flight report turns tilt control on once, as
        // Single.ApplyMotionStatus does.
        MotionFlightController StartFlight()
        {
            scene = new FlightTests();
            scene.Pair(ModeLorvovan.Flight);
            GlobalInstance.Instance.droneSetting.flightControlType = 1;
            MotionFlightController motion = Build<MotionFlightController>(scene.uiRoot, "MotionFlightControl");

            SingleScreen single = TestScene.Child(scene.uiRoot, "Single", false).AddComponent<SingleScreen>();
            single.motionFlightControl = motion;
            motion.takeoffAction = (Action)Delegate.CreateDelegate(typeof(Action), single, "TakeoffAction");
            scene.manager.sceneReceiveData = data =>
            {
                if (data[0] == (byte)DataType.State && scene.manager.m_LorvovanState.modeFlight == ModeFlight.Flight && !motion.IsEnabled())
                {
                    motion.EnableControl();
                    motion.SetYaw(Input.gyro.attitude.eulerAngles.z);
                }
            };
            Input.gyro.enabled = true;
            Input.gyro.attitude = Held;
            EngineHost.RunFrames(3);
            return motion;
        }

        MotionDriveController StartDrive()
        {
            scene = new FlightTests();
            scene.Pair(ModeLorvovan.Drive);
            MotionDriveController motion = Build<MotionDriveController>(scene.uiRoot, "MotionDriveControl");
            Input.gyro.enabled = true;
            Input.gyro.attitude = Held;
            EngineHost.RunFrames(3);
            return motion;
        }

        [Fact]
        public void TakeOffAndTiltTheDroneSideways()
        {
            MotionFlightController motion = StartFlight();
            Assert.Null(scene.drone.LastControl);

            motion.ButtonTakeoff();
            Assert.Equal(1, scene.drone.TakeOffCount);
            Assert.True(EngineHost.RunUntil(() => motion.IsEnabled(), 60));
            EngineHost.RunFrames(3);
            Assert.Equal(new sbyte[] { 0, 0, 0, 0 }, scene.drone.LastControl);

            // 20 degrees to the right of the held attitude: 5 are the dead zone, 15 x 2.5 x 0.7
            // (the saved roll speed) = 26.
            Input.gyro.attitude = Tilt('y', 20f);
            EngineHost.RunFrames(3);
            Assert.Equal(new sbyte[] { 26, 0, 0, 0 }, scene.drone.LastControl);

            Input.gyro.attitude = Held;
            EngineHost.RunFrames(3);
            Assert.Equal(new sbyte[] { 0, 0, 0, 0 }, scene.drone.LastControl);
        }

        // Tilt rules of flight: +-5 degrees from the held attitude count as nothing; beyond, the
        // angle less 5 is sent (x 2.5 x speed 0.7); past 45 degrees it is held at 40 (70 sent).
        // Leaning forward is negative pitch.
        [Theory]
        [InlineData('x', 4f, 0, 0)]
        [InlineData('x', 20f, 0, -26)]
        [InlineData('x', -50f, 0, 70)]
        [InlineData('y', -4.5f, 0, 0)]
        [InlineData('y', 60f, 70, 0)]
        public void FlightTiltRules(char axis, float degrees, int roll, int pitch)
        {
            MotionFlightController motion = StartFlight();
            motion.ButtonTakeoff();
            Assert.True(EngineHost.RunUntil(() => motion.IsEnabled(), 60));

            Input.gyro.attitude = Tilt(axis, degrees);
            EngineHost.RunFrames(3);
            Assert.Equal(new sbyte[] { (sbyte)roll, (sbyte)pitch, 0, 0 }, scene.drone.LastControl);
        }

        [Fact]
        public void DriveSteersWithSidewaysTiltAfterTheStartHoldBack()
        {
            MotionDriveController motion = StartDrive();

            motion.PressDrive();
            // 30 degrees to the right: (30 - 5) x 1.34 x 0.7 (the saved drive roll speed) = 23;
            // pitch and yaw are always 0 in drive.
            Input.gyro.attitude = Tilt('y', 30f);
            EngineHost.Advance(0.9f);
            Assert.Null(scene.drone.LastControl);
            EngineHost.Advance(0.3f);
            Assert.Equal(new sbyte[] { 23, 0, 0, 0 }, scene.drone.LastControl);

            // The motion button turns tilt off; pressed again it re-zeroes on the phone as held now.
            motion.PressMotion();
            EngineHost.RunFrames(3);
            Assert.Equal(new sbyte[] { 0, 0, 0, 0 }, scene.drone.LastControl);
            motion.PressMotion();
            EngineHost.RunFrames(3);
            Assert.Equal(new sbyte[] { 0, 0, 0, 0 }, scene.drone.LastControl);
            Input.gyro.attitude = Tilt('y', 30f) * Quaternion.AngleAxis(-20f, Vector3.up);
            EngineHost.RunFrames(3);
            Assert.Equal(new sbyte[] { -14, 0, 0, 0 }, scene.drone.LastControl);

            motion.PressDriveStop();
            int sent = scene.drone.Received.Count;
            EngineHost.Advance(0.3f);
            Assert.DoesNotContain(scene.drone.Received.GetRange(sent, scene.drone.Received.Count - sent), r => r[0] == Stubs.Devices.Drone.TypeControl);
        }

        // Tilt rules of drive: only sideways tilt steers; +-5 degrees count as nothing; beyond, the
        // angle less 5 is sent (x 1.34 x 0.7); past 80 degrees it is held at 75 (70 sent).
        [Theory]
        [InlineData('y', 4f, 0)]
        [InlineData('y', 85f, 70)]
        [InlineData('x', 40f, 0)]
        public void DriveTiltRules(char axis, float degrees, int roll)
        {
            MotionDriveController motion = StartDrive();
            motion.PressDrive();
            Input.gyro.attitude = Tilt(axis, degrees);
            EngineHost.Advance(1.2f);
            Assert.Equal(new sbyte[] { (sbyte)roll, 0, 0, 0 }, scene.drone.LastControl);
        }
    }
}
