using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Miscellaneous game rules from a text asset. Boost unlock rows read
/// "BoostUnlock Act1 Level_3 EzTime": the boost unlocked by completing that level.
/// </summary>
public class tMiscTable
{
    // load names of the levels that unlock a boost
    private readonly HashSet<string> mBoostUnlockLevels = new HashSet<string>();

    public tMiscTable(string path)
    {
        TextAsset table = (TextAsset)Resources.Load(path);
        foreach (string line in table.text.Split('\n'))
        {
            string[] c = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (c.Length >= 4 && c[0] == "BoostUnlock")
            {
                mBoostUnlockLevels.Add(c[1] + "_" + c[2]);
            }
        }
    }

    public bool fAnyBoostUnlocked(tLevelStats.tActId actId, tLevelStats.tLevelId levelId)
    {
        return mBoostUnlockLevels.Contains(actId.fGetIdDescription() + "_" + levelId.fGetIdDescription());
    }
}
