/// <summary>
/// Armor classes, ordered from UNARMORED (0) up to FORTIFIED (4).
/// </summary>
public enum ArmorType
{
	UNARMORED,
	LIGHT,
	MEDIUM,
	HEAVY,
	FORTIFIED,
}
