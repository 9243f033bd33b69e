/*
 * A floating icon that follows the pointer while an inventory item is dragged. CopyInventoryItem
 * starts the drag from a slot, Update moves the icon each frame, and RemoveItem hides it and parks
 * it at its default position. The slot that started the drag can be read back with GetItem.
 */
using UnityEngine;
using LanneBex.Item;
using LanneBex.Manager;

namespace LanneBex.Slot
{
	public class DragItem : MonoBehaviour
	{
		public 	UISprite 				m_Icon;		    // The icon used to show the item

		private	Transform				m_transform;	// Item Transform
		private	InvenSlot				invenItem;
		private	LanneBex.Item.ItemStatus					m_Item;			// The item
		private UnityEngine.Camera						m_Camera;		// The camera
		private UnityEngine.Vector3						m_DefaultPos;	// Default Position
		
		private bool							isEnabledDrag = false;

		private void Start()
		{
			this.m_transform	= this.transform;
			// Find the default position for the item
			this.m_DefaultPos = new Vector3(2000, 2000, 0);
			
			// Cache the camera
			this.m_Camera = NGUITools.FindCameraForLayer(this.gameObject.layer);
		}

		private void Update()
		{
			if (this.isEnabledDrag == true)
			{
				// Mouse pixels become clamped 0–1 viewport coordinates (for example, x 960 on a
				// 1920-wide screen gives 0.5) and then a world point; local x and y are then
				// rounded to whole units.
				var vec = UnityEngine.Input.mousePosition;
				vec.x = UnityEngine.Mathf.Clamp01(vec.x / UnityEngine.Screen.width);
				vec.y = UnityEngine.Mathf.Clamp01(vec.y / UnityEngine.Screen.height);
				m_transform.position = this.m_Camera.GetComponent<Camera>().ViewportToWorldPoint(vec);
				var pos = m_transform.localPosition;
				pos.x = UnityEngine.Mathf.Round(pos.x);
				pos.y = UnityEngine.Mathf.Round(pos.y);
				m_transform.localPosition = pos;
			}
		}
		
		public void CopyInventoryItem(Transform trans, InvenSlot _invenItem)
		{
			this.invenItem = _invenItem;
			this.isEnabledDrag = true;
			
			m_transform.position = trans.position;
			this.m_Icon.enabled = true;
			this.m_Icon.spriteName = _invenItem.GetItem().IconSpriteName;
			
			this.m_Icon.GetComponent<Animation>().Play("DragItem_scalup");
		}

		public InvenSlot GetItem()
		{
			return this.invenItem;
		}
		
		public uint GetItemNum()
		{
			// Without a dragged slot this returns 0, so callers get 0 rather than an exception.
			if (invenItem == null)
				return 0;
			
			return invenItem.GetItemNum();
		}

		public bool IsDrag()
		{
			return this.isEnabledDrag;
		}
		
		public void RemoveItem()
		{
			this.isEnabledDrag = false;
			m_Item = null;
			this.m_Icon.enabled = false;
			
			m_transform.localPosition = this.m_DefaultPos;
		}
	}
}
