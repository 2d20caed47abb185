/// <summary>
/// The kind of a Facebook app request, carried in its data as "RequestType".
/// </summary>
public enum eRequestType
{
    Unknown,
    Magic,
    Key,
}
