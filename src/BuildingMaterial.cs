/// <summary>
/// Material states for placing and upgrading buildings, with GHOST as 0.
/// </summary>
public enum BuildingMaterial {
    GHOST,
    GHOST_CANT_PLACE,
    GHOST_IN_BUILDING_RADIUS,
    LVL_UP,
}
