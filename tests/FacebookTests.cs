/*
 * Exercises the Facebook layer against the FB class, whose Graph table answers requests by key. It
 * covers three areas: tFacebookHelper's parsing of launch links and app requests and its request
 * deletion, tFacebookProfile filling in profile, picture and friends from Graph answers, and
 * tFacebook's session events and dialogs. Graph answers are seeded under the request path plus
 * cFields, so they match the keys the profile code asks for. The tFacebook tests call fInitialize
 * and then Engine.Step before logging in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FacebookTests : GameTest
{
    /// <summary>
    /// Query suffix of the profile and friends requests; seeded Graph keys must end with it to be
    /// found.
    /// </summary>
    const string cFields = "?fields=id,name,picture.width(64).height(64),installed";

    /// <summary>
    /// Writes JSON with single quotes and swaps them for double quotes, e.g. fUser("7", true) gives
    /// {"id":"7","name":"N7","picture":{"data":{"url":"u","is_silhouette":true}}}; extra is spliced
    /// in before the closing brace, so ",'installed':true" adds that field.
    /// </summary>
    static string fUser(string id, bool silhouette, string url = "u", string extra = "")
    {
        return ("{'id':'" + id + "','name':'N" + id + "','picture':{'data':{'url':'" + url + "','is_silhouette':" + (silhouette ? "true" : "false") + "}}" + extra + "}").Replace('\'', '"');
    }

    [Fact]
    public void AppUrlDeserializeReadsTheLaunchLink()
    {
        // The percent-encoded target_url holds request_ids=1,2 and ref=notif; AppId is expected
        // from the scheme, and Notification from ref=notif.
        tFacebookUrl u = tFacebookHelper.fAppUrlDeserialize("fb123://authorize?access_token=TOKEN&expires_in=100&target_url=http%3A%2F%2Fexample%2F%3Frequest_ids%3D1%2C2%26ref%3Dnotif");
        Assert.Equal(new object[] { "fb123", true, true, "TOKEN" }, new object[] { u.AppId, u.Authenticated, u.Notification, u.AccessToken });
        Assert.Equal(new[] { "1", "2" }, u.RequestIds);
        // The comma here is encoded twice (%252C), yet two ids are expected, so the ids must be
        // decoded past the first level.
        u = tFacebookHelper.fAppUrlDeserialize("fb1://authorize?access_token=T&target_url=x%3Frequest_ids%3D123%252C456%26ref%3Dnotif");
        Assert.Equal(new[] { "123", "456" }, u.RequestIds);
        // This link has a token but no expires_in, and Authenticated is expected false; ref=feed
        // gives no notification.
        u = tFacebookHelper.fAppUrlDeserialize("fb1://authorize?access_token=T&target_url=x%3Frequest_ids%3D12%26ref%3Dfeed");
        Assert.Equal(new object[] { false, false, "12" }, new object[] { u.Authenticated, u.Notification, u.RequestIds.Single() });
        // A link without the expected parameters gives the shared Empty instance, checked by
        // reference.
        Assert.Same(tFacebookUrl.Empty, tFacebookHelper.fAppUrlDeserialize("fb1://authorize?x"));
    }

    [Fact]
    public void RequestDeserializeReadsTypeSenderAndMessage()
    {
        // message plays the request's Graph answer with sender and text; read adds id 5 and, when
        // given, a data JSON naming the RequestType.
        var message = new Dictionary<string, object> { { "message", "Hi" }, { "from", new Dictionary<string, object> { { "id", "7" }, { "name", "Bo" } } } };
        Func<object, tFacebookRequest> read = (data) =>
        {
            var request = new Dictionary<string, object> { { "id", "5" } };
            if (data != null) request["data"] = data;
            return tFacebookHelper.fFacebookRequestDeserialize(request, message);
        };
        tFacebookRequest r = read("{\"RequestType\":\"Key\"}");
        Assert.Equal("Key 5 Bo 7 Hi", string.Join(" ", r.RequestType, r.RequestId, r.SenderName, r.SenderId, r.Message));
        // Missing data and an unrecognised type name (Gold) both read as Unknown.
        r = read(null);
        Assert.Equal("Unknown 5 Bo 7 Hi", string.Join(" ", r.RequestType, r.RequestId, r.SenderName, r.SenderId, r.Message));
        Assert.Equal(eRequestType.Unknown, read("{\"RequestType\":\"Gold\"}").RequestType);
    }

    [Fact]
    public void RequestDeleteRemovesTheGraphEntryAndReportsErrors()
    {
        Assert.Equal("me/apprequests", tFacebookHelper.fRequestUrlBuild(new[] { tFacebookHelper.cTokenMe, tFacebookHelper.cTokenAppRequests }));
        FB.Graph["5"] = "{}";
        var answers = new List<string>();
        // The callback's first argument prints False on the first delete, which finds the seeded
        // entry, and True on the second, which finds none; both give the id back.
        tFacebookHelper.fRequestDelete("5", (e, id) => answers.Add(e + id));
        tFacebookHelper.fRequestDelete("5", (e, id) => answers.Add(e + id));
        Assert.Equal(new[] { "False5", "True5" }, answers);
        Assert.Empty(FB.Graph);
    }

    [Fact]
    public void PopulateReadsTheProfileThenItsPictureAndFriends()
    {
        fStart("TitleMenu");
        // The picture URL is a file URL to a local one-byte file, so the download reads from disk.
        string file = Path.Combine(Application.persistentDataPath, "p.png");
        File.WriteAllBytes(file, new byte[] { 1 });
        FB.Graph["42" + cFields] = fUser("42", false, new Uri(file).AbsoluteUri, ",'installed':true");
        FB.Graph["42/friends" + cFields] = "{\"data\":[" + fUser("7", true) + "]}";
        var p = new tFacebookProfile();
        int acquired = 0;
        p.OnProfileAcquired += () => acquired++;
        // The id, name, flags and one OnProfileAcquired are expected as soon as fPopulate returns,
        // while the picture needs frames to arrive.
        p.fPopulate("42", true, true);
        Assert.Equal(new object[] { "42", "N42", false, true, 1 }, new object[] { p.fGetId(), p.fGetName(), p.fPictureIsSilhouette(), p.fAppInstalled(), acquired });
        Assert.True(Engine.Run(() => p.fGetPicture() != null));
        // The downloaded texture takes the profile id as its name.
        Assert.Equal("42", p.fGetPicture().name);
        tFacebookProfile f = p.fGetFriends().Single();
        f.fDownloadPicture();
        // The friend's answer has no installed field and reads as not installed; as a silhouette,
        // its picture is the shared default texture itself.
        Assert.Equal(new object[] { "7", true, false }, new object[] { f.fGetId(), f.fPictureIsSilhouette(), f.fAppInstalled() });
        Assert.Same(tTextureHelper.FacebookDefaultTexture, f.fGetPicture());
    }

    [Fact]
    public void FriendsKeepTheLatestAnswerAndSubsetsTheirOrder()
    {
        var p = new tFacebookProfile("42", "Ann", "", true, false);
        int acquired = 0;
        p.OnFriendsAcquired += () => acquired++;
        FB.Graph["42/friends" + cFields] = "{\"data\":[" + fUser("1", true) + "]}";
        // Each download raises OnFriendsAcquired. The list keeps only the second answer, in its
        // order, with no merge with the first.
        p.fDownloadFriends();
        FB.Graph["42/friends" + cFields] = "{\"data\":[" + fUser("3", true) + "," + fUser("1", true) + "," + fUser("2", false) + "]}";
        p.fDownloadFriends();
        Assert.Equal(2, acquired);
        Assert.Equal(new[] { "3", "1", "2" }, p.fGetFriends().Select(f => f.fGetId()));
        // The subset follows the friends list's order (3 before 2), not the query's, and drops the
        // unknown id 9.
        Assert.Equal(new[] { "3", "2" }, p.fQueryFriendSubset(new[] { "2", "9", "3" }).Select(f => f.fGetId()));
    }

    [Fact]
    public void LoginLogoutAndDeclineRaiseTheirHandlers()
    {
        tFacebook.fInitialize();
        Engine.Step();
        // Logging out before attaching handlers keeps the log to the calls below.
        tFacebook.fLogout();
        string log = "";
        tFacebook.OnLoginSuccessHandlers += () => log += "in,";
        tFacebook.OnLoginFailureHandlers += (e) => log += "failed,";
        tFacebook.OnLogoutHandlers += () => log += "out,";
        tFacebook.fLogin();
        // Login completes within the call, since the session is valid right after it.
        Assert.True(tFacebook.fIsSessionValid());
        tFacebook.fLogout();
        // The next login is refused, which must reach OnLoginFailureHandlers and leave the session
        // invalid.
        FB.DeclineNextLogin = true;
        tFacebook.fLogin();
        Assert.Equal("in,out,failed,", log);
        Assert.False(tFacebook.fIsSessionValid());
    }

    [Fact]
    public void InitReportsAnExistingSessionAndTheLaunchLink()
    {
        FB.SessionOnInit = true;
        FB.LaunchLink = "fb1://authorize?access_token=T";
        tFacebook.fInitialize();
        int logins = 0;
        tFacebook.OnLoginSuccessHandlers += () => logins++;
        Engine.Step();
        Assert.True(tFacebook.fIsSessionValid());
        // The handler was added after fInitialize yet counts one login, so the existing session is
        // reported on the stepped frame.
        Assert.Equal(1, logins);
        Assert.Equal(FB.LaunchLink, tFacebook.fGetAppLaunchUrl());
    }

    [Fact]
    public void FeedAndAppRequestDialogsReachTheSdk()
    {
        tFacebook.fInitialize();
        Engine.Step();
        string log = "";
        tFacebook.OnDialogCompleteHandlers += (t) => log += t;
        tFacebook.OnDialogFailedHandlers += (e) => log += "failed:" + e;
        Dictionary<string, string> options = tFacebookHelper.fDialogBuildOptions("T", "M", "{}", new[] { "1", "2" });
        // Before login the dialog fails with "Not logged in" through OnDialogFailedHandlers.
        tFacebook.fShowDialog("apprequests", options);
        Assert.Equal("failed:Not logged in", log);
        tFacebook.fLogin();
        log = "";
        tFacebook.fShowDialog("apprequests", options);
        Assert.Equal("{\"request\":\"1\",\"to\":[\"1\",\"2\"]}", log);
        // The first four recorded option values, in order, are message, joined recipients, data
        // and title.
        Assert.Equal("M 1,2 {} T", string.Join(" ", FB.AppRequests.Single().Values.Take(4)));
        tFacebook.fFeedDialog("1", "2", "Cap", "Desc", "http://img");
        tFacebook.fFeedDialog("1", "Cap", "Desc", "http://img");
        // In the five-argument form the second argument becomes toId, and in the four-argument
        // form the first does.
        Assert.Equal(new[] { "2", "1" }, FB.Feeds.Select(f => f["toId"]));
        Dictionary<string, string> feed = FB.Feeds[0];
        // The link name is the game's fixed title; caption, description and picture come from the
        // arguments.
        Assert.Equal("The Sleeping Prince Cap Desc http://img", string.Join(" ", feed["linkName"], feed["linkCaption"], feed["linkDescription"], feed["picture"]));
    }
}
