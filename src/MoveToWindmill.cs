/*
 * Walks a miller at half speed to the windmill it works at. It fails with a work reset if the
 * workplace is gone, and fails if the windmill is null or dead after the base move step. Exit sets
 * the speed multiplier back to 1.
 */
using UnityEngine;

public class MoveToWindmill : WorkerMove
{
    private WorkerAgent m_worker;
    private Windmill m_windmill;
    public static MoveToWindmill Instance()
    {
        return new MoveToWindmill();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_worker = agent as WorkerAgent;

        // The workplace must be a Windmill; otherwise m_windmill is null and Enter throws on its
        // transform.
        m_windmill = m_worker.workPlace as Windmill;

        m_worker.SetMoveSpeedMultiplier(0.5f);

        m_worker.SetTargetPos(m_windmill.transform.position, true);

        m_worker.PlayWalkAnim();
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if(m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        TaskStatus ts = base.Update(agent);

        if(m_windmill == null || m_windmill.dead)
        {
            return TaskStatus.FAILED;
        }

        return ts;
    }

    public override void OnInterrupt(BaseAgent agent)
    {
        // Dropping MILLER on interrupt resets the miller branch; normal speed is restored here.
        agent.RemoveCondition(Conditions.MILLER);
        m_worker.SetMoveSpeedMultiplier(1f);
        base.OnInterrupt(agent);
    }

    public override void Exit(BaseAgent agent)
    {
        m_worker.SetMoveSpeedMultiplier(1f);
        base.Exit(agent);
    }
}
