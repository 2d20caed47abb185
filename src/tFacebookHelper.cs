/*
 * Static helpers that build and parse the strings exchanged with Facebook: app request option
 * dictionaries, Graph paths, request deletions, received request data and the launch URL the app
 * is opened with. fDialogBuildOptions produces the dictionary that tFacebook.fShowDialog reads by
 * the same key constants. fFacebookRequestDeserialize combines a request's Graph data with its
 * message data into a tFacebookRequest. fAppUrlDeserialize splits a launch URL into a tFacebookUrl
 * using the separator constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
using UnityEngine;
using JalraRix.Parsers;
using JalraRix;

public static class tFacebookHelper
{
    public const string cTokenAmpersand = "&";
    public const string cTokenEquals = "=";
    public const string cTokenPercent = "%";
    public const string cRequestSeparator = "/";
    public const string cTokenAuthorizeSeparator = "authorize?";
    /// <summary>
    /// Matches the URL-encoded "&amp;ref=" inside the target URL, which divides the request id part
    /// from the ref part checked for cTokenNotification.
    /// </summary>
    public const string cTokenTypeIdSeparator = "%26ref%"; 
    public const string cTokenUrlSeparator = "://";
    public const string cTokenAccessToken = "access_token";
    public const string cTokenAppRequests = "apprequests";  
    public const string cTokenData = "data";
    public const string cTokenExpiresIn = "expires_in";
    public const string cTokenFrom = "from";   
    public const string cTokenId = "id";    
    public const string cTokenMe = "me";
    public const string cTokenMessage = "message";
    public const string cTokenName = "name";   
    public const string cTokenTitle = "title";  
    public const string cTokenTo = "to";    
    public const string cTokenRequestType = "RequestType";
    
    public const string cTokenNotification = "notif";
    public const string cTokenRequestIds = "request_ids";    
    public const string cTokenTargetUrl = "target_url";

    public static Dictionary<string, string> fDialogBuildOptions(string title, string message, string jsonData, IEnumerable<string> recipientIds)
    {
        var result = new Dictionary<string, string>();
        result[tFacebookHelper.cTokenTitle] = title;
        result[tFacebookHelper.cTokenMessage] = message;
        result[tFacebookHelper.cTokenData] = jsonData;
        // Recipients are joined with commas, the form fShowDialog splits again; no recipients
        // gives an empty string.
        result[tFacebookHelper.cTokenTo] = string.Join(",", recipientIds.ToArray());
        return result;
    }

    public static void fRequestDelete(string requestId)
    {
        fRequestDelete(requestId, null);
    }

    public static void fRequestDelete(string requestId, Action<bool, string> onResponse)
    {
        // The request id is itself the Graph path, so a DELETE on it removes that request.
        FB.API(requestId, Facebook.HttpMethod.DELETE, (result) =>
          {
              var isError = !string.IsNullOrEmpty(result.Error);
              if (isError)
              {
                  Debug.Log(result.Error);
              }

              if (onResponse != null)
              {
                  // The bool is true when the call failed, not when it succeeded; the id is passed
                  // back so one callback can serve several deletions.
                  onResponse(isError, requestId);
              }
          });
    }

    public static string fRequestId(Dictionary<string, object> requestData)
    {
        object trashId;
        if (!requestData.TryGetValue(cTokenId, out trashId))
        {
            return string.Empty;
        }

        return trashId.ToString();
    }

    public static string fRequestUrlBuild(string[] requests)
    {
        // For example, {"me", "apprequests"} becomes "me/apprequests".
        var result = string.Join(cRequestSeparator, requests);
        return result;
    }

    public static tFacebookRequest fFacebookRequestDeserialize(Dictionary<string, object> requestData, Dictionary<string, object> requestMessageData)
    {
        var requestId = fRequestId(requestData);
        var message = fRequestMessage(requestMessageData);
        string senderId;
        string senderName;
        // Sender fields default to empty strings when the message data has no "from" entry.
        fRequestSenderData(requestMessageData, out senderId, out senderName);

        object requestDataObject;
        if (!requestData.TryGetValue(cTokenData, out requestDataObject))
        {
            // Without a "data" entry the request keeps its id, sender and message, but its type is
            // Unknown.
            return new tFacebookRequest(eRequestType.Unknown, requestId, senderName, senderId, message);
        }

        // The data entry is a JSON string; only its RequestType field is read, and an unrecognised
        // value becomes Unknown through fTryParseRequestType.
        var result = Json.Parse(requestDataObject.ToString(), (jsonObject) => 
        {          
            var requestTypeString = jsonObject.String(cTokenRequestType);            
            var requestType = fTryParseRequestType(requestTypeString);
            return new tFacebookRequest(requestType, requestId, senderName, senderId, message);
        });
        return result;
    }

    public static tFacebookUrl fAppUrlDeserialize(string appUrl)
    {
        var urlParts = appUrl.Split(new string[]{cTokenUrlSeparator}, System.StringSplitOptions.RemoveEmptyEntries);
        var tokenComponents = urlParts[1].Split(new string[]{cTokenAuthorizeSeparator}, System.StringSplitOptions.RemoveEmptyEntries);
        tokenComponents = tokenComponents[0].Split(new string[]{cTokenAmpersand}, System.StringSplitOptions.RemoveEmptyEntries);

        var tokenDictionary = new Dictionary<string, string>();
        foreach (var e in tokenComponents)
        {
            var component = e.Split(new string[]{cTokenEquals}, System.StringSplitOptions.RemoveEmptyEntries);
            // A token must split into exactly a key and a value; "a=" and "a=b=c" are skipped,
            // since empty pieces are removed before counting.
            if (component.Length != 2)
            {
                continue;
            }
            
            if (string.IsNullOrEmpty(component[0]) || string.IsNullOrEmpty(component[1]))
            {
                continue;
            }

            tokenDictionary[component[0]] = component[1];
        }

        // With no usable tokens, the shared Empty instance is returned instead of a partial
        // result.
        if (tokenDictionary.Count == 0)
        {
            return tFacebookUrl.Empty;
        }

        var targetUrl = tokenDictionary[tFacebookHelper.cTokenTargetUrl];
        // In the example, target_url splits into "x%3Frequest_ids%3D1%2C2" and "3Dnotif";
        // splitting the first part on "request_ids" leaves "%3D1%2C2" as element 1.
        var requestIds = targetUrl.Split(new string[]{tFacebookHelper.cTokenTypeIdSeparator}, System.StringSplitOptions.RemoveEmptyEntries);
        var requestComponents = requestIds[0].Split(new string[]{tFacebookHelper.cTokenRequestIds}, System.StringSplitOptions.RemoveEmptyEntries);
        // The ids follow "request_ids" escaped once ("%3D1%2C2") or, as the target URL's own query
        // inside the link, with the comma escaped twice ("%3D1%252C2"). Both decode to "=1,2",
        // which gives "1" and "2".
        var requests = Uri.UnescapeDataString(Uri.UnescapeDataString(requestComponents[1])).Split(new char[]{'=', ','}, System.StringSplitOptions.RemoveEmptyEntries);

        // The text before "://" becomes the app id, "app1" in the example.
        var appId = urlParts[0];
        var accessToken = tokenDictionary[cTokenAccessToken];
        // Notification is true when the ref part contains "notif", as "3Dnotif" does;
        // authentication is judged only by whether expires_in is present.
        var notification = (requestIds[1].IndexOf(cTokenNotification) != -1);
        var authenticated = tokenDictionary.ContainsKey(cTokenExpiresIn);

        var result = new tFacebookUrl(appId, authenticated, notification, accessToken, requests);
        return result;
    }

    private static string fRequestMessage(Dictionary<string, object> requestMessageData)
    {
        object trashMessage;
        if (!requestMessageData.TryGetValue(cTokenMessage, out trashMessage))
        {
            return string.Empty;
        }

        return trashMessage.ToString();
    }

    private static void fRequestSenderData(Dictionary<string, object> requestMessageData, out string outSenderId, out string outSenderName)
    {
        outSenderId = string.Empty;
        outSenderName = string.Empty;

        object senderData;
        if (!requestMessageData.TryGetValue(cTokenFrom, out senderData))
        {
            return;
        }

        var senderDictionary = senderData as Dictionary<string, object>;
        object trashSenderId;
        if (senderDictionary.TryGetValue(cTokenId, out trashSenderId))
        {
            outSenderId = trashSenderId.ToString();
        }

        object trashSenderName;
        if (senderDictionary.TryGetValue(cTokenName, out trashSenderName))
        {
            outSenderName = trashSenderName.ToString();
        }
    }

    private static eRequestType fTryParseRequestType(string requestTypeName)
    {
        eRequestType result;
        try
        {             
            // Enum.Parse is case-sensitive here and throws on null, empty or unknown names, each
            // of which is caught and becomes Unknown. A numeric string parses to that value even
            // if no member has it.
            result = (eRequestType)Enum.Parse(typeof(eRequestType), requestTypeName);
        }
        catch (Exception)
        {
            result = eRequestType.Unknown;
        }

        return result;
    }
}
