using System.IO;
using LanneBex.Global;
using LanneBex.Help;
using Lorvovan.Menu;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The help screen the quick menu opens: its pages get their texts from the help text table.
    /// </summary>
    [Collection("Engine")]
    public class HelpTests
    {
        readonly MenuTests main = new MenuTests();

        // The Help bundle (HelpMain and HelpInfo, ten pages of one label each, the top button, scroll
        // view and bar) and the text table, in the main menu's bundle folder.
        static HelpMain HelpBundle()
        {
            GameObject help = new GameObject("Help");
            HelpMain helpMain = help.AddComponent<HelpMain>();
            help.AddComponent<HelpInfo>();
            helpMain.page = new GameObject[10];
            for (int i = 0; i < 10; i++)
            {
                HelpPage page = TestScene.Child(help, "Page " + (i + 1)).AddComponent<HelpPage>();
                page.pageNum = i + 1;
                page.text = new[] { TestScene.Child(page.gameObject, "Text").AddComponent<UILabel>() };
                helpMain.page[i] = page.gameObject;
            }
            TestScene.Fill(helpMain);
            helpMain.button.AddComponent<Animation>();
            TestScene.Bundle(GlobalInstance.Instance.BundlePath, help);
            return helpMain;
        }

        // Help from the quick menu: the screen opens on page 1 with every page's text from the
        // table, and closing it frees it and the quick menu.
        [Fact]
        public void QuickMenuHelpShowsThePagesOfTheTableAndCloses()
        {
            main.OpenMainMenu(false);
            HelpBundle();
            QuickMenu quickMenu = GameObject.Find("UI Root").GetComponentInChildren<QuickMenu>();
            quickMenu.ButtonHelp();
            quickMenu.CloseView(); // the close clip's end event

            HelpMain help = null;
            Assert.True(EngineHost.RunUntil(() => (help = GameObject.Find("UI Root").GetComponentInChildren<HelpMain>()) != null
                && help.page[9].GetComponent<HelpPage>().text[0].text != "", 100));
            Assert.True(quickMenu.IsSubMenuShow());
            Assert.Equal(0f, help.scrollView.transform.localPosition.y);
            UILabel first = help.page[0].GetComponent<HelpPage>().text[0];
            Assert.Equal("Help page 1", first.text);
            Assert.Equal(24, first.fontSize);
            Assert.Equal("Help page 10", help.page[9].GetComponent<HelpPage>().text[0].text);

            help.ButtonClose();
            EngineHost.Frame();
            Assert.Null(GameObject.Find("UI Root").GetComponentInChildren<HelpMain>());
            Assert.False(quickMenu.IsSubMenuShow());
        }
    }
}
