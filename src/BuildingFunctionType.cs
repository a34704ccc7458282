/// <summary>
/// Role a building plays; GENERAL is 0 and so the default.
/// </summary>
public enum BuildingFunctionType {
    GENERAL,
    DEFFENCE_STRUCTURE,
    IGNORABLE,
    MAIN_TARGET
}
