/// <summary>
/// Grass quality levels from NONE (0) through LOW to FULL (2).
/// </summary>
public enum GrassSettings
{
    NONE,
    LOW,
    FULL
}
