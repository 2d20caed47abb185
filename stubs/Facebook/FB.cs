// Stand-in for the Facebook SDK: one user, Graph answers from a table the host fills, and feed
// posts and app requests kept for the host to read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public static class FB
{
    #region Host settings (restored by Engine.Resetting)
    /// <summary>An existing session: Init completes logged in.</summary>
    public static bool SessionOnInit;
    /// <summary>The player cancels the next Login (it clears the flag).</summary>
    public static bool DeclineNextLogin;
    public static string UserId;
    /// <summary>Graph query (e.g. "me") -> JSON answer.</summary>
    public static Dictionary<string, string> Graph;
    /// <summary>The link the app was launched with, for GetDeepLink.</summary>
    public static string LaunchLink;
    public static List<Dictionary<string, string>> Feeds;
    public static List<Dictionary<string, string>> AppRequests;
    #endregion

    public static bool IsLoggedIn { get; private set; }
    public static string AccessToken { get; private set; }

    private static int mRequestCount;

    static FB()
    {
        fReset();
        Engine.Resetting += fReset;
    }

    private static void fReset()
    {
        SessionOnInit = false;
        DeclineNextLogin = false;
        UserId = "10001";
        Graph = new Dictionary<string, string>();
        LaunchLink = "";
        Feeds = new List<Dictionary<string, string>>();
        AppRequests = new List<Dictionary<string, string>>();
        mRequestCount = 0;
        Logout();
    }

    #region Session
    /// <summary>
    /// Completes on a later frame, through a helper object that lives across scenes.
    /// </summary>
    public static void Init(Action onInitComplete)
    {
        GameObject helper = new GameObject("FB");
        UnityEngine.Object.DontDestroyOnLoad(helper);
        helper.AddComponent<tInitHelper>().StartCoroutine(fCoroutineInit(helper, onInitComplete));
    }

    private static IEnumerator fCoroutineInit(GameObject helper, Action onInitComplete)
    {
        yield return null;
        if (SessionOnInit)
        {
            fLogIn();
        }
        UnityEngine.Object.Destroy(helper);
        onInitComplete();
    }

    public static void Login(string scope, Action<FBResult> callback)
    {
        FBResult result = new FBResult();
        if (DeclineNextLogin)
        {
            DeclineNextLogin = false;
            result.Error = "Login cancelled";
        }
        else
        {
            fLogIn();
        }
        callback(result);
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        AccessToken = null;
    }

    private static void fLogIn()
    {
        IsLoggedIn = true;
        AccessToken = "token-" + UserId;
    }
    #endregion

    #region Requests
    /// <summary>
    /// Answers at once from Graph; DELETE removes the entry. formData is not used.
    /// </summary>
    public static void API(string query, Facebook.HttpMethod method, Action<FBResult> callback = null, Dictionary<string, string> formData = null)
    {
        FBResult result = new FBResult();
        string text;
        if (!Graph.TryGetValue(query, out text))
        {
            result.Error = "Unknown query: " + query;
        }
        else if (method == Facebook.HttpMethod.DELETE)
        {
            Graph.Remove(query);
            result.Text = "true";
        }
        else
        {
            result.Text = text;
        }

        if (callback != null)
        {
            callback(result);
        }
    }

    /// <summary>
    /// Kept in Feeds (the string arguments by name); properties is not kept.
    /// </summary>
    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, Action<FBResult> callback = null)
    {
        Feeds.Add(new Dictionary<string, string>
        {
            { "toId", toId }, { "link", link }, { "linkName", linkName }, { "linkCaption", linkCaption },
            { "linkDescription", linkDescription }, { "picture", picture }, { "mediaSource", mediaSource },
            { "actionName", actionName }, { "actionLink", actionLink }, { "reference", reference }
        });
    }

    /// <summary>
    /// Kept in AppRequests (message, to joined with ",", data, title, request id). Answers
    /// {"request":"id","to":[...]}, or an Error when not logged in.
    /// </summary>
    public static void AppRequest(string message, string[] to = null, string data = "", string title = "", Action<FBResult> callback = null)
    {
        FBResult result = new FBResult();
        if (!IsLoggedIn)
        {
            result.Error = "Not logged in";
        }
        else
        {
            string id = (++mRequestCount).ToString();
            to = to ?? new string[0];
            AppRequests.Add(new Dictionary<string, string>
            {
                { "message", message }, { "to", string.Join(",", to) }, { "data", data }, { "title", title }, { "request", id }
            });
            result.Text = JsonSerializer.Serialize(new Dictionary<string, object> { { "request", id }, { "to", to } });
        }

        if (callback != null)
        {
            callback(result);
        }
    }

    public static void GetDeepLink(Action<FBResult> callback)
    {
        callback(new FBResult { Text = LaunchLink });
    }
    #endregion

    private class tInitHelper : MonoBehaviour
    {
    }
}
