using System;

/// <summary>
/// The player's magic, read from the game server's player data.
/// </summary>
public class tInventory
{
    private readonly tGameServer.tPlayerData mData;

    public tInventory(tGameServer.tPlayerData data)
    {
        mData = data;
    }

    public bool fSTORE_MagicRefillsCapped()
    {
        return mData.Magic >= mData.MagicCap;
    }

    /// <summary>
    /// Zero or less once the refill is due.
    /// </summary>
    public double fSTORE_SecondsRemainingUntilMagicRefill()
    {
        return (mData.NextMagicRefill - DateTime.UtcNow).TotalSeconds;
    }
}
