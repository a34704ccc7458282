/*
 * Groups four serializable Condition references for neutral agents' wandering, standing and return
 * states.
 */
using System;
using UnityEngine;

[System.Serializable]
public class NeutralConditions
{
    public Condition m_NEUTRAL_GO_TO_RANDOM_POINT;
    public Condition m_NEUTRAL_STAND;
    public Condition m_NEUTRAL_ENEMY_OUT_OF_CELL;
    public Condition m_NEUTRAL_RETURN_TO_SPAWNER;
}
