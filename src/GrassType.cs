/// <summary>
/// Grass variants: DEFAULT is 0, followed by DOTS and WHEAT_FLOWERS.
/// </summary>
public enum GrassType
{
    DEFAULT,
    DOTS,
    WHEAT_FLOWERS
}
