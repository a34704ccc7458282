/*
 * Keeps a combat agent on its slot in a formation. Each tick it re-targets the formation position
 * for its id and switches to catch-up speed when far behind. It fails when the formation is lost
 * and completes when formation movement is no longer needed. Otherwise it ends on arrival only if
 * the formation has stopped and m_completeAfterReachTarget holds. Exit drops MOVE_IN_FORMATION and
 * restores base speed.
 */
using UnityEngine;
using Pathfinding.RVO;
using Pathfinding;


public class MoveInFormation : MoveCombatAgent
{
    #region Params
    /// <summary>
    /// Cleared in Enter for agents with a siege; such agents then end only through the condition
    /// checks.
    /// </summary>
    protected bool m_completeAfterReachTarget = true;
    #endregion

    //biases
    protected float m_baseMoveSpeed = 1;
    protected float m_catchupMoveSpeed = 1;
    //-----

    Agent m_agent;
    private float catchUpSpeedDistance = 1;
    bool linkedToSiege;

    public static MoveInFormation Instance()
    {
        return new MoveInFormation();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        m_agent = baseAgent as Agent;
        if (m_agent.siege)
            m_completeAfterReachTarget = false;

        baseAgent.AddCondition(Conditions.MOVE_IN_FORMATION);
        linkedToSiege = m_agent.HaveCondition(Conditions.AGENT_LINKED_TO_SIEGE);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (!baseAgent.HaveCondition(Conditions.HAVE_FORMATION))
        {
            return TaskStatus.FAILED;
        }
        if (!baseAgent.HaveCondition(Conditions.NEED_MOVE_IN_FORMATION))
        {
            return TaskStatus.COMPLETED;
        }


        TaskStatus status = base.Update(baseAgent);
        if (m_completeAfterReachTarget
            && (status == TaskStatus.COMPLETED)
            && m_agent.formation.stopped
            )
        {
            return status;
        }

        m_agent.SetTargetPos(m_agent.formation.GetPosition(m_agent.formationPosId), false);

        float remDist = m_agent.navAI.remainingDistance;

        // Catch-up starts beyond 1 unit for agents linked to a siege and beyond 2.5 otherwise; for
        // example, 1.8 units remaining gives catch-up speed only when linked.
        catchUpSpeedDistance = linkedToSiege ? 1f : 2.5f;

        if (remDist > catchUpSpeedDistance)
            m_agent.SetCatchupMoveSpeed();
        else
            m_agent.SetBaseMoveSpeed();
        

        // Reaching a slot in a moving formation is not the end; the task keeps following.
        if (status == TaskStatus.COMPLETED)
            return TaskStatus.NOT_COMPLETED;
        return status;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.RemoveCondition(Conditions.MOVE_IN_FORMATION);
        ((Agent)baseAgent).SetBaseMoveSpeed(false);
    }
}
