/// <summary>
/// Serializable map generation styles, numbered from 0 in declared order.
/// </summary>
[System.Serializable]
public enum MapType
{
	CASTLE_ON_A_SMALL_HILL,
	CASTLE_ON_A_BIG_HILL,
    FLATLAND,
    SMALL_HILLS,
    BIG_HILLS,
    FRACTAL,
    RANDOM_MAP,
}
