using UnityEngine;

namespace Trace
{
    public enum eTrace
    {
        Login,
    }

    /// <summary>
    /// Traces by channel, written with Debug.Log as "Login: message".
    /// </summary>
    public static class tTrace
    {
        public static void Log(eTrace trace, string message)
        {
            Debug.Log(trace + ": " + message);
        }
    }
}
