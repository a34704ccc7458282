/// <summary>
/// Gate levels for wood and stone, with NONE as 0 meaning no level.
/// </summary>
public enum BuildingLevelId {
    NONE,
    WOOD_GATE_1,
    WOOD_GATE_2,
    WOOD_GATE_3,
    STONE_GATE_1,
    STONE_GATE_2,
    STONE_GATE_3,
}
