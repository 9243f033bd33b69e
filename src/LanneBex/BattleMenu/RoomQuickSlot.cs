/*
 * Refreshes the room's quick-slot sprites. For each index, it asks QuickSlotManager, under the
 * current battle mode, whether an item exists, then either shows the sprite with that item's icon
 * name or hides it.
 */
using UnityEngine;
using LanneBex;
using LanneBex.Global;
using LanneBex.Manager;


namespace LanneBex.BattleMenu
{
	public class RoomQuickSlot : MonoBehaviour
	{
		public UISprite[]	m_Slot;
	


		public void	EnableSlotIcon()
		{
			for( int i = 0; i < m_Slot.Length; i++ )
			{
				if( QuickSlotManager.instance.IsItemExists( GlobalBattle.instance.battleMode, i ) )
				{
					m_Slot[i].gameObject.SetActive( true );
					m_Slot[i].spriteName = QuickSlotManager.instance.GetIconName( GlobalBattle.instance.battleMode, i );
				}
				else
					m_Slot[i].gameObject.SetActive( false );
			}
		}
	}
}
