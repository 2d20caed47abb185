/// <summary>
/// fInitialize has an empty body, and the class keeps no state.
/// </summary>
public class tStatTable
{
    public void fInitialize()
    {
    }
}
