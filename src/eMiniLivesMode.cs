/// <summary>
/// Its value Play makes the lives menu text key "MiniLives_Play".
/// </summary>
public enum eMiniLivesMode
{
    Play,
}
