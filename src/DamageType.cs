/// <summary>
/// Damage kinds, with NORMAL as 0 and so the default value.
/// </summary>
public enum DamageType {
	NORMAL,
	PIERCING,
	ARROW,
	SIEGE,
	MAGIC,
	PURE
}
