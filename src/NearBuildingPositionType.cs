/// <summary>
/// Kinds of position near a building; NONE is 0, the default.
/// </summary>
public enum NearBuildingPositionType {
    NONE,
    AGENT,
    RAM,
    SIEGE_TOWER,
    LADDER
}
