// Stand-in for the Google Play Games SDK: the user signs in at once; reports and UI shows are kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }

        /// <summary>Achievement id -> last reported progress.</summary>
        public Dictionary<string, double> Progress = new Dictionary<string, double>();
        /// <summary>Leaderboard id -> last reported score.</summary>
        public Dictionary<string, long> Scores = new Dictionary<string, long>();
        public int AchievementsUIShown;
        public int LeaderboardUIShown;

        private readonly tLocalUser mLocalUser = new tLocalUser();

        static PlayGamesPlatform()
        {
            fReset();
            Engine.Resetting += fReset;
        }

        private static void fReset()
        {
            DebugLogEnabled = false;
            Instance = new PlayGamesPlatform();
        }

        /// <summary>Makes Instance the Social implementation.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return mLocalUser; }
        }

        /// <summary>
        /// Stores the progress and answers true even when localUser is not authenticated, while the
        /// real plugin answers false before sign-in.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Progress[achievementID] = progress;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            AchievementsUIShown++;
        }

        public void ShowLeaderboardUI()
        {
            LeaderboardUIShown++;
        }

        private class tLocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }
}
