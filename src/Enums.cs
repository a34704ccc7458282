/// <summary>
/// Declares only enumerations with no behaviour of their own. Each member takes an implicit int
/// from its position counting from 0, so STAND is 0, MOVE is 1 and HIDEN_SIEGE_AGENT_IDLE is 86.
/// Inserting or reordering members shifts the number of every later member, which changes what any
/// stored or compared number means.
/// </summary>
public enum ScheduleId
{
    STAND,
    MOVE,
    COMBAT_MOVE,
    MOVE_IN_FORMATION,
    DEAD,
    PICK_CLOSEST_ENEMY_FOR_MELEE_COMBAT,
    PICK_CLOSEST_ENEMY_FOR_RANGED_COMBAT,
    ENGAGE_MELEE_COMBAT,
    ENGAGE_RANGED_COMBAT,
    WAIT_MELEE_ATTACK,
    WAIT_RANGED_ATTACK,
    MELEE_ATTACK,
    RANGED_ATTACK,
    COMBAT_STAND,
    RETURN_ON_POSITION,
    IN_PHYSICS_SIMULATION,
    STUNNED,
    APPROACH_ENEMY_BUILDING,
    IN_FALLING_BUILDING,
    WAIT_NEAR_LAST_PATH_POSITION_IN_QUEUE,
    NEED_MOVE_FROM_PLACED_BUILDING,
    RESUME_ON_WALL_PATH,
    BECOME_LUMBERJACK,
    BECOME_MILLER,
    BECOME_HUNTER,
    CHOPPING_TREE,
    MOVE_TO_TREE,
    MOVE_TO_WHEAT_FARM,
    MOVE_TO_MINE,
    MOVE_TO_CHURCH,
    MOVE_TO_TAVERN,
    MOVE_TO_HEAL_HOUSE,
    MOVE_TO_WINDMILL,
    MOVE_TO_ANIMAL_FARM,
    WORK_AS_MILLER,
    HUNTER_FIND_ANIMAL,
    HUNTER_PICK_AND_BRING_ANIMAL,
    HUNTING_IDLE,
    WORKER_MOVE_TO_BUILDING,
    WORKER_MOVE_RESOURCE_TO_BUILDING,
    WORKER_CHANGE_CLOTHES,
    TAKE_WHEAT_ON_FIELD,
    ANIMAL_FARMING,
    MINING,
    FISHING,
    MOVING_NEAR_BUILDING,
    BUILDING,
    DISASSEMBLE,
    REPAIR,
    MOVE_FROM_BUILDING,
    GO_HOME,
    TELEPORT_TO_HOME,
    WOKER_IN_HOME,
    RETURN_TO_WORK,
    RECRUIT_START_TRAINING,
    RECRUIT_FINISH_TRAINING,
    WORKER_IDLE_WALK,
    WORKER_IDLE_STAND,
    WORKER_GO_TO_BONFIRE,
    WORKER_STAND_NEAR_BONFIRE,
    WORKER_IDLE_WALK_TO_BUILDING,
    RESURRECT_WARRIOR,
    TRADE_IN_MARKET,
    RETURN_TO_GUILD,
    WORKER_MOVE_WHILE_WORKING,
    WORKER_GO_BUILD_SIEGE,
    WORKER_BUILD_SIEGE,
    ENGAGE_ENEMY_BUILDING,
    START_MOVE_IN_SIEGE_FORMATION,
    SIEGE_CANT_MOVE,
    ENEMY_MOVE_TO_MAIN_TARGET,
    SIEGE_STAND_NEAR_WALL,
    SIEGE_INACTIVE,
    GO_TO_SIEGE,
    STAND_NEAR_SIEGE,
    MOVE_NEAR_SIEGE,
    ANIMAL_MOVE_TO_RANDOM_POINT,
    ANIMAL_MOVE_TO_RANDOM_POINT_INSIDE_FARM,
    ANIMAL_SLEEP,
    ANIMAL_EAT_IN_FARM,
    ANIMAL_EAT_IN_WILD,
    TOWER_SIEGE_IDLE,
    TOWER_SIEGE_ATTACK,
    NEUTRAL_GO_TO_RANDOM_POINT,
    NEUTRAL_RETURN_TO_SPAWNER,
    HIDEN_SIEGE_AGENT_PICK_BUILDING,
    HIDEN_SIEGE_AGENT_IDLE
}

public enum SettingsGUIElementType { GENERAL, GRAPHICS, KEY_BINDINGS, SOUND }

public enum SiegeType { TREBUCHET, BALLISTA }

/// <summary>
/// Internal, so this type can be used only inside its own assembly, unlike the public enums around
/// it.
/// </summary>
internal enum SimpleBoatState { MOVING, PARKING, PARKED }

public enum SimpleProgressBarMode { HORIZONTAL, RADIAL }

/// <summary>
/// NONE is 0, so default(SpecialResourcesType) and any field of this type that is never assigned
/// read as NONE.
/// </summary>
public enum SpecialResourcesType { NONE, MILK, WOOL, LEAGHER_DEER, LEAGHER_BOAR, CAVIAR, FLOUR }

public enum SurfaceType { TERRAIN, STAIRS, WALLS, TOP_OF_TOWER_OR_GATE, INSIDE_TOWER, NOT_A_TERRAIN, AIR }

/// <summary>
/// COMPLETED is 0, so a TaskStatus that is never assigned reads as COMPLETED, not NOT_COMPLETED.
/// </summary>
public enum TaskStatus { COMPLETED, NOT_COMPLETED, FAILED }

/// <summary>
/// NONE through MAX take 0 to 3 in order, so numeric comparisons rank MIN below MID below MAX.
/// </summary>
public enum TaxType { NONE, MIN, MID, MAX }

public enum TutorialAdviserType { GENERAL, COMBAT, MAGIC }

public enum VoronoiEventType { POINT, CIRCLE }

/// <summary>
/// NONE is 0, which makes it the default WallType.
/// </summary>
public enum WallType { NONE, WOOD_FENCE, WOOD_WALL, STONE_WALL }

public enum WorkerCartType { WOOD, STONE, GOLD }
