/// <summary>
/// Material modes drawn inside a map cell mesh, with GRASS_FILTER first.
/// </summary>
public enum MapCellInsideMeshMaterial
{
	GRASS_FILTER,
	RESOURCE_HIGHLIGHT,
	CELL_HEIGHT
}
