/*
 * Narrows the base building pick to the map's main target and adds a ten-second timeout. Enter
 * clears the enemy, CAN_ATTACK and the extra radius before the base Enter runs. Update fails and
 * sends an analytics event with the map type if the base has not finished in time. Exit always
 * adds PATH_FOUND, and adds HAVE_ENEMY_BUILDING only when no path failure is recorded and the
 * enemy is not a castle.
 */
using System.Collections.Generic;

using UnityEngine;
using Pathfinding;


public class HidenSiegeAgentPickEnemyBuilding : PickEnemyBuilding
{
    float m_currentTimeToFail = 0;
    /// <summary>
    /// Timeout in seconds of accumulated frame time.
    /// </summary>
    float m_timeToFail = 10;

    public static HidenSiegeAgentPickEnemyBuilding Instance()
    {
        return new HidenSiegeAgentPickEnemyBuilding();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_currentTimeToFail = 0;
        m_additionalRadius = 0;
        baseAgent.RemoveCondition(Conditions.CAN_ATTACK);
        m_agent = baseAgent as Agent;
        m_agent.ResetEnemyObject();

        base.Enter(baseAgent);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // For example, at 30 fps the timeout is reached after about 300 frames.
        m_currentTimeToFail += Time.deltaTime;
        if (m_currentTimeToFail >= m_timeToFail)
        {
            Debug.LogError("Сюда не должно заходить, видимо где то в PickEnemyBuilding null вылетел");
            string eventName = "hiden_siege_agent_fail";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "fail", NewGameSettings.s_currentGameSettings.mapType.ToString () }
            };

            // The event carries the current map type so failures can be grouped by map.
            UnityEngine.Analytics.AnalyticsEvent.Custom(eventName, parameters);
            return TaskStatus.FAILED;
        }

        return base.Update(baseAgent);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);

        baseAgent.RemoveCondition(Conditions.HAVE_ENEMY_BUILDING);
        // A castle as enemy is treated as a path failure, so HAVE_ENEMY_BUILDING is not granted.
        if (m_agent.enemy && m_agent.enemy is BaseBuilding && ((BaseBuilding)m_agent.enemy).type == BuildingType.CASTLE)
        {
            m_pathFail = true;
        }

        baseAgent.AddCondition(Conditions.PATH_FOUND);
        if (!m_pathFail) 
            baseAgent.AddCondition(Conditions.HAVE_ENEMY_BUILDING);

    }

    protected override List<BaseBuilding> buildingToPickFrom 
    {
        get
        {
            List<BaseBuilding> buildings = new List<BaseBuilding>();
            // The list always holds exactly one entry, whatever the map returns as main target.
            buildings.Add(Map.instance.GetMainTarget());
            return buildings;
        }
    }
}
