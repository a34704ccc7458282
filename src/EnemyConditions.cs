/*
 * Groups fourteen serializable Condition references about an enemy's main target, siege formation,
 * paths, obstacles and ladders so they can be assigned together as one field. The class only holds
 * references, and nothing here sets or reads them.
 */
using UnityEngine;

[System.Serializable]
public class EnemyConditions
{
    public Condition m_ENEMY_HAVE_MAIN_TARGET;
    public Condition m_ENEMY_CAN_MOVE_TO_MAIN_TARGET;
    public Condition m_ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS;
    public Condition m_ENEMY_HAVE_MAIN_TARGET_IN_AGRO_RADIUS;
    public Condition m_ENEMY_HAVE_FREE_PLACE_IN_SIEGE_FORMATION;
    public Condition m_ENEMY_HAVE_FREE_PLACE_NEAR_SIEGE;
    public Condition m_ENEMY_CANT_REACH_MAIN_TARGET;
    public Condition m_ENEMY_NEAR_MAIN_TARGET;
    public Condition m_ENEMY_MOVING_IN_ARMY;
    public Condition m_ENEMY_MOVING_IN_ARMY_WITH_SIEGE;
    public Condition m_ENEMY_HAVE_SHORT_PATH_TO_BUILDING;
    public Condition m_ENEMY_PATH_TO_BUILDING_CHECKED;
    public Condition m_ENEMY_HAVE_MANY_OBSTACLES_TO_MAIN_TARGET;
    public Condition m_ENEMY_HAVE_LADDER_IN_RADIUS;
}
