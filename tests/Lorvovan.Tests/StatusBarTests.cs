using Core.Lorvovan.Protocol;
using LanneBex.Global;
using LanneBex.Manager;
using Lorvovan.Menu;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The status bar on the main menu at the first run (MenuTests.OpenMainMenu): it starts BLE,
    /// reconnects the saved drone, shows battery and signal from its State reports, and looks for the
    /// drone again in the background after a lost link.
    /// </summary>
    [Collection("Engine")]
    public class StatusBarTests
    {
        readonly MenuTests scene = new MenuTests();

        bool Paired()
        {
            return PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingBluetooth;
        }

        [Fact]
        public void FirstRunReconnectsTheSavedDroneAndShowsItsState()
        {
            scene.drone.Battery = 57;
            scene.OpenMainMenu(true);
            Assert.True(EngineHost.RunUntil(Paired, 300));
            Assert.True(LanneBex.Global.GlobalInstance.Instance.IsBleStartUp);
            Assert.Equal("My drone", LanneBex.Global.GlobalInstance.Instance.PairingDevice.name);

            EngineHost.Advance(1f);
            StatusBar bar = scene.statusBar;
            Assert.True(bar.signalOn.activeSelf);
            Assert.False(bar.signalOff.activeSelf);
            Assert.Equal("Battery_05", bar.batteryNum_TenSpr.spriteName);
            Assert.Equal("Battery_07", bar.batteryNum_OneSpr.spriteName);
            Assert.Equal(0.57f, bar.batteryGaugeSpr.fillAmount, 3);
            Assert.True(bar.iconGuard.activeSelf);
            Assert.True(bar.lorvovanGuardModel.gameObject.activeSelf);
        }

        // The shown battery: digits (tens hidden below 10, "100" at 100), LED green above 70, orange
        // above 30, else red; the gauge clip is replayed for the new tens (10 at the least) and not
        // while the tens stay those of the last clip (100 right after connecting).
        [Theory]
        [InlineData(100, "Battery_00", "Battery_00", "Battery_led_green", null)]
        [InlineData(71, "Battery_07", "Battery_01", "Battery_led_green", "Battery_per_70")]
        [InlineData(70, "Battery_07", "Battery_00", "Battery_led_orange", "Battery_per_70")]
        [InlineData(31, "Battery_03", "Battery_01", "Battery_led_orange", "Battery_per_30")]
        [InlineData(30, "Battery_03", "Battery_00", "Battery_led_red", "Battery_per_30")]
        [InlineData(5, null, "Battery_05", "Battery_led_red", "Battery_per_10")]
        public void BatteryLevelPicksDigitsLedAndGaugeClip(int battery, string ten, string one, string led, string clip)
        {
            scene.drone.Battery = (byte)battery;
            scene.OpenMainMenu(true);
            Assert.True(EngineHost.RunUntil(Paired, 300));
            EngineHost.Advance(1f);

            StatusBar bar = scene.statusBar;
            Assert.Equal(battery == 100, bar.batteryNum_HundredSpr.enabled);
            Assert.Equal(ten != null, bar.batteryNum_TenSpr.enabled);
            if (ten != null)
                Assert.Equal(ten, bar.batteryNum_TenSpr.spriteName);
            Assert.Equal(one, bar.batteryNum_OneSpr.spriteName);
            Assert.Equal(led, bar.batteryLedSpr.spriteName);
            Animation gauge = bar.batteryPoint.GetComponent<Animation>();
            if (clip == null)
                Assert.False(gauge.isPlaying);
            else
                Assert.True(gauge.IsPlaying(clip));
        }

        // A lost link: the bar goes to "no signal" and says so; the drone is connected again in the
        // background, and the bar shows it and opens the mode picker.
        [Fact]
        public void LostLinkIsReconnectedInTheBackground()
        {
            scene.OpenMainMenu(true);
            Assert.True(EngineHost.RunUntil(Paired, 300));
            Assert.True(EngineHost.RunUntil(() => MenuTests.ShownModeChange() != null, 30));

            scene.plugin.Drop(scene.drone);
            EngineHost.Frame();
            StatusBar bar = scene.statusBar;
            Assert.True(bar.signalOff.activeSelf);
            Assert.False(bar.batteryGaugeSpr.enabled);
            Assert.Equal("The drone has been disconnected.", MenuTests.ShownPopup().messageLabel.text);
            Assert.True(MenuTests.ShownModeChange() == null);

            EngineHost.Advance(6f);
            Assert.True(Paired());
            Assert.True(bar.signalOn.activeSelf);
            Assert.True(bar.batteryGaugeSpr.enabled);
            Assert.NotNull(MenuTests.ShownModeChange());
        }

        // A returning user's start while the web server holds a newer version (read as Intro asks):
        // the saved drone is reconnected first, and the update prompt shows once that pairing is over.
        [Fact]
        public void UpdatePromptShowsAfterTheSavedDroneIsReconnected()
        {
            using (WebServer web = new WebServer { AndroidVersion = 7 })
            {
                scene.OpenMainMenu(true, bundles =>
                {
                    EngineHost.HostMap["203.0.113.10"] = "127.0.0.1:" + web.Port;
                    GlobalInstance.Instance.IsCheckUpdateVersion = true;
                });
                Assert.True(EngineHost.RunUntil(Paired, 300));
                Assert.True(TestScene.RunUntil(() => MenuTests.ShownPopup() != null));
                Assert.Equal(7, GlobalInstance.Instance.WebVersionCode);
                Assert.Equal("A new version is available. Update now?", MenuTests.ShownPopup().messageLabel.text);
            }
        }

        // The saved drone is not in range at the start: the bar says so, and it is connected once it
        // is found by the background scan.
        [Fact]
        public void SavedDroneNotFoundAtStartIsFoundLaterInTheBackground()
        {
            scene.drone.PoweredOn = false;
            scene.OpenMainMenu(true);
            Assert.True(EngineHost.RunUntil(() => MenuTests.ShownPopup() != null, 300));
            Assert.Equal("No drone was found.", MenuTests.ShownPopup().messageLabel.text);
            Assert.False(Paired());

            scene.drone.PoweredOn = true;
            EngineHost.Advance(10f);
            Assert.True(Paired());
            Assert.True(scene.statusBar.signalOn.activeSelf);
        }
    }
}
