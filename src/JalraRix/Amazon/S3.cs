/*
 * Builds signed GET requests to S3 as UnityEngine.WWW objects. Each route puts a date or expiry
 * into a header table and builds the string to sign from it. The credentials sign that string, and
 * the signature is then attached either as an Authorization header or as query parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JalraRix.Amazon.Authorization;
using JalraRix.Amazon.Implementation;
using UnityEngine;

namespace JalraRix.Amazon
{
    public static class S3
    {
        /// <summary>
        /// This always takes the query-string route.
        /// </summary>
        public static WWW fGet(iCredentials credentials, string url)
        {
            return fGet_AuthViaQueryString(credentials, url);
        }

        static WWW fGet_AuthViaHttpHeader(iCredentials credentials, string url)
        {
            var headers = new Dictionary<string, string>()
                                      {
                                          { "X-Amz-Date", DateTime.UtcNow.ToString("R") }
                                      };
            var stringToSign = sStringToSign.fCreate("GET", url, new Hashtable(headers), eAuthenticationMethod.RestHttpHeader);
            var signature = credentials.fSign(stringToSign);
            // The Authorization header is added after signing, so it is not part of the signed
            // string; its form is "AWS id:signature".
            headers.Add("Authorization", string.Format("AWS {0}:{1}", credentials.AccessKeyID, signature));
            WWW wwwObject = new WWW(url, null, headers);
            return wwwObject;
        }

        static WWW fGet_AuthViaQueryString(iCredentials credentials, string url)
        {
            // The expiry is five minutes from now, in whole seconds since the Unix epoch, passed
            // in through the Expires pseudo-header.
            TimeSpan expires = (DateTime.UtcNow.AddMinutes(5.0) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            var headers = new Dictionary<string, string>()
                                      {
                                          { sStringToSign.cQueryExpires, ((long)expires.TotalSeconds).ToString() }
                                      };
            var stringToSign = sStringToSign.fCreate("GET", url, new Hashtable(headers), eAuthenticationMethod.RestUrlQueryString);
            var signature = credentials.fSign(stringToSign);
            // Base64 may contain '+', '/' and '=', so the signature is escaped. A URL that already
            // has a query, such as a subresource, gets the parameters after an '&'.
            url += string.Format("{0}AWSAccessKeyId={1}&Expires={2}&Signature={3}", url.Contains("?") ? "&" : "?", credentials.AccessKeyID, headers[sStringToSign.cQueryExpires], Uri.EscapeDataString(signature));
            // Removing the pseudo-header leaves the request with no custom headers.
            headers.Remove(sStringToSign.cQueryExpires);
            WWW wwwObject = new WWW(url, null, headers);
            return wwwObject;
        }
    }
}
