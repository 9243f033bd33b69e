/*
 * Holds one quick slot, which takes an item dragged from the inventory grid and gives it up when
 * the player long-presses and drags it out. Drops are detected through 2D trigger events with the
 * shared DragItem. Offline, changes apply at once. Logged in, the slot sets m_isServerWork, starts
 * a coroutine that polls every 0.05 seconds, and calls back into the inventory to send the
 * request. RegistResult or RegistCancelResult clears the flag and stores the outcome, and only a
 * successful outcome updates the slot, QuickSlotManager and GlobalInstance.
 */
using UnityEngine;
using System.Collections;
using LanneBex.Item;
using static Network.DorreniaPacket;
using LanneBex.Global;
using LanneBex.Manager;

namespace LanneBex.Slot
{
    public class QuickSlot : MonoBehaviour
    {
        public System.Action<uint> itemExplainAction;
        public System.Action<uint, byte, byte> itemEquipAction;
        public System.Action<byte, byte> itemRemoveAction;
        public System.Action releaseAction;

        public GameObject selectOn;
        public UISprite iconSpr;

        public int m_SlotNum;
        public int itemType = 0;        // 0 = Flight, 1 = Drive ;

        GameObject m_LoadingBar;

        /// <summary>
        /// Inventory slot whose item this quick slot holds; null when the quick slot is empty.
        /// </summary>
        InvenSlot equipItem;
        DragItem dragItem;
        /// <summary>
        /// Inventory slot carried by the drag item that is currently over this quick slot, kept as
        /// the drop candidate.
        /// </summary>
        InvenSlot dropItem;
       
        Vector2 dragDistance;

        int putItemSlotNum;

        bool isItemDrag = false;    // 인벤토리의 아이템을 드래그하고 있는 상태
        bool isSlotDrag = false;    // 퀵슬롯을 드래그하고 있는 상태

        bool isSlotPress = false;
        /// <summary>
        /// Set when the drag item leaves this slot's trigger while the slot is pressed, meaning the
        /// equipped item is being dragged out to unequip it.
        /// </summary>
        bool isSlotOut;

        #region SERVER PROTOCOL
        /// <summary>
        /// True from sending a request until RegistResult, RegistCancelResult or FailRegisted runs;
        /// both coroutines poll it.
        /// </summary>
        bool m_isServerWork = false;
        bool m_isServerRegisted = false;
        bool m_isServerRegistCancel = false;
        #endregion

        void Start() {
            putItemSlotNum = -1;
        }

        #region SERVER PROTOCOL

        /// <summary>
        /// Waits for the reply, then equips only if the server accepted; a rejected request changes
        /// nothing here.
        /// </summary>
        IEnumerator CheckServerRegist(InvenSlot slotItem) {
            while(m_isServerWork) {
                yield return new WaitForSeconds(0.05f);
            }

            if(m_isServerRegisted) {
                slotItem.UpdateSlot(true);
                equipItem = slotItem;
                EquipItem(slotItem.GetItem());
            }
        }
        IEnumerator CheckServerRegistCancel() {
            while(m_isServerWork) {
                yield return new WaitForSeconds(0.05f);
            }

            if(m_isServerRegistCancel) {
                equipItem.UpdateSlot(false);
                RemoveItem();
            }
        }

        #endregion

        /// <summary>
        /// Runs 0.5 seconds after a press and starts dragging the equipped item only if the press
        /// is still held and no slot drag began.
        /// </summary>
        void EnableDrag() {
            if(false == isSlotPress || true == isSlotDrag) return;

            isItemDrag = true;
            iconSpr.enabled = false;

            dragItem.CopyInventoryItem(transform, equipItem);
        }

        /// <summary>
        /// Records the item both in QuickSlotManager and in GlobalInstance under this slot's type
        /// and number.
        /// </summary>
        void EquipItem(ItemStatus item) {
            iconSpr.enabled = true;
            iconSpr.spriteName = item.IconSpriteName;

            QuickSlotManager.instance.SetItem(itemType, item, m_SlotNum);

            GlobalInstance.Instance.SetSlotItem(itemType, m_SlotNum, item.ItemNum);
        }

		/// <summary>
		/// 퀵슬롯 등록 실패
		/// </summary>
        public void FailRegisted() {
            // Clears the wait without setting a result, so the coroutine exits with the false
            // result that was set when the request began.
            m_isServerWork = false;
        }

		/// <summary>
		/// 서버로 아이템 교체 요청을 한 상태(서버에서 응답이 아직 온 상태가 아닌 상태)
		/// </summary>
		/// <returns><c>true</c> if this instance is server work; otherwise, <c>false</c>.</returns>
        public bool IsServerWork() {
            return m_isServerWork;
        }

        /// <summary>
        /// A double-click unequips the item: logged in, it waits for the server; offline, it
        /// applies at once.
        /// </summary>
        void OnDoubleClick() {
            if(null != equipItem) {
                if(GlobalInstance.Instance.IsLogin) {
                    // 서버로 요청해서 확인 받은 다음에 작업해줘야 한다.
                    m_isServerWork = true;
                    m_isServerRegistCancel = false;
                    StartCoroutine(CheckServerRegistCancel());
                    itemRemoveAction((byte)itemType, (byte)m_SlotNum);
                } else {
                    equipItem.UpdateSlot(false);
                    RemoveItem();
                }
            }
        }

        /// <summary>
        /// Once the accumulated drag passes 50 on either axis before an item drag has started, the
        /// gesture counts as a slot drag, which stops EnableDrag from taking over. E.g. deltas
        /// (30,0) and then (25,0) total 55 and set isSlotDrag.
        /// </summary>
        void OnDrag(Vector2 delta) {
            if(true == isSlotDrag) return;
            dragDistance += delta;

            if(dragDistance.x > 50 || dragDistance.x < -50 || dragDistance.y > 50 || dragDistance.y < -50) {
                if(false == isItemDrag) {
                    isSlotDrag = true;
                }
            }
        }

        /// <summary>
        /// The parameter shadows the field, which is cleared at the end in every case. Logged in,
        /// the previous item is unmarked before the request is sent, and the new item is applied
        /// only after success.
        /// </summary>
        void DropItem(InvenSlot dropItem)
        {
            if( dropItem != null )
            {
                if(GlobalInstance.Instance.IsLogin) {
                    // 서버요청
                    m_isServerWork = true;
                    m_isServerRegisted = false;

                    if(null != equipItem) {
                        equipItem.UpdateSlot(false);
                    }

                    StartCoroutine(CheckServerRegist(dropItem));
                    itemEquipAction(dropItem.GetItemNum(), (byte)itemType, (byte)m_SlotNum);
                } else {
                    dropItem.UpdateSlot(true);

                    if(null != equipItem) {
                        equipItem.UpdateSlot(false);
                    }
                    equipItem = dropItem;
                    EquipItem(dropItem.GetItem());
                }
            }
            this.dropItem = null;
        }

        /// <summary>
        /// A press schedules EnableDrag for a long press. On release, dragging out of the slot
        /// unequips, a pending drop while logged in equips, and otherwise the icon is shown again.
        /// The shared drag item is removed on every release.
        /// </summary>
        void OnPress(bool isPress) {
            if(null == equipItem) return;

            isSlotDrag = false;

            isSlotPress = false;
            dragDistance = new Vector2(0f,0f);
            if(isPress) {
                isItemDrag = false;
                isSlotPress = true;
                isSlotDrag = false;
                isSlotOut = false;
                Invoke("EnableDrag", 0.5f);
            } else {
                if(isSlotOut) {
                    if(GlobalInstance.Instance.IsLogin) {
                        // 서버로 요청해서 확인 받은 다음에 작업해줘야 한다.
                        m_isServerWork = true;
                        m_isServerRegistCancel = false;
                        StartCoroutine(CheckServerRegistCancel());
                        itemRemoveAction((byte)itemType, (byte)m_SlotNum);
                    } else {
                        equipItem.UpdateSlot(false);
                        RemoveItem();
                    }

                    selectOn.SetActive(false);
                    if(null != releaseAction) releaseAction();
                } else if(null != dropItem) {
                    if(GlobalInstance.Instance.IsLogin) {
                        equipItem = dropItem;
                        EquipItem(dropItem.GetItem());
                    }
                } else if(null != equipItem){
                    iconSpr.enabled = true;
                }

                dragItem.RemoveItem();
                dropItem = null;
            }
        }

        void OnSelect(bool selected) {
            if(true == selected) {
                if(null != equipItem) {
                    selectOn.SetActive(true);
                    itemExplainAction(equipItem.GetItemNum());
                }
            } else {
                selectOn.SetActive(false);
                if(null != releaseAction) releaseAction();
            }
        }

        public void RegistResult(bool isResult) {
            m_isServerWork = false;
            m_isServerRegisted = isResult;
        }

        public void RegistCancelResult(bool isResult) {
            m_isServerWork = false;
            m_isServerRegistCancel = isResult;
        }

        /// <summary>
        /// The stored slot type comes from the pairing mode (1 for Drive or DriveFPV, otherwise 0)
        /// rather than from itemType.
        /// </summary>
        void RemoveItem() {
            equipItem = null;
            iconSpr.enabled = false;
            QuickSlotManager.instance.SetItem(itemType, null, m_SlotNum); 
            if(PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.Drive || PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.DriveFPV) {
                GlobalInstance.Instance.SetSlotItem(1, m_SlotNum, 0);
            } else {
                GlobalInstance.Instance.SetSlotItem(0, m_SlotNum, 0);
            }
        }

        /// <summary>
        /// While pressed, the drag item coming back with the same item cancels the drag-out;
        /// otherwise the entering item becomes the drop candidate.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collider)
        {
            DragItem item = collider.gameObject.GetComponent<DragItem>();

            if(null != item) {
                if(isSlotPress) {
                    if(item.GetItemNum() == equipItem.GetItemNum() && true == isSlotOut) {
                        isSlotOut = false;
                    }
                } else {
                    dropItem = item.GetItem();
                }
            }
        }

        /// <summary>
        /// While pressed, leaving means the equipped item is being dragged out. Otherwise, an item
        /// still being dragged only passed over, and one no longer dragging is treated as dropped
        /// here.
        /// </summary>
        void OnTriggerExit2D(Collider2D collider)
        {
            DragItem item = collider.gameObject.GetComponent<DragItem>();

            if(null != item) {
                if(isSlotPress) {
                    isSlotOut = true;
                } else {
                    if(true == item.IsDrag()) {
                        dropItem = null;
                    } else {
                        DropItem(dropItem);
                    }
                }
            }
        }

        public void SetDragItem(DragItem _dragItem) {
            dragItem = _dragItem;
        }

        /// <summary>
        /// A null slot clears equipItem but leaves the icon as it was.
        /// </summary>
        public void UpdateSlot(InvenSlot slot, int _itemType) {
            equipItem = slot;
            itemType = _itemType;

            if(null != equipItem) {
                ItemStatus item = equipItem.GetItem();
                iconSpr.enabled = true;
                iconSpr.spriteName = item.IconSpriteName;
            }
        }
    }

}
