/*
 * Wraps Unity's Social API, backed by Google Play Games: fInitialize turns on debug logging,
 * activates the platform and starts sign-in. Achievement reports, score reports and the
 * achievement and leaderboard screens all go through AuthenticateAndRun, which signs in first when
 * needed and runs the action only if sign-in succeeds. String constants hold the achievement and
 * leaderboard ids, and fComposeLeaderboardId maps act and level pairs to per-level leaderboard
 * ids. The results of reports are discarded.
 */
using System;

using GooglePlayGames;

using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class tGameCenter
{
	#region Constants
	/// <summary>
	/// Achievement ids passed to fReportAchievement; each string is sent unchanged to
	/// Social.ReportProgress.
	/// </summary>
	public const string cAct1Complete			= "YOUR_ACHIEVEMENT_ID_ACT1_COMPLETE";
	public const string cAct2Complete			= "YOUR_ACHIEVEMENT_ID_ACT2_COMPLETE";
	public const string cAct3Complete			= "YOUR_ACHIEVEMENT_ID_ACT3_COMPLETE";
	public const string cBoostEzTime			= "YOUR_ACHIEVEMENT_ID_BOOST_EZ_TIME";
	public const string cBoostFlameShield 		= "YOUR_ACHIEVEMENT_ID_BOOST_FLAME_SHIELD";
	public const string cBoostGemMagnet			= "YOUR_ACHIEVEMENT_ID_BOOST_GEM_MAGNET";
	public const string cBoostStarFinder		= "YOUR_ACHIEVEMENT_ID_BOOST_STAR_FINDER";
	public const string cBoostSwiftGuide		= "YOUR_ACHIEVEMENT_ID_BOOST_SWIFT_GUIDE";
	public const string cGemHoard2000			= "YOUR_ACHIEVEMENT_ID_GEM_HOARD_2000";
	public const string cGemHoard10000			= "YOUR_ACHIEVEMENT_ID_GEM_HOARD_10000";
	public const string cGoalGems				= "YOUR_ACHIEVEMENT_ID_GOAL_GEMS";
	public const string cGoalStars				= "YOUR_ACHIEVEMENT_ID_GOAL_STARS";
	public const string cGoalTime				= "YOUR_ACHIEVEMENT_ID_GOAL_TIME";
	public const string cGoalZCoins				= "YOUR_ACHIEVEMENT_ID_GOAL_ZCOINS";
	public const string cLevel11Complete		= "YOUR_ACHIEVEMENT_ID_LEVEL_1_1_COMPLETE";
	public const string cLevel315Complete		= "YOUR_ACHIEVEMENT_ID_LEVEL_3_15_COMPLETE";
	public const string cMedalBronze			= "YOUR_ACHIEVEMENT_ID_MEDAL_BRONZE";
	public const string cMedalSilver			= "YOUR_ACHIEVEMENT_ID_MEDAL_SILVER";
	public const string cMedalGold				= "YOUR_ACHIEVEMENT_ID_MEDAL_GOLD";
	public const string cMedalPlatinum			= "YOUR_ACHIEVEMENT_ID_MEDAL_PLATINUM";
	public const string cPlayTheSleepingPrince	= "YOUR_ACHIEVEMENT_ID_PLAY_THE_SLEEPING_PRINCE";
	public const string cPurchasePowerUp		= "YOUR_ACHIEVEMENT_ID_PURCHASE_POWER_UP";
	public const string cUnlockKing				= "YOUR_ACHIEVEMENT_ID_UNLOCK_KING";
	public const string cUnlockPlushkin			= "YOUR_ACHIEVEMENT_ID_UNLOCK_PLUSHKIN";
	public const string cUnlockQueen			= "YOUR_ACHIEVEMENT_ID_UNLOCK_QUEEN";
	public const string cUnlockSword			= "YOUR_ACHIEVEMENT_ID_UNLOCK_SWORD";
	public const string cRequestMagic			= "YOUR_ACHIEVEMENT_ID_REQUEST_MAGIC";
	public const string cRequestKey				= "YOUR_ACHIEVEMENT_ID_REQUEST_KEY";

	/// <summary>
	/// Id of the total-score leaderboard, for use as the id argument of fReportLeaderboardScore.
	/// </summary>
	public const string cTotalScoreLeaderboardId = "YOUR_LEADERBOARD_ID_TOTAL_SCORE";
	#endregion
	
	#region Public
    public static void fInitialize()
    {
		PlayGamesPlatform.DebugLogEnabled = true;
		// Makes Play Games the implementation behind Unity's Social API, so it must run before the
		// Social calls below.
		PlayGamesPlatform.Activate();

        // Sign-in starts right away, without a completion callback.
        fAuthenticateLocalUser();
    }

	public static void fAuthenticateLocalUser()
	{
		fAuthenticateLocalUser(null);
	}
	
	public static void fAuthenticateLocalUser(System.Action<bool> onComplete)
	{
		// Authentication completes asynchronously; onComplete, if given, receives whether it
		// succeeded.
		Social.localUser.Authenticate(onComplete);
	}

    public static bool fIsUserAuthenticated()
    {
        // This stays false until a sign-in has completed successfully.
        return Social.localUser.authenticated;
    }
    #endregion

    #region Achievements

    public static void fReportAchievement(string id)
    {
        // 100 marks the achievement as fully complete.
        fReportAchievement(id, 100.0f);
    }

    public static void fReportAchievement(string id, float percentComplete)
    {
        // The report is sent only once the user is signed in; the empty result callback means a
        // failed report goes unnoticed.
        AuthenticateAndRun(
            () =>
            {
				Social.ReportProgress(id, percentComplete, (bool success) => { });
            });
    }

    public static void fShowAchievementUI()
    {
        // Opens the platform's achievement screen, signing in first if needed.
        AuthenticateAndRun(() => Social.ShowAchievementsUI());
    }

    public static void fResetAchievements()
    {
    }
	#endregion
	
	#region Leaderboards
	
	/// <summary>
	/// Maps act 0 to 2 and level 0 to 14, 45 pairs in all, to per-level leaderboard ids; for
	/// example, act 1 with level 3 returns the entry ending in 1_3.
	/// </summary>
	public static string fComposeLeaderboardId(int act, int level)
	{
		if(act == 0 && level == 0)		return "YOUR_LEADERBOARD_ID_0_0";
		if(act == 0 && level == 1)		return "YOUR_LEADERBOARD_ID_0_1";
		if(act == 0 && level == 2)		return "YOUR_LEADERBOARD_ID_0_2";
		if(act == 0 && level == 3)		return "YOUR_LEADERBOARD_ID_0_3";
		if(act == 0 && level == 4)		return "YOUR_LEADERBOARD_ID_0_4";
		if(act == 0 && level == 5)		return "YOUR_LEADERBOARD_ID_0_5";
		if(act == 0 && level == 6)		return "YOUR_LEADERBOARD_ID_0_6";
		if(act == 0 && level == 7)		return "YOUR_LEADERBOARD_ID_0_7";
		if(act == 0 && level == 8)		return "YOUR_LEADERBOARD_ID_0_8";
		if(act == 0 && level == 9)		return "YOUR_LEADERBOARD_ID_0_9";
		if(act == 0 && level == 10)		return "YOUR_LEADERBOARD_ID_0_10";
		if(act == 0 && level == 11)		return "YOUR_LEADERBOARD_ID_0_11";
		if(act == 0 && level == 12)		return "YOUR_LEADERBOARD_ID_0_12";
		if(act == 0 && level == 13)		return "YOUR_LEADERBOARD_ID_0_13";
		if(act == 0 && level == 14)		return "YOUR_LEADERBOARD_ID_0_14";
		if(act == 1 && level == 0)		return "YOUR_LEADERBOARD_ID_1_0";
		if(act == 1 && level == 1)		return "YOUR_LEADERBOARD_ID_1_1";
		if(act == 1 && level == 2)		return "YOUR_LEADERBOARD_ID_1_2";
		if(act == 1 && level == 3)		return "YOUR_LEADERBOARD_ID_1_3";
		if(act == 1 && level == 4)		return "YOUR_LEADERBOARD_ID_1_4";
		if(act == 1 && level == 5)		return "YOUR_LEADERBOARD_ID_1_5";
		if(act == 1 && level == 6)		return "YOUR_LEADERBOARD_ID_1_6";
		if(act == 1 && level == 7)		return "YOUR_LEADERBOARD_ID_1_7";
		if(act == 1 && level == 8)		return "YOUR_LEADERBOARD_ID_1_8";
		if(act == 1 && level == 9)		return "YOUR_LEADERBOARD_ID_1_9";
		if(act == 1 && level == 10)		return "YOUR_LEADERBOARD_ID_1_10";
		if(act == 1 && level == 11)		return "YOUR_LEADERBOARD_ID_1_11";
		if(act == 1 && level == 12)		return "YOUR_LEADERBOARD_ID_1_12";
		if(act == 1 && level == 13)		return "YOUR_LEADERBOARD_ID_1_13";
		if(act == 1 && level == 14)		return "YOUR_LEADERBOARD_ID_1_14";
		if(act == 2 && level == 0)		return "YOUR_LEADERBOARD_ID_2_0";
		if(act == 2 && level == 1)		return "YOUR_LEADERBOARD_ID_2_1";
		if(act == 2 && level == 2)		return "YOUR_LEADERBOARD_ID_2_2";
		if(act == 2 && level == 3)		return "YOUR_LEADERBOARD_ID_2_3";
		if(act == 2 && level == 4)		return "YOUR_LEADERBOARD_ID_2_4";
		if(act == 2 && level == 5)		return "YOUR_LEADERBOARD_ID_2_5";
		if(act == 2 && level == 6)		return "YOUR_LEADERBOARD_ID_2_6";
		if(act == 2 && level == 7)		return "YOUR_LEADERBOARD_ID_2_7";
		if(act == 2 && level == 8)		return "YOUR_LEADERBOARD_ID_2_8";
		if(act == 2 && level == 9)		return "YOUR_LEADERBOARD_ID_2_9";
		if(act == 2 && level == 10)		return "YOUR_LEADERBOARD_ID_2_10";
		if(act == 2 && level == 11)		return "YOUR_LEADERBOARD_ID_2_11";
		if(act == 2 && level == 12)		return "YOUR_LEADERBOARD_ID_2_12";
		if(act == 2 && level == 13)		return "YOUR_LEADERBOARD_ID_2_13";
		if(act == 2 && level == 14)		return "YOUR_LEADERBOARD_ID_2_14";

		// Reached for every pair outside those ranges, such as act 3 or level 15.
		return "meh";
	}
	
	public static void fReportLeaderboardScore(string id, long score)
	{
		AuthenticateAndRun(
            () =>
            {
				// Social.ReportScore takes the score first and the leaderboard id second, the
				// reverse of this method's parameters.
				Social.ReportScore(score, id, (bool success) => { });
			});
	}
	
	public static void fShowLeaderboardUI()
	{
		AuthenticateAndRun(
			() =>
			{
				Social.ShowLeaderboardUI();
			});
	}

	#endregion
	
	#region Private
    /// <summary>
    /// Runs onSuccess at once when already signed in; otherwise it starts sign-in and runs
    /// onSuccess or onFailure from the result callback. Every caller in this class passes only
    /// onSuccess, so a failed sign-in drops the action silently.
    /// </summary>
    private static void AuthenticateAndRun(System.Action onSuccess, System.Action onFailure = null)
    {
        // Each call made while signed out starts its own Authenticate, so two reports made before
        // sign-in finishes start two sign-in attempts.
        if(!fIsUserAuthenticated())
        {
			Social.localUser.Authenticate(
				(bool success) =>
				{
                	if(success)
                	{
                    	if(onSuccess != null)
                    	{
                        	onSuccess();
                    	}
                	}
                	else
                	{
                    	if(onFailure != null)
                    	{
                        	onFailure();
                    	}
                	}
				});
        }
        else
        {
            if(onSuccess != null)
            {
                onSuccess();
            }
        }
    }
	#endregion
}
