/// <summary>
/// An empty class with no fields, methods or behavior.
/// </summary>
public class tPrinceLogic
{
}
