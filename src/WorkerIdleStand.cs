/*
 * An idle stand that tags the worker WORKER_IDLE_STAND while active and completes after a random 2
 * to 3 seconds, unless a subclass makes it infinite. Exit removes the tag and, for BUILDER_24_7
 * workers, also removes WORKER_MOVE_WHILE_WORKING.
 */
using UnityEngine;

public class WorkerIdleStand : Stand
{
    float m_standTime;
    protected bool m_infiniteStand;

    public static WorkerIdleStand Instance()
    {
        return new WorkerIdleStand();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_infiniteStand = false;
        m_standTime = Random.Range(2f, 3f);
        baseAgent.AddCondition(Conditions.WORKER_IDLE_STAND);
    }
    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // The inherited status stands unless the timer has run out.
        TaskStatus status = base.Update(baseAgent);

        if (!m_infiniteStand)
        {
            m_standTime -= Time.deltaTime;

            if (m_standTime <= 0f)
                status = TaskStatus.COMPLETED;
        }

        return status;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.RemoveCondition(Conditions.WORKER_IDLE_STAND);

        if (baseAgent.HaveCondition(Conditions.BUILDER_24_7))
            baseAgent.RemoveCondition(Conditions.WORKER_MOVE_WHILE_WORKING);
    }
}
