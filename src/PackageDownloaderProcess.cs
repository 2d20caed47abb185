using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Non-generic process: it takes no parameters.
/// </summary>
public class PackageDownloaderProcess : NetworkProcess
{
    #region from NetworkProcess
	/// <summary>
	/// Downloads the assetbundle packages needed for the first level.
	/// </summary>
    protected override IEnumerator InternalCoroutine()
    {
		// The manifest must be set before asking which bundles are missing.
		tGame.Instance.PackageDownloader.fSetManifest(tGame.Instance.GameServer.PlayerData.fGetDownloaderManifest());

		// Bundles for Act1 Level_1, with 15 passed as the count argument. An empty list skips all
		// the steps below.
		List<string> bundlesToLoad = tGame.Instance.fGetBundlesToDownload(tLevelStats.tActId.Act1, tLevelStats.tLevelId.Level_1, 15);
		
		if(bundlesToLoad.Count > 0)
		{
			// If offline then show failure.
			if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
			{
				tGame.Instance.MenuFramework.fShowInfoDialog("Error_Request_NetworkUnreachable", "Button_Ok");
				yield break;
			}

			// Waits indefinitely for the game server sign-in before starting the download.
			while(!tGame.Instance.GameServer.fSignedIn())
			{
				yield return null;
			}
			
			// Record analytic event
			tAnalytics.fFireEvent(tAnalytics.eEventType.FirstTime, new tAnalytics.tStep(tAnalytics.eFirstTimeStep.ViewContentDownloader1));

			// Launch dialog and request and assetbundle(s) download
			if(tGame.Instance.MenuFramework.fShowDownloadDialog(bundlesToLoad.ToArray(), true) == false)
			{
				yield break;
			}

			while(tGame.Instance.MenuFramework.fIsShowingDownloadDialog())
			{
				yield return null;
			}

			// The download dialog closing alongside an error dialog means that failure has already
			// been shown.
			if(tGame.Instance.MenuFramework.fIsShowingErrorDialog())
			{
				yield break;
			}
			
			// Final sanity check to see if any bundles are missing and display a general error.
			 List<string> anyBundlesLeft = tGame.Instance.fGetBundlesToDownload(tLevelStats.tActId.Act1, tLevelStats.tLevelId.Level_1, 15);
			if(anyBundlesLeft.Count > 0)
			{
				tGame.Instance.MenuFramework.fShowInfoDialog("Error_Request_NetworkUnreachable", "Button_Ok");
				yield break;
			}
		}
    }
    #endregion
}
