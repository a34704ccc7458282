/// <summary>
/// Whether combat is melee (0, the default) or ranged.
/// </summary>
public enum CombatType {
    MELEE,
    RANGED
}
