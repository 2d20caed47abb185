/*
 * Wraps the Facebook Unity SDK's static FB calls behind static methods and relays the results to
 * static delegates that the game subscribes to. fInitialize sets every delegate to a no-op and
 * starts FB.Init. Once init completes, the deep link is stored and, if a session already exists,
 * login success fires. Login, logout, feed posts and app requests call straight into FB, and the
 * login and app request callbacks pick the success or failure delegate from the result. fShutdown
 * logs out and clears every delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class tFacebook
{
    /// <summary>
    /// The dialog delegates are plain public fields, not events, so outside code can replace them
    /// as well as add to them.
    /// </summary>
    public static Action<string> OnDialogCompleteHandlers;
    public static Action<string> OnDialogFailedHandlers;
    public static Action<String> OnShareDialogCompleteHandlers;
    public static Action<String> OnShareDialogFailedHandlers;
    
    public static event Action OnLoginSuccessHandlers;
    public static event Action<string> OnLoginFailureHandlers;
    public static event Action OnReauthorizeSuccessHandlers;
    public static event Action<string> OnReauthorizeFailureHandlers;
    public static event Action OnLogoutHandlers;

    /// <summary>
    /// The launch link the SDK gave once init completed; empty until then.
    /// </summary>
    private static string mAppLaunchUrl = string.Empty;

    public static bool fCanConnect()
    {
        // True only on Android and iOS players; unlike fPlatformSupportsFacebook, it excludes the
        // macOS editor.
        bool lStatus = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
        return lStatus;
    }

    public static void fHackForceLoginSuccess()
    {
        OnLoginSuccessHandlers();
    }

    public static void fInitialize()
    {
        OnLoginSuccessHandlers = () => { };
        OnLoginFailureHandlers = (a) => { };
        OnReauthorizeSuccessHandlers = () => { };
        OnReauthorizeFailureHandlers = (a) => { };
        OnDialogCompleteHandlers = (a) => { };
        OnDialogFailedHandlers = (a) => { };
        OnShareDialogCompleteHandlers = (a) => { };
        OnShareDialogFailedHandlers = (a) => { };
        OnLogoutHandlers = () => { };

        // Delegates are reset before FB.Init so that fOnInitComplete and later callbacks can
        // invoke them without a null check.
        FB.Init(fOnInitComplete);
    }

    private static void fOnInitComplete()
    {
        // The deep link arrives through its own callback, so mAppLaunchUrl may still be empty when
        // the login success below fires.
        FB.GetDeepLink((result) => { mAppLaunchUrl = result.Text; });

        // A session the SDK already holds at init counts as a login, so subscribers get the same
        // success event as after fLogin.
        if (FB.IsLoggedIn)
        {
            OnLoginSuccessHandlers();
        }
    }

    public static void fShutdown()
    {
        FB.Logout();

        OnLoginSuccessHandlers = null;
        OnLoginFailureHandlers = null;
        OnReauthorizeSuccessHandlers = null;
        OnReauthorizeFailureHandlers = null;
        OnDialogCompleteHandlers = null;
        OnDialogFailedHandlers = null;
        OnShareDialogCompleteHandlers = null;
        OnShareDialogFailedHandlers = null;
        OnLogoutHandlers = null;
    }

    public static void fFeedDialog(string senderId, string caption, string description, string imageUrl)
    {
        // With one id, sender and recipient are the same, so the story is posted to the sender's
        // own feed.
        fFeedDialog(senderId, senderId, caption, description, imageUrl);
    }

    public static void fFeedDialog(string senderId, string recipientId, string caption, string description, string imageUrl)
    {
        var lAppUrl = "http://www.studio.example/games/the-sleeping-prince";

        // Only recipient, link, title, caption, description and picture are set. No callback is
        // given, so the post's outcome reaches none of the dialog delegates.
        FB.Feed(toId: recipientId,
                link: lAppUrl,
                linkName: Localization.Localize("Game_Title"),
                linkCaption: caption,
                linkDescription: description,
                picture: imageUrl,
                mediaSource: string.Empty,
                actionName: string.Empty,
                actionLink: string.Empty,
                reference: string.Empty,
                properties: null,
                callback: null);
    }

    public static void fLogin()
    {
        var lDefaultReadPermissions = "email,user_friends";
        fLoginWithReadPermissions(lDefaultReadPermissions);
    }

    public static void fLoginWithReadPermissions(string permissions)
    {
        // The outcome is judged by FB.IsLoggedIn in fOnLoginSuccessHandler, which raises either
        // the success or the failure event.
        FB.Login(permissions, fOnLoginSuccessHandler);
    }

    public static void fReauthorizeWithReadPermissions(string permissions)
    {
        FB.Login(permissions, fOnLoginSuccessHandler);
    }

    public static bool fPlatformSupportsFacebook()
    {
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            return true;
        }
        return false;
    }
 
    public static void fLogout()
    {
        FB.Logout();
        // Subscribers are told right after FB.Logout returns, with no SDK callback in between.
        OnLogoutHandlers();
    }

    public static bool fIsSessionValid()
    {
        return FB.IsLoggedIn;
    }

    public static string fGetAccessToken()
    {
        return FB.AccessToken;
    }

    public static string fGetAppLaunchUrl()
    {
        return mAppLaunchUrl;
    }

    /// <summary>
    /// Sends an app request with the options of tFacebookHelper.fDialogBuildOptions. The result
    /// reaches the dialog events.
    /// </summary>
    public static void fShowDialog(string dialogType, Dictionary<string, string> options)
    {
        // options must hold the message, to, data and title keys, or the indexer throws before any
        // request is sent. The recipient string is split on commas with empty entries dropped, so
        // "1,,2" gives the ids 1 and 2.
        FB.AppRequest(options[tFacebookHelper.cTokenMessage], options[tFacebookHelper.cTokenTo].Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries), options[tFacebookHelper.cTokenData], options[tFacebookHelper.cTokenTitle], (result) =>
        {
            // An empty Error means success, and the result text goes to OnDialogCompleteHandlers;
            // otherwise the error text goes to OnDialogFailedHandlers.
            if (string.IsNullOrEmpty(result.Error))
            {
                fOnDialogComplete(result.Text);
            }
            else
            {
                fOnDialogFailed(result.Error);
            }
        });
    }

    //Login callbacks
    private static void fOnLoginSuccessHandler(FBResult result)
    {
        // Success is read from the SDK's login state rather than from the result object, so any
        // login that leaves no session ends in the failure event with a fixed message.
        if (FB.IsLoggedIn)
        {
            OnLoginSuccessHandlers();
        }
        else
        {
            OnLoginFailureHandlers("Some kind of Facebook Error");
        }
    }

    private static void fOnLoginFailureHandler(string error)
    {
        OnLoginFailureHandlers(error);
    }

    private static void fOnReauthorizeSuccessHandler()
    {
        OnReauthorizeSuccessHandlers();
    }

    private static void fOnReauthorizeFailureHandler(string error)
    {
        OnReauthorizeFailureHandlers(error);
    }

    private static void fOnDialogComplete(string url)
    {
        OnDialogCompleteHandlers(url);
    }

    private static void fOnDialogFailed(string error)
    {
        OnDialogFailedHandlers(error);
    }

    private static void fOnShareDialogComplete(Dictionary<string, object> args)
    {
        // The share arguments are not passed on; subscribers receive an empty string.
        OnShareDialogCompleteHandlers(string.Empty);
    }

    private static void fOnShareDialogFailed(string error)
    {
        OnShareDialogFailedHandlers(error);
    }
}
