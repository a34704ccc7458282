/*
 * Keeps an agent standing by its siege engine, facing along the siege's forward direction. Update
 * takes Stand's status and overrides it. It fails when the siege is null, dead or near a wall with
 * a graph update, freeing the agent's place in the last two cases. It completes once the agent
 * loses NEAR_SIEGE. Exit clears STAND_NEAR_SIEGE and constrains the agent back inside the
 * navigation graph.
 */
using UnityEngine;

public class StandNearSiege : Stand
{
    private Agent m_agent;

    public static StandNearSiege Instance()
    {
        return new StandNearSiege();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);
        m_agent = agent as Agent;
        m_useLookAim = true;
        m_lookAim = m_agent.siege.forward;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        TaskStatus baseStatus = base.Update(baseAgent);
        // The checks run in order, so a dead siege frees the agent's place even if it is also near
        // a wall.
        if (m_agent.siege == null)
        {
            baseStatus = TaskStatus.FAILED;
        }
        else if (m_agent.siege.dead)
        {
            m_agent.siege.FreeAgentPlace(m_agent);
            baseStatus = TaskStatus.FAILED;
        }
        else if (m_agent.siege.siegeNearWallAndGraphUpdate)
        {
            m_agent.siege.FreeAgentPlace(m_agent);
            baseStatus = TaskStatus.FAILED;
        }
        else if (!baseAgent.HaveCondition(Conditions.NEAR_SIEGE))
        {
            baseStatus = TaskStatus.COMPLETED;
        }

        return baseStatus;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.RemoveCondition(Conditions.STAND_NEAR_SIEGE);
        m_agent.ConstrainInsideGraph();
    }
}
