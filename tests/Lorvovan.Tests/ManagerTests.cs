/*
 * Tests two managers in isolation: ExcelReader loading a gzip-compressed tab table from a swapped
 * Resources folder, and PopupManager building popups from registered prefabs over a UI camera and
 * root. GzipTable and PopupPrefab make the inputs those managers load, and OpenPopupManager starts
 * the app in a fresh folder before creating the manager. The popup tests fire the close clip's end
 * event and move the clock by hand, then check which action ran and that input went back to the
 * Default layer.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using LanneBex.Common;
using LanneBex.Etc;
using LanneBex.Manager;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Tables and popups of the managers.
    /// </summary>
    [Collection("Engine")]
    public class ManagerTests
    {
        // A table as the tools write it: gzip of "rows\tcols\t" and the cells, tab-separated.
        static byte[] GzipTable(string text)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so disposing the gzip stream, which writes its final block, leaves
            // the memory stream open for ToArray.
            using (GZipStream gz = new GZipStream(ms, CompressionLevel.Optimal, true))
            {
                byte[] raw = Encoding.UTF8.GetBytes(text);
                gz.Write(raw, 0, raw.Length);
            }
            return ms.ToArray();
        }

        [Fact]
        public void ExcelReaderReadsAGzipTableWithNilCells()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lorvovan-res-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Data"));
            File.WriteAllBytes(Path.Combine(folder, "Data", "Table.bytes"),
                GzipTable("3\t3\tname\tcount\tflag\tfirst\t2.1\tTRUE\t_nil\t_nil\tfalse"));
            string saved = EngineHost.ResourcesFolder;
            // The Resources folder is swapped only around the load and restored in finally, so a
            // failed load cannot leave later tests reading this folder.
            EngineHost.ResourcesFolder = folder;
            ExcelReader reader = new ExcelReader();
            try
            {
                Assert.True(reader.LoadAsset("Data/Table"));
            }
            finally
            {
                EngineHost.ResourcesFolder = saved;
            }

            Assert.Equal(3, reader.RowsCount);
            Assert.Equal(3, reader.ColumnsCount);
            Assert.Equal("first", reader.GetString(1, 0));
            Assert.Equal(3, reader.GetInt(1, 1));
            Assert.True(reader.GetBoolean(1, 2));
            // _nil cells read as null, 0 and false.
            Assert.Null(reader.GetString(2, 0));
            Assert.Equal(0f, reader.GetFloat(2, 1));
            Assert.False(reader.GetBoolean(2, 2));
            // Past the table: empty, not an error.
            Assert.Equal(string.Empty, reader.GetString(3, 0));
        }
    
        // The popup prefab as the Resources folder holds it: the Popup script, its clip player and
        // the widgets it sets.
        internal static GameObject PopupPrefab(string name)
        {
            GameObject go = new GameObject(name);
            // The close clip plays on this Animation, which the tests check for Popup_close.
            go.AddComponent<Animation>();
            Popup popup = go.AddComponent<Popup>();
            popup.m_ButtonYES = TestScene.Child(go, "Button Yes");
            popup.m_ButtonNO = TestScene.Child(go, "Button No");
            popup.maskBG = TestScene.Child(go, "Mask");
            popup.bg = TestScene.Child(go, "BG").AddComponent<UISprite>();
            popup.bgCollider = popup.bg.gameObject.AddComponent<BoxCollider2D>();
            popup.messageLabel = TestScene.Child(go, "Message").AddComponent<UILabel>();
            return go;
        }

        // The popup manager of the first scene, with the popup prefabs and text table; a UI camera
        // taking Default-layer input, and a UI root.
        static PopupManager OpenPopupManager(out UICamera uiCamera, out Transform uiRoot)
        {
            // Each call gives StartApp a new temporary folder, so no popup test sees another's
            // saved data.
            StateTests.StartApp(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lorvovan-popup-" + Guid.NewGuid().ToString("N"))).FullName);
            StateTests.ClearSingleton(typeof(PopupManager));
            EngineHost.RegisterPrefab("Common/Popup_Normal", PopupPrefab("Popup_Normal"));
            EngineHost.RegisterPrefab("Common/Popup_Select", PopupPrefab("Popup_Select"));
            PopupManager manager = new GameObject("Popup Manager").AddComponent<PopupManager>();
            manager.textAsset = Resources.Load("Common/PopupMessage") as TextAsset;
            uiCamera = new GameObject("Camera").AddComponent<UICamera>();
            // Input starts on the Default layer; the tests check that a popup moves it to the
            // Popup layer and that closing restores it.
            uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
            uiRoot = new GameObject("UI Root").transform;
            EngineHost.Frame();
            return manager;
        }

        [Theory]
        [InlineData(PopupMessage.ComingSoon, "Coming soon.", "ok")]
        [InlineData(PopupMessage.WouldQuit, "Do you want to quit?", "yes")]
        [InlineData(PopupMessage.WouldQuit, "Do you want to quit?", "no")]
        public void PopupShowsTheRowTextAndRunsTheActionOfItsButton(PopupMessage message, string text, string button)
        {
            PopupManager manager = OpenPopupManager(out UICamera uiCamera, out Transform uiRoot);

            string fired = null;
            // Each action appends its own word, so the final string shows which ran and how often:
            // answering yes gives exactly yes, and a second run would give yesyes.
            manager.CreatePopup(message, uiCamera, uiRoot, () => fired += "ok", () => fired += "yes", () => fired += "no");
            Popup popup = uiRoot.GetComponentInChildren<Popup>();

            Assert.True(manager.IsShow());
            Assert.Equal(text, popup.messageLabel.text);
            // Only the two-answer question shows the Yes button.
            Assert.Equal(button != "ok", popup.m_ButtonYES.activeSelf);
            Assert.True(uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Popup"));

            if (button == "ok")
                popup.ButtonOk();
            else if (button == "yes")
                popup.ButtonYes();
            else
                popup.ButtonNo();
            Assert.True(popup.GetComponent<Animation>().IsPlaying("Popup_close"));
            popup.EndHideAni(); // the close clip's end event
            EngineHost.Advance(0.2f);

            Assert.Equal(button, fired);
            Assert.False(manager.IsShow());
            Assert.True(uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Default"));
        }

        // A popup opened over an auto popup and over another popup stays past the auto popup's
        // timed close; its answer runs its action once and gives input back.
        [Fact]
        public void APopupOpenedOverOthersStaysAndAnswersOnce()
        {
            PopupManager manager = OpenPopupManager(out UICamera uiCamera, out Transform uiRoot);
            string fired = null;
            manager.CreateAutoPopup(PopupMessage.ComingSoon, uiCamera, uiRoot);
            manager.CreatePopup(PopupMessage.ComingSoon, uiCamera, uiRoot, () => fired += "first");
            manager.CreatePopup(PopupMessage.WouldQuit, uiCamera, uiRoot, null, () => fired += "yes");
            // Four seconds pass the auto popup's timed close, yet the popups opened over it must
            // still be showing.
            EngineHost.Advance(4f);
            Assert.True(manager.IsShow());

            Popup popup = uiRoot.GetComponentInChildren<Popup>();
            popup.ButtonYes();
            popup.EndHideAni();
            EngineHost.Advance(0.2f);
            // Only yes is recorded, so the first popup's action never ran.
            Assert.Equal("yes", fired);
            Assert.False(manager.IsShow());
            Assert.True(uiCamera.eventReceiverMask == 1 << LayerMask.NameToLayer("Default"));
        }
    }
}
