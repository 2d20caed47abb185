/*
 * Runs the like prompt: it shows the like dialog, sets the reward on a FacebookRewardDialog if the
 * scene has one, and records the prompt as shown for the given act and level. It then waits a
 * frame at a time for a yes/no answer, hides the dialog, and calls HandleFacebookLike only on yes.
 */
using UnityEngine;
using System.Collections;

public class tFacebookLikeProcessParams
{
    public tLevelStats.tActId   actId;
    public tLevelStats.tLevelId levelId;
}

public class tFacebookLikeProcess : NetworkProcess<tFacebookLikeProcessParams>
{
    #region Overrides

    protected override IEnumerator InternalCoroutine()
    {
        tGame.Instance.MenuFramework.fShowFacebookLikeDialog();

        FacebookRewardDialog rewardDialog = (FacebookRewardDialog)FindObjectOfType(typeof(FacebookRewardDialog));

        if(rewardDialog != null)
        {
            rewardDialog.SetReward(tGameData.Instance.FacebookData.FacebookLikeReward);
        }

        // This is recorded before the answer, so a prompt counts as shown even when it is
        // declined.
        tGameData.Instance.FacebookData.RegisterFacebookLikeShown(Parameters.actId, Parameters.levelId);

        while(!tGame.Instance.MenuFramework.fFacebookLikeDialogResult().HasValue)
        {
            yield return null;
        }

        bool? yesNoResult = tGame.Instance.MenuFramework.fFacebookLikeDialogResult();

        tGame.Instance.MenuFramework.fHideFacebookLikeDialog();

        if(yesNoResult.HasValue && yesNoResult.Value)
        {
            tGameData.Instance.FacebookData.HandleFacebookLike();
        }
    }

    #endregion
}
