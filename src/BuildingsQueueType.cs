/// <summary>
/// Queue kinds for building, repair and recruiting, plus ALL as value 3.
/// </summary>
public enum BuildingsQueueType
{
	BUILDING,
	REPAIR,
	RECRUIT,
	ALL
}
