using UnityEngine;

/// <summary>
/// A yes/no dialog that also shows the reward for saying yes.
/// </summary>
public class FacebookRewardDialog : tYesNoDialog
{
    [SerializeField] private UILabel mRewardLabel;

    public void SetReward(int amount) { mRewardLabel.text = amount.ToString(); }
}
