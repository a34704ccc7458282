/// <summary>
/// Selects between a units graph and a terrain graph, with units first.
/// </summary>
public enum GameGraphType {
    UNITS_GRAPH,
    TERRAIN_GRAPH,
}
