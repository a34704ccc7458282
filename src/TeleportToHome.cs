/*
 * Aims a worker at its home, or at the map's main target if it has none, and clears WORKER_IDLE.
 * Once updates have accumulated m_teleportationTime seconds, it teleports the worker home and adds
 * WORKER_IN_HOME, which WorkerInHome clears on exit.
 */
using UnityEngine;

public class TeleportToHome : BaseTask
{
    private Agent m_agent;
    private float m_teleportationTime;
    private float m_currentTeleportationTime;

    public static TeleportToHome Instance()
    {
        return new TeleportToHome();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);
        m_currentTeleportationTime = 0f;
        m_agent = agent as Agent;
        m_agent.RemoveCondition(Conditions.WORKER_IDLE);
        WorkerAgent workerAgent = agent as WorkerAgent;

        if (workerAgent.home)
        {
            workerAgent.SetTargetPos(workerAgent.home.position, true);
        }
        else
        {
            workerAgent.SetTargetPos(Map.instance.GetMainTarget().position, true);
        }
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        m_currentTeleportationTime += Time.deltaTime;
        if (m_currentTeleportationTime >= m_teleportationTime)
        {
           ((WorkerAgent)m_agent).TeleportToHome();
            m_agent.AddCondition(Conditions.WORKER_IN_HOME);
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }
}
