/*
 * Signs the player in to Facebook and reports the result through the parameters' callbacks. The
 * coroutine fails at once on unsupported platforms or with no network. Otherwise, when AskForLogin
 * is set, it shows either a first-time dialog or a yes/no dialog and stops on a no. To connect,
 * FacebookRequest starts the platform login, waits for the handlers registered in Initialize to
 * set _loginState, and then asks the Graph API for the player's id. A non-empty id goes to Success
 * with the access token; anything else goes to Failure with a FailureType.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Trace;

using UnityEngine;

#region Data

public class FacebookLoginProcessParams
{
	#region Properties
	public bool AskForLogin { get; set; }
    public bool KeepDialogOpen { get; set; }
	#endregion

	/// <summary>
	/// Called with the dialog answer after the prompt closes, including after a denial; every
	/// callback here starts as an empty delegate, so invoking it needs no subscriber.
	/// </summary>
	public System.Action<bool?> AskForLoginResult = delegate { };

	/// <summary>
	/// Receives the yes/no dialog from the menu framework, the player's Facebook id and the access
	/// token.
	/// </summary>
	public Action<tYesNoDialog, string, string> Success = delegate { };
	/// <summary>
	/// Receives the same dialog and the reason; it can be called twice in one run, as traced in
	/// InternalCoroutine.
	/// </summary>
	public Action<tYesNoDialog, FailureType> Failure = delegate { };
	public Action<tYesNoDialog> OnBeginConnection = delegate { };

    #region Nested Types
    public enum FailureType
    {
        Network,
        NoFacebookId,
        ShouldNotConnect,
        UnsupportedPlatform,
        UserDenied,
    }
    #endregion
}
#endregion

public class FacebookLoginProcess : NetworkProcess<FacebookLoginProcessParams>
{
    #region Constants

    /// <summary>
    /// PlayerPrefs key set to 1 once the player has answered a connect prompt; it is only written
    /// here.
    /// </summary>
    private static readonly string cHasAskedToConnect            = "fbAsked";
    /// <summary>
    /// Keys handed to fShowYesNoDialog for the text, the yes button and the no button of the
    /// connect prompt.
    /// </summary>
    private static readonly string cFacebookConnectConfirmKey    = "FacebookLoginConfirm_Desc";
    private static readonly string cConfirmYesKey                = "FacebookLoginConfirm_Yes";
    private static readonly string cConfirmNoKey                = "FacebookLoginConfirm_No";

    #endregion

    #region Fields

    /// <summary>
    /// Starts as None and is set only by the two login handlers; FacebookRequest waits until it
    /// leaves None.
    /// </summary>
    private LoginState _loginState;

    #endregion

    #region Overrides

    /// <summary>
    /// Runs before the coroutine, so Parameters is never null inside it. The login handlers are
    /// removed again in OnDestroy.
    /// </summary>
    protected override void Initialize()
    {
        // Callers may pass null to RunCoroutine; the default object then has AskForLogin false, so
        // no prompt is shown, and its callbacks are empty.
        if(Parameters == null)
        {
            Parameters = new FacebookLoginProcessParams();
        }

        // Subscribed before the coroutine starts, so no login result raised during FacebookRequest
        // is missed.
        tFacebook.OnLoginSuccessHandlers += OnFacebookLogin;
        tFacebook.OnLoginFailureHandlers += OnFacebookLoginFailed;
    }

    protected override IEnumerator InternalCoroutine()
    {
        tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine: BEGIN");

        if(!tFacebook.fPlatformSupportsFacebook())
        {
            HandleFailure(FacebookLoginProcessParams.FailureType.UnsupportedPlatform);
            yield break;
        }

        // Only the reachability flag is checked; with NotReachable the whole flow ends in the
        // Network failure at the bottom.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine: fPlatformCanConnectToFacebook");

            bool shouldConnect = true;
            // Read once here; it picks the dialog below and is passed to HandleSuccess, which
            // resets the connection data on a first connect.
            bool firstTimeConnect = tGameData.Instance.FacebookData.FirstTimeConnect;

            if(Parameters.AskForLogin)
            {
                tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine: Asking for Facebook");

                // Invoke either first-connection dialog or standard YesNo dialog
                Action       showDialog  = delegate { };
                Func<bool?>  getResult   = delegate { return null; };
                Action       hideDialog  = delegate { };

                if(firstTimeConnect)
                {
                    tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine: firstTimeConnect");

                    showDialog  = tGame.Instance.MenuFramework.fShowFacebookFirstTimeDialog;
                    hideDialog  = tGame.Instance.MenuFramework.fHideFacebookFirstTimeDialog;
                    getResult   = tGame.Instance.MenuFramework.fFacebookFirstTimeDialogResult;
                }
                else
                {
                    tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine: Non-first time connect");
                    // Wrapped in a lambda because the yes/no dialog needs the three text keys,
                    // unlike the first-time dialog methods.
                    showDialog = delegate
                    {
                        tGame.Instance.MenuFramework.fShowYesNoDialog(cFacebookConnectConfirmKey, cConfirmYesKey, cConfirmNoKey);
                    };
                    hideDialog  = tGame.Instance.MenuFramework.fHideYesNoDialog;
                    getResult   = tGame.Instance.MenuFramework.fYesNoDialogResult;
                }

				showDialog();

                // Sets the first-connect reward on a FacebookRewardDialog in the scene; if none is
                // found, no reward is set.
                if(firstTimeConnect)
                {
                    FacebookRewardDialog rewardDialog = (FacebookRewardDialog)FindObjectOfType(typeof(FacebookRewardDialog));

                    if(rewardDialog != null)
                    {
                        rewardDialog.SetReward(tGameData.Instance.FacebookData.FirstTimeConnectReward);
                    }
                }

                // A null result means the player has not answered yet; either true or false ends
                // the wait.
                while(!getResult().HasValue)
                {
                    yield return null;
                }

                tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine: getResult() returned: " + getResult());

                // Stored whatever the answer was, before the dialog is hidden.
                PlayerPrefs.SetInt(cHasAskedToConnect, 1);
                PlayerPrefs.Save();

                bool? yesNoResult = getResult();

                // With KeepDialogOpen set, the dialog stays visible while the login continues and
                // the callbacks run.
                if(!Parameters.KeepDialogOpen)
                {
                    hideDialog();
                }

                // A no sends Failure with UserDenied here and, since shouldConnect is now false,
                // Failure again with ShouldNotConnect further down, with AskForLoginResult called
                // between the two.
                if(!yesNoResult.HasValue || yesNoResult.Value == false)
                {
                    shouldConnect = false;
                    HandleFailure(FacebookLoginProcessParams.FailureType.UserDenied);
                }

                tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine: AskForLoginResult: " + Parameters.AskForLoginResult);
                Parameters.AskForLoginResult(yesNoResult);
            }

            if(shouldConnect)
            {
                tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine: Should connect");

                bool requestDone = false;

                string facebookId = string.Empty;

                tTrace.Log(eTrace.Login, string.Format("FacebookLoginProcess.RunCoroutine: OnBeginConnection: {0}", Parameters.OnBeginConnection));

                if(Parameters.OnBeginConnection != null)
                {
                    tTrace.Log(eTrace.Login, string.Format("FacebookLoginProcess.RunCoroutine: YesNoDialog: {0}", tGame.Instance.MenuFramework.fGetYesNoDialog()));

                    Parameters.OnBeginConnection(tGame.Instance.MenuFramework.fGetYesNoDialog());
                }

                // Both callbacks only set locals; the loop below turns them into Success or
                // Failure once the request finishes.
                StartCoroutine(FacebookRequest(
                    (string id) =>
                    {
                        tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine.FacebookRequest: Success, ID: " + id);
                        requestDone = true;
                        facebookId = id;
                    },
                    () =>
                    {
                        tTrace.Log(eTrace.Login, "FacebookLoginProcess.RunCoroutine.FacebookRequest: Failure");
                        requestDone = true;
                        facebookId = string.Empty;
                    }));

                // There is no time limit; the wait ends only when one of the two callbacks above
                // has run.
                while(!requestDone)
                {
                    yield return null;
                }

                // A failure inside FacebookRequest leaves facebookId empty, so it is reported as
                // NoFacebookId and not as Network.
                if(string.IsNullOrEmpty(facebookId))
                {
                    HandleFailure(FacebookLoginProcessParams.FailureType.NoFacebookId);
                }
                else
                {
                    HandleSuccess(facebookId, FB.AccessToken, firstTimeConnect);
                }
            }
            else
            {
                HandleFailure(FacebookLoginProcessParams.FailureType.ShouldNotConnect);
            }
        }
        else
        {
            HandleFailure(FacebookLoginProcessParams.FailureType.Network);
        }
    }

    #endregion

    #region MonoBehaviour overrides

    /// <summary>
    /// Unsubscribes from the static login events so that they stop holding and calling this
    /// component once it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        tFacebook.OnLoginSuccessHandlers -= OnFacebookLogin;
        tFacebook.OnLoginFailureHandlers -= OnFacebookLoginFailed;
    }

    #endregion

    #region Methods

    private void HandleSuccess(string facebookId, string facebookToken, bool firstTimeConnect)
    {
        tTrace.Log(eTrace.Login, "HandleSuccess: BEGIN\n\tfacebookId:\t" + facebookId);

        // On a first connect the stored Facebook connection data is reset before Success runs.
        if(firstTimeConnect)
        {
            tGameData.Instance.FacebookData.ResetConnection();
        }

        if(Parameters.Success != null)
        {
            tTrace.Log(eTrace.Login, "HandleSuccess: Calling success callback");
            // Success gets whatever yes/no dialog the menu framework returns, even when the
            // first-time dialog was the one shown.
            Parameters.Success(tGame.Instance.MenuFramework.fGetYesNoDialog(), facebookId, facebookToken);
        }
    }

    private void HandleFailure(FacebookLoginProcessParams.FailureType failureType)
    {
        tTrace.Log(eTrace.Login, "HandleFailure: BEGIN, FailureType: " + failureType);

        if(Parameters.Failure != null)
        {
            Parameters.Failure(tGame.Instance.MenuFramework.fGetYesNoDialog(), failureType);
        }
    }

    private IEnumerator FacebookRequest(System.Action<string> success, System.Action failure)
    {
        tTrace.Log(eTrace.Login, "FacebookRequest: BEGIN");

		// Starts the platform login; its completion arrives asynchronously through the handlers
		// subscribed in Initialize.
		tFacebook.fLogin();
		
        // No timeout applies: the coroutine stays here until one of the handlers fires.
        while(_loginState == LoginState.None)
        {
            yield return null;
        }

        if(_loginState == LoginState.Fail)
        {
            if(failure != null)
            {
                failure();
            }
            yield break;
        }

        string request = "me";

        FB.API(
            request,                                                                // "query" to send
            Facebook.HttpMethod.GET,
            (FBResult result) =>                                                    // Handler upon query completion
            {
                tTrace.Log(eTrace.Login, "FacebookRequest, graphRequest: BEGIN");

                if(!string.IsNullOrEmpty(result.Error))
                {
                    Debug.LogError("tFacebookProfile.fPopulate - " + result.Error);
                    if(failure != null)
                    {
                        failure();
                    }
                    return;
                }

                // Text that is not a JSON object parses to null, which falls through to failure.
                Dictionary<string, object> data = MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;

                // Extract data
                #region id
                object id = string.Empty;
                
                // Success needs parsed data, an "id" key, a non-null success callback and a
                // non-empty string value; for text {"id":"42"} success receives "42", while a
                // numeric id fails the string cast and ends in failure.
                if(data != null && data.TryGetValue("id", out id) && success != null)
                {
                    string str = id as string;
                    if(!string.IsNullOrEmpty(str))
                    {
                        success(str);
                        return;
                    }
                }
                #endregion

                // Otherwise fallthrough to failure

                if(failure != null)
                {
                    failure();
                }
            },
            (Dictionary<string, string>)null );
    }
    #endregion
    
    #region Event Handlers
    /// <summary>
    /// Subscribed in Initialize through tFacebook.OnLoginSuccessHandlers and
    /// tFacebook.OnLoginFailureHandlers.
    /// </summary>
    private void OnFacebookLogin()
    {
        _loginState = LoginState.Success;
    }

    private void OnFacebookLoginFailed(string error)
    {
        _loginState = LoginState.Fail;
    }
    #endregion

    #region Nested Types
    private enum LoginState
    {
        None,
        Success,
        Fail,
    }
    #endregion
}
