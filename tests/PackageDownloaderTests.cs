/*
 * Runs the package download process against a local build from GameTests.fLocalBuild that offers
 * Act1 levels 1 and 2. It checks the dialogs shown and how many of those levels fLeft still counts
 * as needed. fStartProcess attaches the process to the game object and runs its coroutine there,
 * and each test waits until the process object is destroyed.
 */
using UnityEngine;
using Xunit;

public class PackageDownloaderTests : GameTest
{
    static readonly string[] cOffered = { "Act1_Level_1", "Act1_Level_2" };

    // starts the process as its caller would
    static PackageDownloaderProcess fStartProcess(tGame game)
    {
        PackageDownloaderProcess process = NetworkProcess.CreateProcess<PackageDownloaderProcess>(game.gameObject);
        game.StartCoroutine(process.RunCoroutine());
        return process;
    }

    static int fLeft(tGame game)
    {
        // Counts from Act1 Level_1 over 15 levels; only the two offered levels can be counted.
        return game.fGetBundlesToDownload(tLevelStats.tActId.Act1, tLevelStats.tLevelId.Level_1, 15).Count;
    }

    [Fact]
    public void DownloadsTheFirstLevelsThroughTheDialog()
    {
        try
        {
            GameTests.fLocalBuild(cOffered, cOffered);
            tGame game = fSignIn();
            Assert.Equal(2, fLeft(game));
            PackageDownloaderProcess process = fStartProcess(game);
            Assert.True(game.MenuFramework.fIsShowingDownloadDialog());
            Assert.True(Engine.Run(() => process == null));
            Assert.Equal(0, fLeft(game));
            Assert.False(game.MenuFramework.fIsShowingSomething());
        }
        finally
        {
            GameTests.fRemoveBuild();
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OfflineShowsInfoAndAMissingPackageShowsTheError(bool offline)
    {
        try
        {
            // Act1_Level_2 is offered but its file is missing
            GameTests.fLocalBuild(cOffered, "Act1_Level_1");
            tGame game = fSignIn();
            if (offline)
            {
                // Going offline after sign-in means only the download process sees the outage.
                Application.internetReachability = NetworkReachability.NotReachable;
            }
            PackageDownloaderProcess process = fStartProcess(game);
            Assert.True(Engine.Run(() => process == null));
            Assert.Equal(offline, fMenu<tYesNoDialog>("mInfoDialog").gameObject.activeSelf);
            Assert.Equal(!offline, game.MenuFramework.fIsShowingErrorDialog());
            Assert.False(game.MenuFramework.fIsShowingDownloadDialog());
            // Offline nothing is fetched, leaving 2. Online, Act1_Level_1 is fetched and the
            // missing Act1_Level_2 raises the error, leaving 1.
            Assert.Equal(offline ? 2 : 1, fLeft(game));
        }
        finally
        {
            GameTests.fRemoveBuild();
        }
    }
}
