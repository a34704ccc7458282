/*
 * Groups fifteen serializable Condition references covering siege proximity, movement, agent
 * linking, graph updates and attacks. This lets them be assigned together as one field, and the
 * class itself holds no logic.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SiegeConditions
{
    public Condition m_HAVE_SIEGE_IN_RADIUS;
    public Condition m_HAVE_SIEGE_WICH_NEED_AGENT;
    public Condition m_NEAR_SIEGE;
    public Condition m_STAND_NEAR_SIEGE;
    public Condition m_MOVE_NEAR_SIEGE;
    public Condition m_SIEGE_CANT_MOVE;
    public Condition m_SIEGE_NEED_AGENT_IN_PLACE;
    public Condition m_SIEGE_STAND_NEAR_WALL;
    public Condition m_AGENT_LINKED_TO_SIEGE;
    public Condition m_CAN_BE_LINKED_TO_SIEGE;
    public Condition m_SIEGE_INACTIVE;
    public Condition m_ENEMY_MOVE_TO_MAIN_TARGET;
    public Condition m_ENEMY_MOVE_TO_ATTACK_MAIN_TARGET;
    public Condition m_SIEGE_GRAPH_UPDATED;
    public Condition m_SIEGE_ATTACK_BUILDING;
}
