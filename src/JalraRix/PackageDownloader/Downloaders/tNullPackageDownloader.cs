using System.Collections;

namespace JalraRix.PackageDownloader.Downloaders
{
    /// <summary>
    /// Downloads nothing: its manifest is empty and every package counts as prefetched.
    /// </summary>
    public class tNullPackageDownloader : iPackageDownloader
    {
        readonly tManifest mManifest = new tManifest();

        public tManifest Manifest { get { return mManifest; } }
        public string Error { get { return null; } }

        public void fSetManifest(tManifest manifest) { }
        public IEnumerator fDownloadManifestAsync() { yield break; }
        public bool fIsPrefetched(string name) { return true; }
        public void fProcess() { }
        public void fClearQueue() { }
        public void fQueue(string[] names) { }
    }
}
