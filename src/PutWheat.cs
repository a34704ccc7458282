/*
 * Plays the take-wheat animation and completes after 1 second of accumulated frame time, about 60
 * updates at 60 frames per second. It fails with a work reset if the workplace is dead or gone.
 */
using UnityEngine;

public class PutWheat : BaseTask
{
    private float m_putTime = 1.0f;

    private float m_currentPutTime;

    private WorkerAgent m_worker;

    public static PutWheat Instance()
    {
        return new PutWheat();
    }

    public override void Enter(BaseAgent agent)
    {
        m_worker = agent as WorkerAgent;

        // Reset on Enter so every run waits the full second.
        m_currentPutTime = 0.0f;

        agent.PlayAnimation(AgentAnimationType.MAN_TAKE_WHEAT, 0.0f, 1.0f, 0.25f);
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if(m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        m_currentPutTime += Time.deltaTime;

        if(m_currentPutTime >= m_putTime)
        {
            return TaskStatus.COMPLETED;
        }
        
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);
    }
}
