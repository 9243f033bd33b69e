namespace Lorvovan.Menu
{
    /// <summary>
    /// Columns of the stage table (Data/StageInfo.unity3d) that SimulatorMenu.SetStageInfo reads
    /// for every stage row: number, star/lock value and icon sprite name.
    /// </summary>
    public enum StageInfoColumn
    {
        StageNum = 0,
        Star = 1,
        Index = 2
    }

    /// <summary>
    /// Columns of the same table holding the stage name in each language; they follow the
    /// StageInfoColumn columns.
    /// </summary>
    public enum StringDataColumn
    {
        KorType = 3,
        EngType = 4,
        GlobalType = 5
    }
}
