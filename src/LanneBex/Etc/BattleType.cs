namespace LanneBex.Etc
{
    /// <summary>
    /// What a battle is played with; GlobalBattle.battleMode holds it as an int (0 flight, 1 drive).
    /// </summary>
    public enum BattleType
    {
        Normal = 0,
        Drive = 1
    }
}
