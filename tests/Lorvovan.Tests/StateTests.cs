using System;
using System.IO;
using System.Reflection;
using Stubs.Devices;
using LanneBex.Etc;
using LanneBex.Security;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Encrypted save files through the native bridge and the activity, and the tamper-checked values.
    /// </summary>
    [Collection("Engine")]
    public class StateTests
    {
        // A new app start on the Android stand-in with this data folder: the engine and the
        // save-file singletons start empty, as they do in a new process.
        internal static AndroidActivity StartApp(string dataFolder)
        {
            // Engine state goes first, then the singletons, and only then are the platform and
            // data folder set, so nothing from the previous run's folder survives into the new
            // start.
            EngineHost.Reset();
            ClearSingleton(typeof(SecurityPlayerPrefs));
            ClearSingleton(typeof(NativeMainBridge));
            ClearSingleton(typeof(LanneBex.Global.GlobalInstance));
            ClearSingleton(typeof(LanneBex.Manager.ItemManager));
            Application.platform = RuntimePlatform.Android;
            Application.persistentDataPath = dataFolder;
            return AndroidActivity.Register();
        }

        internal static void ClearSingleton(Type type)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;
            // The type must declare a static field named _instance or instance; with neither,
            // instance is null and SetValue throws.
            FieldInfo instance = type.GetField("_instance", flags) ?? type.GetField("instance", flags);
            instance.SetValue(null, null);
            // _isInitComplete is optional: it is reset to false only on types that declare it.
            FieldInfo init = type.GetField("_isInitComplete", flags);
            if (init != null)
                init.SetValue(null, false);
        }

        static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test works in its own
            // empty folder.
            string dir = Path.Combine(Path.GetTempPath(), "lorvovan-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void SavedSettingsComeBackEqualAfterALoad()
        {
            string dir = NewFolder();
            StartApp(dir);
            SecurityPlayerPrefs prefs = SecurityPlayerPrefs.Instance;
            Assert.False(prefs.IsExistDroneSetting());

            prefs.saveDroneSetting.flightControlType.Value = 1;
            prefs.saveDroneSetting.resolution.Value = 2;
            prefs.saveDroneSetting.flightSpeedPitch.Value = 0.35f;
            prefs.saveDroneSetting.flightTrimRoll.Value = -7;
            prefs.saveDroneSetting.driveArmColorGreen.Value = 128;
            prefs.saveVoiceControl.voiceRegist.Value = 9;
            prefs.saveVoiceControl.wordTakeoff.Add("take off");
            prefs.saveVoiceControl.wordHover.Add("hover");
            prefs.saveVoiceControl.wordHover.Add("wait");
            prefs.SaveDroneSetting();
            prefs.SaveVoiceControl();

            // The files are encrypted: the plain text is not in them.
            string[] files = Directory.GetFiles(dir);
            // Two saves, two files: one for the drone settings and one for the voice control
            // words.
            Assert.Equal(2, files.Length);
            foreach (string file in files)
                Assert.DoesNotContain("take off", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(file)));

            StartApp(dir);
            prefs = SecurityPlayerPrefs.Instance;
            // Right after the restart the value is still 2, not the saved 1, so the saved values
            // come from the load calls below and not from the restart itself.
            Assert.Equal(2u, prefs.saveDroneSetting.flightControlType.Value);
            Assert.True(prefs.IsExistDroneSetting());
            prefs.LoadDroneSetting();
            prefs.LoadVoiceControl();

            Assert.Equal(1u, prefs.saveDroneSetting.flightControlType.Value);
            Assert.Equal(2u, prefs.saveDroneSetting.resolution.Value);
            Assert.Equal(0.35f, prefs.saveDroneSetting.flightSpeedPitch.Value);
            Assert.Equal(-7, prefs.saveDroneSetting.flightTrimRoll.Value);
            Assert.Equal(128, prefs.saveDroneSetting.driveArmColorGreen.Value);
            // flightEyeColorRed was never set, so 255 is its default kept through the save and
            // load.
            Assert.Equal(255, prefs.saveDroneSetting.flightEyeColorRed.Value);
            Assert.Equal(9, prefs.saveVoiceControl.voiceRegist.Value);
            Assert.Equal(new[] { "take off" }, prefs.saveVoiceControl.wordTakeoff);
            Assert.Equal(new[] { "hover", "wait" }, prefs.saveVoiceControl.wordHover);
            Assert.Empty(prefs.saveVoiceControl.wordLanding);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Expected values are boxed with the exact type Value returns, because Assert.Equal on
        /// objects uses Equals and a boxed int 200 would not equal a boxed byte 200.
        /// </summary>
        public static TheoryData<object, object> TamperCases = new TheoryData<object, object>
        {
            { new SecurityInt32(-42), -42 },
            { new SecurityUInt32(4000000000u), 4000000000u },
            { new SecurityByte(200), (byte)200 },
            { new SecurityFloat(0.7f), 0.7f },
            { new SecurityString("player@example.com"), "player@example.com" },
        };

        [Theory]
        [MemberData(nameof(TamperCases))]
        public void ATamperedValueQuitsTheApp(object secured, object expected)
        {
            PropertyInfo value = secured.GetType().GetProperty("Value");
            FieldInfo stored = secured.GetType().GetField("_value", BindingFlags.NonPublic | BindingFlags.Instance);
            // QuitRequested is shared engine state, so it is cleared first or an earlier case
            // could satisfy the last assert.
            EngineHost.QuitRequested = false;

            Assert.Equal(expected, value.GetValue(secured));
            Assert.False(EngineHost.QuitRequested);

            // The lowest bit of the stored field is flipped: XOR 1 for int or uint, otherwise the
            // field must be a string, or the cast below throws.
            object raw = stored.GetValue(secured);
            if (raw is int)
                stored.SetValue(secured, (int)raw ^ 1);
            else if (raw is uint)
                stored.SetValue(secured, (uint)raw ^ 1u);
            else
            {
                string s = (string)raw;
                // The string must be non-empty; only its last character is changed, by flipping
                // that character's lowest bit.
                stored.SetValue(secured, s.Substring(0, s.Length - 1) + (char)(s[s.Length - 1] ^ 1));
            }
            // The value read here is ignored: reading it is what runs the check that requests the
            // quit.
            value.GetValue(secured);

            Assert.True(EngineHost.QuitRequested);
        }
    }
}
