namespace LanneBex.Item
{
    /// <summary>
    /// Where an item is equipped; column 2 of the item table and byte 36 of a shop record.
    /// 2 is the drive side; TOTAL is the inventory's "all" tab.
    /// </summary>
    public enum EquipStyle
    {
        Equip_None = 0,
        Flight = 1,
        TOTAL = 3,
    }

    /// <summary>
    /// What an item acts on; column 4 of the item table. 4 is the flight effect.
    /// </summary>
    public enum EffectType
    {
        Effect_None = 0,
        Effect_Attack = 1,
        Effect_Defense = 2,
        Effect_Control = 3,
    }

    /// <summary>
    /// How an item is used; column 3 of the item table (0 is the plain use).
    /// </summary>
    public enum RunStyle
    {
        Run_Attack = 1,
    }

    /// <summary>
    /// Column 5 of the item table; no member is named in the code.
    /// </summary>
    public enum UseStyle
    {
    }

    /// <summary>
    /// Where an item's effect is worked out; column 6 of the item table. 0 is an item shot at
    /// another drone.
    /// </summary>
    public enum ProcessingMode
    {
        Process_Instant = 1,
        Process_Server = 2,
    }

    /// <summary>
    /// Item numbers (column 1 of the item table). Rage is 18 and item 1 carries fixed damage
    /// (BattleMain); ItemEffectManager probes 1..22.
    /// </summary>
    public enum Item_Number
    {
        ItemNum_WaterBomb = 1,
        ItemNum_Demon = 2,
        ItemNum_Emp = 3,
        ItemNum_HeadingLock = 4,
        ItemNum_Gravity = 5,
        ItemNum_Magnet = 6,
        ItemNum_Oil = 7,
        ItemNum_Slow = 8,
        ItemNum_H_Beam = 9,
        ItemNum_V_Beam = 10,
        ItemNum_Tornado = 11,
        ItemNum_Cure = 12,
        ItemNum_Recovery = 13,
        ItemNum_Turn = 14,
        ItemNum_Shield = 15,
        ItemNum_Cleanse = 16,
        ItemNum_Rage = 18,
        ItemNum_Protect = 19,
        ItemNum_Virus = 20,
        ItemNum_Lethargy = 21,
        ItemNum_TeamKill = 22,
    }
}
