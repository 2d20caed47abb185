using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Analytics events. There is no analytics service here: each event is written with Debug.Log as
/// "tAnalytics TYPE key=value ...".
/// </summary>
public static class tAnalytics
{
    private const string cAdvertisingIdKey = "analyticsAdvertisingId";
    private const string cInstallSentKey = "analyticsInstallSent";

    #region Nested Types
    public enum eEventType
    {
        FirstTime,
        UserUpdate,
        Install,
    }

    public enum eFirstTimeStep
    {
        ViewContentDownloader1,
    }

    /// <summary>
    /// A step of the first-time flow.
    /// </summary>
    public class tStep
    {
        public readonly eFirstTimeStep Step;

        public tStep(eFirstTimeStep step)
        {
            Step = step;
        }
    }
    #endregion

    public static void fFireEvent(eEventType eventType, tStep step)
    {
        fFireEvent(eventType, fCreateTags("step", step.Step.ToString()));
    }

    public static void fFireEvent(eEventType eventType, Dictionary<string, string> tags)
    {
        string line = "tAnalytics " + eventType;
        foreach (KeyValuePair<string, string> tag in tags)
        {
            line += " " + tag.Key + "=" + tag.Value;
        }
        Debug.Log(line);
    }

    /// <summary>
    /// Tags from key, value pairs: ("a", "1", "b", "2") gives a=1, b=2.
    /// </summary>
    public static Dictionary<string, string> fCreateTags(params string[] pairs)
    {
        Dictionary<string, string> tags = new Dictionary<string, string>();
        for (int i = 0; i + 1 < pairs.Length; i += 2)
        {
            tags[pairs[i]] = pairs[i + 1];
        }
        return tags;
    }

    /// <summary>
    /// An id for this device, made once and kept in PlayerPrefs.
    /// </summary>
    public static string fGetAdvertisingIdentifier()
    {
        if (!PlayerPrefs.HasKey(cAdvertisingIdKey))
        {
            PlayerPrefs.SetString(cAdvertisingIdKey, Guid.NewGuid().ToString());
        }
        return PlayerPrefs.GetString(cAdvertisingIdKey);
    }

    /// <summary>
    /// Fires the install event once per install.
    /// </summary>
    public static void fSendInstallEvent(string userId)
    {
        if (PlayerPrefs.HasKey(cInstallSentKey))
        {
            return;
        }
        PlayerPrefs.SetInt(cInstallSentKey, 1);
        fFireEvent(eEventType.Install, fCreateTags("user_id", userId));
    }
}
