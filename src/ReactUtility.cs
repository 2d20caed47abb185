/*
 * Keeps a single persistent component that shows an Android alert through a Java plugin class and
 * handles the back key. ShowAndroidGameAlert sets alertShown and calls the plugin. Response opens
 * the leaderboard or achievement view for the chosen button and clears alertShown. Once Update has
 * found the menu framework, Escape either hides the alert or quits the app.
 */
using UnityEngine;

public class ReactUtility : MonoBehaviour {

	static AndroidJavaClass reactUtilityClass = null;
	
	static ReactUtility instance = null;
	void Start () {
		// A second copy removes only this component, keeping the first instance and its plugin
		// class.
		if (instance != null)
		{
			Destroy(this);
			return;
		}
		instance = this;
		DontDestroyOnLoad (this);
		reactUtilityClass = new AndroidJavaClass("com.ixtavo.utility.AlertPlugin");
	}
	void Response(string buttonnum) 
	{
		alertShown = false;
		if (buttonnum == "0")
		{
			tGameCenter.fShowLeaderboardUI();
		}
		else if (buttonnum == "1")
		{
			tGameCenter.fShowAchievementUI();
		}
	}
	static bool alertShown = false;
	public static void ShowAndroidGameAlert()
	{
		// reactUtilityClass is created only in the kept instance's Start, so the plugin cannot be
		// called before then.
		if (instance == null)
		{
			return;
		}
		alertShown = true;
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		

		string googleAccount = "Google Play";
		string msg = Localization.Localize("Leaderboards_Achievements");
		string title = Localization.Localize("Leaderboards_Title");
		string cancel = Localization.Localize("Button_Cancel");
		reactUtilityClass.CallStatic("showGooglePlayAlert", activity, googleAccount, title, msg, cancel);
	}
	tMenuFramework mMenuFramework;
	void Update () 
	{
		if (mMenuFramework == null)
		{
			mMenuFramework = GameObject.FindGameObjectWithTag("MenuFramework").GetComponent<tMenuFramework>();
		}
		else
		{
			eMenuID menu = mMenuFramework.fGetCurrentMenu();
			// On Android the back key arrives as KeyCode.Escape; it is ignored while the menu
			// framework is showing something.
			if (!mMenuFramework.fIsShowingSomething() && Input.GetKeyDown(KeyCode.Escape))
			{
				if (alertShown)
				{
					AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
					reactUtilityClass.CallStatic("hideGooglePlayAlert", activity);
				}
				else if (Application.loadedLevelName == "TitleMenu" || 
				         Application.loadedLevelName == "LevelMap" ||
				         Application.loadedLevel > 3)
				{
					Debug.Log("Quitter");
					Application.Quit();
				}
			}
		}
	}
}
