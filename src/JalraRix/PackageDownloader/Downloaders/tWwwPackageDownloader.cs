using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace JalraRix.PackageDownloader.Downloaders
{
    /// <summary>
    /// Fetches the manifest and packages with WWW from &lt;RootUrl&gt;/&lt;game&gt;/&lt;configuration&gt;/ and
    /// saves packages under persistentDataPath/Packages.
    /// </summary>
    public class tWwwPackageDownloader : iPackageDownloader
    {
        readonly string mBaseUrl;
        readonly Queue<string> mQueue = new Queue<string>();
        WWW mCurrent;
        string mCurrentName;

        public tWwwPackageDownloader(tSettings settings)
        {
            mBaseUrl = settings.RootUrl + "/" + Uri.EscapeDataString(settings.Game) + "/" + settings.Configuration + "/";
        }

        public tManifest Manifest { get; private set; }
        public string Error { get; private set; }

        public void fSetManifest(tManifest manifest)
        {
            if (manifest != null) Manifest = manifest;
        }

        public IEnumerator fDownloadManifestAsync()
        {
            WWW www = new WWW(mBaseUrl + "manifest.json");
            yield return www;
            // On failure Manifest keeps its earlier value, which may be null.
            if (www.error != null) Error = www.error;
            else Manifest = tManifest.fParse(www.text);
        }

        public bool fIsPrefetched(string name)
        {
            // With no manifest, or a name the manifest does not list, there is nothing to fetch,
            // so the name counts as prefetched.
            return Manifest == null || !Manifest.Packages.Contains(name) || File.Exists(fPackagePath(name));
        }

        public void fQueue(string[] names)
        {
            Error = null;
            foreach (string name in names)
            {
                if (!fIsPrefetched(name)) mQueue.Enqueue(name);
            }
        }

        public void fClearQueue()
        {
            mQueue.Clear();
            // Dropping the reference abandons the request in flight, and fProcess never saves its
            // bytes.
            mCurrent = null;
        }

        public void fProcess()
        {
            if (mCurrent != null)
            {
                // Returns at once until the request finishes, so this is called again on later
                // frames.
                if (!mCurrent.isDone) return;
                if (mCurrent.error != null)
                {
                    Error = mCurrent.error;
                    mQueue.Clear();
                }
                else
                {
                    string path = fPackagePath(mCurrentName);
                    // Creates the Packages folder before the first write.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, mCurrent.bytes);
                }
                // Clearing the request lets the code below start the next queued name on this same
                // call.
                mCurrent = null;
            }
            if (mQueue.Count > 0)
            {
                mCurrentName = mQueue.Dequeue();
                mCurrent = new WWW(mBaseUrl + mCurrentName);
            }
        }

        static string fPackagePath(string name)
        {
            return Path.Combine(Path.Combine(Application.persistentDataPath, "Packages"), name);
        }
    }
}
