/*
 * Groups fifty-seven serializable Condition references for worker agents. They cover interruption
 * and movement, profession roles such as lumberjack, miner, hunter or miller, and reactions such
 * as stun, push-back and damage. They also cover recruit training, home and bonfire states, and
 * availability of buildings to build or repair. All of them can be assigned as one serialized
 * group.
 */
using UnityEngine;


/// <summary>
/// Unity serializes these fields by name, so renaming one loses the Condition already assigned to
/// it in saved scenes and prefabs unless FormerlySerializedAs keeps the old name; reordering fields
/// does not matter.
/// </summary>
[System.Serializable]
public class WorkerConditions
{
    public Condition m_WORKER_INTERRUPT;
    public Condition m_WORKER_MOVE_WHILE_WORKING;
    public Condition m_WORKER_IDLE_STAND;
    public Condition m_WORKER_IN_SEARCH_BUILDING_FOR_WORK;
    public Condition m_WORKER_CAN_REACH_WORK_PLACE;
    public Condition m_WORKER_LUMMBERJACK_NEAR_TREE;
    public Condition m_WORKER_LUMMBERJACK_HAVE_NO_TREES;
    public Condition m_WORKER_LUMMBERJACK_HAVE_A_TREE;
    public Condition m_NEED_MOVE_RESOURCE_TO_BUILDING;
    public Condition m_BUILDER;
    public Condition m_BUILDER_24_7;
    public Condition m_PUSHED_BACK;
    public Condition m_STUNNED;
    public Condition m_TAKE_DAMAGE;
    public Condition m_CITY_TRADER;
    public Condition m_WHEAT_FARMER;
    public Condition m_ANIMAL_FARMER;
    public Condition m_MINER;
    public Condition m_FISHER;
    public Condition m_LUMBERJACK;
    public Condition m_WORK_AS_MILLER;
    public Condition m_MILLER;
    public Condition m_HEALER;
    public Condition m_BARTENDER;
    public Condition m_PRIST;
    public Condition m_HUNTER;
    public Condition m_SIEGE_BUILDER;
    public Condition m_SIEGE_BUILDER_HAVE_SIEGE_TO_BUILD;
    public Condition m_HUNTER_NEED_GO_TO_SHOT_ANIMAL;
    public Condition m_HUNTER_WITH_MEAT;
    public Condition m_MELEE_RECRUIT;
    public Condition m_ARCHER_RECRUIT;
    public Condition m_READY_TO_HUNT;
    public Condition m_WORKER;
    public Condition m_WORKER_MOVE_FROM_USER_INPUT;
    public Condition m_WORKER_IDLE;
    public Condition m_WORKER_STAND_NEAR_BONFIRE;
    public Condition m_WORKER_READY_FOR_WORK;
    public Condition m_WORKER_NEED_CHANGE_WORK;
    public Condition m_WORKER_CLOTHES_CHANGED;
    public Condition m_WORKER_NEAR_BUILDING;
    public Condition m_GUILD_BUILDER_NEAR_WORKING_PLACE;
    public Condition m_GUILD_BUILDER_GO_TO_WORKING_PLACE;
    public Condition m_WORKER_MINER_NEAR_MINE;
    public Condition m_WORKER_IN_HOME;
    public Condition m_STAND_IN_BUILDING;
    public Condition m_MOVING_THROUGH_ALLIES_ON_WALL;
    public Condition m_GO_HOME;
    public Condition m_RETURN_TO_WORK;
    public Condition m_WORKER_TRAINING;
    public Condition m_WORKER_TRAINING_COMPLETED;
    public Condition m_HAVE_BUILDING_FOR_BUILDING;
    public Condition m_HAVE_BUILDING_FOR_REPAIR;
    public Condition m_THERE_ARE_SOME_DEAD_WARRIORS;
    public Condition m_HUNGRY;
    public Condition m_WORKER_MILLER_HAVE_WHEAT_FARM;
    public Condition m_WORKER_CAN_ADD_RES_TO_WAREHOUSE;
}
