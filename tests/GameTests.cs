/*
 * Tests the game object's life cycle. It covers sign-in from a level and from the title menu, the
 * magic refill timer and its label, sign-out and soft reset, the offline and forced-update
 * dialogs, which level packages still need downloading, and the hit-effect slowdown. Tests drive
 * frames with Engine.Step and Engine.Run and read private menu fields through GameTest's
 * reflection helpers. fLocalBuild and fRemoveBuild, shared with PackageDownloaderTests, write and
 * delete a package build on disk. Callers remove it in finally so no build is left for the next
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class GameTests : GameTest
{
    /// <summary>
    /// A local package build the editor's downloader reads: a manifest offering the packages, and
    /// a file for each of files.
    /// </summary>
    internal static void fLocalBuild(string[] offered, params string[] files)
    {
        // Set first, as the local build is the one the editor's downloader reads.
        Application.isEditor = true;
        string dir = Path.Combine(Directory.GetCurrentDirectory(), "PackageBuilds", "The Sleeping Prince", "Release");
        Directory.CreateDirectory(dir);
        // The manifest can offer packages with no file written, which is how a missing package is
        // set up.
        File.WriteAllText(Path.Combine(dir, "manifest.json"), "{\"packages\":[\"" + string.Join("\",\"", offered) + "\"]}");
        foreach (string f in files)
        {
            // Each file holds its own name, so no package file is empty.
            File.WriteAllText(Path.Combine(dir, f), f);
        }
    }

    internal static void fRemoveBuild()
    {
        // Recursive delete of the whole PackageBuilds tree, manifest included.
        Directory.Delete(Path.Combine(Directory.GetCurrentDirectory(), "PackageBuilds"), true);
    }

    [Fact]
    public void StartingInALevelSignsInAndWakesTheScene()
    {
        // Stored progress (Act2 Level_3) differs from the loaded scene (Act1_Level_2).
        // LastActiveLevel must follow the player data, while CurrentSceneStats follows the scene
        // name.
        tGameServer.PlayerData.ActId = tLevelStats.tActId.Act2;
        tGameServer.PlayerData.LevelId = tLevelStats.tLevelId.Level_3;
        Application.loadedLevelName = "Act1_Level_2";
        tSceneScript scene = new GameObject("Scene").AddComponent<tSceneScript>();
        tGame game = tGame.Instance;
        int signIns = 0;
        game.OnSignIn += () => signIns++;
        // The scene script stays inactive until sign-in completes.
        Assert.False(scene.gameObject.activeSelf);

        Assert.True(Engine.Run(game.fSignedIn));
        // One frame after sign-in, OnSignIn has fired exactly once and the scene is active and
        // registered.
        Engine.Step();
        Assert.Equal(1, signIns);
        Assert.True(scene.gameObject.activeSelf);
        Assert.Same(scene, game.Scene);
        Assert.Same(game.LevelTable.fGetLevelStats(tLevelStats.tActId.Act2, tLevelStats.tLevelId.Level_3), game.LevelMap.LastActiveLevel);
        Assert.Equal(tLevelStats.tLevelId.Level_2, game.CurrentSceneStats.LevelId);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TitleMenuSignsInOnlyWhenAsked(bool facebookSession)
    {
        // a Facebook session whose profile request fails: the Graph table has no "me"
        FB.SessionOnInit = facebookSession;
        tGame game = fStart("TitleMenu");
        // At the title menu, 200 frames pass without sign-in whether or not a Facebook session
        // exists. Only the fSignIn call starts it.
        Assert.False(Engine.Run(game.fSignedIn, 200));
        Assert.Equal(facebookSession, tFacebook.fIsSessionValid());
        game.fSignIn();
        Assert.True(Engine.Run(game.fSignedIn));
    }

    [Fact]
    public void AGameTheSceneHoldsMakesItsMessageFrameToo()
    {
        Application.loadedLevelName = "TitleMenu";
        tGame game = new GameObject("_Game").AddComponent<tGame>();
        Engine.Step();
        // A tGame placed by the scene must come up without logging an exception. It builds its
        // menu framework, and Instance must return it rather than a second game.
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        Assert.NotNull(game.MenuFramework);
        Assert.Same(game, tGame.Instance);
    }

    [Fact]
    public void LifeTimerCountsDownAndReconcilesAndHeartbeatFollowsScaledTime()
    {
        tGame game = fSignIn();
        tGameServer.tPlayerData data = tGameServer.PlayerData;
        data.NextMagicRefill = DateTime.UtcNow.AddSeconds(125.5);
        Engine.Step();
        // 125.5 seconds shows as 2:05, as minutes and two-digit whole seconds.
        Assert.Equal("2:05", game.TimeToNextLife);
        Assert.Equal("2:05", fField<UILabel>(game.MenuFramework, "mLifeTimerLabel").text);

        // due: the refill is granted, which reaches the cap, where no timer runs
        data.NextMagicRefill = DateTime.UtcNow.AddSeconds(-1);
        Engine.Step();
        // Default magic is 4 and the cap is 5, so the one due refill reaches the cap.
        Assert.Equal(5, data.Magic);
        Assert.Equal("0:00", game.TimeToNextLife);
        // At the cap no timer runs, so a future refill time leaves the label at 0:00.
        data.NextMagicRefill = DateTime.UtcNow.AddSeconds(125.5);
        Engine.Step();
        Assert.Equal("0:00", game.TimeToNextLife);

        Time.timeScale = 0.5f;
        // At time scale 0.5, the first UserUpdate heartbeat is expected after 238 stepped seconds
        // and by 240.
        Engine.Step(238f);
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("tAnalytics UserUpdate"));
        Engine.Step(2f);
        Assert.Contains(Engine.Log, l => l.StartsWith("tAnalytics UserUpdate"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SignOutAndSoftResetReturnToTheTitleSignedOut(bool reset)
    {
        tGame game = fSignIn();
        Assert.NotNull(game.CurrentSceneStats);
        // The Facebook session is opened so the final check can show that a soft reset logs it
        // out; plain sign-out is not checked on that.
        FB.Login("email", r => { });
        if (reset)
        {
            game.fSoftReset();
        }
        else
        {
            game.fSignOut();
        }
        Assert.True(Engine.Run(() => Application.loadedLevelName == "TitleMenu"));
        Engine.Step();
        Assert.False(game.fSignedIn());
        Assert.False(game.GameServer.fSignedIn());
        Assert.False(reset && FB.IsLoggedIn);
        // Both routes end on TitleMenu with the game and server signed out and no scene stats.
        Assert.Null(game.CurrentSceneStats);
    }

    [Fact]
    public void OfflineSignInShowsTheServerError()
    {
        // Offline before start, so the server's sign-in stays pending and its error handler is
        // called.
        Application.internetReachability = NetworkReachability.NotReachable;
        tGame game = fStart("Act1_Level_1");
        Assert.True(Engine.Run(game.MenuFramework.fIsShowingErrorDialog));
        // Twenty more frames still leave the game signed out.
        Engine.Run(() => false, 20);
        Assert.False(game.fSignedIn());
        Assert.Equal(Localization.Localize("Error_Request_NetworkUnreachable"), fField<UILabel>(fMenu<tErrorDialog>("mErrorDialog"), "mTextLabel").text);
    }

    [Fact]
    public void ForceUpdateDialogOpensTheStore()
    {
        // Set before starting, so the title menu finds it on its first frame.
        tGameServer.ClientUpdateRequired = true;
        fStart("TitleMenu");
        Engine.Step();
        tYesNoDialog dialog = fMenu<tYesNoDialog>("mForceUpdateDialog");
        Assert.True(dialog.gameObject.activeSelf);
        dialog.fOnYes();
        Engine.Step();
        // Yes opens exactly one URL, the store page.
        Assert.Equal("market://details?id=com.DalviLor.Sleepy", Assert.Single(Engine.OpenedUrls));
    }

    [Fact]
    public void BundlesToDownloadWrapIntoTheNextActAndSkipPrefetched()
    {
        try
        {
            fLocalBuild(new[] { "Act1_Level_14", "Act1_Level_15", "Act2_Level_1", "Act2_Level_2" });
            tGame game = fSignIn();
            string packages = Path.Combine(Application.persistentDataPath, "Packages");
            Directory.CreateDirectory(packages);
            // An empty file under Packages counts as already fetched, so Act2_Level_2 is left out
            // below.
            File.WriteAllText(Path.Combine(packages, "Act2_Level_2"), "");

            // From Act1 Level_14 the list runs 14 and 15, then wraps to Act2 Level_1. Act2_Level_2
            // is prefetched and absent, so three entries come back although 5 was asked.
            Assert.Equal(new List<string> { "Act1_Level_14", "Act1_Level_15", "Act2_Level_1" }, game.fGetBundlesToDownload(tLevelStats.tActId.Act1, tLevelStats.tLevelId.Level_14, 5));
            // A count of 1 gives only the starting level.
            Assert.Equal(new List<string> { "Act1_Level_15" }, game.fGetBundlesToDownload(tLevelStats.tActId.Act1, tLevelStats.tLevelId.Level_15, 1));
        }
        finally
        {
            fRemoveBuild();
        }
    }

    [Fact]
    public void HitEffectSlowsTimeThenRestoresIt()
    {
        tGame game = fStart("TitleMenu");
        game.fHitEffect(0.25f, 2f);
        // Slowdown is expected to begin between 0.04 and 0.06 stepped seconds, hold past 1.96, and
        // end by 2.16.
        Engine.Step(0.04f);
        Assert.Equal(1f, Time.timeScale);
        Engine.Step(0.02f);
        Assert.Equal(0.25f, Time.timeScale);
        Engine.Step(1.9f);
        Assert.Equal(0.25f, Time.timeScale);
        Engine.Step(0.2f);
        Assert.Equal(1f, Time.timeScale);
    }
}
