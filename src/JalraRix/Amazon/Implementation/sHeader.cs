/*
 * A header as a name/value pair, plus two REST authentication methods.
 */
namespace JalraRix.Amazon.Implementation
{
    public struct sHeader
    {
        public string Name;
        public string Value;
    }

    public enum eAuthenticationMethod
    {
        RestHttpHeader,
        RestUrlQueryString
    }
}
