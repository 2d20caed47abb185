using UnityEngine;

/// <summary>
/// The signed-in player: fLoad binds its state to the game server's player data.
/// </summary>
public class tPlayer
{
    private tGameServer.tPlayerData mData;

    public tPlayer()
    {
        FacebookProfile = new tFacebookProfile();
    }

    /// <summary>
    /// Null until fLoad.
    /// </summary>
    public tPlayerState PlayerState { get; private set; }

    public tFacebookProfile FacebookProfile { get; private set; }

    /// <summary>
    /// Act1 before fLoad.
    /// </summary>
    public tLevelStats.tActId ActId
    {
        get { return mData != null ? mData.ActId : tLevelStats.tActId.Act1; }
    }

    /// <summary>
    /// Level_1 before fLoad.
    /// </summary>
    public tLevelStats.tLevelId LevelId
    {
        get { return mData != null ? mData.LevelId : tLevelStats.tLevelId.Level_1; }
    }

    /// <summary>
    /// The medal won at a level, cNone when there is none.
    /// </summary>
    public tLevelStats.tMedal fLevelMedal(tLevelStats.tActId actId, tLevelStats.tLevelId levelId)
    {
        tLevelStats.tMedal medal;
        if (mData.Medals.TryGetValue(actId.fGetIdDescription() + "_" + levelId.fGetIdDescription(), out medal))
        {
            return medal;
        }
        return tLevelStats.tMedal.cNone;
    }

    /// <summary>
    /// Binds the state to the signed-in server's player data, then marks it complete.
    /// </summary>
    public void fLoad()
    {
        mData = tGame.Instance.GameServer.PlayerData;
        PlayerState = new tPlayerState(mData);
        PlayerState.Complete = true;
    }

    public void fSave()
    {
        PlayerPrefs.Save();
    }
}
