using System;
using System.IO;
using LanneBex.Control;
using LanneBex.Manager;
using LanneBex.Tutorial;
using Lorvovan.Menu;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The tutorial simulator opened from SimulatorMenu's first stage: TutorialMain's camera intro, then
    /// the first lesson flown with the on-screen controls, the drone moved by the engine stand-in's
    /// physics and landing through the pad's collision.
    /// </summary>
    [Collection("Engine")]
    public class TutorialTests
    {
        readonly MenuTests menu = new MenuTests();

        // The Tutorial bundle: TutorialMain with its hints and landing count, and the "Simulator Control"
        // with its levers (left and right halves of the screen), buttons, drag targets and 25-step gauges.
        static GameObject TutorialPrefab()
        {
            GameObject root = new GameObject("Tutorial");
            TutorialMain main = root.AddComponent<TutorialMain>();
            main.maxLoadAssetCount = 1; // the quick menu
            main.m_LandingCount = TestScene.Child(root, "LandingCount", false);
            main.m_LandingCount.AddComponent<Animation>();
            main.handButtonGuide = TestScene.Child(root, "HandButton", false);
            main.handLeverGuide = TestScene.Child(root, "HandLever", false);
            main.handLeverGuide.AddComponent<Animation>();

            GameObject go = TestScene.Child(root, "Simulator Control");
            go.AddComponent<Animation>();
            SimulatorController control = main.m_DroneController = go.AddComponent<SimulatorController>();
            control.leftLeverArea = FlightTests.Area(go, "LeftArea", -Screen.width / 4f);
            control.rightLeverArea = FlightTests.Area(go, "RightArea", Screen.width / 4f);
            control.leftLever = FlightTests.Lever(go, "LeftLever", -Screen.width / 4f);
            control.rightLever = FlightTests.Lever(go, "RightLever", Screen.width / 4f);
            control.m_trIndicatorRoll = TestScene.Child(go, "Roll").transform;
            control.m_trIndicatorPitchUp = TestScene.Child(go, "PitchUp").transform;
            control.m_trIndicatorPitchDown = TestScene.Child(go, "PitchDown").transform;
            control.m_LeftLeverGauge = new GameObject[25];
            control.m_RightLeverGauge = new GameObject[25];
            for (int i = 0; i < 25; i++)
            {
                control.m_LeftLeverGauge[i] = TestScene.Child(go, "Left " + i, false);
                control.m_RightLeverGauge[i] = TestScene.Child(go, "Right " + i, false);
            }
            TestScene.Fill(control);
            control.m_DragStart.AddComponent<Animation>();
            control.m_DragStart.AddComponent<DragButton>().closeAniName = "Drag_close";
            return root;
        }

        static BoxCollider Box(GameObject go, Vector3 at, Vector3 size)
        {
            go.transform.localPosition = at;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            return box;
        }

        // The scene's own objects, as its loader leaves them: camera rig, appear effect, the floor, the drone
        // (0.2 x 0.04 x 0.2, resting on the floor) and the eight pads, each with its landing point, arrow and
        // a star at the lesson's hover height.
        static Transform BuildScene(out HeliPad heliPad)
        {
            TestScene.Child(new GameObject("RootCamera"), "MainCamera").AddComponent<Camera>();
            new GameObject("AppearEffect");
            new GameObject("GlobalTutorial").AddComponent<GlobalTutorial>();
            Box(new GameObject("Floor"), new Vector3(0f, -0.05f, 0f), new Vector3(10f, 0.1f, 10f));

            GameObject drone = new GameObject("Tutorial_Drone(Clone)");
            Box(drone, new Vector3(0f, 0.02f, -0.5f), new Vector3(0.2f, 0.04f, 0.2f));
            drone.AddComponent<Rigidbody>();
            TutorialDrone script = drone.AddComponent<TutorialDrone>();
            script.Prop1 = TestScene.Child(drone, "Prop1");
            script.Prop2 = TestScene.Child(drone, "Prop2");
            script.Prop3 = TestScene.Child(drone, "Prop3");
            script.Prop4 = TestScene.Child(drone, "Prop4");
            foreach (GameObject prop in new[] { script.Prop1, script.Prop2, script.Prop3, script.Prop4 })
                prop.AddComponent<AudioSource>();

            FlightGuide guide = new GameObject("FlightGuide(Clone)").AddComponent<FlightGuide>();
            guide.m_Arrow = TestScene.Child(guide.gameObject, "Arrow");
            guide.m_Arrow.AddComponent<Animation>();
            guide.arrowUP = "Arrow_Up"; guide.arrowDown = "Arrow_Down"; guide.arrowFront = "Arrow_Front";
            guide.arrowBack = "Arrow_Back"; guide.arrowLeft = "Arrow_Left"; guide.arrowRight = "Arrow_Right";

            GameObject pads = new GameObject("HeliPad(Clone)");
            heliPad = pads.AddComponent<HeliPad>();
            pads.AddComponent<HeliPadGuide>();
            heliPad.sndSfx = TestScene.Child(pads, "Sfx").AddComponent<AudioSource>();
            heliPad.height = new Transform[8];
            EngineHost.RegisterPrefab("Tutorial/GoldStar_Effect", new GameObject("GoldStar_Effect"));
            for (int i = 0; i < 8; i++)
            {
                heliPad.m_HeliPad[i] = TestScene.Child(pads, "Pad " + i);
                Box(heliPad.m_HeliPad[i], Vector3.zero, new Vector3(0.3f, 0.0024f, 0.3f));
                heliPad.m_HeliPad[i].AddComponent<HeliPoint>();
                heliPad.height[i] = heliPad.m_HeliPad[i].transform;
                heliPad.helipadArrow[i] = TestScene.Child(pads, "Arrow " + i);
                heliPad.helipadStar[i] = TestScene.Child(heliPad.m_HeliPad[i], "Star");
                Box(heliPad.helipadStar[i], new Vector3(0f, 0.9f, 0f), new Vector3(0.1f, 0.1f, 0.1f));
                heliPad.helipadStar[i].AddComponent<MeshRenderer>();
                heliPad.helipadStar[i].AddComponent<HeliPadStar>();
            }
            return drone.transform;
        }

        // A finger put down on one lever's area (NGUI's press calls the drag handler) and moved by the
        // offset until the lesson gets there; then lifted (the release handler).
        static void Hold(Action press, Action release, float screenX, Vector2 by, Func<bool> until)
        {
            Vector2 at = new Vector2(screenX, Screen.height / 2f);
            Input.touches = new[] { new Touch { fingerId = 0, position = at, phase = TouchPhase.Began } };
            press();
            Input.touches = new[] { new Touch { fingerId = 0, position = at + by, phase = TouchPhase.Moved } };
            Assert.True(EngineHost.RunUntil(until, 300));
            Input.touches = new Touch[0];
            release();
        }

        // A drone resting on a landing point while the scene still loads, before the point has found
        // the tutorial: the contact is left unreported, and nothing throws.
        [Fact]
        public void AContactWhileTheSceneLoadsIsLeftUnreported()
        {
            EngineHost.Reset();
            Box(new GameObject("Pad"), Vector3.zero, new Vector3(0.3f, 0.0024f, 0.3f)).gameObject.AddComponent<HeliPoint>();
            Box(new GameObject("Drone"), new Vector3(0f, 0.0212f, 0f), new Vector3(0.2f, 0.04f, 0.2f)).gameObject.AddComponent<Rigidbody>();
            TextWriter errors = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                EngineHost.RunFrames(2); // within the point's first 0.1 s wait
            }
            finally
            {
                Console.SetError(errors);
            }
            Assert.DoesNotContain("Exception", log.ToString());
        }

        [Fact]
        public void FirstLessonTakesOffClimbsFliesToThePadAndLands()
        {
            menu.OpenMainMenu(false, bundles => TestScene.Bundle(bundles, TutorialPrefab()));
            menu.OpenSimulatorMenu().stage[0].ButtonIcon();
            Assert.Equal("Tutorial", EngineHost.RequestedLevel);

            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_TUTORIAL, "Tutorial");
            LanneBex.Common.FadeScreen fade = TestScene.Scene("Tutorial", null, 1, out GameObject uiRoot);
            uiRoot.transform.Find("Camera").gameObject.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
            TestScene.Prefab<StatusBar>("StatusBar").transform.parent = uiRoot.transform;
            Transform drone = BuildScene(out HeliPad heliPad);
            Assert.True(EngineHost.RunUntil(() => fade.GetComponent<Animation>().IsPlaying("FadeScreen"), 300));
            fade.EndFade(); // the fade clip's end event

            // The camera pulls back until it stands exactly 1.6 high; then the take-off hint runs.
            GlobalTutorial tutorial = GlobalTutorial.instance;
            Assert.True(EngineHost.RunUntil(() => !tutorial.IsReady, 900));
            Assert.Equal(99, tutorial.TutorialStep);
            Assert.Equal(0.02f, drone.position.y, 3); // at rest on the floor

            SimulatorController control = uiRoot.GetComponentInChildren<SimulatorController>();
            control.PressTakeoff();
            control.OnTakeoffDragOut();
            control.ReleaseTakeoff();
            Assert.Equal(1, tutorial.TutorialStep);
            float left = Screen.width / 4f, right = Screen.width * 3f / 4f, pad = heliPad.height[0].position.y;
            // Full throttle lifts it to 0.9 over the pad's height; then forward, right, and down onto the pad.
            Hold(control.OnLeftLeverDrag, control.OnLeftLeverRelease, left, new Vector2(0f, 200f), () => tutorial.TutorialStep == 2);
            Assert.True(drone.position.y >= pad + 0.9f);
            Hold(control.OnRightLeverDrag, control.OnRightLeverRelease, right, new Vector2(0f, 200f), () => tutorial.TutorialStep == 3);
            Hold(control.OnRightLeverDrag, control.OnRightLeverRelease, right, new Vector2(200f, 0f), () => tutorial.TutorialStep == 4);
            Assert.False(heliPad.helipadStar[0].GetComponent<HeliPadStar>().IsEnable()); // flown through
            Hold(control.OnLeftLeverDrag, control.OnLeftLeverRelease, left, new Vector2(0f, -200f), () => tutorial.TutorialStep == 5);

            // The stop drag ends the flight; resting on the pad for 3.5 s moves the lesson on to the
            // second take-off.
            control.PressFlightStop();
            control.OnStopDragOut();
            control.ReleaseFlightStop();
            Assert.True(EngineHost.RunUntil(() => tutorial.TutorialStep == 7, 200));
            Assert.Equal(1, tutorial.HeliPadNum);
            Assert.Equal(pad + 0.0012f + 0.02f, drone.position.y, 3);
            Assert.Equal(heliPad.height[0].position.x, drone.position.x, 3);
        }
    }
}
