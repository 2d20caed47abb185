/// <summary>
/// An empty class: fInitialize does nothing and no state is kept.
/// </summary>
public class tTargetFactory
{
    public void fInitialize()
    {
    }
}
