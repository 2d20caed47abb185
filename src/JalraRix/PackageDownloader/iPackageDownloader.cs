using System.Collections;

namespace JalraRix.PackageDownloader
{
    public interface iPackageDownloader
    {
        /// <summary>
        /// Null until a manifest is downloaded or set.
        /// </summary>
        tManifest Manifest { get; }
        void fSetManifest(tManifest manifest);
        IEnumerator fDownloadManifestAsync();
        bool fIsPrefetched(string name);
        /// <summary>
        /// Called every frame; moves the download queue on.
        /// </summary>
        void fProcess();
        void fClearQueue();
        void fQueue(string[] names);
        /// <summary>
        /// The last download error, null when none; fQueue clears it.
        /// </summary>
        string Error { get; }
    }
}
