/// <summary>
/// Ids as they appear in load names: Act1 and Level_1 make "Act1_Level_1".
/// </summary>
public static class tLevelStatsExtensions
{
    public static string fGetIdDescription(this tLevelStats.tActId id)
    {
        return id.ToString();
    }

    public static string fGetIdDescription(this tLevelStats.tLevelId id)
    {
        return id.ToString();
    }
}
