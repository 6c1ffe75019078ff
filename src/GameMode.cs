/// <summary>
/// Game mode kept in GameManager._mode: normal or challenge.
/// </summary>
public enum GameMode
{
    normal,
    challenge,
}
