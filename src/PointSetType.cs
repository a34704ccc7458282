/// <summary>
/// Point set layouts: random, square grid or hexagonal, with random first.
/// </summary>
public enum PointSetType 
	{
		RANDOM,
		SQUARE,
		HEXAGON
	}
