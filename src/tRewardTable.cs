/// <summary>
/// An empty class that holds no data and has no methods.
/// </summary>
public class tRewardTable
{
}
