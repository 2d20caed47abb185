// Stand-in for the game's server and its client: one player, kept in memory.
using System;
using System.Collections.Generic;
using JalraRix.PackageDownloader;
using UnityEngine;

public class tGameServer
{
    #region Server state (restored by Engine.Resetting)
    /// <summary>The one player.</summary>
    public static tPlayerData PlayerData;
    /// <summary>Host setting: the server asks for a newer client.</summary>
    public static bool ClientUpdateRequired;
    /// <summary>The id made at the first sign-in without Facebook.</summary>
    private static string mDeviceUserId;
    #endregion

    static tGameServer()
    {
        fReset();
        Engine.Resetting += fReset;
    }

    private static void fReset()
    {
        PlayerData = new tPlayerData();
        ClientUpdateRequired = false;
        mDeviceUserId = null;
    }

    public class tResponseArgs
    {
        public string Error;
    }

    /// <summary>
    /// The magic refill timer; the refill state itself is in tPlayerData.
    /// </summary>
    public class tInventoryTimer
    {
    }

    public class tPlayerData
    {
        public int Magic = 4;
        public int MagicCap = 5;
        public double MagicRefillSeconds = 1800;
        /// <summary>UTC time of the next refill.</summary>
        public DateTime NextMagicRefill;
        public tLevelStats.tActId ActId = tLevelStats.tActId.Act1;
        public tLevelStats.tLevelId LevelId = tLevelStats.tLevelId.Level_1;
        /// <summary>Level load name (e.g. "Act1_Level_15") -> medal won.</summary>
        public Dictionary<string, tLevelStats.tMedal> Medals = new Dictionary<string, tLevelStats.tMedal>();
        /// <summary>None unless the host sets one.</summary>
        public tManifest DownloaderManifest;

        public tPlayerData()
        {
            NextMagicRefill = DateTime.UtcNow.AddSeconds(MagicRefillSeconds);
        }

        public tManifest fGetDownloaderManifest()
        {
            return DownloaderManifest;
        }

        /// <summary>
        /// The magic timer while magic is below its cap; none (no refill pending) at the cap.
        /// </summary>
        public List<tInventoryTimer> fInventoryTimers()
        {
            List<tInventoryTimer> timers = new List<tInventoryTimer>();
            if (Magic < MagicCap)
            {
                timers.Add(new tInventoryTimer());
            }
            return timers;
        }
    }

    public class tGameClient
    {
        private bool mSigningIn;
        private bool mSignedIn;
        private bool mErrorReported;
        private string mFacebookId;
        private string mUserId;
        private Action<tResponseArgs> mErrorHandler;

        public tPlayerData PlayerData
        {
            get { return tGameServer.PlayerData; }
        }

        #region Sign-in
        /// <summary>Starts a sign-in; fProcess completes it.</summary>
        public void fInitialize()
        {
            mSigningIn = true;
            mErrorReported = false;
        }

        /// <summary>The next sign-in is a Facebook one, as this id.</summary>
        public void fFacebookSignIn(string id, string token)
        {
            mFacebookId = id;
        }

        public void fSetDefaultErrorHandler(Action<tResponseArgs> handler)
        {
            mErrorHandler = handler;
        }

        /// <summary>
        /// Completes a pending sign-in when the network is reachable. Offline, the sign-in stays
        /// pending and the error handler hears of it once.
        /// </summary>
        public void fProcess(float realtime)
        {
            if (!mSigningIn)
            {
                return;
            }

            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                mSigningIn = false;
                mSignedIn = true;
                if (mDeviceUserId == null)
                {
                    mDeviceUserId = Guid.NewGuid().ToString("N");
                }
                mUserId = mFacebookId ?? mDeviceUserId;
            }
            else if (!mErrorReported)
            {
                mErrorReported = true;
                mErrorHandler(new tResponseArgs { Error = "Error_Request_NetworkUnreachable" });
            }
        }

        public bool fSignedIn()
        {
            return mSignedIn;
        }

        public bool fAuthenticated()
        {
            return mSignedIn;
        }

        /// <summary>Null when signed out.</summary>
        public string fGetUserId()
        {
            return mUserId;
        }

        /// <summary>Signs out and drops a pending sign-in and the Facebook id.</summary>
        public void fSignOut()
        {
            mSigningIn = false;
            mSignedIn = false;
            mFacebookId = null;
            mUserId = null;
        }
        #endregion

        public bool fClientUpdateRequired()
        {
            return ClientUpdateRequired;
        }

        /// <summary>
        /// Grants each refill that is due, up to the cap, moving the refill time on a period each.
        /// </summary>
        public void fReconcileTimers(List<tInventoryTimer> timers)
        {
            tPlayerData data = PlayerData;
            foreach (tInventoryTimer timer in timers)
            {
                while (data.Magic < data.MagicCap && DateTime.UtcNow >= data.NextMagicRefill)
                {
                    data.Magic++;
                    data.NextMagicRefill = data.NextMagicRefill.AddSeconds(data.MagicRefillSeconds);
                }
            }
        }

        public void fRefillMagic()
        {
            PlayerData.Magic = PlayerData.MagicCap;
        }
    }
}
