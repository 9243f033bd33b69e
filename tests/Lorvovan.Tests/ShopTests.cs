using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Common;
using LanneBex.Item;
using LanneBex.Security;
using LanneBex.Shop;
using LanneBex.Slot;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Inventory and quick slots, and the shop, on the game server stand-in after a login.
    /// </summary>
    [Collection("Engine")]
    public class ShopTests : IDisposable
    {
        readonly LoginTests login = new LoginTests();
        GameServer.Account ace;
        string bundles;
        UICamera uiCamera;

        public ShopTests()
        {
            ace = login.server.AddAccount("ace@example.com", "pass1234", "Ace");
            ace.AddItem(1);
            ace.AddItem(12);
            ace.FlightSlots[1] = 12;
        }

        public void Dispose()
        {
            login.Dispose();
        }

        // Logs in through the Login scene and the server stand-in (LoginTests), with the items table
        // loaded first as the earlier scenes leave it, then stands in MainMenu (level 3) with the
        // link to the game server kept; itemsLoaded runs once the table is in. Returns the bundle
        // folder (a copy of StreamingAssets/Data).
        internal static string LogInToMainMenu(LoginTests login, string email, string password, Action itemsLoaded = null)
        {
            login.OpenLoginScene();
            GlobalInstance.Instance.InitDefaultCharacterStatus(); // as Intro leaves it
            string bundles = Path.Combine(Application.persistentDataPath, "bundles");
            TestScene.DataBundles(bundles);
            GlobalInstance.Instance.BundlePath = bundles;
            itemsLoaded?.Invoke();

            login.TypeAndLogin(email, password);
            Assert.True(TestScene.RunUntil(() => EngineHost.RequestedLevel == "MainMenu", sleepMs: 2));
            EngineHost.SetLoadedLevel((int)SceneLevel.SCENE_MAINMENU, "MainMenu");
            EngineHost.RegisterPrefab("Common/LoadingBar", new GameObject("LoadingBar"));
            return bundles;
        }

        UICamera UiRoot()
        {
            GameObject camera = TestScene.Child(new GameObject("UI Root"), "Camera");
            camera.AddComponent<Camera>();
            return camera.AddComponent<UICamera>();
        }

        // The Inventory bundle as QuickMenu opens it: the screen with four quick slots and the drag
        // icon, the InventorySlot bundle (a column of three slots), then the open animation's end.
        Inventory OpenInventory()
        {
            GameObject column = new GameObject("InventorySlot");
            for (int i = 1; i <= 3; i++)
            {
                InvenSlot slot = TestScene.Child(column, "Slot " + i).AddComponent<InvenSlot>();
                slot.gameObject.AddComponent<BoxCollider2D>();
                TestScene.Fill(slot);
            }
            TestScene.Bundle(bundles, column);

            uiCamera = UiRoot();
            GameObject screen = new GameObject("Inventory");
            screen.AddComponent<StringManager>();
            screen.AddComponent<Animation>();
            Inventory inventory = screen.AddComponent<Inventory>();
            inventory.m_ItemGrid = TestScene.Child(screen, "Grid").transform;
            inventory.quickSlot = new QuickSlot[4];
            for (int i = 0; i < 4; i++)
            {
                inventory.quickSlot[i] = TestScene.Child(screen, "Quick Slot " + (i + 1)).AddComponent<QuickSlot>();
                inventory.quickSlot[i].m_SlotNum = i;
                TestScene.Fill(inventory.quickSlot[i]);
            }
            inventory.dragItem = TestScene.Child(screen, "Drag Item").AddComponent<DragItem>();
            inventory.dragItem.gameObject.AddComponent<BoxCollider2D>();
            TestScene.Fill(inventory.dragItem);
            inventory.dragItem.m_Icon.gameObject.AddComponent<Animation>();
            TestScene.Fill(inventory);
            inventory.SetCamera(uiCamera);

            EngineHost.RunFrames(2);
            inventory.EndOpenAni();
            Assert.True(TestScene.RunUntil(() => inventory.m_ItemSlot != null && inventory.m_ItemSlot[0] != null && inventory.m_ItemSlot[0].GetItem() != null, sleepMs: 2));
            return inventory;
        }

        // An item dragged from the inventory onto a quick slot, as NGUI and the 2D physics report it:
        // press and hold on the slot, the drag icon enters the quick slot, release, the icon leaves.
        static void DragOnto(InvenSlot from, QuickSlot to, DragItem drag)
        {
            from.SendMessage("OnPress", true);
            EngineHost.Advance(0.6f);
            Collider2D icon = drag.GetComponent<Collider2D>();
            to.SendMessage("OnTriggerEnter2D", icon);
            from.SendMessage("OnPress", false);
            to.SendMessage("OnTriggerExit2D", icon);
        }

        // Equip goes to the server (ITEM_SLOT_IN) and only its answer fills the slot, which is
        // saved; a double click takes it out again (ITEM_SLOT_OUT).
        [Fact]
        public void AnItemDraggedOntoAQuickSlotIsEquippedByTheServerAndRemovedAgain()
        {
            bundles = LogInToMainMenu(login, "ace@example.com", "pass1234");
            Inventory inventory = OpenInventory();
            InvenSlot waterBomb = inventory.m_ItemSlot[0];
            Assert.Equal(1u, waterBomb.GetItemNum());
            // The slot the server listed at login is shown.
            Assert.True(inventory.quickSlot[1].iconSpr.enabled);
            Assert.Equal("Item_Cure", inventory.quickSlot[1].iconSpr.spriteName);

            DragOnto(waterBomb, inventory.quickSlot[0], inventory.dragItem);
            Assert.True(inventory.quickSlot[0].IsServerWork());
            Assert.True(TestScene.RunUntil(() => QuickSlotManager.instance.IsItemExists(0, 0), sleepMs: 2));
            Assert.Equal((ushort)1, ace.FlightSlots[0]);
            Assert.Equal(1u, QuickSlotManager.instance.GetItemNum(0, 0));
            Assert.True(inventory.quickSlot[0].iconSpr.enabled);
            Assert.True(waterBomb.iconDisabled.activeSelf);
            Assert.Null(GameObject.Find("LoadingBar(Clone)"));
            SecurityPlayerPrefs.Instance.LoadSlot();
            Assert.Equal(1u, SecurityPlayerPrefs.Instance.saveSlot.flightOneItemNum.Value);

            inventory.quickSlot[0].SendMessage("OnDoubleClick");
            Assert.True(TestScene.RunUntil(() => !QuickSlotManager.instance.IsItemExists(0, 0), sleepMs: 2));
            Assert.Equal((ushort)0, ace.FlightSlots[0]);
            Assert.Equal((ushort)12, ace.FlightSlots[1]);
            Assert.False(waterBomb.iconDisabled.activeSelf);
            SecurityPlayerPrefs.Instance.LoadSlot();
            Assert.Equal(0u, SecurityPlayerPrefs.Instance.saveSlot.flightOneItemNum.Value);
        }

        // Logged in, with the Init scene's Shop Manager; the server puts Water Bomb (owned) and
        // Shield on sale, which MainMenu's reply handler answers by reading the product file; then
        // the Shop bundle as QuickMenu opens it, with its ShopItem entries (listed runs before).
        ShopMain OpenShop(Action listed = null)
        {
            bundles = LogInToMainMenu(login, "ace@example.com", "pass1234");
            StateTests.ClearSingleton(typeof(ShopManager));
            new GameObject("Shop Manager").AddComponent<ShopManager>();
            EngineHost.RegisterPrefab("Common/Popup_Select", ManagerTests.PopupPrefab("Popup_Select"));
            Network.NetworkManager network = Network.NetworkManager.instance;
            network.SetDoneDelegate(() =>
            {
                if (network.m_ResultCommand == Network.DorreniaPacket.SC_Packet.PSC_SHOP_ITEM)
                    ShopManager.instance.LoadShopFile();
            }, null);
            login.server.PutOnSale(new GameServer.Product { ProductNum = 101, ItemNum = 1 }, new GameServer.Product { ProductNum = 115, ItemNum = 15 });
            Assert.True(TestScene.RunUntil(() => ShopManager.instance.GetItemCount() == 2 && ShopManager.instance.GetPaidDP(0) > 0, sleepMs: 2));
            listed?.Invoke();

            ShopItem entry = TestScene.Prefab<ShopItem>("ShopItem");
            entry.ownedIcon.AddComponent<UILabel>();
            entry.ownedIcon.AddComponent<LanneBex.Etc.TextLocalization>();
            TestScene.Bundle(bundles, entry.gameObject);

            uiCamera = UiRoot();
            new GameObject("Load Manager").AddComponent<LoadSceneManager>().m_sScene = new[] { "MainMenu" };
            GameObject screen = new GameObject("Shop");
            screen.AddComponent<StringManager>();
            screen.AddComponent<Animation>();
            ShopMain shop = screen.AddComponent<ShopMain>();
            shop.scrollViewTrans = TestScene.Child(screen, "Scroll View").transform;
            shop.scrollViewTrans.gameObject.AddComponent<UIPanel>();
            shop.scrollViewTrans.gameObject.AddComponent<UIScrollView>();
            shop.itemListGridTrans = TestScene.Child(screen, "Grid").transform;
            shop.paidDPLabel = new UILabel[4];
            for (int i = 0; i < 4; i++)
                shop.paidDPLabel[i] = TestScene.Child(screen, "DP " + i).AddComponent<UILabel>();
            TestScene.Fill(shop);
            shop.SetUICamera(uiCamera);
            Assert.True(TestScene.RunUntil(() => shop.itemListGridTrans.GetComponentsInChildren<ShopItem>().Length == ShopManager.instance.GetItemCount(), sleepMs: 2));
            return shop;
        }

        static Popup ShownPopup()
        {
            return GameObject.Find("Shop").GetComponentInChildren<Popup>();
        }

        // A free item is claimed with ITEM_BUY_NEW: the server adds it to the account, the client
        // keeps it in the saved item list and shows the entry as owned.
        [Fact]
        public void AnItemBoughtInTheShopIsOwnedOnTheServerAndSaved()
        {
            ShopMain shop = OpenShop();
            ShopItem[] entries = shop.itemListGridTrans.GetComponentsInChildren<ShopItem>();
            Assert.True(entries[0].ownedIcon.activeSelf);
            Assert.False(entries[1].ownedIcon.activeSelf);
            Assert.Equal("100", shop.paidDPLabel[0].text);

            entries[1].SelectItem();
            Assert.True(shop.buttonBuyPopup.activeSelf);
            Assert.Equal("Shield", shop.itemNameLabel.text);
            Assert.Equal("Makes you invincible for 5 s.", shop.explainLabel.text);
            shop.ButtonBuyPopup();
            shop.ButtonBuyItem();

            Assert.True(TestScene.RunUntil(() => PopupManager.instance.IsShow(), sleepMs: 2));
            Assert.Equal("The purchase is complete.", ShownPopup().messageLabel.text);
            Assert.Contains(ace.Items, i => i.ItemNum == 15);
            Assert.True(entries[1].ownedIcon.activeSelf);
            Assert.False(shop.buttonBuyPopup.activeSelf);
            SecurityPlayerPrefs.Instance.LoadBuyItem();
            Assert.Equal(new uint[] { 1, 12, 15 }, SecurityPlayerPrefs.Instance.buyFlightItem.ConvertAll(i => i.itemNum.Value).ToArray());
            Assert.Equal(3u, SecurityPlayerPrefs.Instance.buyFlightItem[2].itemDBNum.Value);
        }

        // A DP pack is paid in the app store, which never pays here: the server grants nothing and
        // the shop says the purchase failed.
        [Fact]
        public void ADronPointPackIsNotGrantedWithoutPayment()
        {
            ShopMain shop = OpenShop();
            uint dp = GlobalInstance.Instance.m_Login.DP;

            shop.BuyGoldOne();
            Popup confirm = ShownPopup();
            Assert.Equal("Buy this D.P?", confirm.messageLabel.text);
            confirm.ButtonYes();
            confirm.EndHideAni();

            Assert.True(TestScene.RunUntil(() => ShownPopup() != null && ShownPopup() != confirm && ShownPopup().messageLabel.text != null, sleepMs: 2));
            Assert.Equal("The purchase failed.", ShownPopup().messageLabel.text);
            Assert.Equal(dp, GlobalInstance.Instance.m_Login.DP);
            Assert.Equal(dp, ace.DP);
        }

        // A second product list (Cure put on sale too) replaces the first: the shop then lists
        // each product once.
        [Fact]
        public void TheShopListsEachProductOnceAfterASecondList()
        {
            ShopMain shop = OpenShop(() =>
            {
                login.server.PutOnSale(new GameServer.Product { ProductNum = 112, ItemNum = 12 });
                Assert.True(TestScene.RunUntil(() => ShopManager.instance.GetItemCount() != 2, sleepMs: 2));
            });
            ShopItem[] entries = shop.itemListGridTrans.GetComponentsInChildren<ShopItem>();
            Assert.Equal(new[] { "Water Bomb", "Cure", "Shield" }, Array.ConvertAll(entries, e => e.nameLabel.text));
        }

        // An item lifted from its quick slot (held, the icon leaves the slot) and dropped back on
        // the same slot stays there, in the app and on the server.
        [Fact]
        public void AQuickSlotItemDroppedBackOnItsSlotStaysThere()
        {
            bundles = LogInToMainMenu(login, "ace@example.com", "pass1234");
            Inventory inventory = OpenInventory();
            QuickSlot cure = inventory.quickSlot[1];
            Collider2D icon = inventory.dragItem.GetComponent<Collider2D>();
            cure.SendMessage("OnPress", true);
            EngineHost.Advance(0.6f);
            Assert.True(inventory.dragItem.IsDrag());
            cure.SendMessage("OnTriggerExit2D", icon);
            cure.SendMessage("OnTriggerEnter2D", icon);
            cure.SendMessage("OnPress", false);
            cure.SendMessage("OnTriggerExit2D", icon);

            Assert.False(cure.IsServerWork());
            EngineHost.RunFrames(20);
            Assert.True(cure.iconSpr.enabled);
            Assert.Equal(12u, QuickSlotManager.instance.GetItemNum(0, 1));
            Assert.Equal((ushort)12, ace.FlightSlots[1]);
        }

        // An owned drive item (equip style 2, built here: the table has none) is saved at login
        // with the drive items, so it shows on the drive page and not on the flight page.
        [Fact]
        public void ADriveItemShowsOnTheDrivePageOnly()
        {
            ace.AddItem(2001);
            bundles = LogInToMainMenu(login, "ace@example.com", "pass1234", () =>
            {
                FieldInfo items = typeof(ItemManager).GetField("m_ItemList", BindingFlags.NonPublic | BindingFlags.Instance);
                ((List<ItemStatus>)items.GetValue(ItemManager.Instance)).Add(new ItemStatus { ItemNum = 2001, equipStyle = (EquipStyle)2, IconSpriteName = "Item_Booster" });
            });
            Inventory inventory = OpenInventory();
            Assert.Equal(new uint[] { 1, 12 }, Array.ConvertAll(inventory.m_ItemSlot[..2], slot => slot.GetItemNum()));
            Assert.Null(inventory.m_ItemSlot[2].GetItem());

            inventory.EnableItemType(1);
            Assert.Equal(2001u, inventory.m_ItemSlot[0].GetItemNum());
            Assert.Equal("Item_Booster", inventory.m_ItemSlot[0].iconSpr.spriteName);
        }
    }
}
