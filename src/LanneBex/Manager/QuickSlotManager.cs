using LanneBex.Global;
using LanneBex.Item;
using LanneBex.Security;

namespace LanneBex.Manager
{
    /// <summary>
    /// The four quick slots of each side (type 0 flight, 1 drive) as items. ApplySlot takes them
    /// from the saved slot numbers; SetItem changes one slot.
    /// </summary>
    public class QuickSlotManager
    {
        private const int SlotCount = 4;

        public static QuickSlotManager instance = new QuickSlotManager();

        private ItemStatus[][] m_Slot = { new ItemStatus[SlotCount], new ItemStatus[SlotCount] };

        /// <summary>
        /// Fills the slots from SecurityPlayerPrefs.saveSlot; 0 or an unknown number leaves the
        /// slot empty.
        /// </summary>
        public void ApplySlot()
        {
            SecurityPlayerPrefs.PlayerPrefsSlot slot = SecurityPlayerPrefs.Instance.saveSlot;

            uint[] flight = { slot.flightOneItemNum.Value, slot.flightTwoItemNum.Value, slot.flightThreeItemNum.Value, slot.flightFourItemNum.Value };
            uint[] drive = { slot.driveOneItemNum.Value, slot.driveTwoItemNum.Value, slot.driveThreeItemNum.Value, slot.driveFourItemNum.Value };

            for (int i = 0; i < SlotCount; i++)
            {
                m_Slot[0][i] = flight[i] == 0 ? null : ItemManager.Instance.GetItem(flight[i]);
                m_Slot[1][i] = drive[i] == 0 ? null : ItemManager.Instance.GetItem(drive[i]);
            }
        }

        /// <summary>
        /// Puts an item in a slot; null empties it.
        /// </summary>
        public void SetItem(int type, ItemStatus item, int slotNum)
        {
            m_Slot[type][slotNum] = item;
        }

        /// <summary>
        /// The slot holding this item number, or -1.
        /// </summary>
        public int GetSlotNum(int type, uint itemNum)
        {
            for (int i = 0; i < SlotCount; i++)
            {
                if (m_Slot[type][i] != null && m_Slot[type][i].ItemNum == itemNum)
                    return i;
            }
            return -1;
        }

        public ItemStatus GetItem(int type, int slotNum)
        {
            return m_Slot[type][slotNum];
        }

        /// <summary>
        /// The item number in a slot, 0 when empty.
        /// </summary>
        public uint GetItemNum(int type, int slotNum)
        {
            return m_Slot[type][slotNum] == null ? 0 : m_Slot[type][slotNum].ItemNum;
        }

        public bool IsItemExists(int type, int slotNum)
        {
            return m_Slot[type][slotNum] != null;
        }

        /// <summary>
        /// In battle: the slot holds an item and the player has the TP it uses.
        /// </summary>
        public bool IsAvailable(int type, int slotNum)
        {
            ItemStatus item = m_Slot[type][slotNum];
            if (item == null)
                return false;

            return GlobalBattle.instance.m_BuffPlayer.tp >= item.UseTP;
        }

        public string GetIconName(int type, int slotNum)
        {
            return m_Slot[type][slotNum] == null ? null : m_Slot[type][slotNum].IconSpriteName;
        }
    }
}
