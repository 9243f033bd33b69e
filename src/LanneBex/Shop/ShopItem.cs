/*
 * One entry in the shop grid. SetInfo fills the name, icon and ownership from the global managers.
 * SelectItem highlights the entry and reports it through selectAction, and the shop clears that
 * highlight with DisabledIcon when another entry is picked. Ownership switches between the owned
 * badge and the price display, and SetOwn updates it after a purchase.
 */
using UnityEngine;
using LanneBex.Item;
using LanneBex.Manager;
using LanneBex.Global;
using LanneBex.Etc;

namespace LanneBex.Shop
{
	public class ShopItem : MonoBehaviour
	{
		/// <summary>
		/// Receives the list index, item number and owned flag; the shop uses the flag to decide
		/// whether to show its buy button.
		/// </summary>
		public System.Action<int, ushort, bool> selectAction = null;

		public GameObject m_IconOn;
		public GameObject ownedIcon;
		public GameObject priceObject;

		public UISprite iconSprite;
		public UILabel nameLabel;
		public UILabel dpLabel;
		
		private EquipStyle equipStyle;
		private ushort itemNum;

		private ushort price;
		private int listIndex;
		private bool isSelect = false;
		private bool isOwned = false;

		public void DisabledIcon()
		{
			this.isSelect = false;
			this.m_IconOn.SetActive(false);
		}

		public void SelectItem()
		{
			if (this.selectAction != null)
			{
				this.selectAction(this.listIndex, this.itemNum, this.isOwned);
			}

			this.isSelect = true;
			this.m_IconOn.SetActive(true);

		}

		public void SetInfo(EquipStyle equip, ushort _itemNum, ushort _price, int index)
		{
			this.equipStyle = equip;
			this.itemNum = _itemNum;
			this.listIndex = index;
			this.price = _price;
			this.isOwned = GlobalInstance.Instance.CheckOwnedItem(_itemNum);

			this.nameLabel.text = ItemManager.Instance.GetItemName(this.itemNum);
			// The price is stored, but this label is set to FREE.
			this.dpLabel.text = "FREE";

			this.iconSprite.spriteName = ItemManager.Instance.GetSpriteName(this.itemNum);

			if (this.isOwned)
			{
				this.ownedIcon.SetActive(true);
				this.priceObject.SetActive(false);
			}
			else
			{
				this.priceObject.SetActive(true);
				this.ownedIcon.SetActive(false);

			}
		}

		public void SetOwn(bool _isOwned)
		{
			this.isOwned = _isOwned;

			if (_isOwned)
			{
				this.ownedIcon.SetActive(true);
				this.priceObject.SetActive(false);
			}
			else
			{
				this.priceObject.SetActive(true);
				this.ownedIcon.SetActive(false);
				
			}
		}

		/// <summary>
		/// Points the owned badge's localization at the shop's string table and re-applies its
		/// text.
		/// </summary>
		public void SetTextManagerOwnedIcon( StringManager _textManager )
		{
			this.ownedIcon.GetComponent<LanneBex.Etc.TextLocalization>().SetTextManager( _textManager );
			this.ownedIcon.GetComponent<LanneBex.Etc.TextLocalization>().ReSetText();
		}
	}
}
