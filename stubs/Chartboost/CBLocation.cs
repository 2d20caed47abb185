// Stand-in for the Chartboost ads SDK: a named ad location.
namespace ChartboostSDK
{
    public class CBLocation
    {
        private readonly string mName;

        private CBLocation(string name)
        {
            mName = name;
        }

        /// <summary>Locations of equal names are equal.</summary>
        public static CBLocation locationFromName(string name)
        {
            return new CBLocation(name);
        }

        public override bool Equals(object obj)
        {
            CBLocation other = obj as CBLocation;
            return other != null && other.mName == mName;
        }

        public override int GetHashCode()
        {
            return mName.GetHashCode();
        }

        public override string ToString()
        {
            return mName;
        }
    }
}
