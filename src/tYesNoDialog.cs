using UnityEngine;

/// <summary>
/// A dialog with a text and a yes and a no button. Result stays null until a button's handler
/// sets it; showing or hiding the dialog clears it.
/// </summary>
public class tYesNoDialog : MonoBehaviour
{
    #region Fields

    // protected, so the fields are serialized for derived dialogs too
    [SerializeField] protected UILabel mTextLabel;
    [SerializeField] protected UILabel mYesLabel;
    [SerializeField] protected UILabel mNoLabel;

    #endregion

    #region Properties

    public bool? Result { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// Shows the dialog with the localized texts. A null noKey hides the no button (a one-button
    /// dialog).
    /// </summary>
    public void fShow(string textKey, string yesKey, string noKey)
    {
        mTextLabel.text = Localization.Localize(textKey);
        mYesLabel.text = Localization.Localize(yesKey);
        mNoLabel.text = noKey == null ? string.Empty : Localization.Localize(noKey);
        mNoLabel.gameObject.SetActive(noKey != null);
        Result = null;
        gameObject.SetActive(true);
    }

    public void fHide()
    {
        Result = null;
        gameObject.SetActive(false);
    }

    #endregion

    #region Button handlers

    public void fOnYes() { Result = true; }

    public void fOnNo() { Result = false; }

    #endregion
}
