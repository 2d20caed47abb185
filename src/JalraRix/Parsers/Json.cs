using System;
using System.Collections.Generic;

namespace JalraRix.Parsers
{
    public static class Json
    {
        /// <summary>
        /// Hands the JSON object in text to read; text that is not an object reads as an empty one.
        /// </summary>
        public static T Parse<T>(string text, Func<tJsonObject, T> read)
        {
            var values = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
            return read(new tJsonObject(values ?? new Dictionary<string, object>()));
        }
    }

    public class tJsonObject
    {
        readonly Dictionary<string, object> mValues;

        public tJsonObject(Dictionary<string, object> values)
        {
            mValues = values;
        }

        /// <summary>
        /// The string under key, null when absent or not a string.
        /// </summary>
        public string String(string key)
        {
            object value;
            return mValues.TryGetValue(key, out value) ? value as string : null;
        }
    }
}
