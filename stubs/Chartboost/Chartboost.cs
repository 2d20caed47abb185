// Stand-in for the Chartboost ads SDK: ads cache at once (and fail to load offline); a shown ad is
// closed by the player at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didCacheMoreApps;
        public static event Action<CBLocation> didCloseMoreApps;
        public static event Action<CBLocation> didFailToLoadInterstitial;
        public static event Action<CBLocation> didFailToLoadMoreApps;

        private static readonly HashSet<CBLocation> mInterstitials = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> mMoreApps = new HashSet<CBLocation>();

        static Chartboost()
        {
            Engine.Resetting += fReset;
        }

        /// <summary>
        /// Drops every event subscriber and both caches whenever the host resets the engine; the
        /// Chartboost SDK has no such reset hook.
        /// </summary>
        private static void fReset()
        {
            didCacheInterstitial = null;
            didCloseInterstitial = null;
            didCacheMoreApps = null;
            didCloseMoreApps = null;
            didFailToLoadInterstitial = null;
            didFailToLoadMoreApps = null;
            mInterstitials.Clear();
            mMoreApps.Clear();
        }

        public static void cacheInterstitial(CBLocation location)
        {
            fCache(mInterstitials, location, didCacheInterstitial, didFailToLoadInterstitial);
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return mInterstitials.Contains(location);
        }

        /// <summary>Shown only when cached; it is uncached, then closed.</summary>
        public static void showInterstitial(CBLocation location)
        {
            fShow(mInterstitials, location, didCloseInterstitial);
        }

        public static void cacheMoreApps(CBLocation location)
        {
            fCache(mMoreApps, location, didCacheMoreApps, didFailToLoadMoreApps);
        }

        public static void showMoreApps(CBLocation location)
        {
            fShow(mMoreApps, location, didCloseMoreApps);
        }

        /// <summary>No ad loads without a network.</summary>
        private static void fCache(HashSet<CBLocation> cache, CBLocation location, Action<CBLocation> didCache, Action<CBLocation> didFail)
        {
            Action<CBLocation> lAnswer = didFail;
            // Success depends only on this reachability setting, while the SDK loads the ad over
            // the network and answers later.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                cache.Add(location);
                lAnswer = didCache;
            }
            if (lAnswer != null)
            {
                lAnswer(location);
            }
        }

        private static void fShow(HashSet<CBLocation> cache, CBLocation location, Action<CBLocation> didClose)
        {
            if (cache.Remove(location) && didClose != null)
            {
                didClose(location);
            }
        }
    }
}
