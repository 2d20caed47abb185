/// <summary>
/// Both methods have empty bodies, so calling them changes nothing.
/// </summary>
public class tBuffController
{
    public void fInitialize()
    {
    }

    public void fUpdate()
    {
    }
}
