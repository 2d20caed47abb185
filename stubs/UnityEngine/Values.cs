// Stand-in for the game engine (UnityEngine): value types, screen, time, input and the log.

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Unlike Unity, whose identity has w set to 1, this stub's Quaternion has no fields and
        /// identity is just its default value.
        /// </summary>
        public static readonly Quaternion identity = new Quaternion();
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }

        public static bool operator !=(Rect a, Rect b) { return !(a == b); }

        public override bool Equals(object o) { return o is Rect && this == (Rect)o; }

        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ width.GetHashCode() ^ height.GetHashCode(); }
    }

    /// <summary>Set by the host; Engine.Reset restores 1024x768.</summary>
    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
    }

    /// <summary>Advanced by Engine.Step.</summary>
    public static class Time
    {
        public static float timeScale = 1f;

        public static float deltaTime { get; internal set; }

        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum KeyCode { None, Escape }

    /// <summary>Keys come from Engine.PressKey.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.mDown.Contains(key); }
    }

    /// <summary>Lines go to Engine.Log (not to the console).</summary>
    public static class Debug
    {
        public static void Log(object message) { Engine.Log.Add("" + message); }

        public static void LogWarning(object message) { Engine.Log.Add("Warning: " + message); }

        public static void LogError(object message) { Engine.Log.Add("Error: " + message); }
    }
}
