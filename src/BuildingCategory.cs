/// <summary>
/// Top-level groups for building kinds, with GENERAL as 0.
/// </summary>
public enum BuildingCategory {
    GENERAL,
    MILITARY,
    DECORATIONS,
    RESOURCES,
}
