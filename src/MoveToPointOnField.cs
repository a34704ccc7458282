/*
 * Walks a worker at half speed, with auto repath on, to a random point inside its FarmWheat field.
 * It fails with a work reset once the workplace is dead or gone. Exit restores base speed and
 * switches auto repath off.
 */
using UnityEngine;

public class MoveToPointOnField : WorkerMove
{
    private WorkerAgent m_worker;

    public static MoveToPointOnField Instance()
    {
        return new MoveToPointOnField();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_worker = agent as WorkerAgent;
        
        m_worker.navAI.useAutoRepath = true;

        // The workplace must be a FarmWheat; otherwise farm is null and Enter throws.
        FarmWheat farm = m_worker.workPlace as FarmWheat;

        m_worker.SetMoveSpeedMultiplier(0.5f);

        m_worker.SetTargetPos(farm.GetRandomPointInField(), false);

        m_worker.PlayWalkAnim();
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if(m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        return base.Update(agent);

    }
    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);

        m_worker.SetBaseMoveSpeed(false);

        m_worker.navAI.useAutoRepath = false;
    }
}
