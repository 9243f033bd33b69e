using System.IO;
using Lorvovan.Menu;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Security;
using Stubs.Devices;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The settings screen (Lorvovan.Menu.Setting), opened by the quick menu from its bundle over a
    /// paired drone: colour sliders preview on the drone, Apply saves the values and sends trims and
    /// colours, closing sends the trims again.
    /// </summary>
    [Collection("Engine")]
    public class SettingTests
    {
        Drone drone;
        QuickMenu quickMenu;
        Setting setting;

        // A drone in Flight mode (paired unless told otherwise), the main menu's UI root with its
        // camera and the quick menu, and the settings bundle the quick menu opens.
        void OpenScreen(bool paired = true, float trimMax = 100f)
        {
            drone = new Drone("LanneBex_01", "C3:20:DF:00:00:01", -48);
            PairingTests pairing = new PairingTests();
            pairing.Start(drone);
            if (paired)
            {
                pairing.ScanAndConnectFirst();
                GlobalInstance.Instance.ApplyDroneSetting();
            }
            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_MAINMENU, "MainMenu");

            string bundles = Path.Combine(Application.persistentDataPath, "bundles");
            Directory.CreateDirectory(bundles);
            GlobalInstance.Instance.BundlePath = bundles;
            // The settings prefab: its inspector objects and sliders, the mode selector sprites,
            // its animation and the text table holder; trim sliders span -trimMax..trimMax.
            Setting prefab = new GameObject("Setting").AddComponent<Setting>();
            prefab.gameObject.AddComponent<Animation>();
            prefab.gameObject.AddComponent<StringManager>();
            TestScene.Fill(prefab);
            foreach (GameObject selector in new[] { prefab.controlDriveModeOne, prefab.controlDriveModeTwo, prefab.controlDriveModeThree, prefab.controlFlightModeOne, prefab.controlFlightModeTwo })
                selector.AddComponent<UISprite>();
            foreach (UISlider trim in new[] { prefab.trimDriveRollSlider, prefab.trimFlightPitchSlider, prefab.trimFlightRollSlider, prefab.trimFlightThrottleSlider, prefab.trimFlightYawSlider })
                trim.parameterMaxValue = trimMax;
            TestScene.Bundle(bundles, prefab.gameObject);

            new GameObject("Load Manager").AddComponent<LoadSceneManager>().enabled = false;
            GameObject uiRoot = new GameObject("UI Root");
            TestScene.Child(uiRoot, "Camera").AddComponent<UICamera>();
            // The quick menu, as the menu scene has it once loaded.
            quickMenu = TestScene.Prefab<QuickMenu>("QuickMenu(Clone)");
            quickMenu.gameObject.AddComponent<Animation>();
            quickMenu.transform.parent = uiRoot.transform;
            EngineHost.Frame();
            Open();
        }

        // The Setting button closes the menu; the end of its close animation opens the screen.
        void Open()
        {
            quickMenu.ButtonSetting();
            quickMenu.CloseView();
            Assert.True(EngineHost.RunUntil(() => (setting = Object.FindObjectOfType<Setting>()) != null, 30));
            EngineHost.Frame();
        }

        // Back, then the end of the close animation frees the screen.
        void Close()
        {
            setting.ButtonBack();
            setting.SendMessage("CloseView");
            EngineHost.Frame();
        }

        // How many frames of a type reached the drone.
        int Count(byte type)
        {
            return drone.Received.FindAll(f => f[0] == type).Count;
        }

        // Another camera resolution, picked alone, can be applied and is saved.
        [Fact]
        public void AResolutionPickedAloneIsAppliedAndSaved()
        {
            OpenScreen();
            setting.ButtonApply();
            Assert.False(setting.buttonControlApplyOn.activeSelf);
            setting.ButtonVGA();
            Assert.True(setting.buttonControlApplyOn.activeSelf);
            setting.ButtonApply();
            Assert.Equal(2u, SecurityPlayerPrefs.Instance.saveDroneSetting.resolution.Value);
        }

        [Fact]
        public void SlidersPreviewColoursApplySendsAndSavesAndANewStartLoadsThem()
        {
            OpenScreen();
            string dataFolder = Application.persistentDataPath;
            Assert.Equal(0.5f, setting.trimFlightPitchSlider.value);
            Assert.Equal(1f, setting.colorFlightEyeRedSlider.value);

            // A colour slider previews the flight eye and arm colours at once.
            setting.SlideFlightEyeColorGreen("128");
            Assert.Equal(new byte[] { 255, 128, 0 }, drone.EyeColor);
            Assert.Equal(new byte[] { 255, 0, 0 }, drone.ArmColor);

            // Trim and speed sliders only wait for Apply.
            setting.SlideFlightTrimPitch("-40");
            setting.SlideFlightTrimYaw("12");
            setting.SlideFlightSpeedThrottle("55%");
            Assert.True(setting.buttonTrimApplyOn.activeSelf);
            Assert.Equal(0, Count(Drone.TypeTrimAll));

            setting.ButtonApply();
            Assert.Equal(new short[] { 0, -40, 12, 0, 0 }, drone.Trim);
            Assert.Equal(1, Count(Drone.TypeLedModeDefaultColor2));
            Assert.False(setting.buttonTrimApplyOn.activeSelf);

            // Closing frees the screen, and the trims go out again half a second later.
            Close();
            EngineHost.Advance(0.6f);
            Assert.Null(Object.FindObjectOfType<Setting>());
            Assert.Equal(2, Count(Drone.TypeTrimAll));

            StateTests.StartApp(dataFolder);
            SecurityPlayerPrefs.Instance.LoadDroneSetting();
            SecurityPlayerPrefs.PlayerPrefsSetting saved = SecurityPlayerPrefs.Instance.saveDroneSetting;
            Assert.Equal(-40, saved.flightTrimPitch.Value);
            Assert.Equal(12, saved.flightTrimYaw.Value);
            Assert.Equal(128, saved.flightEyeColorGreen.Value);
            Assert.Equal(0.55f, saved.flightSpeedThrottle.Value);
        }

        // A trim label is saved as that trim; the next opening puts its slider at
        // 0.5 + trim / max / 2 (zero trim at the centre).
        [Theory]
        [InlineData(100, 100f, 1f)]
        [InlineData(-25, 50f, 0.25f)]
        public void AnAppliedTrimComesBackOnItsSlider(short trim, float max, float value)
        {
            OpenScreen(false, max);
            setting.SlideFlightTrimRoll(trim.ToString());
            setting.ButtonApply();
            Assert.Equal(trim, SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimRoll.Value);
            Close();

            Open();
            Assert.Equal(value, setting.trimFlightRollSlider.value, 4);
            Assert.Equal(0.5f, setting.trimFlightPitchSlider.value);
        }

        // Colour previews go out at most once per 0.05 s; a change inside that window is held and
        // goes out with the next one. Back puts the applied colours back on the drone.
        [Fact]
        public void ColourPreviewIsThrottledAndBackRestoresTheAppliedColours()
        {
            OpenScreen();
            setting.SlideFlightEyeColorGreen("10");
            setting.SlideFlightEyeColorGreen("20");
            Assert.Equal(new byte[] { 255, 10, 0 }, drone.EyeColor);

            EngineHost.Advance(0.1f);
            setting.SlideFlightArmColorBlue("30");
            Assert.Equal(new byte[] { 255, 20, 0 }, drone.EyeColor);
            Assert.Equal(new byte[] { 255, 0, 30 }, drone.ArmColor);

            Close();
            Assert.Equal(new byte[] { 255, 0, 0 }, drone.EyeColor);
            Assert.Equal(new byte[] { 255, 0, 0 }, drone.ArmColor);
        }

        // Default resets the visible tab's colours at once and the other tab's on Apply.
        [Fact]
        public void DefaultColourIsAppliedToBothModes()
        {
            OpenScreen(false);
            setting.TabControlDrive();
            setting.SlideDriveEyeColorRed("200");
            setting.TabControlFlight();
            setting.SlideFlightArmColorGreen("90");

            setting.ButtonDefaultColor();
            setting.ButtonApply();
            SecurityPlayerPrefs.PlayerPrefsSetting saved = SecurityPlayerPrefs.Instance.saveDroneSetting;
            Assert.Equal(new byte[] { 0, 0, 255 }, new[] { saved.driveEyeColorRed.Value, saved.driveEyeColorGreen.Value, saved.driveEyeColorBlue.Value });
            Assert.Equal(new byte[] { 255, 0, 0 }, new[] { saved.flightArmColorRed.Value, saved.flightArmColorGreen.Value, saved.flightArmColorBlue.Value });
        }
    }
}
