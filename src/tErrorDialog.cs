using UnityEngine;

/// <summary>
/// The error dialog: a text and a close button. Closing it soft-resets the game when it was
/// shown asking for that.
/// </summary>
public class tErrorDialog : MonoBehaviour
{
    #region Fields

    [SerializeField] private UILabel mTextLabel;

    private bool mSoftResetOnClose;

    #endregion

    #region Methods

    public void fShow(string text, bool softResetOnClose)
    {
        mTextLabel.text = text;
        mSoftResetOnClose = softResetOnClose;
        gameObject.SetActive(true);
    }

    // the close button's handler
    public void fOnClose()
    {
        gameObject.SetActive(false);
        if (mSoftResetOnClose)
        {
            tGame.Instance.fSoftReset();
        }
    }

    /// <summary>
    /// True when the request succeeded. Otherwise shows its error, when showPopup and no error
    /// dialog is up yet.
    /// </summary>
    public static bool fCheckIfSucceeded(tGameServer.tResponseArgs args, bool showPopup)
    {
        if (string.IsNullOrEmpty(args.Error))
        {
            return true;
        }

        if (showPopup && !tGame.Instance.MenuFramework.fIsShowingErrorDialog())
        {
            tGame.Instance.MenuFramework.fShowErrorDialog(args.Error, true, false, null);
        }

        return false;
    }

    #endregion
}
