using System;
using JalraRix.PackageDownloader;
using UnityEngine;

/// <summary>
/// The UiRoot prefab's component: the dialogs and menus shown over every scene.
/// </summary>
public class tMenuFramework : MonoBehaviour
{
    #region Constants

    private const string cTitleScene = "TitleMenu";
    private const string cStoreUrl = "market://details?id=com.DalviLor.Sleepy";

    #endregion

    #region Fields

    [SerializeField] private tYesNoDialog mYesNoDialog;
    [SerializeField] private FacebookRewardDialog mFacebookFirstTimeDialog;
    [SerializeField] private FacebookRewardDialog mFacebookLikeDialog;
    [SerializeField] private tYesNoDialog mRateAppDialog;
    [SerializeField] private tYesNoDialog mInfoDialog;
    [SerializeField] private tYesNoDialog mForceUpdateDialog;
    [SerializeField] private tYesNoDialog mLivesMenu;
    [SerializeField] private tErrorDialog mErrorDialog;
    [SerializeField] private GameObject mTransitionMenu;
    [SerializeField] private GameObject mDownloadDialog;
    [SerializeField] private UILabel mLifeTimerLabel;

    // every dialog and menu above
    private GameObject[] mMenus;

    private eMenuID mCurrentMenu = eMenuID.None;

    private string[] mDownloadPackages;
    private bool mDownloadErrorPopup;

    private GameObject mLivesCaller;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        mMenus = new GameObject[] {
            mYesNoDialog.gameObject, mFacebookFirstTimeDialog.gameObject, mFacebookLikeDialog.gameObject,
            mRateAppDialog.gameObject, mInfoDialog.gameObject, mForceUpdateDialog.gameObject,
            mLivesMenu.gameObject, mErrorDialog.gameObject, mTransitionMenu, mDownloadDialog
        };

        foreach (GameObject menu in mMenus)
        {
            menu.SetActive(false);
        }
    }

    // acts on the answers of the dialogs it owns, and watches the download
    private void Update()
    {
        if (mInfoDialog.Result.HasValue)
        {
            mInfoDialog.fHide();
        }

        // While an update is required tGame shows the dialog again on the next frame.
        if (mForceUpdateDialog.Result.HasValue)
        {
            mForceUpdateDialog.fHide();
            Application.OpenURL(cStoreUrl);
        }

        if (mLivesMenu.Result.HasValue)
        {
            bool purchase = mLivesMenu.Result.Value;
            mLivesMenu.fHide();
            if (purchase)
            {
                tGame.Instance.GameServer.fRefillMagic();
                mLivesCaller.SendMessage("fPurchaseLivesComplete");
            }
        }

        if (mDownloadDialog.activeSelf)
        {
            iPackageDownloader downloader = tGame.Instance.PackageDownloader;
            if (downloader.Error != null)
            {
                mDownloadDialog.SetActive(false);
                if (mDownloadErrorPopup)
                {
                    bool offline = Application.internetReachability == NetworkReachability.NotReachable;
                    fShowErrorDialog(offline ? "Error_Request_NetworkUnreachable" : downloader.Error, true, false, null);
                }
            }
            else if (Array.TrueForAll(mDownloadPackages, downloader.fIsPrefetched))
            {
                mDownloadDialog.SetActive(false);
            }
        }
    }

    #endregion

    #region Dialogs

    public void fShowYesNoDialog(string textKey, string yesKey, string noKey)
    {
        mYesNoDialog.fShow(textKey, yesKey, noKey);
    }

    public void fHideYesNoDialog() { mYesNoDialog.fHide(); }
    public bool? fYesNoDialogResult() { return mYesNoDialog.Result; }
    public tYesNoDialog fGetYesNoDialog() { return mYesNoDialog; }

    public void fShowFacebookFirstTimeDialog()
    {
        mFacebookFirstTimeDialog.fShow("FacebookFirstTime_Desc", "Button_Yes", "Button_No");
    }

    public void fHideFacebookFirstTimeDialog() { mFacebookFirstTimeDialog.fHide(); }
    public bool? fFacebookFirstTimeDialogResult() { return mFacebookFirstTimeDialog.Result; }

    public void fShowFacebookLikeDialog()
    {
        mFacebookLikeDialog.fShow("FacebookLike_Desc", "Button_Yes", "Button_No");
    }

    public void fHideFacebookLikeDialog() { mFacebookLikeDialog.fHide(); }
    public bool? fFacebookLikeDialogResult() { return mFacebookLikeDialog.Result; }

    public void fShowRateAppDialog() { mRateAppDialog.fShow("RateApp_Desc", "Button_Yes", "Button_No"); }
    public void fHideRateAppDialog() { mRateAppDialog.fHide(); }
    public bool? fRateAppDialogResult() { return mRateAppDialog.Result; }

    // a one-button dialog; it closes on the frame after its button is pressed
    public void fShowInfoDialog(string textKey, string buttonKey)
    {
        mInfoDialog.fShow(textKey, buttonKey, null);
    }

    // the text is the localized key, formatted with args when given; logError also logs it
    public void fShowErrorDialog(string key, bool logError, bool softResetOnClose, string[] args)
    {
        string text = Localization.Localize(key);
        if (args != null)
        {
            text = string.Format(text, args);
        }

        if (logError)
        {
            Debug.LogError("tMenuFramework error dialog: " + text);
        }

        mErrorDialog.fShow(text, softResetOnClose);
    }

    public bool fIsShowingErrorDialog() { return mErrorDialog.gameObject.activeSelf; }

    // called every frame while an update is required; its button opens the store page
    public void fShowForceUpdateDialog()
    {
        if (!mForceUpdateDialog.gameObject.activeSelf)
        {
            mForceUpdateDialog.fShow("ForceUpdate_Desc", "Button_Update", null);
        }
    }

    /// <summary>
    /// Queues the packages and shows the dialog until all are prefetched. On a download error it
    /// closes, and shows the error dialog when showErrorPopup. False when it can't show.
    /// </summary>
    public bool fShowDownloadDialog(string[] packages, bool showErrorPopup)
    {
        if (mDownloadDialog.activeSelf || fIsShowingErrorDialog())
        {
            return false;
        }

        mDownloadPackages = packages;
        mDownloadErrorPopup = showErrorPopup;
        tGame.Instance.PackageDownloader.fQueue(packages);
        mDownloadDialog.SetActive(true);
        return true;
    }

    public bool fIsShowingDownloadDialog() { return mDownloadDialog.activeSelf; }

    #endregion

    #region Menus

    /// <summary>
    /// Asks to refill magic. On yes the server refills it and the caller gets
    /// "fPurchaseLivesComplete". canCancel shows the no button.
    /// </summary>
    public void fShowMiniLivesPurchaseMenu(GameObject caller, eMiniLivesMode mode, bool canCancel)
    {
        mLivesCaller = caller;
        mLivesMenu.fShow("MiniLives_" + mode, "Button_Yes", canCancel ? "Button_No" : null);
    }

    public void EnableTransitionMenu(GameObject caller)
    {
        mTransitionMenu.SetActive(true);
        caller.SendMessage("TransitionMenuEnabled");
    }

    public void DisableTransitionMenu() { mTransitionMenu.SetActive(false); }

    public void fTryReturnToTitle()
    {
        if (tGame.Instance.SceneName != cTitleScene && !tGame.Instance.Loading)
        {
            fReturnToTitle();
        }
    }

    public void fReturnToTitle() { tGame.Instance.fLoadScene(cTitleScene); }
    public void fSetInterfaceLifeTimer(string text) { mLifeTimerLabel.text = text; }

    // asks the player, logs in to Facebook and signs in to the game server with that account
    public void fLoginToFacebook()
    {
        FacebookLoginProcess process = NetworkProcess.CreateProcess<FacebookLoginProcess>(gameObject);
        FacebookLoginProcessParams parameters = new FacebookLoginProcessParams();
        parameters.AskForLogin = true;
        parameters.Success = (dialog, id, token) =>
        {
            tGame.Instance.GameServer.fFacebookSignIn(id, token);
            tGame.Instance.GameServer.fInitialize();
        };
        StartCoroutine(process.RunCoroutine(parameters));
    }

    public void ChangeTo(eMenuID menu) { mCurrentMenu = menu; }
    public eMenuID fGetCurrentMenu() { return mCurrentMenu; }

    public bool fIsShowingSomething()
    {
        return mCurrentMenu != eMenuID.None || Array.Exists(mMenus, menu => menu.activeSelf);
    }

    #endregion
}
