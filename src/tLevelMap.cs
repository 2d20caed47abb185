/// <summary>
/// The level map's state: the level last played.
/// </summary>
public class tLevelMap
{
    public tLevelStats LastActiveLevel { get; private set; }

    /// <summary>
    /// Starts the map at the table's first level.
    /// </summary>
    public void fInitialize(tLevelTable table)
    {
        LastActiveLevel = table.fGetLevelStats(tLevelStats.tActId.Act1, tLevelStats.tLevelId.Level_1);
    }

    public void fSetLastActiveLevel(tLevelStats stats)
    {
        LastActiveLevel = stats;
    }
}
