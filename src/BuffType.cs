/// <summary>
/// Two buff kinds, healing or damage, with HEAL as the default 0.
/// </summary>
public enum BuffType
{
	HEAL,
	DAMAGE
}
