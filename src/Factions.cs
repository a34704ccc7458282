/// <summary>
/// Factions numbered from 0; TOTAL_FACTIONS equals 4, counting ANY as well.
/// </summary>
public enum Factions {
    PLAYER,
    ORCS,
    NEUTRALS,
    ANY,

    TOTAL_FACTIONS,
}
