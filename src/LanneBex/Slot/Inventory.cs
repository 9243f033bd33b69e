/*
 * Runs the inventory screen: it builds a horizontally scrolling grid of item slots from an asset
 * bundle, fills it with the player's bought flight or drive items, and connects the quick slots to
 * it through callbacks. Opening runs Start, then EndOpenAni sizes the grid, and LoadBundleSlot
 * instantiates it before EnableItemType shows the items and binds equipped ones to quick slots.
 * When logged in, a quick slot's equip or remove goes through ItemEquipAction or ItemRemoveAction,
 * which show a loading bar and send a packet. ReceiveDone or ErrorDone then reports the outcome to
 * the quick slot whose number was stored.
 */
using UnityEngine;
using System.Collections;
using Network;
using System.Collections.Generic;
using static Network.DorreniaPacket;
using LanneBex.Global;
using LanneBex.Security;
using LanneBex.Item;
using LanneBex.Manager;

using System.IO;
using Core.Lorvovan.Protocol;

namespace LanneBex.Slot
{
    public class Inventory : MonoBehaviour
    {
        public System.Action m_DestroyAction;
        public System.Action<bool> m_SuccessRegist;
        public System.Action<bool> m_FailRegist;

        public UIPanel scrollPanel;
        public GameObject dragArea;
        public GameObject arrowLeft;
        public GameObject arrowRight;

        public GameObject iconFlight;
        public GameObject iconDrive;

        public Transform m_ItemGrid;

        public QuickSlot[] quickSlot;
        public InvenSlot[] m_ItemSlot;
        public UIScrollView m_Scroll;

        public UILabel nickNameLabel;
        public UILabel atkLabel;
        public UILabel defLabel;
        public UILabel tpLabel;
        public UILabel hpLabel;

        public UILabel itemNameLabel;
        public UILabel explainLabel;
        public UILabel useTpLabel;

        public DragItem dragItem;

        /// <summary>
        /// One prefab instance per grid column, each holding three InvenSlots; CreateSlot discards
        /// them and LoadBundleSlot creates new ones.
        /// </summary>
        GameObject[] m_SlotPack;

        GameObject m_LoadingBar = null;

        EquipStyle m_CurrentTab = EquipStyle.TOTAL;    // 인벤토리에서 확인 할 수 있는 장비 종류.

        List<ItemStatus> m_HaveAttackItem = new List<ItemStatus>();
        List<ItemStatus> m_HaveDefenseItem = new List<ItemStatus>();
        List<ItemStatus> m_HaveFlightItem = new List<ItemStatus>();

        List<uint> m_DeleteItemDBNum = new List<uint>();
        List<uint> m_AlarmDeleteItemNum = new List<uint>();

        UICamera uiCamera;
        StringManager textManager;

        uint m_CurrentDelItemNum;

        /// <summary>
        /// Clip offset past which only the right arrow is shown; CreateSlot sets it only for grids
        /// wider than six columns.
        /// </summary>
        float maxDragDistance;
        /// <summary>
        /// Six columns fit without scrolling, and each column is slotGap units wide, which matches
        /// the x spacing used in LoadBundleSlot.
        /// </summary>
        float defaultSlotCount = 6f;
        float slotGap = 120.0f;

        int itemType = 0;       // 0 - flight, 1 - drive
        /// <summary>
        /// -1 means no inventory slot is selected.
        /// </summary>
        int selectInventorySlotNum = -1;

        #region SERVER PROTOCOL
        /// <summary>
        /// Quick slot index waiting for an equip reply; ReceiveDone and ErrorDone use it to route
        /// the result back.
        /// </summary>
        byte serverWorkEquipSlotNum;
        byte serverWorkRemoveSlotNum;
        /// <summary>
        /// Set while a request is outstanding, so ErrorDone reports a failure only to a quick slot
        /// that is actually waiting.
        /// </summary>
        bool isServerWorkEquip = false;
        bool isServerWorkRemove = false;
        #endregion

        /// <summary>
        /// Gates InvenItemDragAction so the scroll view is toggled only after CreateSlot has built
        /// the grid.
        /// </summary>
        bool isEnabledScroll = false;

        void Start()
        {
            textManager = GetComponent<StringManager>();

            // Network reply handlers are registered only when logged in; offline, QuickSlot
            // applies equips locally without any request.
            if(true == GlobalInstance.Instance.IsLogin) {
                NetworkManager.instance.SetDoneDelegate(new NetworkManager.DoneDele(ReceiveDone), new NetworkManager.DoneDele(ErrorDone));
            }

            // The bought item lists must be loaded before EndOpenAni, CreateSlot and the Put
            // methods read their counts.
            SecurityPlayerPrefs.Instance.LoadBuyItem();

            // Every quick slot shares the single drag item and reports equip, remove, explain and
            // release back to this screen.
            for(int a = 0; a < quickSlot.Length; a++) {
                quickSlot[a].SetDragItem(dragItem);
                quickSlot[a].itemEquipAction = ItemEquipAction;
                quickSlot[a].itemRemoveAction = ItemRemoveAction;
                quickSlot[a].itemExplainAction = SetItemExplain;
                quickSlot[a].releaseAction = ItemReleaseAction;
            }

            if(true == GlobalInstance.Instance.IsLogin) {
                nickNameLabel.text = GlobalInstance.Instance.m_Login.NickName;
            }
            InitCharacterStatus();

            iconFlight.SetActive(true);

            StartCoroutine(LoadTextData());
        }

        /// <summary>
        /// Commits the quick slot changes through QuickSlotManager before the hide animation
        /// starts.
        /// </summary>
        public void ButtonBack() {
            QuickSlotManager.instance.ApplySlot();

            GetComponent<Animation>().Play("Inventory_Hide");
        }

        /// <summary>
        /// Chooses arrow visibility from the panel's horizontal clip offset: below 20 shows only
        /// the left arrow, above maxDragDistance only the right one, and anything between shows
        /// both. E.g. with maxDragDistance 100, an offset of 50 shows both arrows.
        /// </summary>
        void CheckDragDistance() {
            if(scrollPanel.clipOffset.x < 20f) {
                arrowLeft.SetActive(true);
                arrowRight.SetActive(false);
            } else if(scrollPanel.clipOffset.x > maxDragDistance) {
                arrowLeft.SetActive(false);
                arrowRight.SetActive(true);
            } else {
                arrowLeft.SetActive(true);
                arrowRight.SetActive(true);
            }
        }

        /// <summary>
        /// Type 0 sizes the grid for flight items and any other value for drive items. Old columns
        /// are destroyed and the slot array is dropped before new arrays are allocated; the slots
        /// themselves are filled in later by LoadBundleSlot.
        /// </summary>
        void CreateSlot(int type) {
            int buyItemCount = 0;

            if(type == 0) {
                buyItemCount = SecurityPlayerPrefs.Instance.buyFlightItem.Count;
            } else {
                buyItemCount = SecurityPlayerPrefs.Instance.buyDriveItem.Count;
            }

            int a = 0;

            if(null != m_SlotPack) {
                for(a = 0; a < m_SlotPack.Length; a++) {
                    Destroy(m_SlotPack[a]);
                    m_SlotPack[a] = null;
                }
                m_SlotPack = null;
            }

            if(null != m_ItemSlot) {
                for(a = 0; a < m_ItemSlot.Length; a++) {
                    m_ItemSlot[a] = null;
                }
                m_ItemSlot = null;
            }

            // More than 18 items need more than six columns, so columns = ceil(count / 3). E.g. 20
            // items give 20 % 3 = 2, so 6 + 1 = 7 columns, 21 slots, and maxDragDistance = (7 - 6)
            // * 120 - 20 = 100.
            if(buyItemCount > 18) {
                int slotCount = (buyItemCount % 3 == 0) ? buyItemCount / 3 : (buyItemCount / 3) + 1;

                m_SlotPack = new GameObject[slotCount];
                m_ItemSlot = new InvenSlot[slotCount * 3];

                arrowRight.SetActive(false);

                maxDragDistance = (slotCount - defaultSlotCount) * slotGap - 20.0f;
                isEnabledScroll = true;
            } else {
                // 기본 Empty 슬롯
                m_SlotPack = new GameObject[6];
                m_ItemSlot = new InvenSlot[18];

                // With all six columns visible, the drag area and both arrows are hidden.
                dragArea.SetActive(false);
                m_Scroll.enabled = true;
                isEnabledScroll = true;
                arrowLeft.SetActive(false);
                arrowRight.SetActive(false);
            }

            StartCoroutine(LoadBundleSlot());
        }

        /// <summary>
        /// Returns early if a bar already exists, so overlapping requests share one bar. It
        /// switches the camera's event mask to the Loading layer until DestroyLoadingBar rolls it
        /// back.
        /// </summary>
        public void CreateLoadingBar() {
			Debug.Log("1.CreateLoadingBar");
            if(null != m_LoadingBar) return;

            m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;

            GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

            m_LoadingBar.transform.parent = transform;
            m_LoadingBar.transform.localScale = new Vector3(1f, 1f, 1f);
            m_LoadingBar.transform.localPosition = new Vector3(0f, 0f, -700.0f);
        }

        /// <summary>
        /// Rolling the mask back only when a bar exists keeps each ChangeEventMask paired with
        /// exactly one RollBackEventMask.
        /// </summary>
        void DestroyLoadingBar() {
            if(null != m_LoadingBar) {
                Destroy(m_LoadingBar);
                m_LoadingBar = null;
                GlobalInstance.Instance.RollBackEventMask(uiCamera);
            }
        }

        /// <summary>
        /// Refills the slots with flight items for type 0 and drive items otherwise, then rebinds
        /// the quick slots to the refilled grid.
        /// </summary>
        public void EnableItemType(int type) {
            itemType = type;

            if(0 == itemType) {
                PutFlightItem();
            } else {
                PutDriveItem();
            }

            UpdateQuikSlot();
        }

        /// <summary>
        /// Runs the destroy callback once and then clears it, so a repeated call does nothing.
        /// </summary>
        public void EndCloseAni() {
            if(null != m_DestroyAction) {
                m_DestroyAction();
                m_DestroyAction = null;
            }
        }

        /// <summary>
        /// Sizes the grid for whichever bought list is longer, so either list fits; a tie uses
        /// flight. E.g. 20 drive items and 5 flight items build 7 columns.
        /// </summary>
        public void EndOpenAni() {
            CreateSlot(SecurityPlayerPrefs.Instance.buyDriveItem.Count > SecurityPlayerPrefs.Instance.buyFlightItem.Count ? 1 : 0);
        }

        /// <summary>
        /// Removes the loading bar and reports a failed result to the quick slot waiting on a
        /// pending equip or remove request.
        /// </summary>
        public void ErrorDone() {
			Debug.Log("1.ErrorDone : " + NetworkManager.instance.m_CurrentCommand);

            if(null != m_LoadingBar) {
                DestroyLoadingBar();
            }

            // Each pending request gets a false result, which lets the quick slot's polling
            // coroutine end without applying the change.
            if(isServerWorkEquip) {
                isServerWorkEquip = false;
                quickSlot[serverWorkEquipSlotNum].RegistResult(false);
            }
            if(isServerWorkRemove) {
                isServerWorkRemove = false;
                quickSlot[serverWorkRemoveSlotNum].RegistCancelResult(false);
            }
        }

        /// <summary>
        /// Freezes the scroll view while an inventory item is being dragged, so the drag moves the
        /// item instead of scrolling the grid.
        /// </summary>
        void InvenItemDragAction(bool isItemDrag) {
            if(true == isItemDrag) {
                if(isEnabledScroll) {
                    m_Scroll.enabled = false;
                }
            } else {
                if(isEnabledScroll) {
                    m_Scroll.enabled = true;
                }
            }
        }

        /// <summary>
        /// The slot number is stored before sending because ReceiveDone routes the reply by
        /// serverWorkEquipSlotNum.
        /// </summary>
        void ItemEquipAction(uint itemNum, byte itemType, byte slotNum) {
            CreateLoadingBar();
            serverWorkEquipSlotNum = slotNum;
            isServerWorkEquip = true;

            NetworkManager.instance.KeepConnect(new object[] { CS_Packet.PCS_ITEM_SLOT_IN, itemNum, itemType, slotNum });
        }

        void ItemReleaseAction() {
            itemNameLabel.text = string.Empty;
            explainLabel.text = string.Empty;
            useTpLabel.text = string.Empty;
        }

        /// <summary>
        /// Follows the same pattern as ItemEquipAction, but sends the slot-out packet, which
        /// carries only the type and the slot number.
        /// </summary>
        void ItemRemoveAction(byte itemType, byte slotNum) {
            CreateLoadingBar();
            serverWorkRemoveSlotNum = slotNum;
            isServerWorkRemove = true;

            NetworkManager.instance.KeepConnect(new object[] { CS_Packet.PCS_ITEM_SLOT_OUT, itemType, slotNum });
        }

        /// <summary>
        /// Loads the slot prefab bundle and instantiates one column per m_SlotPack entry. Column a
        /// fills slot indices a, N + a and 2N + a from its children Slot 1, 2 and 3, where N is the
        /// column count, so item order runs along the top row first. E.g. with N = 6, item 0 goes
        /// to column 0 Slot 1, item 5 to column 5 Slot 1, and item 6 to column 0 Slot 2.
        /// </summary>
        IEnumerator LoadBundleSlot() {
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "InventorySlot.unity3d");
            WWW wSlot = new WWW(stpath);
            yield return wSlot;
            if(wSlot.error == null) {
                int index = 0;

                for(int a = 0; a < m_SlotPack.Length; a++) {
                    m_SlotPack[a] = Instantiate(wSlot.assetBundle.mainAsset) as GameObject;
                    index = a;
					m_ItemSlot[index] = m_SlotPack[a].transform.FindChild("Slot 1").GetComponent<InvenSlot>();
                    m_ItemSlot[index].m_ItemExplainAction = SetItemExplain;
                    m_ItemSlot[index].m_SelectSlotAction = SelectInventorySlot;
                    m_ItemSlot[index].itemDragAction = InvenItemDragAction;
                    m_ItemSlot[index].releaseAction = ItemReleaseAction;

                    index = m_SlotPack.Length + a;
					m_ItemSlot[index] = m_SlotPack[a].transform.FindChild("Slot 2").GetComponent<InvenSlot>();
                    m_ItemSlot[index].m_ItemExplainAction = SetItemExplain;
                    m_ItemSlot[index].m_SelectSlotAction = SelectInventorySlot;
                    m_ItemSlot[index].itemDragAction = InvenItemDragAction;
                    m_ItemSlot[index].releaseAction = ItemReleaseAction;

                    index = (m_SlotPack.Length * 2) + a;
					m_ItemSlot[index] = m_SlotPack[a].transform.FindChild("Slot 3").GetComponent<InvenSlot>();
                    m_ItemSlot[index].m_ItemExplainAction = SetItemExplain;
                    m_ItemSlot[index].m_SelectSlotAction = SelectInventorySlot;
                    m_ItemSlot[index].itemDragAction = InvenItemDragAction;
                    m_ItemSlot[index].releaseAction = ItemReleaseAction;

                    Vector3 pos = new Vector3(a * slotGap, 0f, 0f);
                    SetGridTransform(m_SlotPack[a].transform, pos);
                }
                // Unload(false) frees the bundle but keeps the columns already instantiated from
                // it.
                wSlot.assetBundle.Unload(false);
            }
            wSlot.Dispose();

            // Waits one frame after the columns are created before filling them.
            yield return 0;

            // The flight list is shown first whichever type sized the grid.
            EnableItemType(0);

			// Limits input to the Inventory layer, so SetCamera must have been called before this
			// point.
			uiCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Inventory");
        }

        /// <summary>
        /// Loads the screen's text asset from its bundle and hands it to the StringManager taken in
        /// Start; on a load error the manager is left unchanged.
        /// </summary>
        IEnumerator LoadTextData() {
            string stpath = Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Inventory.unity3d");
            WWW wData = new WWW(stpath);
            yield return wData;

            if(wData.error == null) {
                Resources.UnloadUnusedAssets();
                TextAsset textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
                wData.assetBundle.Unload(false);
                textManager.SetTextAsset(textAsset);
            }
            wData.Dispose();
        }

        /// <summary>
        /// Rechecks the arrows 0.5 seconds later, so the clip offset is read after that delay.
        /// </summary>
        public void OnInventoryDragOut() {
            Invoke("CheckDragDistance", 0.5f);
        }

        /// <summary>
        /// Puts each bought drive item into slot a in list order and marks it equipped when
        /// QuickSlotManager has it in a drive quick slot (GetSlotNum is not -1). This needs at
        /// least as many slots as items, which CreateSlot provides because it sizes the grid for
        /// the longer list.
        /// </summary>
        void PutDriveItem() {
            int itemCount = SecurityPlayerPrefs.Instance.buyDriveItem.Count;
            ItemStatus item;
            uint itemNum;

            for(int a = 0; a < itemCount; a++) {
                itemNum = SecurityPlayerPrefs.Instance.buyDriveItem[a].itemNum.Value;
                item = ItemManager.Instance.GetItem(itemNum);
                bool isEquip = (QuickSlotManager.instance.GetSlotNum(1, item.ItemNum) != -1) ? true : false;

                m_ItemSlot[a].SetItem(item, isEquip, a);
                m_ItemSlot[a].SetDragItem(dragItem);
            }
        }

        /// <summary>
        /// Flight counterpart of PutDriveItem, using type 0 for the equipped lookup.
        /// </summary>
        void PutFlightItem() {
            int itemCount = SecurityPlayerPrefs.Instance.buyFlightItem.Count;
            ItemStatus item;
            uint itemNum;

            for(int a = 0; a < itemCount; a++) {
                itemNum = SecurityPlayerPrefs.Instance.buyFlightItem[a].itemNum.Value;
                item = ItemManager.Instance.GetItem(itemNum);
                bool isEquip = (QuickSlotManager.instance.GetSlotNum(0, item.ItemNum) != -1) ? true : false;

                m_ItemSlot[a].SetItem(item, isEquip, a);
                m_ItemSlot[a].SetDragItem(dragItem);
            }
        }

        /// <summary>
        /// Removes the loading bar first, then matches the reply command. Slot-in results go to the
        /// stored equip quick slot and slot-out results to the stored remove slot, each clearing
        /// its pending flag. Any other command only removes the bar.
        /// </summary>
        public void ReceiveDone()
        {
            DestroyLoadingBar();

            // 장비 등록 확인 
            if(NetworkManager.instance.m_ResultCommand == SC_Packet.PSC_ITEM_SLOT_IN) {
                TYPE_PSC_ITEM_SLOT_IN result = (TYPE_PSC_ITEM_SLOT_IN)NetworkManager.instance.m_nResult;
                if(result == TYPE_PSC_ITEM_SLOT_IN.TYPE_PSC_ITEM_SLOT_IN_OK) {
                    quickSlot[serverWorkEquipSlotNum].RegistResult(true);
                } else {
                    quickSlot[serverWorkEquipSlotNum].RegistResult(false);   
                }
                serverWorkEquipSlotNum = 0;
                isServerWorkEquip = false;
            } else if(NetworkManager.instance.m_ResultCommand == SC_Packet.PSC_ITEM_SLOT_OUT) {
                TYPE_PSC_ITEM_SLOT_OUT result = (TYPE_PSC_ITEM_SLOT_OUT)NetworkManager.instance.m_nResult;
                if(result == TYPE_PSC_ITEM_SLOT_OUT.TYPE_PSC_ITEM_SLOT_OUT_OK) {
                    quickSlot[serverWorkRemoveSlotNum].RegistCancelResult(true);
                } else {
                    quickSlot[serverWorkRemoveSlotNum].RegistCancelResult(false);
                }
                serverWorkRemoveSlotNum = 0;
                isServerWorkRemove = false;
            }
        }


        /// <summary>
        /// Tracks the selected inventory slot and ignores a repeat of the same index. -1 deselects:
        /// it turns off the previous slot's highlight and clears the description labels.
        /// </summary>
        void SelectInventorySlot(int index) {
            if(index == selectInventorySlotNum) return;

            if(-1 == index) {
                if(selectInventorySlotNum != -1) {
                    m_ItemSlot[selectInventorySlotNum].DisableItemOn();
                    itemNameLabel.text = string.Empty;
                    explainLabel.text = string.Empty;
                    useTpLabel.text = string.Empty;
                }
                selectInventorySlotNum = index;
            } else {
                selectInventorySlotNum = index;
            }
        }

        public void SetCamera(UICamera camera) {
            uiCamera = camera;
        }

        /// <summary>
        /// Parents a column under the grid at unit scale, so the slotGap spacing is measured in
        /// grid units.
        /// </summary>
        void SetGridTransform(Transform trans, Vector3 pos) {
            trans.parent = m_ItemGrid.transform;
            trans.localScale = new Vector3(1, 1, 1);
            trans.localPosition = pos;
        }

        /// <summary>
        /// Fills the description panel from ItemManager; ItemReleaseAction and deselection clear it
        /// again.
        /// </summary>
        void SetItemExplain(uint itemNum) {
            itemNameLabel.text = ItemManager.Instance.GetItemName(itemNum);
            explainLabel.text = ItemManager.Instance.GetItemExplain((int)itemNum);
            useTpLabel.text = ItemManager.Instance.GetUseTP(itemNum).ToString();
        }

        void SetSlotBlank() {

        }

        /// <summary>
        /// Shows the logged-in drone's stats. IsBattleOnline picks the online or offline stat set,
        /// then DroneType picks Tiger or Rhino, and any other drone type falls through to the Wolf
        /// stats.
        /// </summary>
        void InitCharacterStatus()
        {
            uint ATK = 0;
            uint DEF = 0;
            uint TP = 0;
            uint HP = 0;

            if(GlobalInstance.Instance.IsBattleOnline) {
                if(GlobalInstance.Instance.m_Login.DroneType == (byte)TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER) {
                    ATK = GlobalInstance.Instance.onlineTigerStatus.ATK;
                    DEF = GlobalInstance.Instance.onlineTigerStatus.DEF;
                    TP = GlobalInstance.Instance.onlineTigerStatus.TP;
                    HP = GlobalInstance.Instance.onlineTigerStatus.HP;
                } else if(GlobalInstance.Instance.m_Login.DroneType == (byte)TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO) {
                    ATK = GlobalInstance.Instance.onlineRhinoStatus.ATK;
                    DEF = GlobalInstance.Instance.onlineRhinoStatus.DEF;
                    TP = GlobalInstance.Instance.onlineRhinoStatus.TP;
                    HP = GlobalInstance.Instance.onlineRhinoStatus.HP;
                } else {
                    ATK = GlobalInstance.Instance.onlineWolfStatus.ATK;
                    DEF = GlobalInstance.Instance.onlineWolfStatus.DEF;
                    TP = GlobalInstance.Instance.onlineWolfStatus.TP;
                    HP = GlobalInstance.Instance.onlineWolfStatus.HP;
                }
            } else {
                if(GlobalInstance.Instance.m_Login.DroneType == (byte)TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER) {
                    ATK = GlobalInstance.Instance.offlineTigerStatus.ATK;
                    DEF = GlobalInstance.Instance.offlineTigerStatus.DEF;
                    TP = GlobalInstance.Instance.offlineTigerStatus.TP;
                    HP = GlobalInstance.Instance.offlineTigerStatus.HP;
                } else if(GlobalInstance.Instance.m_Login.DroneType == (byte)TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO) {
                    ATK = GlobalInstance.Instance.offlineRhinoStatus.ATK;
                    DEF = GlobalInstance.Instance.offlineRhinoStatus.DEF;
                    TP = GlobalInstance.Instance.offlineRhinoStatus.TP;
                    HP = GlobalInstance.Instance.offlineRhinoStatus.HP;
                } else {
                    ATK = GlobalInstance.Instance.offlineWolfStatus.ATK;
                    DEF = GlobalInstance.Instance.offlineWolfStatus.DEF;
                    TP = GlobalInstance.Instance.offlineWolfStatus.TP;
                    HP = GlobalInstance.Instance.offlineWolfStatus.HP;
                }
            }

            atkLabel.text = ATK.ToString();
            defLabel.text = DEF.ToString();
            tpLabel.text = TP.ToString();
            hpLabel.text = HP.ToString();
        }

        void SetTabVisible(EquipStyle prevType, EquipStyle currentType) {
            m_CurrentTab = currentType;
        }

        void SlotEnable() {
            int a = 0;
        }

        /// <summary>
        /// For each quick slot index that QuickSlotManager reports as filled for the current
        /// itemType, finds the first inventory slot with the same item number and binds it, so the
        /// quick slot shows the icon and can later unmark that slot. Quick slots whose item is not
        /// on the grid are left as they are.
        /// </summary>
        public void UpdateQuikSlot() {

            for(int a = 0; a < quickSlot.Length; a++) {
                if(QuickSlotManager.instance.IsItemExists(itemType, a)) {
                    uint itemNum = QuickSlotManager.instance.GetItemNum(itemType, a);
                    for(int b = 0; b < m_ItemSlot.Length; b++) {
                        if(m_ItemSlot[b].GetItemNum() == itemNum) {
                            quickSlot[a].UpdateSlot(m_ItemSlot[b], itemType);
                            break;
                        }
                    }
                }
            }
        }
    }
}
