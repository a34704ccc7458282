/*
 * Keeps an idle builder waiting half a second for a next building. A BUILDER_24_7 worker completes
 * at once. Other workers, after the wait, fail if WORKER_INTERRUPT is set, and otherwise are
 * flagged for new work, reset and completed. Exit clears WORKER_READY_FOR_WORK.
 */
using UnityEngine;

public class WaitNextBuildingForBuild : WorkerIdleInfStand
{
    float m_currentTime;
    float m_waitTime;
    WorkerAgent m_worker;

    public static WaitNextBuildingForBuild Instance()
    {
        return new WaitNextBuildingForBuild();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        m_currentTime = 0;
        m_waitTime = 0.5f;

        m_worker = baseAgent as WorkerAgent;

        // Marks the worker idle for the whole wait.
        m_worker.AddCondition(Conditions.WORKER_IDLE);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_worker.HaveCondition(Conditions.BUILDER_24_7))
            return TaskStatus.COMPLETED;

        m_currentTime += Time.deltaTime;

        if (m_currentTime >= m_waitTime)
        {
            if (m_worker.HaveCondition(Conditions.WORKER_INTERRUPT))
            {
                return TaskStatus.FAILED;
            }
            else
            {
                m_worker.AddCondition(Conditions.WORKER_NEED_CHANGE_WORK);
                m_worker.ResetWork();
                return TaskStatus.COMPLETED;
            }
        }

        // Until the wait ends, the inherited stand decides the status.
        return base.Update(baseAgent);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);

        m_worker.RemoveCondition(Conditions.WORKER_READY_FOR_WORK);
    }
}
