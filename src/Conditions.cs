/*
 * Groups the Condition references that the rest of the game reads and exposes each one as a static
 * property on one shared component. BaseConditions and CombatConditions are plain serializable
 * holders, and Conditions keeps one of each plus six more groups whose types are not declared
 * here. Every static property walks the same path: the static instance, then the group field, then
 * the Condition field. There is no caching, so each read sees the current contents. The shared
 * state is the single static instance, which OnEnable sets, so no property can be read until some
 * Conditions component has been enabled.
 */
using UnityEngine;

/// <summary>
/// The attribute lets Unity serialize this class when it is a field of a component, as
/// baseConditions is on Conditions. Its public fields are then stored with the scene or prefab that
/// holds that component, as long as Condition is a type Unity can serialize.
/// </summary>
[System.Serializable]
public class BaseConditions
{
    /// <summary>
    /// m_ALIVE and m_DEAD are two separate references. Nothing in this class links them or keeps
    /// them exclusive, so any such rule belongs to the code that uses them.
    /// </summary>
    public Condition m_ALIVE;
    public Condition m_DEAD;

    /// <summary>
    /// The four movement entries are stored side by side but read independently; this class does
    /// not order them or rank them against each other.
    /// </summary>
    public Condition m_NEED_MOVE_TO_TARGET;
    public Condition m_NEED_MOVE_TO_INPUT_POSITION;
    public Condition m_IN_FALLING_BUILDING;
    public Condition m_NEED_MOVE_FROM_PLACED_BUILDING;
    
    /// <summary>
    /// The last three base fields are reached through SEARCH_PATH_ON_NEXT_SET_TARGET,
    /// BEING_RESURRECTED and ON_POINT_GRAPH on Conditions.
    /// </summary>
    public Condition m_SEARCH_PATH_ON_NEXT_SET_TARGET;
    public Condition m_BEING_RESURRECTED;
    public Condition m_ON_POINT_GRAPH;
}

/// <summary>
/// Serialized for the same reason as BaseConditions, so the combat group is stored on the
/// Conditions component as the combatConditions field.
/// </summary>
[System.Serializable]
public class CombatConditions
{
    /// <summary>
    /// The three user-pick and ignore entries come first in the serialized layout; the order of
    /// fields in this class does not affect any getter.
    /// </summary>
    public Condition m_ATTACK_ENEMY_FROM_USER_PICK;
    public Condition m_ATTACK_BUILDING_FROM_USER_PICK;
    public Condition m_IGNORE_ENEMY_BUILDINGS;

    /// <summary>
    /// Enemy-detection references follow. Each one is read on its own through its own property, and
    /// no getter combines two fields.
    /// </summary>
    public Condition m_HAVE_ENEMY_BUILDING_IN_AGRO_RADIUS;
    public Condition m_HAVE_ENEMY_AGENT;
    public Condition m_HAVE_ENEMY_BUILDING;
    public Condition m_ENEMY_BUILDING_CHANGED;
    public Condition m_HAVE_ENEMIES_IN_AGRO_RADIUS;
    public Condition m_HAVE_ENEMIES_IN_ATTACK_RADIUS;
    /// <summary>
    /// Reached through HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY, which uses the same name.
    /// </summary>
    public Condition m_HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY;
    /// <summary>
    /// The only field in this block whose getter name differs, since the getter adds
    /// AGRO_OR_ATTACK. Searching the code by the property name will not find this field.
    /// </summary>
    public Condition m_HAVE_ENEMIES_IN_AGRO_RADIUS_FROM_USER_PICK_LIST;

    /// <summary>
    /// On-wall path references; the six getters from HAVE_FINAL_TARGET_ON_WALL_POSITION to
    /// MOVING_TO_ON_WALL_POSITION read them one to one.
    /// </summary>
    public Condition m_HAVE_FINAL_TARGET_ON_WALL_POSITION;
    public Condition m_FINAL_TARGET_ON_WALL_POSITION_REACHED;
    public Condition m_HAVE_ON_WALL_PATH;
    public Condition m_ON_WALL_PATH_APPROACHED;
    public Condition m_IN_ON_WALL_PATH_POSITIONS_SWITCH;
    public Condition m_MOVING_TO_ON_WALL_POSITION;

    /// <summary>
    /// Mixed combat references. Note that m_CAN_UPDATE_RVO_BY_SURFACE_TYPE below is read through
    /// ENABLE_RVO_ON_TERRAIN.
    /// </summary>
    public Condition m_ENEMY_IN_ATTACK_RADIUS;
    public Condition m_PATH_FOUND;
    public Condition m_CAN_UPDATE_CLOSEST_ENEMIES;
    public Condition m_ATTACK_TIME;
    /// <summary>
    /// Callers reach this field only through Conditions.ENABLE_RVO_ON_TERRAIN; no getter carries
    /// this field's own name.
    /// </summary>
    public Condition m_CAN_UPDATE_RVO_BY_SURFACE_TYPE;
    public Condition m_CAN_SEARCH_FOR_CLOSEST_BUILDING;

    /// <summary>
    /// Lock, formation and stand references. Here m_CAN_AND_NEED_MOVE_IN_FORMATION sits beside
    /// m_CAN_MOVE_IN_FORMATION and m_NEED_MOVE_IN_FORMATION as a separate reference, so this class
    /// does not derive it from the other two.
    /// </summary>
    public Condition m_CHANGED_GRAPH_NODES_FOR_COMBAT;
    public Condition m_FOLLOW_FORMATION;
    public Condition m_ATTACK_ENDED;
    public Condition m_COMBAT_ALLARMED;
    public Condition m_IN_COMBAT_STAND;
    public Condition m_COMBAT_LOCKED_IN_POSITION;
    public Condition m_COMBAT_LOCKED_IN_POSITION_RVO_MOVE;
    public Condition m_NEED_LOCK_IN_POSITION_FOR_COMBAT;
    public Condition m_NEED_RELEASE_COMBAT_LOCK;
    public Condition m_NEED_RVO_COLLISION;
    public Condition m_ATTACK_IF_ENEMIES_IN_AGRO_RADIUS;
    public Condition m_PLAYER_UNIT_ON_WALLS;
    public Condition m_OUT_OF_STAND_POSITION;
    public Condition m_HAVE_FORMATION;
    public Condition m_CAN_MOVE_IN_FORMATION;
    public Condition m_MOVE_IN_FORMATION;
    public Condition m_NEED_REACH_FORMATION;
    public Condition m_CAN_ATTACK_WHILE_MOVING;
    public Condition m_NEED_MOVE_IN_FORMATION;
    public Condition m_CAN_AND_NEED_MOVE_IN_FORMATION;
    /// <summary>
    /// Its getter is split across two lines on Conditions, but it reads this field the same way as
    /// the others.
    /// </summary>
    public Condition m_APPROACHING_ENEMY_ON_NEXT_POSITION_IN_ON_WALL_PATH;
    public Condition m_WAIT_NEAR_LAST_PATH_POSITION;
    public Condition m_TRY_FIND_NEW_TARGET_ON_WALL_POSITION;
    /// <summary>
    /// The last four combat fields are read through LIMITED_LIFETIME, UPDATE_CELL_UNDER_AGENT,
    /// CAN_ATTACK and INSIDE_TOWER.
    /// </summary>
    public Condition m_LIMITED_LIFETIME;
    public Condition m_UPDATE_CELL_UNDER_AGENT;
    public Condition m_CAN_ATTACK;
    public Condition m_INSIDE_TOWER;
}


/// <summary>
/// Scene component that owns all Condition groups and publishes them through static getters. Only
/// the component most recently enabled is visible, through instance, so code that reads
/// Conditions.X needs one enabled Conditions object in the scene.
/// </summary>
public class Conditions : MonoBehaviour
{
    /// <summary>
    /// Group fields are public, so Unity serializes them and other code can also replace them at
    /// runtime. The getters read these fields on every call, so a replaced group is seen by the
    /// next read.
    /// </summary>
    public BaseConditions baseConditions;
    public CombatConditions combatConditions;
    /// <summary>
    /// WorkerConditions, EnemyConditions, SiegeConditions, NeutralConditions, AnimalConditions and
    /// BuildingConditions are not declared here. Their field names can be seen only from the m_
    /// names the getters below read.
    /// </summary>
    public WorkerConditions workerConditions;
    public EnemyConditions enemyConditions;
    public SiegeConditions siegeConditions;
    public NeutralConditions neutralConditions;
    public AnimalConditions animalConditions;
    public BuildingConditions buildingConditions;
    /// <summary>
    /// Every getter follows this pattern: it reads instance, then the group, then the field. For
    /// example, ALIVE reads instance.baseConditions.m_ALIVE. If instance is still null, or the
    /// group field is null, the read throws a NullReferenceException rather than returning null.
    /// </summary>
    public static Condition ALIVE { get { return instance.baseConditions.m_ALIVE; } }
    public static Condition DEAD { get { return instance.baseConditions.m_DEAD; } }
    /// <summary>
    /// Getters are read-only. Callers cannot swap a Condition through them, only through the public
    /// fields on the groups.
    /// </summary>
    public static Condition NEED_MOVE_TO_TARGET { get { return instance.baseConditions.m_NEED_MOVE_TO_TARGET; } }
    public static Condition NEED_MOVE_TO_INPUT_POSITION { get { return instance.baseConditions.m_NEED_MOVE_TO_INPUT_POSITION; } }
    public static Condition IN_FALLING_BUILDING { get { return instance.baseConditions.m_IN_FALLING_BUILDING; } }
    /// <summary>
    /// The getter name is spelled FROME while the field is m_NEED_MOVE_FROM_PLACED_BUILDING.
    /// Callers must use the getter spelling as it stands.
    /// </summary>
    public static Condition NEED_MOVE_FROME_PLACED_BUILDING { get { return instance.baseConditions.m_NEED_MOVE_FROM_PLACED_BUILDING; } }
    public static Condition SEARCH_PATH_ON_NEXT_SET_TARGET { get { return instance.baseConditions.m_SEARCH_PATH_ON_NEXT_SET_TARGET; } }
    public static Condition BEING_RESURRECTED { get { return instance.baseConditions.m_BEING_RESURRECTED; } }
    public static Condition ON_POINT_GRAPH { get { return instance.baseConditions.m_ON_POINT_GRAPH; } }

    /// <summary>
    /// Combat getters start here and all read instance.combatConditions.
    /// </summary>
    public static Condition ATTACK_ENEMY_FROM_USER_PICK { get { return instance.combatConditions.m_ATTACK_ENEMY_FROM_USER_PICK; } }
    public static Condition ATTACK_BUILDING_FROM_USER_PICK { get { return instance.combatConditions.m_ATTACK_BUILDING_FROM_USER_PICK; } }
    public static Condition IGNORE_ENEMY_BUILDINGS { get { return instance.combatConditions.m_IGNORE_ENEMY_BUILDINGS; } }

    public static Condition HAVE_ENEMY_BUILDING_IN_AGRO_RADIUS { get { return instance.combatConditions.m_HAVE_ENEMY_BUILDING_IN_AGRO_RADIUS; } }
    public static Condition HAVE_ENEMY_AGENT { get { return instance.combatConditions.m_HAVE_ENEMY_AGENT; } }
    public static Condition HAVE_ENEMY_BUILDING { get { return instance.combatConditions.m_HAVE_ENEMY_BUILDING; } }
    public static Condition ENEMY_BUILDING_CHANGED { get { return instance.combatConditions.m_ENEMY_BUILDING_CHANGED; } }
    public static Condition HAVE_ENEMIES_IN_AGRO_RADIUS { get { return instance.combatConditions.m_HAVE_ENEMIES_IN_AGRO_RADIUS; } }
    public static Condition HAVE_ENEMIES_IN_ATTACK_RADIUS { get { return instance.combatConditions.m_HAVE_ENEMIES_IN_ATTACK_RADIUS; } }
    public static Condition HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY { get { return instance.combatConditions.m_HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY; } }
    /// <summary>
    /// The name adds OR_ATTACK but reads m_HAVE_ENEMIES_IN_AGRO_RADIUS_FROM_USER_PICK_LIST.
    /// Whatever that field holds is returned unchanged.
    /// </summary>
    public static Condition HAVE_ENEMIES_IN_AGRO_OR_ATTACK_RADIUS_FROM_USER_PICK_LIST { get { return instance.combatConditions.m_HAVE_ENEMIES_IN_AGRO_RADIUS_FROM_USER_PICK_LIST; } }

    public static Condition HAVE_FINAL_TARGET_ON_WALL_POSITION { get { return instance.combatConditions.m_HAVE_FINAL_TARGET_ON_WALL_POSITION; } }
    public static Condition FINAL_TARGET_ON_WALL_POSITION_REACHED { get { return instance.combatConditions.m_FINAL_TARGET_ON_WALL_POSITION_REACHED; } }
    public static Condition HAVE_ON_WALL_PATH { get { return instance.combatConditions.m_HAVE_ON_WALL_PATH; } }
    public static Condition ON_WALL_PATH_APPROACHED { get { return instance.combatConditions.m_ON_WALL_PATH_APPROACHED; } }
    public static Condition IN_ON_WALL_PATH_POSITIONS_SWITCH { get { return instance.combatConditions.m_IN_ON_WALL_PATH_POSITIONS_SWITCH; } }
    public static Condition MOVING_TO_ON_WALL_POSITION { get { return instance.combatConditions.m_MOVING_TO_ON_WALL_POSITION; } }

    public static Condition ENEMY_IN_ATTACK_RADIUS { get { return instance.combatConditions.m_ENEMY_IN_ATTACK_RADIUS; } }
    public static Condition PATH_FOUND { get { return instance.combatConditions.m_PATH_FOUND; } }
    public static Condition CAN_UPDATE_CLOSEST_ENEMIES { get { return instance.combatConditions.m_CAN_UPDATE_CLOSEST_ENEMIES; } }
    public static Condition ATTACK_TIME { get { return instance.combatConditions.m_ATTACK_TIME; } }
    /// <summary>
    /// ENABLE_RVO_ON_TERRAIN returns m_CAN_UPDATE_RVO_BY_SURFACE_TYPE. The two names refer to the
    /// same reference.
    /// </summary>
    public static Condition ENABLE_RVO_ON_TERRAIN { get { return instance.combatConditions.m_CAN_UPDATE_RVO_BY_SURFACE_TYPE; } }
    public static Condition CAN_SEARCH_FOR_CLOSEST_BUILDING { get { return instance.combatConditions.m_CAN_SEARCH_FOR_CLOSEST_BUILDING; } }
    public static Condition CHANGED_GRAPH_NODES_FOR_COMBAT { get { return instance.combatConditions.m_CHANGED_GRAPH_NODES_FOR_COMBAT; } }
    public static Condition FOLLOW_FORMATION { get { return instance.combatConditions.m_FOLLOW_FORMATION; } }
    public static Condition ATTACK_ENDED { get { return instance.combatConditions.m_ATTACK_ENDED; } }
    public static Condition COMBAT_ALLARMED { get { return instance.combatConditions.m_COMBAT_ALLARMED; } }
    public static Condition IN_COMBAT_STAND { get { return instance.combatConditions.m_IN_COMBAT_STAND; } }
    public static Condition COMBAT_LOCKED_IN_POSITION { get { return instance.combatConditions.m_COMBAT_LOCKED_IN_POSITION; } }
    public static Condition COMBAT_LOCKED_IN_POSITION_RVO_MOVE { get { return instance.combatConditions.m_COMBAT_LOCKED_IN_POSITION_RVO_MOVE; } }
    public static Condition NEED_LOCK_IN_POSITION_FOR_COMBAT { get { return instance.combatConditions.m_NEED_LOCK_IN_POSITION_FOR_COMBAT; } }
    public static Condition NEED_RELEASE_COMBAT_LOCK { get { return instance.combatConditions.m_NEED_RELEASE_COMBAT_LOCK; } }
    public static Condition NEED_RVO_COLLISION { get { return instance.combatConditions.m_NEED_RVO_COLLISION; } }
    public static Condition ATTACK_IF_ENEMIES_IN_AGRO_RADIUS { get { return instance.combatConditions.m_ATTACK_IF_ENEMIES_IN_AGRO_RADIUS; } }
    public static Condition PLAYER_UNIT_ON_WALLS { get { return instance.combatConditions.m_PLAYER_UNIT_ON_WALLS; } }
    public static Condition OUT_OF_STAND_POSITION { get { return instance.combatConditions.m_OUT_OF_STAND_POSITION; } }
    public static Condition HAVE_FORMATION { get { return instance.combatConditions.m_HAVE_FORMATION; } }
    public static Condition CAN_MOVE_IN_FORMATION { get { return instance.combatConditions.m_CAN_MOVE_IN_FORMATION; } }
    public static Condition MOVE_IN_FORMATION { get { return instance.combatConditions.m_MOVE_IN_FORMATION; } }
    public static Condition NEED_REACH_FORMATION { get { return instance.combatConditions.m_NEED_REACH_FORMATION; } }
    public static Condition CAN_ATTACK_WHILE_MOVING { get { return instance.combatConditions.m_CAN_ATTACK_WHILE_MOVING; } }
    public static Condition NEED_MOVE_IN_FORMATION { get { return instance.combatConditions.m_NEED_MOVE_IN_FORMATION; } }
    public static Condition CAN_AND_NEED_MOVE_IN_FORMATION { get { return instance.combatConditions.m_CAN_AND_NEED_MOVE_IN_FORMATION; } }
    /// <summary>
    /// The declaration spans two lines, but it follows the same single-read pattern as the other
    /// getters.
    /// </summary>
    public static Condition APPROACHING_ENEMY_ON_NEXT_POSITION_IN_ON_WALL_PATH 
    { get { return instance.combatConditions.m_APPROACHING_ENEMY_ON_NEXT_POSITION_IN_ON_WALL_PATH; } }
    public static Condition WAIT_NEAR_LAST_PATH_POSITION { get { return instance.combatConditions.m_WAIT_NEAR_LAST_PATH_POSITION; } }
     public static Condition TRY_FIND_NEW_TARGET_ON_WALL_POSITION { get { return instance.combatConditions.m_TRY_FIND_NEW_TARGET_ON_WALL_POSITION; } }
    public static Condition LIMITED_LIFETIME { get { return instance.combatConditions.m_LIMITED_LIFETIME; } }
    public static Condition UPDATE_CELL_UNDER_AGENT { get { return instance.combatConditions.m_UPDATE_CELL_UNDER_AGENT; } }
    public static Condition CAN_ATTACK { get { return instance.combatConditions.m_CAN_ATTACK; } }
    public static Condition INSIDE_TOWER { get { return instance.combatConditions.m_INSIDE_TOWER; } }


    /// <summary>
    /// Worker getters start here and all read instance.workerConditions. If that group is null,
    /// every getter from here to WORKER_CAN_ADD_RES_TO_WAREHOUSE throws.
    /// </summary>
    public static Condition WORKER_INTERRUPT { get { return instance.workerConditions.m_WORKER_INTERRUPT; } }
    public static Condition WORKER_CAN_REACH_WORK_PLACE { get { return instance.workerConditions.m_WORKER_CAN_REACH_WORK_PLACE; } }
    public static Condition WORKER_IN_SEARCH_BUILDING_FOR_WORK { get { return instance.workerConditions.m_WORKER_IN_SEARCH_BUILDING_FOR_WORK; } }
    public static Condition WORKER_MOVE_WHILE_WORKING { get { return instance.workerConditions.m_WORKER_MOVE_WHILE_WORKING; } }
    public static Condition WORKER_IDLE_STAND { get { return instance.workerConditions.m_WORKER_IDLE_STAND; } }

    /// <summary>
    /// The LUMMBERJACK getters keep the spelling of their fields, while LUMBERJACK below reads
    /// m_LUMBERJACK. These are different references.
    /// </summary>
    public static Condition WORKER_LUMMBERJACK_NEAR_TREE { get { return instance.workerConditions.m_WORKER_LUMMBERJACK_NEAR_TREE; } }
    public static Condition WORKER_LUMMBERJACK_HAVE_NO_TREES { get { return instance.workerConditions.m_WORKER_LUMMBERJACK_HAVE_NO_TREES; } }
    public static Condition WORKER_LUMMBERJACK_HAVE_A_TREE { get { return instance.workerConditions.m_WORKER_LUMMBERJACK_HAVE_A_TREE; } }

    public static Condition NEED_MOVE_RESOURCE_TO_BUILDING { get { return instance.workerConditions.m_NEED_MOVE_RESOURCE_TO_BUILDING; } }

    /// <summary>
    /// Role getters such as BUILDER, MINER and HUNTER each return one field of workerConditions. No
    /// getter here checks that a worker holds only one role.
    /// </summary>
    public static Condition BUILDER { get { return instance.workerConditions.m_BUILDER; } }
    public static Condition BUILDER_24_7 { get { return instance.workerConditions.m_BUILDER_24_7; } }
    /// <summary>
    /// PUSHED_BACK, STUNNED and TAKE_DAMAGE are read from workerConditions, not from baseConditions
    /// or combatConditions, so that group must be set even for code that only deals with damage.
    /// </summary>
    public static Condition PUSHED_BACK { get { return instance.workerConditions.m_PUSHED_BACK; } }
    public static Condition STUNNED { get { return instance.workerConditions.m_STUNNED; } }
    public static Condition TAKE_DAMAGE { get { return instance.workerConditions.m_TAKE_DAMAGE; } }
    public static Condition CITY_TRADER { get { return instance.workerConditions.m_CITY_TRADER; } }
    public static Condition WHEAT_FARMER { get { return instance.workerConditions.m_WHEAT_FARMER; } }
    public static Condition ANIMAL_FARMER { get { return instance.workerConditions.m_ANIMAL_FARMER; } }
    public static Condition MINER { get { return instance.workerConditions.m_MINER; } }
    public static Condition FISHER { get { return instance.workerConditions.m_FISHER; } }
    public static Condition LUMBERJACK { get { return instance.workerConditions.m_LUMBERJACK; } }
    /// <summary>
    /// WORK_AS_MILLER and MILLER read two separate fields, m_WORK_AS_MILLER and m_MILLER.
    /// </summary>
    public static Condition WORK_AS_MILLER { get { return instance.workerConditions.m_WORK_AS_MILLER; } }
    public static Condition MILLER { get { return instance.workerConditions.m_MILLER; } }
    public static Condition HEALER { get { return instance.workerConditions.m_HEALER; } }
    public static Condition BARTENDER { get { return instance.workerConditions.m_BARTENDER; } }
    public static Condition PRIST { get { return instance.workerConditions.m_PRIST; } }
    public static Condition HUNTER { get { return instance.workerConditions.m_HUNTER; } }
    public static Condition SIEGE_BUILDER { get { return instance.workerConditions.m_SIEGE_BUILDER; } }
    public static Condition SIEGE_BUILDER_HAVE_SIEGE_TO_BUILD { get { return instance.workerConditions.m_SIEGE_BUILDER_HAVE_SIEGE_TO_BUILD; } }
    public static Condition HUNTER_NEED_GO_TO_SHOT_ANIMAL { get { return instance.workerConditions.m_HUNTER_NEED_GO_TO_SHOT_ANIMAL; } }
    public static Condition HUNTER_WITH_MEAT { get { return instance.workerConditions.m_HUNTER_WITH_MEAT; } }
    /// <summary>
    /// MELEE_RECRUIT and ARCHER_RECRUIT are also worker-group fields.
    /// </summary>
    public static Condition MELEE_RECRUIT { get { return instance.workerConditions.m_MELEE_RECRUIT; } }
    public static Condition ARCHER_RECRUIT { get { return instance.workerConditions.m_ARCHER_RECRUIT; } }
    public static Condition READY_TO_HUNT { get { return instance.workerConditions.m_READY_TO_HUNT; } }

    public static Condition WORKER { get { return instance.workerConditions.m_WORKER; } }

    public static Condition WORKER_MOVE_FROM_USER_INPUT { get { return instance.workerConditions.m_WORKER_MOVE_FROM_USER_INPUT; } }
    public static Condition WORKER_IDLE { get { return instance.workerConditions.m_WORKER_IDLE; } }
    public static Condition WORKER_STAND_NEAR_BONFIRE { get { return instance.workerConditions.m_WORKER_STAND_NEAR_BONFIRE; } }
    public static Condition WORKER_READY_FOR_WORK { get { return instance.workerConditions.m_WORKER_READY_FOR_WORK; } }
    public static Condition WORKER_NEED_CHANGE_WORK { get { return instance.workerConditions.m_WORKER_NEED_CHANGE_WORK; } }
    public static Condition WORKER_CLOTHES_CHANGED { get { return instance.workerConditions.m_WORKER_CLOTHES_CHANGED; } }
    public static Condition WORKER_NEAR_BUILDING { get { return instance.workerConditions.m_WORKER_NEAR_BUILDING; } }
    public static Condition GUILD_BUILDER_NEAR_WORKING_PLACE { get { return instance.workerConditions.m_GUILD_BUILDER_NEAR_WORKING_PLACE; } }
    public static Condition GUILD_BUILDER_GO_TO_WORKING_PLACE { get { return instance.workerConditions.m_GUILD_BUILDER_GO_TO_WORKING_PLACE; } }
    public static Condition WORKER_MINER_NEAR_MINE { get { return instance.workerConditions.m_WORKER_MINER_NEAR_MINE; } }
    public static Condition WORKER_IN_HOME { get { return instance.workerConditions.m_WORKER_IN_HOME; } }
    public static Condition STAND_IN_BUILDING { get { return instance.workerConditions.m_STAND_IN_BUILDING; } }
    /// <summary>
    /// MOVING_THROUGH_ALLIES_ON_WALL is held by workerConditions, not by the combat group's wall
    /// fields.
    /// </summary>
    public static Condition MOVING_THROUGH_ALLIES_ON_WALL { get { return instance.workerConditions.m_MOVING_THROUGH_ALLIES_ON_WALL; } }
    public static Condition GO_HOME { get { return instance.workerConditions.m_GO_HOME; } }
    public static Condition RETURN_TO_WORK { get { return instance.workerConditions.m_RETURN_TO_WORK; } }
    public static Condition WORKER_TRAINING { get { return instance.workerConditions.m_WORKER_TRAINING; } }
    public static Condition WORKER_TRAINING_COMPLETED { get { return instance.workerConditions.m_WORKER_TRAINING_COMPLETED; } }
    public static Condition HAVE_BUILDING_FOR_BUILDING { get { return instance.workerConditions.m_HAVE_BUILDING_FOR_BUILDING; } }
    public static Condition HAVE_BUILDING_FOR_REPAIR { get { return instance.workerConditions.m_HAVE_BUILDING_FOR_REPAIR; } }
    public static Condition THERE_ARE_SOME_DEAD_WARRIORS { get { return instance.workerConditions.m_THERE_ARE_SOME_DEAD_WARRIORS; } }
    public static Condition HUNGRY { get { return instance.workerConditions.m_HUNGRY; } }
    public static Condition WORKER_MILLER_HAVE_WHEAT_FARM { get { return instance.workerConditions.m_WORKER_MILLER_HAVE_WHEAT_FARM; } }
    public static Condition WORKER_CAN_ADD_RES_TO_WAREHOUSE { get { return instance.workerConditions.m_WORKER_CAN_ADD_RES_TO_WAREHOUSE; } }

    /// <summary>
    /// Enemy getters read instance.enemyConditions.
    /// </summary>
    public static Condition ENEMY_HAVE_MAIN_TARGET { get { return instance.enemyConditions.m_ENEMY_HAVE_MAIN_TARGET; } }
    public static Condition ENEMY_CAN_MOVE_TO_MAIN_TARGET { get { return instance.enemyConditions.m_ENEMY_CAN_MOVE_TO_MAIN_TARGET; } }
    public static Condition ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS { get { return instance.enemyConditions.m_ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS; } }
    public static Condition ENEMY_HAVE_MAIN_TARGET_IN_AGRO_RADIUS { get { return instance.enemyConditions.m_ENEMY_HAVE_MAIN_TARGET_IN_AGRO_RADIUS; } }
    public static Condition ENEMY_HAVE_FREE_PLACE_IN_SIEGE_FORMATION { get { return instance.enemyConditions.m_ENEMY_HAVE_FREE_PLACE_IN_SIEGE_FORMATION; } }
    public static Condition ENEMY_HAVE_FREE_PLACE_NEAR_SIEGE { get { return instance.enemyConditions.m_ENEMY_HAVE_FREE_PLACE_NEAR_SIEGE; } }
    public static Condition ENEMY_CANT_REACH_MAIN_TARGET { get { return instance.enemyConditions.m_ENEMY_CANT_REACH_MAIN_TARGET; } }
    /// <summary>
    /// ENEMY_IN_MAIN_TARGET_CELL returns m_ENEMY_NEAR_MAIN_TARGET. The getter name and the field
    /// name differ.
    /// </summary>
    public static Condition ENEMY_IN_MAIN_TARGET_CELL { get { return instance.enemyConditions.m_ENEMY_NEAR_MAIN_TARGET; } }
    public static Condition ENEMY_MOVING_IN_ARMY { get { return instance.enemyConditions.m_ENEMY_MOVING_IN_ARMY; } }
    public static Condition ENEMY_MOVING_IN_ARMY_WITH_SIEGE { get { return instance.enemyConditions.m_ENEMY_MOVING_IN_ARMY_WITH_SIEGE; } }
    public static Condition ENEMY_HAVE_SHORT_PATH_TO_BUILDING { get { return instance.enemyConditions.m_ENEMY_HAVE_SHORT_PATH_TO_BUILDING; } }
    public static Condition ENEMY_PATH_TO_BUILDING_CHECKED { get { return instance.enemyConditions.m_ENEMY_PATH_TO_BUILDING_CHECKED; } }
    public static Condition ENEMY_HAVE_MANY_OBSTACLES_TO_MAIN_TARGET { get { return instance.enemyConditions.m_ENEMY_HAVE_MANY_OBSTACLES_TO_MAIN_TARGET; } }
    public static Condition ENEMY_HAVE_LADDER_IN_RADIUS { get { return instance.enemyConditions.m_ENEMY_HAVE_LADDER_IN_RADIUS; } }

    /// <summary>
    /// Siege getters read instance.siegeConditions.
    /// </summary>
    public static Condition HAVE_SIEGE_IN_RADIUS { get { return instance.siegeConditions.m_HAVE_SIEGE_IN_RADIUS; } }
    public static Condition NEAR_SIEGE { get { return instance.siegeConditions.m_NEAR_SIEGE; } }
    public static Condition STAND_NEAR_SIEGE { get { return instance.siegeConditions.m_STAND_NEAR_SIEGE; } }
    public static Condition MOVE_NEAR_SIEGE { get { return instance.siegeConditions.m_MOVE_NEAR_SIEGE; } }
    public static Condition SIEGE_CANT_MOVE { get { return instance.siegeConditions.m_SIEGE_CANT_MOVE; } }
    public static Condition SIEGE_NEED_AGENT_IN_PLACE { get { return instance.siegeConditions.m_SIEGE_NEED_AGENT_IN_PLACE; } }
    public static Condition SIEGE_STAND_NEAR_WALL { get { return instance.siegeConditions.m_SIEGE_STAND_NEAR_WALL; } }
    public static Condition AGENT_LINKED_TO_SIEGE { get { return instance.siegeConditions.m_AGENT_LINKED_TO_SIEGE; } }
    public static Condition CAN_BE_LINKED_TO_SIEGE { get { return instance.siegeConditions.m_CAN_BE_LINKED_TO_SIEGE; } }
    public static Condition SIEGE_INACTIVE { get { return instance.siegeConditions.m_SIEGE_INACTIVE; } }
    /// <summary>
    /// ENEMY_MOVE_TO_MAIN_TARGET and ENEMY_MOVE_TO_ATTACK_MAIN_TARGET belong to siegeConditions,
    /// not enemyConditions. A null siege group makes these two throw as well.
    /// </summary>
    public static Condition ENEMY_MOVE_TO_MAIN_TARGET { get { return instance.siegeConditions.m_ENEMY_MOVE_TO_MAIN_TARGET; } }
    public static Condition ENEMY_MOVE_TO_ATTACK_MAIN_TARGET { get { return instance.siegeConditions.m_ENEMY_MOVE_TO_ATTACK_MAIN_TARGET; } }
    public static Condition SIEGE_GRAPH_UPDATED { get { return instance.siegeConditions.m_SIEGE_GRAPH_UPDATED; } }
    public static Condition SIEGE_ATTACK_BUILDING { get { return instance.siegeConditions.m_SIEGE_ATTACK_BUILDING; } }

    /// <summary>
    /// Neutral getters read instance.neutralConditions.
    /// </summary>
    public static Condition NEUTRAL_GO_TO_RANDOM_POINT { get { return instance.neutralConditions.m_NEUTRAL_GO_TO_RANDOM_POINT; } }
    public static Condition NEUTRAL_STAND { get { return instance.neutralConditions.m_NEUTRAL_STAND; } }
    public static Condition NEUTRAL_ENEMY_OUT_OF_CELL { get { return instance.neutralConditions.m_NEUTRAL_ENEMY_OUT_OF_CELL; } }
    public static Condition NEUTRAL_RETURN_TO_SPAWNER { get { return instance.neutralConditions.m_NEUTRAL_RETURN_TO_SPAWNER; } }

    /// <summary>
    /// Animal getters read instance.animalConditions. ANIMAL_VISIBLE and ANIMAL_NOT_VISIBLE are two
    /// separate fields, and nothing here keeps them opposite.
    /// </summary>
    public static Condition ANIMAL_VISIBLE { get { return instance.animalConditions.m_ANIMAL_VISIBLE; } }
    public static Condition ANIMAL_NOT_VISIBLE { get { return instance.animalConditions.m_ANIMAL_NOT_VISIBLE; } }
    public static Condition ANIMAL_HAVE_FARM { get { return instance.animalConditions.m_ANIMAL_HAVE_FARM; } }
    public static Condition ANIMAL_INSIDE_FARM { get { return instance.animalConditions.m_ANIMAL_INSIDE_FARM; } }
    public static Condition ANIMAL_CAN_EAT { get { return instance.animalConditions.m_ANIMAL_CAN_EAT; } }
    public static Condition ANIMAL_DONT_DESTROY_AGENT { get { return instance.animalConditions.m_ANIMAL_DONT_DESTROY_AGENT; } }

    /// <summary>
    /// Building getters read instance.buildingConditions. BUIDLING_NEED_DISASSEMBLE and
    /// MODIFIYNG_TERRAIN keep the spelling of their fields.
    /// </summary>
    public static Condition BUILDING_DEBRIS_CREATED { get { return instance.buildingConditions.m_BUILDING_DEBRIS_CREATED; } }
    public static Condition BUIDLING_NEED_DISASSEMBLE { get { return instance.buildingConditions.m_BUIDLING_NEED_DISASSEMBLE; } }
    public static Condition NEED_INSTABUILD { get { return instance.buildingConditions.m_NEED_INSTABUILD; } }
    public static Condition MODIFIYNG_TERRAIN { get { return instance.buildingConditions.m_MODIFIYNG_TERRAIN; } }
    /// <summary>
    /// Shared handle behind every static getter. It is null until the first OnEnable, and each
    /// later OnEnable overwrites it. Example: if components A and then B are enabled,
    /// Conditions.ALIVE returns B.baseConditions.m_ALIVE. No code here clears it, so after the
    /// component is disabled it still points to that component.
    /// </summary>
    public static Conditions instance;
    /// <summary>
    /// Unity calls OnEnable when the component becomes enabled, including after it is re-enabled.
    /// Awake or OnEnable on other objects may run before this one, so reading a getter from there
    /// can find instance still null.
    /// </summary>
    void OnEnable()
    {
        // Registering in OnEnable rather than Start makes the getters usable from other objects'
        // Start methods in the same scene.
        instance = this;
    }
}
