using UnityEngine;

/// <summary>
/// Fills the player's Facebook profile (with picture and friends) on each Facebook login.
/// tFacebook.fInitialize must run before this component is added.
/// </summary>
public class tProfileManager : MonoBehaviour
{
    protected void Awake()
    {
        tFacebook.OnLoginSuccessHandlers += fOnLoginSuccess;
    }

    protected void OnDestroy()
    {
        tFacebook.OnLoginSuccessHandlers -= fOnLoginSuccess;
    }

    private void fOnLoginSuccess()
    {
        tGame.Instance.Player.FacebookProfile.fPopulate(tFacebookProfile.cGraphRequest_Me, true, true);
    }
}
