/*
 * Holds an agent beside its siege engine with navigation movement off, turning it to match the
 * siege's facing until NEAR_SIEGE is cleared elsewhere; Exit turns navigation back on and
 * constrains the agent inside the graph.
 */
using UnityEngine;

public class MoveNearSiege : BaseTask
{
    private Agent m_agent;

    public static MoveNearSiege Instance()
    {
        return new MoveNearSiege();
    }
    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);
        m_agent = agent as Agent;
        agent.PlayRunAnim();
        m_agent.DisableRVO();
        m_agent.EnableNavAIMovement(false);
    }
    public override TaskStatus Update(BaseAgent baseAgent)
    {
        baseAgent.UpdateRunAnimBlend(false);
        if (m_agent.siege == null)
        {
            return TaskStatus.FAILED;
        }

        if (m_agent.siege.dead)
        {
            // Frees this agent's slot on the dead siege before failing.
            m_agent.siege.FreeAgentPlace(m_agent);
            return TaskStatus.FAILED;
        }
        if (!baseAgent.HaveCondition(Conditions.NEAR_SIEGE))
        {
            return TaskStatus.COMPLETED;
        }

        // A dot product of 0.995 is a gap of about 5.7 degrees between the two facings; smaller
        // gaps get no turn.
        if (Vector3.Dot(baseAgent.forward, m_agent.siege.forward) < 0.995f)
        {
            baseAgent.RotateTowardsAim(m_agent.siege.forward, 0.5f);
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.RemoveCondition(Conditions.MOVE_NEAR_SIEGE);
        m_agent.EnableNavAIMovement(true);
        m_agent.ConstrainInsideGraph();
    }
}
