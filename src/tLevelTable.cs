using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The levels of the text asset Tables/LevelTable. A row is: act, level, goal gems, goal time in
/// seconds, then the bronze, silver, gold and platinum thresholds; lines starting with # are
/// comments.
/// </summary>
public class tLevelTable
{
    private const string cPath = "Tables/LevelTable";

    // the levels by load name, e.g. "Act1_Level_1"
    private Dictionary<string, tLevelStats> mLevels = new Dictionary<string, tLevelStats>();

    public void fInitialize()
    {
        mLevels = new Dictionary<string, tLevelStats>();
        TextAsset table = (TextAsset)Resources.Load(cPath);
        foreach (string line in table.text.Split('\n'))
        {
            string[] c = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (c.Length < 8 || c[0].StartsWith("#"))
            {
                continue;
            }

            tLevelStats stats = new tLevelStats(
                (tLevelStats.tActId)Enum.Parse(typeof(tLevelStats.tActId), c[0]),
                (tLevelStats.tLevelId)Enum.Parse(typeof(tLevelStats.tLevelId), c[1]),
                int.Parse(c[2]), float.Parse(c[3], CultureInfo.InvariantCulture),
                int.Parse(c[4]), int.Parse(c[5]), int.Parse(c[6]), int.Parse(c[7]));
            mLevels[c[0] + "_" + c[1]] = stats;
        }
    }

    public tLevelStats fGetLevelStats(tLevelStats.tActId actId, tLevelStats.tLevelId levelId)
    {
        return fGetLevelStatsByLoadName(actId.fGetIdDescription() + "_" + levelId.fGetIdDescription());
    }

    /// <summary>
    /// Null when no level has that load name (e.g. "TitleMenu").
    /// </summary>
    public tLevelStats fGetLevelStatsByLoadName(string name)
    {
        tLevelStats stats;
        mLevels.TryGetValue(name, out stats);
        return stats;
    }
}
