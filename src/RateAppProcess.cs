/*
 * Shows the rate-app dialog, records it as shown for the given act and level, and waits a frame at
 * a time for a yes/no answer. After the dialog is hidden, a yes is recorded and the app's store
 * page is opened through a market URL.
 */
using System.Collections;

using UnityEngine;

public class tRateAppProcessParams
{
	public tLevelStats.tActId	actId;
	public tLevelStats.tLevelId	levelId;
}

public class tRateAppProcess : NetworkProcess<tRateAppProcessParams>
{
	#region Overrides
	
	protected override IEnumerator InternalCoroutine()
	{
        tGame.Instance.MenuFramework.fShowRateAppDialog();

        tGameData.Instance.RateAppData.RegisterDialogShown(Parameters.actId, Parameters.levelId);

		while(!tGame.Instance.MenuFramework.fRateAppDialogResult().HasValue)
		{
			yield return null;
		}

		bool? yesNoResult = tGame.Instance.MenuFramework.fRateAppDialogResult();

        tGame.Instance.MenuFramework.fHideRateAppDialog();

        if(yesNoResult.HasValue && yesNoResult.Value)
        {
            tGameData.Instance.RateAppData.RegisterDialogYes();
            Application.OpenURL("market://details?id=com.DalviLor.Sleepy");
        }
	}
	
	#endregion
}
