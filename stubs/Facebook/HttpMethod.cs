// Stand-in for the Facebook SDK: Graph request methods.
namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
}
