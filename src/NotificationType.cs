/// <summary>
/// Notification kinds grouped by topic: squads, food, army gold, buildings, storage limits, workers
/// and attacks, with NONE as 0.
/// </summary>
public enum NotificationType
{
	NONE,
	SQUAD_CANT_REACH_DESTINATION,
	NOT_ENOUGHT_SPACE_FOR_SQUAD_ON_WALL,

	LOW_FOOD,
	NO_FOOD,

	LOW_GOLD_ARMY,
	NO_GOLD_ARMY,

	BUILDING_WAIT_BUILDER,
	BUILDING_NOT_WORKING,

	BARN_LIMIT,
	WAREHOUSE_LIMIT,
	TREASURY_LIMIT,

	WORKER_ATTACKED,
	LOW_MOOD,

	NOT_ENOUGH_HOME,
	WORKER_CANT_REACH_WORK_PLACE,
	WORKER_CANT_REACH_WORK_PLACE_SELF_DESTROYED,

    UNIT_ATTACKED,
}
