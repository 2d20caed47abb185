using UnityEngine;

/// <summary>
/// Values kept on the device (PlayerPrefs).
/// </summary>
public static class PersistentData
{
    public const string CurrentLevelNameKey = "CurrentLevelName";

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
