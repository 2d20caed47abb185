/*
 * Sends one Graph API GET request, whose path comes from the parameters' RequestType, and passes
 * the result to the parameters' OnFailure with the error text or to OnSuccess with the parsed JSON
 * object. The coroutine then polls once per frame until the response handler has run or 30 seconds
 * have passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using UnityEngine;

/// <summary>
/// Wrapper to Facebook's GraphRequest functionality.
/// </summary>
public class FacebookGraphRequestProcess : NetworkProcess<FacebookGraphRequestProcessParams>
{
    private static int cFacebookQueryTimeoutInSeconds = 30;

    #region NetworkProcess methods
    protected override IEnumerator InternalCoroutine()
    {
        string request = FacebookGraphRequestProcessParams.CreateRequestString(Parameters.RequestType);

        // An empty or null request ends the process without calling either callback.
        if(string.IsNullOrEmpty(request))
        {
            yield break;
        }

        bool requestFinished = false;

        DateTime timeout = DateTime.Now.AddSeconds(cFacebookQueryTimeoutInSeconds);

        FB.API(
            request,                                                                // "query" to send
            Facebook.HttpMethod.GET,
            (FBResult result) =>                                                    // Handler upon query completion
            {
                if(!string.IsNullOrEmpty(result.Error))
                {
                    Parameters.OnFailure(result.Error);
                }
                else
                {
                    // A response whose text is not a JSON object gives null here, and OnSuccess
                    // still receives that null.
                    Dictionary<string, object> data = Json.Deserialize(result.Text) as Dictionary<string, object>;
                    Parameters.OnSuccess(data);
                }

                requestFinished = true;
            },
            (Dictionary<string, string>)null);

        // The loop ends when the handler sets requestFinished or the deadline passes; on a timeout
        // neither callback has been called from here.
        while(!requestFinished && timeout > DateTime.Now)
        {
            yield return null;
        }
    }
    #endregion
}
