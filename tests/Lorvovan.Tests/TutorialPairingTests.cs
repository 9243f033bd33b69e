using System.IO;
using LanneBex.Manager;
using LanneBex.Security;
using Lorvovan.AppGuide;
using Lorvovan.Menu;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The pairing tutorial MainMenu starts at the first run (no saved pairing, tutorial not done):
    /// its panels, the quick menu, the Pairing popup from its bundle (hooked by the tutorial), and
    /// the pairing of the simulated drone through the popup's buttons.
    /// </summary>
    [Collection("Engine")]
    public class TutorialPairingTests
    {
        readonly MenuTests menu = new MenuTests();
        TutorialPairing tutorial;
        QuickMenu quickMenu;

        // The main menu at its first run, with the tutorial and Pairing bundles and the tutorial's
        // string table (Data/TutorialPairing.unity3d as shipped).
        void OpenMainMenu(bool savedPairing = false, uint tutorialDone = 0)
        {
            menu.OpenMainMenu(savedPairing, bundles =>
            {
                SecurityPlayerPrefs.Instance.saveTutorial.tutorialPairing.Value = tutorialDone; // as Intro loads it
                TestScene.Bundle(bundles, TutorialPrefab());
                TestScene.Bundle(bundles, PairingPrefab());
                EngineHost.RegisterPrefab("Pairing/BluetoothScanList", TestScene.Prefab<BluetoothScanDevice>("BluetoothScanList").gameObject);
            });
            quickMenu = GameObject.Find("UI Root").GetComponentInChildren<QuickMenu>();
            EngineHost.RunFrames(5);
            GameObject shown = GameObject.Find("Tutorial_Pairing(Clone)");
            tutorial = shown != null ? shown.GetComponent<TutorialPairing>() : null;
        }

        // The tutorial bundle: panels "Tutorial 1".."Tutorial 6" (hidden until the strings load),
        // the texts it swaps, the mask, and the "don't show again" box with its check mark.
        static GameObject TutorialPrefab()
        {
            GameObject root = new GameObject("Tutorial_Pairing");
            root.AddComponent<StringManager>();
            TutorialPairing script = root.AddComponent<TutorialPairing>();
            script.mask = TestScene.Child(root, "Mask");
            script.doNotShowAgain = TestScene.Child(root, "DoNotShowAgain");
            script.checkMark = TestScene.Child(script.doNotShowAgain, "CheckMark", false);
            script.tutorial = new GameObject[6];
            for (int i = 0; i < 6; i++)
                script.tutorial[i] = TestScene.Child(root, "Tutorial " + (i + 1), false);
            foreach (int panel in new[] { 1, 5 })
            {
                GameObject box = TestScene.Child(script.tutorial[panel - 1], "Text Box");
                TestScene.Child(box, "Text " + panel + "-1");
                TestScene.Child(box, "Text " + panel + "-2", false);
            }
            return root;
        }

        // The Pairing bundle: the screen on page one, the later pages and "on" buttons hidden.
        static GameObject PairingPrefab()
        {
            GameObject root = new GameObject("Pairing");
            root.AddComponent<StringManager>();
            Pairing pairing = root.AddComponent<Pairing>();
            pairing.trScanListGrid = TestScene.Child(root, "Grid").transform;
            TestScene.Fill(pairing);
            pairing.main.AddComponent<Animation>();
            foreach (GameObject hidden in new[] { pairing.pageTwo, pairing.pageThree, pairing.pageFour, pairing.pageFive, pairing.searchText, pairing.connectText,
                pairing.buttonChangeNameOn, pairing.buttonConnectOn, pairing.buttonCreateNameOn })
                hidden.SetActive(false);
            return root;
        }

        Pairing ShownPairing()
        {
            GameObject shown = GameObject.Find("Pairing(Clone)");
            return shown != null ? shown.GetComponent<Pairing>() : null;
        }

        static uint StoredFlag()
        {
            StateTests.ClearSingleton(typeof(SecurityPlayerPrefs));
            SecurityPlayerPrefs.Instance.LoadTutorial();
            return SecurityPlayerPrefs.Instance.saveTutorial.tutorialPairing.Value;
        }

        // Through the panels to the quick menu's pairing button; the Pairing popup then opens from
        // its bundle once the menu's close clip ends.
        Pairing ToThePairingPopup(bool doNotShowAgain)
        {
            Assert.True(EngineHost.RunUntil(() => tutorial.tutorial[0].activeSelf, 100));
            if (doNotShowAgain)
                tutorial.ButtonDoNotShow();
            tutorial.ButtonOK();
            tutorial.ButtonOK();
            Assert.True(tutorial.tutorial[1].activeSelf);
            tutorial.ButtonQuickMenu();
            Assert.True(quickMenu.IsShow());
            EngineHost.Advance(1f);
            Assert.True(tutorial.tutorial[2].activeSelf);
            Assert.False(tutorial.mask.activeSelf);

            tutorial.ButtonPairing();
            Assert.True(tutorial.tutorial[3].activeSelf);
            Assert.True(quickMenu.GetComponent<Animation>().IsPlaying("QuickMenu_Close"));
            quickMenu.CloseView(); // the close clip's end event
            Pairing pairing = null;
            Assert.True(EngineHost.RunUntil(() => (pairing = ShownPairing()) != null, 100));
            EngineHost.Advance(0.2f); // the tutorial finds the popup and hooks it
            return pairing;
        }

        [Fact]
        public void TutorialLeadsThroughThePairingPopupToAPairedDrone()
        {
            OpenMainMenu();
            Assert.NotNull(tutorial);

            Pairing pairing = ToThePairingPopup(true);
            pairing.ButtonBluetooth();
            Assert.False(tutorial.tutorial[3].activeSelf);
            Assert.True(EngineHost.RunUntil(() => tutorial.tutorial[4].activeSelf, 300)); // the scan found the drone

            BluetoothScanDevice row = pairing.trScanListGrid.GetComponentsInChildren<BluetoothScanDevice>()[0];
            Assert.Equal(MenuTests.DroneAddress, row.GetAddress());
            row.SendMessage("OnClick");
            Assert.True(GameObject.Find("Tutorial_Pairing(Clone)/Tutorial 5/Text Box/Text 5-2").activeSelf);
            pairing.ButtonConnect();
            Assert.True(tutorial.tutorial[5].activeSelf); // the success panel
            Assert.True(EngineHost.RunUntil(() => PairingManager.instance.pairingMode == PairingManager.PairingMode.PairingBluetooth, 100));
            Assert.True(pairing.main.GetComponent<Animation>().IsPlaying("Pairing_close"));
            pairing.EndCloseAni(); // the close clip's end event
            Assert.True(tutorial.tutorial[5].activeSelf);

            // After 2 s the tutorial ends: MainMenu's end action frees it.
            EngineHost.Advance(2f);
            Assert.True(GameObject.Find("Tutorial_Pairing(Clone)") == null);
            Assert.True(ShownPairing() == null);
            Assert.Equal(MenuTests.DroneAddress, LanneBex.Global.GlobalInstance.Instance.PairingDevice.address);
            Assert.Equal(1u, StoredFlag());
        }

        // "Don't show again" toggles; left unchecked, nothing is stored, and a popup closed without
        // pairing ends the tutorial.
        [Fact]
        public void UncheckedBoxStoresNothingAndCancelEndsTheTutorial()
        {
            OpenMainMenu();
            Assert.True(EngineHost.RunUntil(() => tutorial.tutorial[0].activeSelf, 100));
            tutorial.ButtonDoNotShow();
            Assert.True(tutorial.checkMark.activeSelf);
            tutorial.ButtonDoNotShow();
            Assert.False(tutorial.checkMark.activeSelf);

            Pairing pairing = ToThePairingPopup(false);
            Assert.False(SecurityPlayerPrefs.Instance.IsExistTutorial());
            pairing.ButtonPageOneCancel();
            Assert.True(GameObject.Find("Tutorial_Pairing(Clone)") == null);
            Assert.Equal(0u, StoredFlag());
        }

        // The tutorial starts only at a first run with no saved pairing and the tutorial not done.
        [Theory]
        [InlineData(true, 0u)]
        [InlineData(false, 1u)]
        public void NoTutorialOnceADroneIsSavedOrItIsDone(bool savedPairing, uint tutorialDone)
        {
            OpenMainMenu(savedPairing, tutorialDone);
            Assert.Null(tutorial);
        }
    }
}
