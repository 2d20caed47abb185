/// <summary>
/// An empty class with no members; it holds no state.
/// </summary>
public class tCameraController
{
}
