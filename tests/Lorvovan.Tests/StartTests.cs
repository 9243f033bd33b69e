using System;
using System.IO;
using LanneBex.Global;
using LanneBex.Menu;
using LanneBex.Security;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The start: Init waits, marks the first run and asks for Intro; Intro saves default settings
    /// on a fresh data folder and loads the saved ones on a later start.
    /// </summary>
    [Collection("Engine")]
    public class StartTests
    {
        static void RunIntro()
        {
            GameObject intro = new GameObject("Intro");
            intro.SetActive(false);
            intro.AddComponent<MeshRenderer>();
            intro.AddComponent<Intro>().offlineVersion = "1.0";
            intro.SetActive(true);
        }

        [Fact]
        public void InitThenIntroWriteDefaultsFirstAndLoadThemLater()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lorvovan-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);

            StateTests.StartApp(dir);
            new GameObject("Init").AddComponent<Init>();
            Assert.True(EngineHost.RunUntil(() => EngineHost.RequestedLevel != null, 200));
            Assert.Equal("Intro", EngineHost.RequestedLevel);
            Assert.True(Time.time > 2f);
            Assert.True(GlobalInstance.Instance.IsFirstRun);

            RunIntro();
            Assert.Equal(3, Directory.GetFiles(dir).Length);
            Assert.Equal(2u, GlobalInstance.Instance.droneSetting.flightControlType);
            Assert.Equal(1, GlobalInstance.Instance.m_Login.UserLv);

            // A setting changed and saved in this run is what the next start applies.
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightControlType.Value = 1;
            SecurityPlayerPrefs.Instance.SaveDroneSetting();
            StateTests.StartApp(dir);
            GlobalInstance.Instance.IsFirstRun = true;
            RunIntro();

            Assert.Equal(1u, GlobalInstance.Instance.droneSetting.flightControlType);
            Assert.Equal("1.0", GlobalInstance.Instance.AppVersion);
            Directory.Delete(dir, true);
        }
    }
}
