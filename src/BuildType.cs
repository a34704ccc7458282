/// <summary>
/// Build targets, where ANY is 0 and so the default value.
/// </summary>
public enum BuildType
{
	ANY,
	STEAM,
	GOG
}
