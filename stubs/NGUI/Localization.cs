// Stand-in for the NGUI UI library: localization from the "key = value" lines of Resources/English.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    private static Dictionary<string, string> mValues;

    /// <summary>
    /// The value given to the key, or the key itself when there is none. The text is read once.
    /// </summary>
    public static string Localize(string key)
    {
        if (mValues == null)
        {
            mValues = new Dictionary<string, string>();
            TextAsset asset = Resources.Load("English") as TextAsset;
            if (asset != null)
            {
                foreach (string line in asset.text.Split('\n'))
                {
                    int equals = line.IndexOf('=');
                    if (equals >= 0)
                    {
                        mValues[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
            }
        }

        string value;
        return mValues.TryGetValue(key, out value) ? value : key;
    }
}
