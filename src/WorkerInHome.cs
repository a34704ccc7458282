/*
 * A stand that never completes by itself and keeps the worker at home. Enter clears GO_HOME, and
 * Exit clears the WORKER_IN_HOME condition that TeleportToHome added.
 */
using UnityEngine;

public class WorkerInHome : Stand
{
    Agent m_agent;

    public static WorkerInHome Instance()
    {
        return new WorkerInHome();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_agent = baseAgent as Agent;
        m_agent.RemoveCondition(Conditions.GO_HOME);
    }


    public override TaskStatus Update(BaseAgent baseAgent)
    {
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        m_agent.RemoveCondition(Conditions.WORKER_IN_HOME);
    }
}
