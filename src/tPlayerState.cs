/// <summary>
/// The player's state, read from the game server's player data.
/// </summary>
public class tPlayerState
{
    private readonly tGameServer.tPlayerData mData;

    public tPlayerState(tGameServer.tPlayerData data)
    {
        mData = data;
        Inventory = new tInventory(data);
    }

    /// <summary>
    /// Set once the state is loaded.
    /// </summary>
    public bool Complete { get; set; }

    public bool OutOfMagic
    {
        get { return mData.Magic <= 0; }
    }

    public tInventory Inventory { get; private set; }
}
