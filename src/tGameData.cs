using UnityEngine;

/// <summary>
/// Game data kept on the device. The state lives in PlayerPrefs and is read on each access.
/// </summary>
public class tGameData
{
    public static readonly tGameData Instance = new tGameData();

    public readonly tFacebookData FacebookData = new tFacebookData();
    public readonly tRateAppData RateAppData = new tRateAppData();

    private Font mFont;

    /// <summary>
    /// A blank placeholder: no per-language fonts ship here.
    /// </summary>
    public Font GetCurrentLanguageFont()
    {
        if (mFont == null)
        {
            mFont = new Font();
        }
        return mFont;
    }

    public class tFacebookData
    {
        private const string cConnectedKey = "fbConnected";
        private const string cLikeShownKey = "fbLikeShown";
        private const string cLikedKey = "fbLiked";

        public readonly int FirstTimeConnectReward = 5;
        public readonly int FacebookLikeReward = 2;

        /// <summary>
        /// True until ResetConnection records the first connection.
        /// </summary>
        public bool FirstTimeConnect
        {
            get { return !PlayerPrefs.HasKey(cConnectedKey); }
        }

        public void ResetConnection()
        {
            PlayerPrefs.SetInt(cConnectedKey, 1);
        }

        /// <summary>
        /// Records the level at which the like dialog was shown, e.g. "Act1_Level_5".
        /// </summary>
        public void RegisterFacebookLikeShown(tLevelStats.tActId actId, tLevelStats.tLevelId levelId)
        {
            PlayerPrefs.SetString(cLikeShownKey, actId.fGetIdDescription() + "_" + levelId.fGetIdDescription());
        }

        public void HandleFacebookLike()
        {
            PlayerPrefs.SetInt(cLikedKey, 1);
        }
    }

    public class tRateAppData
    {
        private const string cShownKey = "rateAppShown";
        private const string cYesKey = "rateAppYes";

        /// <summary>
        /// Records the level at which the rate dialog was shown, e.g. "Act1_Level_5".
        /// </summary>
        public void RegisterDialogShown(tLevelStats.tActId actId, tLevelStats.tLevelId levelId)
        {
            PlayerPrefs.SetString(cShownKey, actId.fGetIdDescription() + "_" + levelId.fGetIdDescription());
        }

        public void RegisterDialogYes()
        {
            PlayerPrefs.SetInt(cYesKey, 1);
        }
    }
}
