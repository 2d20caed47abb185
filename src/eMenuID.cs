/// <summary>
/// Its one value, None, is what tMenuFramework treats as no menu.
/// </summary>
public enum eMenuID
{
    None,
}
