/// <summary>
/// Key strings shared by the code that reads and writes PlayerPrefs values.
/// </summary>
public class GameEnums
{
    public const string ProfilePic = "ProfilePic";
    public const string bestScore = "bestScore";
    public const string levelsCompleted = "levelsCompleted";
    public const string totalCoins = "totalCoins";
}
