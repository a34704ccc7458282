/// <summary>
/// Fixes the store target at compile time as GOG; steamBuild and gogBuild compare against it.
/// </summary>
public class BuildSettings {
    public const BuildType buildType = BuildType.GOG;
    public static bool steamBuild {
        get {
            return buildType == BuildType.STEAM;
        }
    }

    public static bool gogBuild {
        get {
            return buildType == BuildType.GOG;
        }
    }

    public const bool DEMO_VERSION = false;
}
