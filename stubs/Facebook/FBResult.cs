// Stand-in for the Facebook SDK: the answer handed to a callback.
public class FBResult
{
    /// <summary>Null or empty on success.</summary>
    public string Error;
    public string Text;
}
