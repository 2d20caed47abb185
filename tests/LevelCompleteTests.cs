/*
 * Tests menuLevelComplete, the level-complete screen. It covers the tally of time, gems, stars,
 * coins and score, the medal chosen from goals met, the score meter against the level's
 * thresholds, the Next and Replay buttons, the panels shown in place of the stats, and connecting
 * to Facebook. fScreen signs into a level, writes the results into the scene script and starts the
 * screen. fRun steps 0.1-second frames until a condition holds, and fDone takes an enabled Next
 * button as the end of the tally. All screen state is read from private fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelCompleteTests : GameTest
{
    /// <summary>
    /// A signed-in level with the scene's results set (gold got before), and the screen started on it.
    /// </summary>
    private static menuLevelComplete fScreen(string level, float time, int gems, int stars, int coins, int score, bool medal15)
    {
        fSignIn(level);
        tSceneScript s = tGame.Instance.Scene;
        s.LevelTime = time;
        s.GemCount = gems;
        s.Star1Collected = stars > 0;
        s.Star2Collected = stars > 1;
        s.Star3Collected = stars > 2;
        s.ZCoinCollected = coins;
        s.ScoreTotal = score;
        // Gold before, together with a Level_15 medal, is what shows the coin row, so medal15
        // alone decides it here.
        s.HasGottenGoldBefore = true;
        if (medal15)
        {
            tGameServer.PlayerData.Medals["Act1_Level_15"] = tLevelStats.tMedal.cBronze;
        }
        menuLevelComplete m = new GameObject("LevelComplete").AddComponent<menuLevelComplete>();
        Engine.Step();
        m.fStartLevelComplete();
        return m;
    }

    private static void fRun(Func<bool> until)
    {
        // At most 3000 steps (300 stepped seconds), so a stalled tally fails the assert instead of
        // looping forever.
        for (int i = 0; i < 3000 && !until(); i++)
        {
            Engine.Step(0.1f);
        }
        Assert.True(until());
    }

    private static bool fDone(menuLevelComplete m)
    {
        return fField<UIButton>(m, "mButtonNext").isEnabled;
    }

    private static string fText(menuLevelComplete m, string field)
    {
        return fField<UILabel>(m, field).text;
    }

    private static string fSprites(menuLevelComplete m, string field, int count)
    {
        // Numbered sprite fields start at 1, e.g. starIndicator1 to starIndicator3.
        return string.Join(" ", Enumerable.Range(1, count).Select(i => fField<UISprite>(m, field + i).spriteName));
    }

    // the four sliders, then the medal icons shown on the meter
    private static string fMeter(menuLevelComplete m)
    {
        string[] medals = { "Bronze", "Silver", "Gold", "Platinum" };
        // Invariant culture keeps the decimal point a dot. "1 1 0.5 0 BS" reads as bronze and
        // silver full, gold half and platinum empty, with the B and S icons shown.
        return string.Join(" ", medals.Select(x => fField<UISlider>(m, "m" + x + "Slider").sliderValue.ToString(CultureInfo.InvariantCulture)))
            + " " + string.Concat(medals.Where(x => fField<UISprite>(m, "m" + x + "MeterMedal").gameObject.activeSelf).Select(x => x[0]));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TallyOrSkipEndsOnTheResultsWithTheButtonsEnabled(bool skip)
    {
        // Act1 Level_10: 85 gems, 96 s, thresholds 2350/4700/7050/9400
        menuLevelComplete m = fScreen("Act1_Level_10", 83.4f, 90, 3, 5, 5875, true);
        Engine.Step();
        Assert.False(fDone(m));
        Assert.True(fField<UIButton>(m, "mSkipAllButton").gameObject.activeSelf);
        if (skip)
        {
            // Skip is sent only once the time label has moved off 00:00/01:36, so it cuts into a
            // running tally.
            fRun(() => fText(m, "playerTimeLabel") != "00:00/01:36");
            // SendMessage reaches fSkipTally by name.
            m.gameObject.SendMessage("fSkipTally");
        }
        fRun(() => fDone(m));
        // 83.4 seconds is shown floored as 01:23 against the 01:36 goal.
        Assert.Equal("01:23/01:36", fText(m, "playerTimeLabel"));
        Assert.Equal("90/85", fText(m, "gemCounter"));
        Assert.Equal("guiStar guiStar guiStar", fSprites(m, "starIndicator", 3));
        Assert.True(fField<GameObject>(m, "mZCoinContainerObject").activeSelf);
        Assert.Equal("guiZcoin guiZcoin guiZcoin guiZcoin guiZcoin", fSprites(m, "zCoinIndicator", 5));
        Assert.Equal("5875", fText(m, "scoreLabel"));
        // 5875 is 1175 past the 4700 silver threshold, out of a 2350 band to 7050, so the gold
        // slider shows 0.5.
        Assert.Equal("1 1 0.5 0 BS", fMeter(m));
        Assert.Equal("medal_platinum", fField<UISprite>(m, "medalSprite").spriteName);
        Assert.Equal("Platinum Medal!", fText(m, "medalAwardedLabel"));
        Assert.True(fField<UIButton>(m, "mButtonReplay").isEnabled && fField<UIButton>(m, "mFacebookButton").isEnabled);
        Assert.False(fField<UIButton>(m, "mSkipAllButton").gameObject.activeSelf);
    }

    // Act1 Level_1: 40 gems, 60 s. Goals: time (floored), gems, all stars, 5 coins (only with the
    // coin row, which needs gold before and a Level_15 medal), whether tallied or skipped.
    [Theory]
    [InlineData(61f, 39, 2, 5, false, false, "medal_bronze_outline")]
    [InlineData(60.9f, 39, 2, 5, false, true, "medal_bronze")]
    [InlineData(60.9f, 39, 2, 4, true, false, "medal_bronze")]
    [InlineData(60.9f, 40, 0, 0, true, false, "medal_silver")]
    [InlineData(60.9f, 40, 3, 0, true, false, "medal_gold")]
    [InlineData(60.9f, 40, 3, 5, true, false, "medal_platinum")]
    public void MedalComesFromTheGoalsMet(float time, int gems, int stars, int coins, bool medal15, bool skip, string medal)
    {
        // Trace of the rows: 61 s misses the time goal and gives only the bronze outline. 60.9 s
        // floors to 60 and earns bronze. Adding 40 gems earns silver, even with no stars, and all
        // stars with them earn gold. The five coins, counted only with the coin row, earn
        // platinum.
        menuLevelComplete m = fScreen("Act1_Level_1", time, gems, stars, coins, 0, medal15);
        if (skip)
        {
            m.gameObject.SendMessage("fSkipTally");
        }
        fRun(() => fDone(m));
        Assert.Equal(medal, fField<UISprite>(m, "medalSprite").spriteName);
        // The first coin sprite is filled only when the coin row shows and at least one coin was
        // got.
        Assert.Equal(medal15 && coins > 0 ? "guiZcoin" : "guiZcoinOutline", fField<UISprite>(m, "zCoinIndicator1").spriteName);
    }

    // Act1 Level_1 thresholds: 1000/2000/3000/4000
    [Theory]
    [InlineData(500, "0.5 0 0 0 ")]
    [InlineData(1000, "1 0 0 0 ")]
    [InlineData(1500, "1 0.5 0 0 B")]
    [InlineData(2500, "1 1 0.5 0 BS")]
    [InlineData(4000, "1 1 1 1 BSG")]
    [InlineData(4500, "1 1 1 1 BSGP")]
    public void MeterFillsTheBandBetweenThresholds(int score, string meter)
    {
        // 1500 lies halfway through the 1000–2000 band, so silver shows 0.5. A score equal to a
        // threshold (1000, 4000) fills its slider without showing its icon.
        menuLevelComplete m = fScreen("Act1_Level_1", 99f, 0, 0, 0, score, false);
        fRun(() => fDone(m));
        Assert.Equal(meter, fMeter(m));
    }

    [Fact]
    public void ScoreCountsUpInStepsOf103Then24Then1EndingOnTheTotal()
    {
        menuLevelComplete m = fScreen("Act1_Level_1", 99f, 0, 0, 0, 900, false);
        List<int> steps = new List<int>();
        int shown = 0;
        fRun(() =>
        {
            int now = int.Parse(fText(m, "scoreLabel"));
            if (now != shown)
            {
                steps.Add(now - shown);
                shown = now;
            }
            return fDone(m);
        });
        // 900 is reached as one step of 103, then 33 of 24 (792), then 5 of 1: 103 + 792 + 5 =
        // 900.
        int[] expected = new[] { 103 }.Concat(Enumerable.Repeat(24, 33)).Concat(Enumerable.Repeat(1, 5)).ToArray();
        Assert.Equal(expected, steps);
        Assert.Equal(900, fField<int>(m, "currentScore"));
    }

    [Theory]
    [InlineData("fEndLevel", 4, "", "LevelMap")]
    [InlineData("fEndLevel", 4, "Act1_Cutscene", "Act1_Cutscene")]
    [InlineData("fCheckRestartLevel", 4, "", "Act1_Level_1")]
    [InlineData("fCheckRestartLevel", 0, "", "Act1_Level_1")]
    public void NextLoadsTheMapOrCutsceneAndReplayRestartsAfterTheLivesMenu(string button, int magic, string cutscene, string scene)
    {
        menuLevelComplete m = fScreen("Act1_Level_1", 99f, 0, 0, 0, 0, false);
        // Without a cutscene, Next loads LevelMap; with one, it loads the cutscene.
        tGame.Instance.Scene.EndLevelCutscene = cutscene;
        tGameServer.PlayerData.Magic = magic;
        fRun(() => fDone(m));
        m.gameObject.SendMessage(button);
        tYesNoDialog lives = fMenu<tYesNoDialog>("mLivesMenu");
        // With no magic, Replay first shows the lives menu. Yes refills magic to the cap of 5, and
        // only then does the level restart.
        if (magic == 0)
        {
            Engine.Step();
            Engine.Step();
            Assert.True(lives.gameObject.activeSelf && m != null);
            lives.fOnYes();
            Engine.Step();
            Assert.Equal(5, tGameServer.PlayerData.Magic);
        }
        Assert.False(lives.gameObject.activeSelf);
        // Loading the next scene destroys the screen, which Unity then compares equal to null.
        fRun(() => m == null);
        Assert.Equal(scene, Application.loadedLevelName);
    }

    [Fact]
    public void ChallengeSelectAndFriendsListShowInPlaceOfTheStats()
    {
        menuLevelComplete m = fScreen("Act1_Level_1", 99f, 0, 0, 0, 0, false);
        Func<string> shown = () => string.Concat(new[] { "mContainerChallengeSelect", "mContainerFriendsList", "mContainerLevelCompleteStats" }
            .Select(x => fField<GameObject>(m, x).activeSelf ? "1" : "0"));
        // The three panels show one at a time. A toggle issued while the friends list shows brings
        // up challenge select, not the stats.
        m.fToggleChallengeSelect();
        Assert.Equal("100", shown());
        m.fToggleChallengeSelect();
        Assert.Equal("001", shown());
        m.fShowFriendsList();
        Assert.Equal("010", shown());
        m.fHideFriendsList();
        Assert.Equal("001", shown());
        m.fToggleChallengeSelect();
        m.fShowFriendsList();
        m.fToggleChallengeSelect();
        Assert.Equal("100", shown());
    }

    [Fact]
    public void ConnectToFacebookAsksThenSignsTheServerInWithTheFacebookId()
    {
        menuLevelComplete m = fScreen("Act1_Level_1", 99f, 0, 0, 0, 0, false);
        // The Graph answer for "me" supplies the Facebook id 777.
        FB.Graph["me"] = "{\"id\":\"777\"}";
        fRun(() => fDone(m));
        m.fConnectToFacebook();
        Engine.Step();
        tYesNoDialog ask = fMenu<tYesNoDialog>("mFacebookFirstTimeDialog");
        Assert.True(ask.gameObject.activeSelf);
        ask.fOnYes();
        fRun(() => !ask.gameObject.activeSelf);
        Engine.Step();
        Engine.Step();
        // After the dialog closes and two frames run, the server's user id is the Facebook id,
        // which it prefers to its device id.
        Assert.Equal("777", tGame.Instance.GameServer.fGetUserId());
    }
}
