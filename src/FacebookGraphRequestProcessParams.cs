using System;
using System.Collections.Generic;

/// <summary>
/// Callbacks default to no-op delegates, so callers may set only the ones they need.
/// </summary>
public class FacebookGraphRequestProcessParams
{
    #region Properties
    public GraphRequestType RequestType { get; set; }
    #endregion

    /// <summary>
    /// Receives the answer's JSON object, or null when the answer is not one.
    /// </summary>
    public Action<Dictionary<string, object>> OnSuccess = delegate { };
    public Action<string> OnFailure = delegate { };

    /// <summary>
    /// The Graph query of a request type: "me", "me/apprequests"; empty for any other value.
    /// </summary>
    public static string CreateRequestString(GraphRequestType requestType)
    {
        switch (requestType)
        {
            case GraphRequestType.Me:
                return tFacebookHelper.cTokenMe;
            case GraphRequestType.AppRequests:
                return tFacebookHelper.fRequestUrlBuild(new string[] { tFacebookHelper.cTokenMe, tFacebookHelper.cTokenAppRequests });
            default:
                return string.Empty;
        }
    }

    #region Nested Types
    public enum GraphRequestType
    {
        Me,
        AppRequests,
    }
    #endregion
}
