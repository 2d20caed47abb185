/*
 * Checks S3 request signing. S3.fGet builds a GET URL authenticated by query string, and
 * sStringToSign.fCreate builds the string to sign from the method, URL, headers and authentication
 * method. Signatures are recomputed here with HMACSHA1, and the canonical header order is pinned.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using JalraRix.Amazon;
using JalraRix.Amazon.Authorization;
using JalraRix.Amazon.Implementation;
using UnityEngine;
using Xunit;

public class S3Tests : GameTest
{
    /// <summary>
    /// Headers are passed as "name:value". The "$expires$" pseudo-header carries the expiry that
    /// query-string authentication signs instead of a Date.
    /// </summary>
    static string fSign(string method, string url, eAuthenticationMethod auth, params string[] headers)
    {
        return sStringToSign.fCreate(method, url, headers, auth).ToString();
    }

    [Theory]
    [InlineData("/bucket/dir/key.png", "?")]
    [InlineData("/bucket/dir/key.png?acl", "&")]
    public void GetSignsItsUrlWithAnExpiringQueryString(string resource, string separator)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string url = "http://127.0.0.1:9" + resource;
        WWW w = S3.fGet(new tBasicCredentials("AKID", "secret"), url);
        // A resource that already has a query (the "?acl" case) gets its auth parameters appended
        // after "&" instead of "?".
        Assert.StartsWith(url + separator, w.url);
        // Splitting on both '&' and '=' flattens the query to AWSAccessKeyId, AKID, Expires,
        // value, Signature, signature.
        string[] query = w.url.Substring(url.Length + 1).Split('&', '=');
        Assert.Equal("AWSAccessKeyId AKID Expires", string.Join(" ", query, 0, 3));
        long expires = long.Parse(query[3]);
        // The expiry is 300 seconds after the call, with one second of tolerance for the clock
        // ticking between now and fGet.
        Assert.InRange(expires, now + 299, now + 301);
        // The signed string has the method, empty Content-MD5 and Content-Type lines, the expiry
        // and the resource with its subresource.
        byte[] hash = new HMACSHA1(Encoding.UTF8.GetBytes("secret")).ComputeHash(Encoding.UTF8.GetBytes("GET\n\n\n" + expires + "\n" + resource));
        Assert.Equal(new[] { "Signature", Uri.EscapeDataString(Convert.ToBase64String(hash)) }, query.Skip(4));
    }

    [Fact]
    public void EachAuthenticationMethodNeedsItsDateOrExpires()
    {
        const string url = "http://127.0.0.1/bucket/key";
        Assert.Equal("GET\n\n\nTue, 27 Mar 2007\n/bucket/key", fSign("GET", url, eAuthenticationMethod.RestHttpHeader, "Date: Tue, 27 Mar 2007"));
        Assert.Equal("GET\n\n\n1175139620\n/bucket/key", fSign("GET", url, eAuthenticationMethod.RestUrlQueryString, "$expires$:1175139620"));
        // Each method rejects the other's time source with ArgumentException.
        Assert.Throws<ArgumentException>(() => fSign("GET", url, eAuthenticationMethod.RestHttpHeader, "$expires$:1"));
        Assert.Throws<ArgumentException>(() => fSign("GET", url, eAuthenticationMethod.RestUrlQueryString, "Date:D"));
    }

    [Fact]
    public void HeadersAreNormalizedMergedAndSorted()
    {
        // The virtual-hosted bucket in the host becomes the /photos prefix of the resource. Names
        // are trimmed and lowercased, the two x-amz-meta-a values merge in order as "1,3", and the
        // amz headers are sorted. Because x-amz-date is present, the Date line stays empty.
        string s = fSign("PUT", "http://photos.s3.amazonaws.com/a/p.jpg?acl", eAuthenticationMethod.RestHttpHeader,
                         "Date:D1", "x-amz-meta-b:2", " X-Amz-Meta-A :1", "X-Amz-Date:D2", "x-amz-meta-a: 3", "Content-Type:image/jpeg", "Content-MD5:abc");
        Assert.Equal("PUT\nabc\nimage/jpeg\n\nx-amz-date:D2\nx-amz-meta-a:1,3\nx-amz-meta-b:2\n/photos/a/p.jpg?acl", s);
    }
}
