/*
 * Moves an agent to a free place at its linked siege unit and locks it there. Enter reserves the
 * place, turns RVO off and raises the speed. Update re-targets the place every tick until the
 * agent is within 0.1 units or the base Move finishes, then locks the agent in. Interrupt and
 * failure release the reservation, and Exit restores normal speed.
 */
using UnityEngine;
using Pathfinding;
using Pathfinding.RVO;


public class GoToSiege : Move
{
    Agent m_agent;
    SiegeAgentPlace m_place;

    public static GoToSiege Instance()
    {
        return new GoToSiege();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        m_agent = baseAgent as Agent;
        
        if (m_agent.siege != null)
        {
            // Reserves the place for this agent on entry, before it starts moving.
            m_place = m_agent.siege.GetFreeAgentPlace();
            m_place.SetAgent(m_agent);
            m_agent.SetTargetPos(m_place.position, false);
            m_agent.DisableRVO();
            // Runs at 1.5 times normal speed until Exit sets the multiplier back to 1.
            m_agent.SetMoveSpeedMultiplier(1.5f);
            m_agent.ResetFormation();
        }
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_agent.siege == null || m_agent.siege.dead)
            return TaskStatus.FAILED;

        TaskStatus status = base.Update(baseAgent);
        if (baseAgent.pathFound && baseAgent.navAI.remainingDistance < 0.1f)
        {
            status = TaskStatus.COMPLETED;
        }
        if (status == TaskStatus.COMPLETED)
        {
            m_agent.siege.LockAgentInPlace(m_place, m_agent);
        }
        else
        {
            // Re-sets the target with an immediate search each tick, so the path follows the
            // place's current position.
            baseAgent.SetTargetPos(m_place.position, true);
        }
        return status;
    }

    public override void OnInterrupt(BaseAgent baseAgent)
    {
        m_place.ResetAgentWithCheck(m_agent);
        base.OnInterrupt(baseAgent);
    }

    

    public override void OnFailed(BaseAgent baseAgent)
    {
        m_place.ResetAgentWithCheck(m_agent);
        base.OnFailed(baseAgent);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        m_agent.SetMoveSpeedMultiplier(1f);
    }
}
