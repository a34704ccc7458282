/// <summary>
/// Mood factor kinds, from BUILDING (0) to NO_HOME (6).
/// </summary>
public enum MoodType
{
	BUILDING,
	MARKET,
	CELL,
	PEOPLE,
	HUNGRY,
	TAX,
	NO_HOME
}
