/// <summary>
/// Exposes the game's version string as a compile-time constant.
/// </summary>
public class GameVersion
{
    public const string value = "0.1.28";
}
