// Stand-in for the game engine (UnityEngine): web requests (WWW) and the Android Java bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The request runs at once on a background task: file:// URLs are read from disk, http(s) go
    /// through HttpClient (POST when postData is given). isDone when it has ended. Dispose
    /// releases the answer.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient mClient = new HttpClient();
        readonly Task mTask;
        byte[] mBytes;
        string mError;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            mTask = Task.Run(() => fFetch(postData, headers));
        }

        public string url { get; private set; }

        public bool isDone { get { return mTask.IsCompleted; } }

        /// <summary>Null when the request succeeded.</summary>
        public string error { get { return isDone ? mError : null; } }

        public byte[] bytes { get { return isDone ? mBytes : null; } }

        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

        /// <summary>A blank 1x1 texture: images are not decoded.</summary>
        public Texture2D texture { get { return new Texture2D(1, 1); } }

        public void Dispose() { mBytes = null; }

        void fFetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri lUri = new Uri(url);
                if (lUri.IsFile)
                {
                    mBytes = File.ReadAllBytes(lUri.LocalPath);
                    return;
                }
                HttpRequestMessage lRequest = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, lUri);
                if (postData != null) lRequest.Content = new ByteArrayContent(postData);
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (!lRequest.Headers.TryAddWithoutValidation(h.Key, h.Value) && lRequest.Content != null)
                        {
                            lRequest.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (HttpResponseMessage lResponse = mClient.Send(lRequest))
                {
                    mBytes = lResponse.Content.ReadAsByteArrayAsync().Result;
                    if (!lResponse.IsSuccessStatusCode) mError = (int)lResponse.StatusCode + " " + lResponse.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                mError = e is AggregateException ? e.InnerException.Message : e.Message;
            }
        }
    }

    /// <summary>There is no Java runtime: calls are logged ("AndroidJava class.member") and do nothing.</summary>
    public class AndroidJavaObject
    {
        internal string mClassName;

        public void CallStatic(string method, params object[] args) { Debug.Log("AndroidJava " + mClassName + "." + method); }

        public T GetStatic<T>(string field)
        {
            Debug.Log("AndroidJava " + mClassName + "." + field);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { mClassName = className; }
    }
}
