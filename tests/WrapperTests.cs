/*
 * Tests the platform wrappers against fakes: tChartboost ad caching and its callbacks, tGameCenter
 * achievements and leaderboards backed by PlayGamesPlatform, UIViewport camera framing, and
 * ReactUtility's alert and back-key handling. Each test checks what the fakes record, such as the
 * handler log, Engine.Log, the Play Games counters and Engine.QuitRequested.
 */
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class WrapperTests : GameTest
{
    [Fact]
    public void ChartboostCachesItsLocationsAndReCachesAClosedOne()
    {
        tChartboost.fInitialize();
        var log = new List<string>();
        // Handlers are added after fInitialize, so the initial caching of the six locations is not
        // logged.
        tChartboost.OnCacheInterstitialSuccessHandlers += (l) => log.Add("cache " + l);
        tChartboost.OnFinishInterstitialHandlers += (l) => log.Add("close " + l);
        tChartboost.OnCacheMoreAppsSuccessHandlers += (l) => log.Add("cache more " + l);
        tChartboost.OnFinishMoreAppsHandlers += (l) => log.Add("close more " + l);
        tChartboost.OnCacheInterstitialFailureHandlers += (l) => log.Add("failed " + l);
        tChartboost.OnCacheMoreAppsFailureHandlers += (l) => log.Add("failed more " + l);
        foreach (string l in new[] { "default", "title", "leaderboard", "shop", "slotMachine", "levelFinish" })
        {
            Assert.True(tChartboost.fHasCachedInterstitial(l));
        }
        tChartboost.fShowInterstitial("shop");
        // Each interstitial show logs a cache success and then a close for that location. Both
        // locations are cached again afterwards, as checked below.
        tChartboost.fShowInterstitial(tChartboost.cInterstitialLocation_LevelFinish);
        tChartboost.fCacheMoreApps("more");
        tChartboost.fShowMoreApps("more");
        // The second show adds nothing to the log: unlike an interstitial, the closed more-apps
        // location is not re-cached.
        tChartboost.fShowMoreApps("more");
        Assert.Equal(new[] { "cache shop", "close shop", "cache levelFinish", "close levelFinish", "cache more more", "close more more" }, log);
        Assert.True(tChartboost.fHasCachedInterstitial("shop") && tChartboost.fHasCachedInterstitial(tChartboost.cInterstitialLocation_LevelFinish));
        // offline no ad loads
        Application.internetReachability = NetworkReachability.NotReachable;
        log.Clear();
        tChartboost.fShowInterstitial("title");
        tChartboost.fCacheMoreApps("more");
        // Offline, showing an interstitial fails to cache it but still reports a close, and
        // caching more-apps reports its failure.
        Assert.Equal(new[] { "failed title", "close title", "failed more more" }, log);
    }

    [Fact]
    public void GameCenterSignsInThenReportsAndShowsItsUis()
    {
        tGameCenter.fInitialize();
        Assert.True(tGameCenter.fIsUserAuthenticated());
        tGameCenter.fReportAchievement(tGameCenter.cAct1Complete);
        // Without a progress argument an achievement is recorded as 100. With 50f it is recorded
        // as 50.
        tGameCenter.fReportAchievement(tGameCenter.cGoalGems, 50f);
        tGameCenter.fReportLeaderboardScore(tGameCenter.fComposeLeaderboardId(1, 3), 1234);
        tGameCenter.fShowAchievementUI();
        tGameCenter.fShowLeaderboardUI();
        PlayGamesPlatform p = PlayGamesPlatform.Instance;
        Assert.Equal(new double[] { 100, 50 }, new[] { p.Progress[tGameCenter.cAct1Complete], p.Progress[tGameCenter.cGoalGems] });
        Assert.Equal(1234, p.Scores["YOUR_LEADERBOARD_ID_1_3"]);
        Assert.Equal(new[] { 1, 1 }, new[] { p.AchievementsUIShown, p.LeaderboardUIShown });
        // Act 0 to 2 and level 0 to 14 compose an id. Act 3, level 15 and act -1 return "meh".
        Assert.Equal(new[] { "YOUR_LEADERBOARD_ID_0_0", "YOUR_LEADERBOARD_ID_2_14", "meh", "meh", "meh" },
                     new[] { tGameCenter.fComposeLeaderboardId(0, 0), tGameCenter.fComposeLeaderboardId(2, 14), tGameCenter.fComposeLeaderboardId(3, 0),
                             tGameCenter.fComposeLeaderboardId(0, 15), tGameCenter.fComposeLeaderboardId(-1, 0) });
    }

    [Fact]
    public void ViewportFramesTheRegionBetweenItsCorners()
    {
        Screen.width = 1000;
        Screen.height = 1000;
        GameObject main = new GameObject("Main");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        UIViewport v = new GameObject("Viewport").AddComponent<UIViewport>();
        v.topLeft = new GameObject("TL").transform;
        v.topLeft.position = new Vector3(100, 500, 0);
        v.bottomRight = new GameObject("BR").transform;
        v.bottomRight.position = new Vector3(300, 200, 0);
        v.fullSize = 2f;
        Engine.Step();
        // The source camera is the one tagged MainCamera above.
        Assert.Same(main.GetComponent<Camera>(), v.sourceCamera);
        // On the 1000 by 1000 screen, the corners span x 100 to 300 and y 200 to 500, giving x
        // 0.1, y 0.2, width 0.2 and height 0.3.
        Assert.Equal(new Rect(0.1f, 0.2f, 0.2f, 0.3f), v.camera.rect);
        // fullSize 2 times the height fraction 0.3 gives 0.6.
        Assert.Equal(0.6f, v.camera.orthographicSize);
    }

    static ReactUtility fReact()
    {
        fStart("TitleMenu");
        ReactUtility r = new GameObject("React").AddComponent<ReactUtility>();
        // The alert flag is static: an answer clears what an earlier test left.
        r.SendMessage("Response", "");
        Engine.Step();
        return r;
    }

    static void fBack()
    {
        Engine.PressKey(KeyCode.Escape);
        // The step lets an Update see the Escape press.
        Engine.Step();
    }

    [Fact]
    public void BackHidesTheAlertWhoseAnswerOpensGooglePlayThenQuits()
    {
        ReactUtility r = fReact();
        ReactUtility.ShowAndroidGameAlert();
        // With the alert showing, Back hides it (the show and hide calls appear in Engine.Log)
        // instead of quitting.
        fBack();
        Assert.False(Engine.QuitRequested);
        Assert.Contains("AndroidJava com.ixtavo.utility.AlertPlugin.showGooglePlayAlert", Engine.Log);
        Assert.Contains("AndroidJava com.ixtavo.utility.AlertPlugin.hideGooglePlayAlert", Engine.Log);
        r.SendMessage("Response", "0");
        ReactUtility.ShowAndroidGameAlert();
        r.SendMessage("Response", "1");
        // After the answers "0" and "1", each Play Games UI has been shown exactly once.
        Assert.Equal(new[] { 1, 1 }, new[] { PlayGamesPlatform.Instance.LeaderboardUIShown, PlayGamesPlatform.Instance.AchievementsUIShown });
        fBack();
        // With no alert left, Back quits.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void BackIsIgnoredUnderADialogAndInEarlyLevels()
    {
        fReact();
        tGame.Instance.MenuFramework.fShowYesNoDialog("RateApp_Desc", "Button_Yes", "Button_No");
        // Back does nothing while the yes/no dialog is up.
        fBack();
        Assert.False(Engine.QuitRequested);
        tGame.Instance.MenuFramework.fHideYesNoDialog();
        Application.loadedLevelName = "Act1_Level_1";
        // With the level named Act1_Level_1, index 3 still ignores Back, while index 4 lets it
        // quit.
        Application.loadedLevel = 3;
        fBack();
        Assert.False(Engine.QuitRequested);
        Application.loadedLevel = 4;
        fBack();
        Assert.True(Engine.QuitRequested);
    }
}
