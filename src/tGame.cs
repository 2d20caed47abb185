using System;
using System.Collections;
using System.Collections.Generic;
using nInput;
using JalraRix.PackageDownloader;
using JalraRix.PackageDownloader.Downloaders;
using UnityEngine;

/// <summary>
/// Singleton object which lives the entire life of the application
/// </summary>
public class tGame : tGameBase
{
  // constants ////////////////////////////////////////////////////////////////

  private const string cGamePrefabPath = "Prefabs/_Game";
  private const string cUiRootPrefabPath = "Prefabs/Menus/UiRoot";

  /// <summary>
  /// The heartbeat period is in seconds of scaled game time, since it is decremented by
  /// Time.deltaTime.
  /// </summary>
  private const float cHeartbeatPeriod = 120f;

  // fields ///////////////////////////////////////////////////////////////////

  // whether the game is waiting to finish signing in
  private bool mAttemptingSignIn;
  
  // instance of the singleton
  private static tGame mInstance;

  // whether or not the app is shutting down
  private static bool mAppShuttingDown;

  // audio manager object
  private tAudioManager mAudioManager = null;

  private tGateManager mGateManager = null;

  private tProfileManager mProfileManager = null;

  private tRequestManager mRequestManager = null;

  // players stats
  private tPlayer mPlayer = null;

  // referece to the scene script in the current level
  private tSceneScript mCurrentScene = null;

  // cached reference to the current scene's stats
  private tLevelStats mCurrentSceneStats = null;

  private tStatTable mStatTable = null;

  private tBuffController mBuffController = null;

  private tTargetFactory mTargetFactory = null;

  private tLevelTable mLevelTable = null;
  private tLevelMap mLevelMap = null;

  private tMiscTable mMiscTable = null;

  private tInventoryItemTable mInventoryItemTable = null;
  private tRewardTable mRewardTable = null;
  private tOfferTable mOfferTable = null;

  // references to the scene actor objects
  private GameObject mSceneScriptObject;

  private bool mResetting = false;

  private double mLastTimeRemaining = Double.PositiveInfinity;
  private float mHeartbeatTimer = cHeartbeatPeriod;

  public Action OnSignIn = () => {};

  // properties ///////////////////////////////////////////////////////////////

  /// <summary>
  /// singleton instance of the game
  /// </summary>
  public static tGame Instance {
    get {
      // mAppShuttingDown keeps a quitting app from creating a fresh instance from the prefab.
      // After quit this getter returns null.
      if (mAppShuttingDown == false && mInstance == null) {

        // A tGame already in the scene is reused before anything is created from Resources.
        mInstance = UnityEngine.Object.FindObjectOfType(typeof(tGame)) as tGame;

        if (mInstance == null) {

          // instantiate the prefab (which will run its Awake())
          GameObject go = GameObject.Instantiate(Resources.Load(cGamePrefabPath)) as GameObject;

          // throw an exception if it failed
          if (go == null) {
            throw new System.Exception("tGame.Instance - failed to instantiate prefab at [" + cGamePrefabPath + "]!");
          }

          // now we should have a valid instance
          mInstance = go.GetComponent<tGame>();
          if (mInstance == null) {
            throw new System.Exception("tGame.Instance - failed to find tGame component attached to GameObject [" + go.name + "]!");
          }
        }

        // also instantiate the message frame, for a tGame found in the scene as for one made here
        if (mInstance.MenuFramework == null) {
          GameObject uiRootObj = GameObject.Instantiate(Resources.Load(cUiRootPrefabPath)) as GameObject;
          if (uiRootObj == null) {
            throw new System.Exception("tGame.Instance - failed to instantiate prefab at [" + cUiRootPrefabPath + "]!");
          }

          // The UI root is parented under the game object, so it survives scene loads along with
          // the DontDestroyOnLoad game object.
          uiRootObj.transform.SetParent(mInstance.transform);

          mInstance.MenuFramework = uiRootObj.GetComponentInChildren<tMenuFramework>();
          if (mInstance.MenuFramework == null) {
            throw new System.Exception("tGame.Instance - failed to find tMenuFramework component attached to GameObject [" + uiRootObj.name + "]!");
          }
        }
      }

      return mInstance;
    }
  }

  /// <summary>
  /// Logs a message locally. These logs do not show up in production.
  /// </summary>
  public static void fLog(string message) {
    
  }

  /// <summary>
  /// Logs a warning locally. These logs do not show up in production.
  /// </summary>
  public static void fWarning(string message) {
    
  }

  /// <summary>
  /// Logs an error locally. These logs do not show up in production.
  /// </summary>
  public static void fError(string message) {
    
  }

  public tAudioManager AudioManager {
    get { return mAudioManager; }
  }

  public tGateManager GateManager {
    get { return mGateManager; }
  }

  public tProfileManager ProfileManager {
    get { return mProfileManager; }
  }

  public tRequestManager RequestManager {
    get { return mRequestManager; }
  }
  
  public tPlayer Player {
    get { return mPlayer; }
  }

  public tPrinceLogic Prince { get; set; }

  public tCameraController CameraLogic { get; set; }
  public tCameraShot StartOfSceneShot { get; set; }

  public tLevelMapController LevelMapController { get; set; }

  public string TimeToNextLife { get; private set; }

  public tSceneScript Scene {
    get { return mCurrentScene; }
    set { mCurrentScene = value; }
  }

  public tStatTable StatTable {
    get { return mStatTable; }
  }

  public tBuffController BuffController {
    get { return mBuffController; }
  }

  public tTargetFactory TargetFactory {
    get { return mTargetFactory; }
  }

  public tLevelTable LevelTable {
    get { return mLevelTable; }
  }

  public tLevelMap LevelMap {
    get { return mLevelMap; }
  }

  public iPackageDownloader PackageDownloader { get; private set; }

  /// <summary>
  /// Returns the tLevelStats for the current scene. Useful for prefab scripts
  /// that are worried about which level they're currently in.
  /// </summary>
  public tLevelStats CurrentSceneStats {
    get {
      // The lookup runs lazily until a match is found. While the scene has no entry, the lookup
      // repeats on each access.
      if (mCurrentSceneStats == null && mLevelTable != null) {
        mCurrentSceneStats = mLevelTable.fGetLevelStatsByLoadName(SceneName);
      }

      return mCurrentSceneStats;
    }
  }

  public tInventoryItemTable InventoryItemTable {
    get { return mInventoryItemTable; }
  }

  public tRewardTable RewardTable {
    get { return mRewardTable; }
  }

  public tOfferTable OfferTable {
    get { return mOfferTable; }
  }

  public tMiscTable MiscTable {
    get { return mMiscTable; }
  }

  /// <summary>
  /// An object which interprets user input.
  /// </summary>
  public tInputSystem InputSystem { get; set; }

  public tGameServer.tGameClient GameServer { get; private set; }

  // we add this message frame, so other components should use it to show messages
  public tMenuFramework MenuFramework { get; private set; }

  // methods //////////////////////////////////////////////////////////////////

  /// <summary>
  /// Slow down time, then fade back in
  /// </summary>
  public void fHitEffect(float timeScale, float lengthInSeconds) {
    StartCoroutine(fHitCoroutine(timeScale, lengthInSeconds));
  }
  
  private IEnumerator fHitCoroutine(float timeScale, float lengthInSeconds) {
    // The slowdown starts after a short delay so the frame of the hit plays at normal speed first.
    yield return new WaitForSeconds(0.05f);
    
    Time.timeScale = timeScale;

    // WaitForSeconds runs on scaled time, so the wait is scaled by timeScale to last about
    // lengthInSeconds of real time. For example, timeScale 0.2 and length 1 gives a scaled wait of
    // 0.2s, about 1 real second. A timeScale of zero makes the wait zero and restores full speed
    // at once.
    yield return new WaitForSeconds(lengthInSeconds * timeScale);

    // Time.timeScale is global, so overlapping hit effects are not stacked; whichever coroutine
    // finishes first restores full speed.
    Time.timeScale = 1;
  }

  public void fDownloadManifest() {
    fStartArbitraryLoadCoroutine(PackageDownloader.fDownloadManifestAsync());
  }

  public List<string> fGetBundlesToDownload(tLevelStats.tActId startingAct, tLevelStats.tLevelId startingLevel, int numberOfLevels) {
    tLevelStats.tActId nextActId = startingAct;
    tLevelStats.tLevelId nextLevel = startingLevel;
    List<string> toLoad = new List<string>();
    for(int i = 0; i < numberOfLevels; ++i) {
      // The level name is built before the ids advance, so the starting level itself is the first
      // one checked.
      string levelName = nextActId.fGetIdDescription() + "_" + nextLevel.fGetIdDescription();
      
      // Advance the level
      nextLevel = (tLevelStats.tLevelId)((int)nextLevel + 1);
      // Levels wrap into the next act once the id reaches Count. For example, the last level of
      // act 1 is followed by Level_1 of act 2. The act id is not bounded here.
      if(nextLevel >= tLevelStats.tLevelId.Count) {
        nextLevel = tLevelStats.tLevelId.Level_1;
        nextActId = (tLevelStats.tActId)((int)nextActId + 1);
      }

      // Levels already prefetched are skipped, so the list can hold fewer than numberOfLevels
      // names, or none.
      if(!PackageDownloader.fIsPrefetched(levelName)) {
        toLoad.Add(levelName);
      }
    }

    return toLoad;
  }

  public void fSignOut() {
    MenuFramework.fTryReturnToTitle();
    fSignOutInternal();
  }

  public void fSoftReset() {
    // Repeated reset requests are ignored until the reset coroutine has finished.
    if (mResetting) {
      return;
    }

    tFacebook.fLogout();

    mResetting = true;

    // Stopping every coroutine also cancels any sign-in or wait-for-sign-in still running, and a
    // hit effect's, so full speed is restored here. The reset coroutine is started after the stop
    // so it is not cancelled too.
    StopAllCoroutines();
    Time.timeScale = 1;
    StartCoroutine(fCoroutineSoftReset());
  }

  public void fSignIn() {
    // A sign-in already in progress is not restarted.
    if (mAttemptingSignIn) {
      return;
    }

    MenuFramework.fTryReturnToTitle();
    fSignInInternal();
  }

  /// <summary>
  /// Determine if the player is currently signed in the the game.
  /// Returns false while the game is still in the process of signing in.
  /// </summary>
  public bool fSignedIn() {
    // Signed in needs all four conditions: not mid-attempt, a server session, and a complete
    // player state. mPlayer must be non-null here, which Awake guarantees.
    bool signedIn = !mAttemptingSignIn &&
      GameServer.fSignedIn() &&
      mPlayer.PlayerState != null &&
      mPlayer.PlayerState.Complete;

    return signedIn;
  }

  public bool fInternetReachableAndAuthenticated() {
    bool internetReachable = Application.internetReachability != NetworkReachability.NotReachable;
    return internetReachable && GameServer.fAuthenticated();
  }

  public string fGetClientVersion() {
    return "1.11.1.0";
  }
  
  protected virtual void OnLevelWasLoaded(int level) {
    // The empty load scene is a transit scene and needs neither sign-in waiting nor level stats.
    if (SceneName == "EmptyLoadScene") {
      return;
    }

    if (string.Compare(SceneName, "TitleMenu") == 0) {
      // hide the message frame for the splash screen
      MenuFramework.DisableTransitionMenu();
    }
    else {
      StartCoroutine(fCoroutineWaitForSignIn());
    }

    if (mLevelTable != null) {
      // The cached stats are refreshed on every level load so CurrentSceneStats never returns the
      // previous scene's entry.
      mCurrentSceneStats = mLevelTable.fGetLevelStatsByLoadName(SceneName);
    }
  }

  protected override void Awake() {
    base.Awake();

    UnityEngine.Object.DontDestroyOnLoad(gameObject);

    mAppShuttingDown = false;

    mOfferTable = new tOfferTable();
    mOfferTable.fInitialize();

    // initialize the game server
    GameServer = new tGameServer.tGameClient();

    // create any new objects for this independent instance
    mPlayer = new tPlayer();
    mStatTable = new tStatTable();
    mBuffController = new tBuffController();
    mTargetFactory = new tTargetFactory();
    mLevelTable = new tLevelTable();
    mLevelMap = new tLevelMap();
    mMiscTable = new tMiscTable("Tables/MiscTable");
    
    PackageDownloader = fCreatePackageDownloader();
    // The scene open at startup is recorded as the current level.
    PersistentData.SetString(PersistentData.CurrentLevelNameKey, SceneName);

    mInventoryItemTable = new tInventoryItemTable();
    mRewardTable = new tRewardTable();

    // The SDK wrappers are started before the profile manager subscribes to their events.
    tFacebook.fInitialize();
    tChartboost.fInitialize();
    tGameCenter.fInitialize();

    mAudioManager = gameObject.AddComponent<tAudioManager>();
    mGateManager = gameObject.AddComponent<tGateManager>();
    mRequestManager = gameObject.AddComponent<tRequestManager>();
    mProfileManager = gameObject.AddComponent<tProfileManager>();

    tInput.fInitialize();
    mBuffController.fInitialize();
    mStatTable.fInitialize();
    mLevelTable.fInitialize();
    // The scene's script object is kept inactive until sign-in finishes, so its logic cannot run
    // without player data. It is reactivated in fCoroutineGameInitialize.
    mSceneScriptObject = fTryFindSceneObject();
    if (mSceneScriptObject != null) {
      mSceneScriptObject.SetActive(false);
    }
  }

  private static iPackageDownloader fCreatePackageDownloader() {
    // The packaged build setting takes priority over the editor-local setting. With neither set, a
    // downloader that does nothing is used.
    if (tBuildConfig.cJalraRix_PackageBuilder_Build) {
      return new tWwwPackageDownloader(tSettings.fCreate("The Sleeping Prince", "Release", "https://packages.example"));
    }

    if (tBuildConfig.cJalraRix_PackageDownloader_TestLocalInEditor && Application.isEditor) {
      return new tWwwPackageDownloader(tSettings.fCreate("The Sleeping Prince", "Release", eKnownPackagesRootUrl.LocalBuildDirectory));
    }

    return new tNullPackageDownloader();
  }

  protected override void Start() {
    base.Start();

    mTargetFactory.fInitialize();

    // Launching straight into a non-title scene signs in automatically. The title scene waits for
    // an explicit fSignIn.
    if (string.Compare(Application.loadedLevelName, "TitleMenu") != 0) {
      fSignInInternal();
    }

    // Through Instance, so a tGame the scene holds gets its message frame before it is used.
    Instance.MenuFramework.DisableTransitionMenu();
  }

  protected override void Update() {

    // Server processing runs even when not signed in, because sign-in itself depends on it.
    // Exceptions are turned into a single error dialog instead of halting Update.
    try {
        GameServer.fProcess(Time.realtimeSinceStartup);
    } catch (Exception e) {
      if (!tGame.Instance.MenuFramework.fIsShowingErrorDialog()) {
        Instance.MenuFramework.fShowErrorDialog("Error_Request_ExceptionInServer", false, true, new string[] { e.Message });

        fLog(e.StackTrace);
      }
    }

    PackageDownloader.fProcess();

    if (GameServer != null && GameServer.fClientUpdateRequired()) {
      Instance.MenuFramework.fShowForceUpdateDialog();
    }

    // Everything below, including the base update, input and buffs, runs only once fully signed
    // in.
    if (fSignedIn() == false) {
      return;
    }

    base.Update();
    
    tInput.fUpdate();
    mBuffController.fUpdate();

    // send a user update event every heartbeat period
    mHeartbeatTimer -= Time.deltaTime;
    if (mHeartbeatTimer <= 0f) {
      // If the server is not authenticated, the timer stays at or below zero, so the event fires
      // on the first frame authentication returns.
      if (GameServer != null && GameServer.fAuthenticated()) {
        // report the advertising identifier to analytics
        tAnalytics.fFireEvent(tAnalytics.eEventType.UserUpdate, tAnalytics.fCreateTags(
          "ios_ifa",  tAnalytics.fGetAdvertisingIdentifier()
        ));

        mHeartbeatTimer = cHeartbeatPeriod;
        GameServer.fReconcileTimers(GameServer.PlayerData.fInventoryTimers());
      }
    }
  }

  /// <summary>
  /// Saves the player when the application is paused
  /// </summary>
  protected override void OnApplicationPause(bool paused) {
    base.OnApplicationPause(paused);

    if (paused == true) {
      mPlayer.fSave();
    }
  }

  /// <summary>
  /// Saves the player and releases the singleton when the application quits
  /// </summary>
  protected override void OnApplicationQuit() {
    base.OnApplicationQuit();

    mPlayer.fSave();
    
    if (mInstance == this) {
      mInstance = null;
      mAppShuttingDown = true;
    }
  }

  // coroutines ///////////////////////////////////////////////////////////////

  private IEnumerator fCoroutineSoftReset() {
    // The reset waits for any scene load in progress to end before returning to the title.
    while (Loading) {
      yield return null;
    }

    mResetting = false;
    MenuFramework.fReturnToTitle();
    fSignOutInternal();
  }

  // methods //////////////////////////////////////////////////////////////////

  private GameObject fTryFindSceneObject() {
    tSceneScript script = UnityEngine.Object.FindObjectOfType(typeof(tSceneScript)) as tSceneScript;
    if (script != null) {
      return script.gameObject;
    }

    tMapScene map = UnityEngine.Object.FindObjectOfType(typeof(tMapScene)) as tMapScene;
    if (map != null) {
      return map.gameObject;
    }

    return null;
  }

  private void fSignInInternal() {
    mAttemptingSignIn = true;

    mLevelMap.fInitialize(mLevelTable);

    StartCoroutine(fCoroutineGameInitialize());
  }

  private void fSignOutInternal() {
    GameServer.fSignOut();
    PackageDownloader.fClearQueue();
    mAttemptingSignIn = false;
  }

  private void LateUpdate() {
    if (!fSignedIn()) {
      return;
    }
    
    if (Player.PlayerState.Complete && !Player.PlayerState.Inventory.fSTORE_MagicRefillsCapped()) {
      double timeLeft = Player.PlayerState.Inventory.fSTORE_SecondsRemainingUntilMagicRefill();

      if (timeLeft <= 0) {
        // Timers are reconciled only on the frame the countdown first reaches zero, not on every
        // later frame.
        if (mLastTimeRemaining > 0) {
          GameServer.fReconcileTimers(GameServer.PlayerData.fInventoryTimers());
        }

        // this should never happen, but doesn't hurt
        timeLeft = 0;
      }

      mLastTimeRemaining = timeLeft;

      // For example, 125.7 seconds left gives minutes 2, seconds 5, and the text "2:05".
      int minutes = (int) (timeLeft / 60);
      int seconds = (int) (timeLeft - minutes * 60);

      TimeToNextLife = string.Format("{0}:{1:D2}", minutes, seconds);
      
      MenuFramework.fSetInterfaceLifeTimer(TimeToNextLife);
    }
  }

  private IEnumerator fCoroutineGameInitialize() {
    if (tFacebook.fIsSessionValid()) {
      // With a valid social session, the loop waits for the profile id unless the network drops
      // or the profile request has failed. Either leaves the loop with a possibly empty id.
      while (Application.internetReachability != NetworkReachability.NotReachable && string.IsNullOrEmpty(mPlayer.FacebookProfile.fGetId()) && mPlayer.FacebookProfile.Populating) {
        yield return null;
      }

      GameServer.fFacebookSignIn(mPlayer.FacebookProfile.fGetId(), FB.AccessToken);
    }

    GameServer.fInitialize();
    GameServer.fSetDefaultErrorHandler(fDefaultErrorHandler);

    while (GameServer.fSignedIn() == false) {
      yield return null;
    }

    // The manifest download and the player load run side by side. Sign-in completes only after
    // both set their monitor flags.
    tConnectionMonitor monitor = new tConnectionMonitor();
    StartCoroutine(fCoroutineManifestDownload(monitor));
    StartCoroutine(fCoroutineServerConnect(monitor));

    tAnalytics.fSendInstallEvent(GameServer.fGetUserId());

    while (!monitor.HasManifest || !monitor.HasConnected) {
      yield return null;
    }

    ////////////////////////////////////////////////////////////////////////////

    if (mSceneScriptObject != null) {
      mSceneScriptObject.SetActive(true);
      mSceneScriptObject = null;
    }

    tSceneScript[] sceneScripts = UnityEngine.Object.FindObjectsOfType(typeof(tSceneScript)) as tSceneScript[];
    // More than one scene script is treated as a fatal scene setup error.
    if (sceneScripts != null && sceneScripts.Length > 1) {
      throw new System.InvalidOperationException("tGame: Only one instance of tSceneScript can exist at a time. Please remove duplicates.");
    }

    // The attempt flag is cleared only after all loading is done, so fSignedIn stays false until
    // then.
    mAttemptingSignIn = false;
    mLevelMap.fSetLastActiveLevel(mLevelTable.fGetLevelStats(Player.ActId, Player.LevelId));
    OnSignIn();
  }

  private IEnumerator fCoroutineManifestDownload(tConnectionMonitor refMonitor) {
    fDownloadManifest();

    while(Instance.PackageDownloader.Manifest == null) {
      yield return null;
    }

    refMonitor.HasManifest = true;
  }

  private IEnumerator fCoroutineServerConnect(tConnectionMonitor refMonitor) {
    mPlayer.fLoad();

    while (!mPlayer.PlayerState.Complete) {
      yield return null;
    }

    refMonitor.HasConnected = true;
  }

  private IEnumerator fCoroutineWaitForSignIn() {
    while (!fSignedIn()) {
      yield return null;
    }

    MenuFramework.DisableTransitionMenu();
  }

  private void fDefaultErrorHandler(tGameServer.tResponseArgs args) {
    // Don't show error popup if the failed message is for analytics
    bool showPopup = args.Error != "Error_Request_Analytic";
    tErrorDialog.fCheckIfSucceeded(args, showPopup);
  }

  //
  // helper class to ensure completion of all async connection tasks
  //
  private class tConnectionMonitor {
    public bool HasManifest;
    public bool HasConnected;
  }
}
