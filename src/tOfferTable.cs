/// <summary>
/// An empty class: fInitialize has an empty body and there is no state.
/// </summary>
public class tOfferTable
{
    public void fInitialize()
    {
    }
}
