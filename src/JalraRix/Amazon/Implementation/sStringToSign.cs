/*
 * Builds the UTF-8 bytes that an S3 request signature is computed over. Both public fCreate
 * overloads turn their headers into sHeader pairs and pass them to one private builder. The
 * builder normalizes and merges the headers and reads Content-MD5, Content-Type, Date, X-Amz-Date
 * and the Expires pseudo-header from them. It checks that the chosen method has its date or
 * expiry, then writes the canonical lines. tParse supplies the bucket, key path and query used in
 * the last line.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalraRix.Amazon.Implementation
{
    public struct sStringToSign
    {
        /// <summary>
        /// This is a pseudo-header name, not a real header: it carries the Expires value for
        /// query-string signing and is removed from the header set once read.
        /// </summary>
        public const string cQueryExpires = "$expires$";
        public const string cHeaderContentType = "content-type";
        public const string cHeaderContentMD5 = "content-md5";
        public const string cHeaderXAmzDate = "x-amz-date";
        public const string cHeaderDate = "date";
        /// <summary>
        /// Only headers whose lowercased name starts with this prefix are written into the
        /// canonical header block.
        /// </summary>
        public const string cPrefixXAmz = "x-amz-";

        public byte[] UTF8 { get; private set; }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(UTF8);
        }

        public static sStringToSign fCreate(string httpVerb, string url, string[] headers, eAuthenticationMethod authMethod)
        {
            // The split is limited to two parts, so only the first colon divides name from value:
            // "a:b:c" gives name "a" and value "b:c". A string with no colon has no parts[1] and
            // throws.
            IEnumerable<sHeader> parsedHeaders = headers.Select(h =>
                                {
                                    string[] parts = h.Split(new char[] {':'}, 2);
                                    return new sHeader() {Name = parts[0], Value = parts[1]};
                                });
            return fCreate(httpVerb, url, parsedHeaders.ToArray(), authMethod);
        }

        public static sStringToSign fCreate(string httpVerb, string url, Hashtable headers, eAuthenticationMethod authMethod)
        {
            // Select is lazy, so the checks below run, and can throw, only when ToArray enumerates
            // the entries.
            IEnumerable<sHeader> parsedHeaders = headers.OfType<DictionaryEntry>().Select(h =>
                                              {
                                                  var header = new sHeader()
                                                               {
                                                                       Name = h.Key as string,
                                                                       Value = h.Value as string
                                                               };
                                                  // Non-string keys or values become null through the
                                                  // as cast and are rejected here.
                                                  if (header.Name == null) throw new ArgumentException("headers should only contain string pairs!", "headers");
                                                  if (header.Value == null) throw new ArgumentException("headers should only contain string pairs!", "headers");
                                                  return header;
                                              });
            return fCreate(httpVerb, url, parsedHeaders.ToArray(), authMethod);
        }

        /// <summary>
        /// The builder changes the array in place, but each public overload passes it a fresh array
        /// from ToArray.
        /// </summary>
        static sStringToSign fCreate(string httpVerb, string url, sHeader[] parsedHeaders, eAuthenticationMethod authMethod)
        {
            if (string.IsNullOrEmpty(httpVerb)) throw new ArgumentException("httpVerb is not optional!", "httpVerb");
            if (string.IsNullOrEmpty(url)) throw new ArgumentException("url is not optional!", "url");
            if (parsedHeaders == null) throw new ArgumentException("parsedHeaders is not optional!", "parsedHeaders");

            string bucket, path, subresource;
            tParse.fUrl(url, out bucket, out path, out subresource);

            //normalize header names and values
            for (int i = 0; i < parsedHeaders.Length; i++)
            {
                // " Content-Type:" becomes "content-type", so names match the lowercase constants.
                // Values lose leading spaces and have carriage returns turned into spaces.
                parsedHeaders[i].Name = parsedHeaders[i].Name.Trim(new char[] {'/', ':', ' '}).ToLowerInvariant();
                parsedHeaders[i].Value = parsedHeaders[i].Value.TrimStart(new char[] {' '}).Replace("\r", " ");
            }

            //merge duplicate headers
            Dictionary<string, string> headers = new Dictionary<string, string>();
            foreach (var parsedHeader in parsedHeaders)
            {
                // Repeated names are joined with commas in input order: two x-amz-meta-a headers
                // with values 1 and 2 become "1,2".
                if (headers.ContainsKey(parsedHeader.Name)) headers[parsedHeader.Name] += "," + parsedHeader.Value;
                else headers.Add(parsedHeader.Name, parsedHeader.Value);
            }

            // A missing header reads as the empty string, which is what the checks below compare
            // against.
            Func<string, string> fGetHeader = (headerName) => headers.ContainsKey(headerName) ? headers[headerName] : string.Empty;

            //extract primary override parameters
            string primaryExpires = fGetHeader(cQueryExpires);
            string primaryContentType = fGetHeader(cHeaderContentType);
            string primaryContentMD5 = fGetHeader(cHeaderContentMD5);
            string primaryXAmzDate = fGetHeader(cHeaderXAmzDate);
            string primaryDate = fGetHeader(cHeaderDate);

            //primary dates
            if (primaryXAmzDate != string.Empty) primaryDate = string.Empty;

            //remove query parameters from headers
            if (primaryExpires != string.Empty) headers.Remove(cQueryExpires);

            //validate dates
            if (authMethod == eAuthenticationMethod.RestHttpHeader && primaryXAmzDate == string.Empty && primaryDate == string.Empty)
            {
                throw new ArgumentException("Missing required Date or X-Amz-Date header: Required for REST Header style authenticated requests!");
            }
            if (authMethod == eAuthenticationMethod.RestUrlQueryString && primaryExpires == string.Empty)
            {
                throw new ArgumentException("Missing required Expires query string parameter: Required for REST Query String style authenticated requests!");
            }

            // The warning fires whenever any header besides the Expires pseudo-header remains,
            // including X-Amz-Date in header mode.
            if (headers.Count > 0)
            {
                Debug.LogWarning(
                    "UnityEngine.WWW fails to use custom headers on iOS currently!\n" +
                    "eAuthenticationMethod.RestUrlQueryString may be a better alternative.\n" +
                    "Bug report: http://fogbugz.unity3d.com/default.asp?565558_s2lrb4upttilc5bj");
            }

            //build up x-amz headers
            List<string> amzHeaders = headers.Where(h => h.Key.StartsWith(cPrefixXAmz))
                                       .Select(h => string.Format("{0}:{1}\n", h.Key, h.Value)).ToList();
            // Whole "name:value\n" lines are sorted, so the x-amz block comes out in a fixed order
            // whatever the input order.
            amzHeaders.Sort();

            using (MemoryStream ms = new MemoryStream())
            using (StreamWriter sw = new StreamWriter(ms))
            {
                // The lines are the verb, Content-MD5, Content-Type, then Date or Expires, then
                // the x-amz lines, then the resource. A query-string GET of key a/b.jpg in bucket
                // b with no other headers gives "GET\n\n\n" + expires + "\n/b/a/b.jpg".
                sw.Write("{0}\n", httpVerb);
                sw.Write("{0}\n", primaryContentMD5 ?? string.Empty);
                sw.Write("{0}\n", primaryContentType ?? string.Empty);
                // For a method value other than these two, neither Date nor Expires is written.
                switch(authMethod)
                {
                case eAuthenticationMethod.RestHttpHeader:
                    sw.Write("{0}\n", primaryDate);
                    break;
                case eAuthenticationMethod.RestUrlQueryString:
                    sw.Write("{0}\n", primaryExpires);
                    break;
                }
                foreach (var amzHeader in amzHeaders) sw.Write(amzHeader);
                sw.Write("/{0}/{1}", bucket, path);
                if (!string.IsNullOrEmpty(subresource)) sw.Write("?{0}", subresource);
                // The writer is flushed before ToArray so that no buffered characters are left out
                // of the bytes.
                sw.Flush();
                return new sStringToSign() {UTF8 = ms.ToArray()};
            }
        }
    }

    static class tParse
    {
        static readonly string cVirtualHostStylePostfix = ".s3.amazonaws.com";
        static readonly char[] cUrlPathSeparators = new char[] {'/'};

        public static void fUrl(string url, out string bucket, out string path, out string subresource)
        {
            if (string.IsNullOrEmpty(url)) throw new ArgumentException("Expected a URL, got a null or empty string.", "url");

            Uri parsedUrl = new Uri(url);
            // In virtual-host style, host "b.s3.amazonaws.com" gives bucket "b", and the whole
            // path minus its leading slash is the key.
            if (parsedUrl.Host.EndsWith(cVirtualHostStylePostfix))
            {
                bucket = parsedUrl.Host.Substring(0, parsedUrl.Host.Length - cVirtualHostStylePostfix.Length);
                path = parsedUrl.AbsolutePath.TrimStart(new char[] {'/'});
            }
            else
            {
                // In path style, the first segment is the bucket and the rest is the key:
                // "/b/a/c.jpg" gives "b" and "a/c.jpg", while "/b" gives an empty key.
                string[] parts = parsedUrl.AbsolutePath.TrimStart(new char[] {'/'}).Split(cUrlPathSeparators, 2,
                                                                                           StringSplitOptions.RemoveEmptyEntries);
                bucket = (parts.Length > 0) ? parts[0] : string.Empty;
                path = (parts.Length > 1) ? parts[1] : string.Empty;
            }
            // Uri.Query keeps its leading '?', which is stripped here; an empty query gives an
            // empty subresource, so no "?" is added to the resource line.
            subresource = (parsedUrl.Query ?? string.Empty).TrimStart(new char[] {'?'});
        }
    }

}
