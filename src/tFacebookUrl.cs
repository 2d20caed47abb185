/*
 * Holds, in readonly fields, the parts that tFacebookHelper.fAppUrlDeserialize takes from a launch
 * URL, and prints them one per line in ToString.
 */
using System.Collections.Generic;
using System.Linq;

public class tFacebookUrl
{
    public readonly string AppId;
    public readonly bool Authenticated;
    public readonly bool Notification;
    public readonly string AccessToken;
    public readonly IEnumerable<string> RequestIds;

    public tFacebookUrl(string appId, bool authenticated, bool notification, string accessToken, string[] requestIds)
    {
        AppId = appId;
        Authenticated = authenticated;
        Notification = notification;
        AccessToken = accessToken;
        RequestIds = requestIds;
    }

    /// <summary>
    /// Returned when the URL yields no tokens; its empty array keeps RequestIds non-null for
    /// ToString.
    /// </summary>
    public static readonly tFacebookUrl Empty = new tFacebookUrl(string.Empty, false, false, string.Empty, new string[0]);

    public override string ToString()
    {
        var result = string.Empty;
        result += "App Id: "        + AppId + "\n";
        result += "Authenticated: " + Authenticated + "\n";
        result += "Notification: "  + Notification + "\n";
        result += "Access Token: "  + AccessToken + "\n";
        // Ids are joined with a comma and a space, so ids 1 and 2 print as "1, 2".
        result += "Request Ids: "   + string.Join(", ", RequestIds.ToArray()) + "\n";
        return result;
    }
}
