/*
 * Drives the game's network processes (Facebook login, Graph request, like and rate-app) inside
 * the test engine and checks their results. Each test signs in, fakes the state it needs (Graph
 * answers, a declined login, reachability, platform), starts the process through fRun and steps
 * the engine once so the process can show its dialog. It then answers that dialog by sending
 * fOnYes or fOnNo to its game object and runs the engine until p == null holds. Results are read
 * from a log filled by the callbacks, from dialog labels and from PlayerPrefs keys.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ProcessTests : GameTest
{
    /// <summary>
    /// Starts a process on the menu framework, as tMenuFramework.fLoginToFacebook does.
    /// </summary>
    private static NetworkProcess fRun<T, TP>(TP parameters) where T : NetworkProcess<TP>
    {
        tMenuFramework menu = tGame.Instance.MenuFramework;
        // The process is attached to the menu's game object, and its coroutine runs on the menu
        // framework, so it only advances as the engine steps that object.
        T process = NetworkProcess.CreateProcess<T>(menu.gameObject);
        menu.StartCoroutine(process.RunCoroutine(parameters));
        return process;
    }

    /// <summary>
    /// Runs a login asking first and answers the dialog shown; the log holds that dialog (with its
    /// reward), then the callbacks. The process must end with its dialogs hidden.
    /// </summary>
    private static string fLogin(bool yes)
    {
        List<string> log = new List<string>();
        FacebookLoginProcessParams parameters = new FacebookLoginProcessParams();
        parameters.AskForLogin = true;
        parameters.Success = (d, id, token) => log.Add("ok " + id + " " + token);
        parameters.Failure = (d, failure) => log.Add(failure.ToString());
        NetworkProcess p = fRun<FacebookLoginProcess, FacebookLoginProcessParams>(parameters);
        // One step gives the process the chance to show its first dialog before the test looks for
        // it.
        Engine.Step();
        tYesNoDialog first = fMenu<tYesNoDialog>("mFacebookFirstTimeDialog");
        tYesNoDialog yesNo = fMenu<tYesNoDialog>("mYesNoDialog");
        // The first-time dialog is checked before the plain yes/no dialog. Neither is shown in the
        // Network and UnsupportedPlatform cases, so the log then holds only the failure.
        tYesNoDialog shown = first.gameObject.activeSelf ? first : yesNo.gameObject.activeSelf ? yesNo : null;
        if (shown != null)
        {
            // The first-time dialog logs its reward label, e.g. "reward 5". The plain dialog logs
            // only "yes/no".
            log.Add(shown == first ? "reward " + fField<UILabel>(first, "mRewardLabel").text : "yes/no");
            shown.gameObject.SendMessage(yes ? "fOnYes" : "fOnNo");
        }
        // p is never reassigned, so this passes only once the process object itself compares equal
        // to null, within the 20-step budget.
        Assert.True(Engine.Run(() => p == null, 20));
        Assert.False(first.gameObject.activeSelf || yesNo.gameObject.activeSelf);
        // Entries are joined with ", ", the format of every expected string below.
        return string.Join(", ", log);
    }

    [Fact]
    public void LoginFirstTimeOffersTheRewardThenAsksWithTheYesNoDialog()
    {
        fSignIn();
        // The fake Graph answer for "me" supplies the id that the success callback reports,
        // together with the token "token-10001".
        FB.Graph["me"] = "{\"id\":\"10001\"}";
        Assert.Equal("reward 5, ok 10001 token-10001", fLogin(true));
        // The second login gets the plain yes/no dialog, so the first-time offer with its reward
        // is made only once.
        Assert.Equal("yes/no, ok 10001 token-10001", fLogin(true));
    }

    [Theory]
    [InlineData(0, "reward 5, UserDenied, ShouldNotConnect")]
    [InlineData(1, "reward 5, NoFacebookId")]
    [InlineData(2, "Network")]
    [InlineData(3, "UnsupportedPlatform")]
    public void LoginFailuresAreReportedAndTheProcessEnds(int setup, string expected)
    {
        fSignIn();
        FB.Graph["me"] = "{\"id\":\"10001\"}";
        // Setup 1 accepts the dialog and then has the login declined, which is reported as
        // NoFacebookId.
        FB.DeclineNextLogin = setup == 1;
        if (setup == 2)
        {
            Application.internetReachability = NetworkReachability.NotReachable;
        }
        if (setup == 3)
        {
            Application.platform = (RuntimePlatform)3;
        }
        // Only setup 0 answers no. That one refusal yields two failures: UserDenied, then
        // ShouldNotConnect.
        Assert.Equal(expected, fLogin(setup != 0));
    }

    [Theory]
    [InlineData(0, "{\"id\":\"10001\"}", "ok 10001")]
    [InlineData(0, null, "failed Unknown query: me")]
    [InlineData(7, "{\"id\":\"10001\"}", "")]
    public void GraphRequestAnswersOneCallbackOrEndsAtOnceWhenEmpty(int type, string me, string expected)
    {
        fSignIn();
        if (me != null)
        {
            FB.Graph["me"] = me;
        }
        string log = "";
        FacebookGraphRequestProcessParams parameters = new FacebookGraphRequestProcessParams();
        // Type 7 logs nothing and still ends within the budget, whereas type 0 reports exactly one
        // callback.
        parameters.RequestType = (FacebookGraphRequestProcessParams.GraphRequestType)type;
        parameters.OnSuccess = data => log += "ok " + data["id"];
        // With no "me" entry, the fake reports the error text "Unknown query: me".
        parameters.OnFailure = error => log += "failed " + error;
        NetworkProcess p = fRun<FacebookGraphRequestProcess, FacebookGraphRequestProcessParams>(parameters);
        // The budget is three steps because no dialog has to be answered.
        Assert.True(Engine.Run(() => p == null, 3));
        Assert.Equal(expected, log);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LikeDialogShowsTheRewardAndRecordsTheShowingAndTheLike(bool yes)
    {
        fSignIn();
        tFacebookLikeProcessParams parameters = new tFacebookLikeProcessParams();
        parameters.actId = tLevelStats.tActId.Act2;
        parameters.levelId = tLevelStats.tLevelId.Level_5;
        NetworkProcess p = fRun<tFacebookLikeProcess, tFacebookLikeProcessParams>(parameters);
        FacebookRewardDialog dialog = fMenu<FacebookRewardDialog>("mFacebookLikeDialog");
        Engine.Step();
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("2", fField<UILabel>(dialog, "mRewardLabel").text);
        // The shown key stores the act and level joined by an underscore. It is written as soon as
        // the dialog appears, before any answer.
        Assert.Equal("Act2_Level_5", PlayerPrefs.GetString("fbLikeShown"));
        Assert.False(PlayerPrefs.HasKey("fbLiked"));
        dialog.gameObject.SendMessage(yes ? "fOnYes" : "fOnNo");
        Assert.True(Engine.Run(() => p == null, 20));
        Assert.False(dialog.gameObject.activeSelf);
        // fbLiked is written only on yes.
        Assert.Equal(yes, PlayerPrefs.HasKey("fbLiked"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RateDialogOpensTheStoreOnlyOnYes(bool yes)
    {
        fSignIn();
        tRateAppProcessParams parameters = new tRateAppProcessParams();
        parameters.actId = tLevelStats.tActId.Act1;
        parameters.levelId = tLevelStats.tLevelId.Level_7;
        NetworkProcess p = fRun<tRateAppProcess, tRateAppProcessParams>(parameters);
        tYesNoDialog dialog = fMenu<tYesNoDialog>("mRateAppDialog");
        Engine.Step();
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("Act1_Level_7", PlayerPrefs.GetString("rateAppShown"));
        dialog.gameObject.SendMessage(yes ? "fOnYes" : "fOnNo");
        Assert.True(Engine.Run(() => p == null, 20));
        Assert.False(dialog.gameObject.activeSelf);
        // Only a yes opens a URL. A no leaves the opened list empty.
        Assert.Equal(yes ? new[] { "market://details?id=com.DalviLor.Sleepy" } : new string[0], Engine.OpenedUrls);
        Assert.Equal(yes, PlayerPrefs.HasKey("rateAppYes"));
    }
}
