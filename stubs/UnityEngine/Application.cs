// Stand-in for the game engine (UnityEngine): the application, level loading and player preferences.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { Android, IPhonePlayer, OSXEditor }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    /// <summary>The fields are host settings; Engine.Reset restores their defaults.</summary>
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isEditor;
        public static string loadedLevelName = "";
        public static int loadedLevel;
        internal static string mDataPath;

        /// <summary>A fresh folder under the temp path, made at first use after each Reset.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (mDataPath == null)
                {
                    mDataPath = Path.Combine(Path.GetTempPath(), "engine-data-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(mDataPath);
                }
                return mDataPath;
            }
        }

        /// <summary>Done on the next frame: the objects not kept by DontDestroyOnLoad go, then OnLevelWasLoaded.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation lLoad = new AsyncOperation();
            lLoad.mName = name;
            lLoad.mFrame = Engine.mFrame;
            Engine.mLoads.Add(lLoad);
            return lLoad;
        }

        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }

        public static void Quit() { Engine.QuitRequested = true; }
    }

    public class AsyncOperation
    {
        internal string mName;
        internal int mFrame;

        public bool isDone { get; internal set; }
    }

    /// <summary>In memory; cleared by Engine.Reset.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> mValues = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { mValues[key] = value; }




        public static void SetString(string key, string value) { mValues[key] = value; }

        public static string GetString(string key, string defaultValue = "") { return fGet(key, defaultValue); }

        public static bool HasKey(string key) { return mValues.ContainsKey(key); }


        public static void Save() { }

        static T fGet<T>(string key, T defaultValue)
        {
            object lValue;
            return mValues.TryGetValue(key, out lValue) && lValue is T ? (T)lValue : defaultValue;
        }
    }
}
