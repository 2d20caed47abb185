/// <summary>
/// One level's goals and medal score thresholds, a row of the level table.
/// </summary>
public class tLevelStats
{
    #region Nested Types
    /// <summary>
    /// Numbered from zero; fGetLocalizedTitle adds one, so Act2 shows as act 2.
    /// </summary>
    public enum tActId
    {
        Act1,
        Act2,
        Act3,
    }

    /// <summary>
    /// Count is not a level: its value, 15, is the number of levels.
    /// </summary>
    public enum tLevelId
    {
        Level_1, Level_2, Level_3, Level_4, Level_5,
        Level_6, Level_7, Level_8, Level_9, Level_10,
        Level_11, Level_12, Level_13, Level_14, Level_15,
        Count,
    }

    /// <summary>
    /// Ordered from cNone up to cPlatinum.
    /// </summary>
    public enum tMedal
    {
        cNone,
        cBronze,
        cSilver,
        cGold,
        cPlatinum,
    }
    #endregion

    /// <summary>
    /// Score thresholds from the level table's last four columns, returned unchanged.
    /// </summary>
    private readonly int mBronze;
    private readonly int mSilver;
    private readonly int mGold;
    private readonly int mPlatinum;

    public tLevelStats(tActId actId, tLevelId levelId, int goalGems, float goalTime, int bronze, int silver, int gold, int platinum)
    {
        ActId = actId;
        LevelId = levelId;
        GoalGems = goalGems;
        GoalTime = goalTime;
        mBronze = bronze;
        mSilver = silver;
        mGold = gold;
        mPlatinum = platinum;
    }

    public tActId ActId { get; private set; }
    public tLevelId LevelId { get; private set; }
    public int GoalGems { get; private set; }

    /// <summary>
    /// In seconds.
    /// </summary>
    public float GoalTime { get; private set; }

    /// <summary>
    /// For example "Act 1 - Level 5", from the English entry "Level_Title".
    /// </summary>
    public string fGetLocalizedTitle()
    {
        // With the format "Act {0} - Level {1}", Act1 and Level_5 give "Act 1 - Level 5".
        return string.Format(Localization.Localize("Level_Title"), (int)ActId + 1, (int)LevelId + 1);
    }

    public int fGetBronzeThreshold()
    {
        return mBronze;
    }

    /// <summary>
    /// Returns the stored table value; no calculation takes place.
    /// </summary>
    public int fCalculateSilverThreshold()
    {
        return mSilver;
    }

    public int fCalculateGoldThreshold()
    {
        return mGold;
    }

    public int fCalculatePlatinumThreshold()
    {
        return mPlatinum;
    }
}
