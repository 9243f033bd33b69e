/*
 * An inventory slot that turns a long press into an item drag. OnPress starts a half-second timer,
 * OnDrag marks the gesture as a slot drag once the pointer has moved far enough, and EnableDrag
 * then hands the item to the shared DragItem unless that happened. Release restores the icon and
 * clears the drag. Selection highlights the slot and reports it through the action fields.
 */
using UnityEngine;
using LanneBex.Item;
using Lorvovan.Menu;
using LanneBex.Manager;

namespace LanneBex.Slot
{
	public class InvenSlot : MonoBehaviour
	{
		public System.Action<uint> m_ItemExplainAction;
		public System.Action<int> m_SelectSlotAction;
		public System.Action<bool> itemDragAction;
		public System.Action releaseAction;
		
		public UISprite iconSpr;
		public GameObject iconOn;
		public GameObject iconDisabled;
		public DragItem dragItem;
		
		private Vector2 dragDistance;
		
		private ItemStatus m_Item;
		private int slotIndex;
		
		private bool isItemDrag = false;
		private bool isEquip = false;
		private bool isSlotPress = false;
		private bool isSlotDrag = false;
		
		private void Start()
		{
			// -1 marks a slot with no item assigned; OnSelect ignores such slots.
			this.slotIndex = -1;
		}
		
		public void DisableItemOn()
		{
			this.iconOn.SetActive(false);
		}
		
		private void EnableDrag()
		{
			// Runs 0.5 s after a press. A release in between resets isSlotPress, and a long move
			// sets isSlotDrag, so either one cancels the drag.
			if (this.isSlotPress == false || this.isSlotDrag == true)
			{
				return ;
			}
			
			this.isItemDrag = true;
			this.iconSpr.enabled = false;
			this.dragItem.CopyInventoryItem(this.transform, this);
			this.itemDragAction(true);
		}

		public int GetIndex()
		{
			return this.slotIndex;
		}
		
		public ItemStatus GetItem()
		{
			return this.m_Item;
		}
		
		public uint GetItemNum()
		{
			return this.m_Item.ItemNum;
		}

		public bool IsItemDrag()
		{
			return this.isItemDrag;
		}
		
		public bool IsItemPress()
		{
			return this.isSlotPress;
		}
		
		private void OnDrag(Vector2 delta)
		{
			this.dragDistance += delta;
			if (this.isItemDrag == false )
			{
				// Any axis beyond 50 units marks the gesture as a slot drag rather than an item
				// drag; for example, a total delta of (0, -60) does.
				if (this.dragDistance.x > 50 || this.dragDistance.x < -50
				|| this.dragDistance.y > 50 || this.dragDistance.y < -50)
				{
					this.isSlotDrag = true;
				}
			}
		}

		private void OnPress(bool isPress)
		{
			if (this.m_Item == null)
			{	
				return;
			}

			// Every press or release starts from a clean gesture state.
			this.isSlotDrag = false;
			this.isSlotPress = false;
			this.dragDistance = new Vector2(0, 0);
			
			if (isPress)
			{
				// Slots marked as equipped in the quick menu can't start a drag.
				if (this.isEquip == true)
				{
					return;
				}
				
				this.isItemDrag = false;
				this.isSlotPress = true;
				this.Invoke("EnableDrag", 0.5f);
				// The collider is off while the slot is held and comes back on at release.
				this.GetComponent<Collider2D>().enabled = false;
			}
			else
			{
				this.iconSpr.enabled = true;
				this.dragItem.RemoveItem();
				this.itemDragAction(false);
				this.GetComponent<Collider2D>().enabled = true;
			}
		}
		
		private void OnSelect(bool selected)
		{
			if (this.slotIndex != -1)
			{
				if (selected)
				{
					this.iconOn.SetActive(true);
					
					this.m_ItemExplainAction(m_Item.ItemNum);
					
					// 퀵메뉴에 있는지 확인하기 위한 작업.
					this.m_SelectSlotAction(this.slotIndex);
				}
				else
				{
					this.iconOn.SetActive(false);

					if (this.releaseAction != null)
					{
						this.releaseAction();
					}
				}
			}
		}
		
		public void SetDragItem(DragItem drag)
		{
			this.dragItem = drag;
		}
		
		public void SetItem(ItemStatus item, bool isQuickSlot, int index)
		{
			this.m_Item = item;
			this.slotIndex = index;
			
			this.iconSpr.gameObject.SetActive(true);
			this.iconSpr.spriteName = this.m_Item.IconSpriteName;
			
			// This only sets the equipped state; UpdateSlot is what clears it.
			if (isQuickSlot == true)
			{
				this.isEquip = true;
				this.iconDisabled.SetActive(true);
			}
		}
		
		public void UpdateSlot(bool isEquipQuickSlot)
		{
			if (isEquipQuickSlot == true)
			{
				this.isEquip = true;
				this.iconDisabled.SetActive(true);
			}
			else
			{
				this.isEquip = false;
				this.iconDisabled.SetActive(false);
			}
		}
	}
}
