/*
 * Wraps the Chartboost SDK's static calls for interstitial and More Apps ads, turning the string
 * locations used by the game into CBLocation values. fInitialize subscribes private relay methods
 * to the SDK's cache, fail and close events, resets the six public events to no-op delegates, and
 * precaches an interstitial for each of the six known locations. The relays forward each SDK event
 * to the matching public event, and closing an interstitial also requests a fresh one for the
 * location last shown. fShutdown undoes the subscriptions and clears the public events.
 */
using System;
using ChartboostSDK;
using UnityEngine;

public class tChartboost
{
    public const string cInterstitialLocation_Default = "default";
    public const string cInterstitialLocation_Title = "title";
    public const string cInterstitialLocation_Leaderboard = "leaderboard";
    public const string cInterstitialLocation_Shop = "shop";
    public const string cInterstitialLocation_SlotMachine = "slotMachine";
    public const string cInterstitialLocation_LevelFinish = "levelFinish";

    public const string cFinishReason_Dismiss = "dismiss";
    public const string cFinishReason_Close = "close";
    public const string cFinishReason_Click = "click";

    /// <summary>
    /// Location passed to the most recent fShowInterstitial; it is read and reset when the SDK
    /// reports the interstitial closed.
    /// </summary>
    static string mPrevShownInterstitialLocation;

    static public event Action<CBLocation> OnCacheInterstitialSuccessHandlers;
    static public event Action<CBLocation> OnCacheInterstitialFailureHandlers;
    static public event Action<CBLocation> OnFinishInterstitialHandlers;
    static public event Action<CBLocation> OnCacheMoreAppsSuccessHandlers;
    static public event Action<CBLocation> OnCacheMoreAppsFailureHandlers;
    static public event Action<CBLocation> OnFinishMoreAppsHandlers;

    static public void fInitialize()
    {
        Chartboost.didCacheInterstitial += fOnCacheInterstitialSuccessHandler;
        Chartboost.didCloseInterstitial += fOnFinishInterstitialHandler;
        Chartboost.didCacheMoreApps += fOnCacheMoreAppsSuccessHandler;
        Chartboost.didCloseMoreApps += fOnFinishMoreAppsHandler;
        Chartboost.didFailToLoadInterstitial += fOnCacheInterstitialFailureHandler;
        Chartboost.didFailToLoadMoreApps += fOnCacheMoreAppsFailureHandler;

        // Starting each event with an empty delegate lets the relays invoke it without a null
        // check; any subscribers added before this call are dropped.
        OnCacheInterstitialSuccessHandlers = (a) => { };
        OnCacheInterstitialFailureHandlers = (a) => { };
        OnFinishInterstitialHandlers = (a) => { };
        OnCacheMoreAppsSuccessHandlers = (a) => { };
        OnCacheMoreAppsFailureHandlers = (a) => { };
        OnFinishMoreAppsHandlers = (a) => { };

        mPrevShownInterstitialLocation = null;
        // Precaching every location up front lets fHasCachedInterstitial report true at any of
        // them once the SDK has loaded its ad.
        fCacheInterstitial(cInterstitialLocation_Default);
        fCacheInterstitial(cInterstitialLocation_Title);
        fCacheInterstitial(cInterstitialLocation_Leaderboard);
        fCacheInterstitial(cInterstitialLocation_Shop);
        fCacheInterstitial(cInterstitialLocation_SlotMachine);
        fCacheInterstitial(cInterstitialLocation_LevelFinish);
    }

    public static void fShutdown()
    {
        Chartboost.didCacheInterstitial -= fOnCacheInterstitialSuccessHandler;
        Chartboost.didCloseInterstitial -= fOnFinishInterstitialHandler;
        Chartboost.didCacheMoreApps -= fOnCacheMoreAppsSuccessHandler;
        Chartboost.didCloseMoreApps -= fOnFinishMoreAppsHandler;
        Chartboost.didFailToLoadInterstitial -= fOnCacheInterstitialFailureHandler;
        Chartboost.didFailToLoadMoreApps -= fOnCacheMoreAppsFailureHandler;

        // After this the relays have no delegate to call, so fInitialize must run again before the
        // SDK raises any of these events.
        OnCacheInterstitialSuccessHandlers = null;
        OnCacheInterstitialFailureHandlers = null;
        OnFinishInterstitialHandlers = null;
        OnCacheMoreAppsSuccessHandlers = null;
        OnCacheMoreAppsFailureHandlers = null;
        OnFinishMoreAppsHandlers = null;
    }

    static public void fCacheInterstitial(string interstitialLocation)
    {
        // CBLocation.locationFromName maps the game's plain strings, such as "shop", onto the
        // SDK's location type; every method here uses the same mapping.
        Chartboost.cacheInterstitial(CBLocation.locationFromName(interstitialLocation));
    }

    static public bool fHasCachedInterstitial(string interstitialLocation)
    {
        return Chartboost.hasInterstitial(CBLocation.locationFromName(interstitialLocation));
    }

    static public void fShowInterstitial(string interstitialLocation)
    {
        // Stored before showing so fOnFinishInterstitialHandler knows which location to recache
        // once this ad is closed.
        mPrevShownInterstitialLocation = interstitialLocation;
        Chartboost.showInterstitial(CBLocation.locationFromName(interstitialLocation));
    }

    static public void fCacheMoreApps(string location)
    {
        Chartboost.cacheMoreApps(CBLocation.locationFromName(location));
    }

    static public void fShowMoreApps(string location)
    {
        Chartboost.showMoreApps(CBLocation.locationFromName(location));
    }

    static public void fTrackEvent()
    {
    }

    static private void fOnCacheInterstitialSuccessHandler(CBLocation location)
    {
        OnCacheInterstitialSuccessHandlers(location);
    }

    static private void fOnCacheInterstitialFailureHandler(CBLocation location)
    {
        OnCacheInterstitialFailureHandlers(location);
    }

    /// <summary>
    /// Recaching the location just closed keeps an ad ready for its next show, and clearing the
    /// stored value means it names only the ad currently on screen. The SDK's location is passed on
    /// to subscribers unchanged.
    /// </summary>
    static private void fOnFinishInterstitialHandler(CBLocation reason)
    { 
        fCacheInterstitial(mPrevShownInterstitialLocation);
        mPrevShownInterstitialLocation = null;
        OnFinishInterstitialHandlers(reason);
    }

    static private void fOnCacheMoreAppsSuccessHandler(CBLocation location)
    {
        OnCacheMoreAppsSuccessHandlers(location);
    }

    static private void fOnCacheMoreAppsFailureHandler(CBLocation location)
    {
        OnCacheMoreAppsFailureHandlers(location);
    }

    static private void fOnFinishMoreAppsHandler(CBLocation reason)
    {
        OnFinishMoreAppsHandlers(reason);
    }
}
