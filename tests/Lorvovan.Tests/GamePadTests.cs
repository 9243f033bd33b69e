using System;
using System.Linq;
using Core.Lorvovan.Protocol;
using LanneBex.Control;
using LanneBex.Etc;
using UnityEngine;
using Xunit;
using SingleScreen = LanneBex.Flight.Single;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Hand controllers: the DroneFighter serial controller, whose reports the activity sends to
    /// "Main Bridge" as ReceiveSerialData and the flight controller turns into take-off, Control frames
    /// and landing for the paired drone; and the gamepad mapping wizard (GamePadSetting), which records
    /// the Input Manager axes and buttons of each stick and L1/R1.
    /// </summary>
    [Collection("Engine")]
    public class GamePadTests
    {
        // A DroneFighter report: event at 1, sticks at 3..6 (roll, yaw, throttle, pitch), raw -128..127
        // where -128 is the centre, -1 full up/right and 0 full down/left; the other fields 0.
        static string[] Report(int eventValue, int roll, int yaw, int throttle, int pitch)
        {
            return new[] { "0", eventValue.ToString(), "0", roll.ToString(), yaw.ToString(), throttle.ToString(), pitch.ToString(), "0", "0", "0" };
        }

        [Fact]
        public void DroneFighterTakesOffFliesAndLandsThePairedDrone()
        {
            FlightTests scene = new FlightTests();
            scene.Pair(ModeLorvovan.Flight);
            FlightController flight = scene.BuildFlightController();
            SingleScreen single = TestScene.Child(scene.uiRoot, "Single", false).AddComponent<SingleScreen>();
            single.flightControl = flight;
            flight.takeoffAction = (Action)Delegate.CreateDelegate(typeof(Action), single, "TakeoffAction");
            flight.landingAction = (Action)Delegate.CreateDelegate(typeof(Action), single, "LandingAction");
            scene.manager.sceneReceiveData = data =>
            {
                ModeFlight mode = scene.manager.m_LorvovanState.modeFlight;
                if (data[0] == (byte)DataType.State && (mode == ModeFlight.TakeOff || mode == ModeFlight.Flight) && !flight.IsEnabled())
                    flight.EnableControl();
            };

            // As Single.StartScene: a plugged-in DroneFighter is handed the flight controller's handler.
            scene.activity.DroneFighterAttached = true;
            if (NativeMainBridge.Instance.IsDroneFighterAvailable())
                NativeMainBridge.Instance.StartDroneFighterControl(flight.ReceiveSerialDataAction);
            Assert.True(scene.activity.IsDroneFighterStarted);
            EngineHost.RunFrames(3);

            // Throttle stick up while control is off asks for take-off.
            scene.activity.PushSerial(Report(0, -128, -128, -1, -128));
            EngineHost.Frame();
            Assert.Equal(1, scene.drone.TakeOffCount);
            Assert.True(flight.IsEnabledDroneFighter());
            Assert.True(EngineHost.RunUntil(() => flight.IsEnabled(), 60));

            // Full throttle and full forward pitch (100 each), x 0.7 (the saved speeds); roll and yaw centred.
            scene.activity.PushSerial(Report(0, -128, -128, -1, 0));
            EngineHost.RunFrames(4);
            Assert.Equal(new sbyte[] { 0, 70, 0, 70 }, scene.drone.LastControl);

            // Throttle down alone does not land; with event 2 it does.
            scene.activity.PushSerial(Report(0, -128, -128, 0, -128));
            EngineHost.RunFrames(2);
            Assert.Equal(0, scene.drone.LandingCount);
            scene.activity.PushSerial(Report(2, -128, -128, 0, -128));
            EngineHost.Frame();
            Assert.Equal(1, scene.drone.LandingCount);

            // Unplugged (a one-field report): the touch levers drive the stream again.
            scene.activity.PushSerial("0");
            EngineHost.Frame();
            Assert.False(flight.IsEnabledDroneFighter());
        }

        // The wizard's steps in order: left stick up, down, left, right; right stick the same; L1; R1.
        static readonly string[] Steps =
        {
            "LeverVertical=-1", "LeverVertical=1", "LeverHorizontal=-1", "LeverHorizontal=1",
            "Lever_4th=-1", "Lever_4th=1", "Lever_3rd=-1", "Lever_3rd=1", "Button_5", "Button_6",
        };

        static readonly string[] Arrows =
        {
            "ArrowLeftLeverUp", "ArrowLeftLeverDown", "ArrowLeftLeverLeft", "ArrowLeftLeverRight",
            "ArrowRightLeverUp", "ArrowRightLeverDown", "ArrowRightLeverLeft", "ArrowRightLeverRight",
            "ArrowButtonLOne", "ArrowButtonROne",
        };

        // The setting screen as a scene holds it: the wizard and its ten arrows, hidden.
        static GamePadSetting Wizard()
        {
            EngineHost.Reset();
            GamePadSetting wizard = new GameObject("GamePad Setting").AddComponent<GamePadSetting>();
            foreach (string arrow in Arrows)
                typeof(GamePadSetting).GetField(arrow).SetValue(wizard, TestScene.Child(wizard.gameObject, arrow, false));
            EngineHost.Frame();
            return wizard;
        }

        // One frame of gamepad input ("axis=value;..." or a button name), then the sticks back to centre.
        static void Press(string input)
        {
            string[] parts = input.Split(';');
            foreach (string part in parts)
            {
                string[] kv = part.Split('=');
                if (kv.Length == 2)
                    Input.SetAxis(kv[0], float.Parse(kv[1], System.Globalization.CultureInfo.InvariantCulture));
                else
                    Input.PressButton(part);
            }
            EngineHost.Frame();
            foreach (string part in parts)
                if (part.Contains('='))
                    Input.SetAxis(part.Split('=')[0], 0f);
        }

        static string ShownArrow(GamePadSetting wizard)
        {
            return Arrows.SingleOrDefault(a => ((GameObject)typeof(GamePadSetting).GetField(a).GetValue(wizard)).activeSelf);
        }

        [Fact]
        public void WizardRecordsEachStickAxisWithItsSignAndTheTwoButtons()
        {
            GamePadSetting wizard = Wizard();
            int ended = 0;
            wizard.endSetting = () => ended++;
            Assert.Equal("ArrowLeftLeverUp", ShownArrow(wizard));

            foreach (string step in Steps)
                Press(step);
            Press("Button_6");

            Assert.Equal(1, ended);
            Assert.Null(ShownArrow(wizard));
            Assert.Equal(new object[] { "LeverVertical", -1, "LeverHorizontal", -1, "Lever_4th", -1, "Lever_3rd", -1, "Button_5", "Button_6" },
                new object[] { wizard.LeftLeverVerticalKey, wizard.LeftLeverVerticalValue, wizard.LeftLeverHorizontalKey, wizard.LeftLeverHorizontalValue,
                    wizard.RightLeverVerticalKey, wizard.RightLeverVerticalValue, wizard.RightLeverHorizontalKey, wizard.RightLeverHorizontalValue,
                    wizard.LOneButtonKey, wizard.ROneButtonKey });
        }

        // Inputs a step refuses (its arrow stays; the right input then moves on): a diagonal, a stick
        // short of full throw, the same sign or another axis for the opposite end, an axis already
        // taken, and R1 on L1's button.
        [Theory]
        [InlineData(0, "LeverVertical=-1;LeverHorizontal=-1")]
        [InlineData(0, "LeverVertical=-0.9")]
        [InlineData(1, "LeverVertical=-1")]
        [InlineData(1, "LeverHorizontal=1")]
        [InlineData(2, "LeverVertical=-1")]
        [InlineData(6, "LeverHorizontal=-1")]
        [InlineData(9, "Button_5")]
        public void AStepRefusesInputThatDoesNotFit(int step, string input)
        {
            GamePadSetting wizard = Wizard();
            for (int i = 0; i < step; i++)
                Press(Steps[i]);

            Press(input);
            Assert.Equal(Arrows[step], ShownArrow(wizard));

            Press(Steps[step]);
            Assert.Equal(step + 1 < Arrows.Length ? Arrows[step + 1] : null, ShownArrow(wizard));
        }

        // Single with a gamepad connected (and no DroneFighter) opens the wizard from its prefab;
        // once mapped (Steps: left stick LeverVertical / LeverHorizontal, right stick Lever_4th /
        // Lever_3rd, each -1 at up and at left), the pad flies the drone 5 s later, in mode 2.
        [Fact]
        public void WithAJoystickSingleOpensTheWizardWhoseMappingFliesTheDrone()
        {
            FlightTests scene = new FlightTests();
            scene.Pair(ModeLorvovan.Flight);
            GamePadSetting prefab = new GameObject("GamePadSetting").AddComponent<GamePadSetting>();
            foreach (string arrow in Arrows)
                typeof(GamePadSetting).GetField(arrow).SetValue(prefab, TestScene.Child(prefab.gameObject, arrow, false));
            EngineHost.RegisterPrefab("Common/GamePadSetting", prefab.gameObject);
            Input.joystickNames = new[] { "Gamepad" };
            SingleScreen single = scene.StartSingle();
            EngineHost.Frame();
            GamePadSetting wizard = UnityEngine.Object.FindObjectOfType<GamePadSetting>();
            Assert.Equal("ArrowLeftLeverUp", ShownArrow(wizard));
            foreach (string step in Steps)
                Press(step);
            EngineHost.Frame();
            Assert.Null(UnityEngine.Object.FindObjectOfType<GamePadSetting>());

            FlightController flight = single.flightControl;
            flight.ButtonTakeoff();
            Assert.True(EngineHost.RunUntil(() => flight.IsEnabled(), 60));
            EngineHost.Advance(5f);
            // Left stick full up and half left, right stick full right: throttle 100, yaw -50,
            // roll 100, each x 0.7.
            Input.SetAxis("LeverVertical", -1f);
            Input.SetAxis("LeverHorizontal", -0.5f);
            Input.SetAxis("Lever_3rd", 1f);
            EngineHost.RunFrames(4);
            Assert.Equal(new sbyte[] { 70, 0, -35, 70 }, scene.drone.LastControl);
        }
    }
}
