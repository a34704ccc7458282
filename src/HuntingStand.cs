/*
 * Holds a hunter in place with the stand animation for a random 2 to 5 seconds, then completes. It
 * fails early, with a work reset, if the workplace is dead or gone. Movement is blocked in Enter
 * and allowed again in Exit, and an interrupt also clears the hunter's idle-move counter.
 */
using UnityEngine;

public class HuntingStand : BaseTask
{
    private float m_standTime;
    private WorkerAgent m_worker;

    private float m_standMax = 5.0f;
    private float m_standMin = 2.0f;

    public static HuntingStand Instance()
    {
        return new HuntingStand();
    }

    public override void Enter(BaseAgent agent)
    {
        m_worker = agent as WorkerAgent;

        m_standTime = m_standTime = Random.Range(m_standMin, m_standMax);

        agent.PlayAnimation(AgentAnimationType.STAND, 0.0f, 1.0f, 0.25f);

        agent.navAI.canMove = false;
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if (m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        m_standTime -= Time.deltaTime;

        if(m_standTime <= 0.0f)
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void OnInterrupt(BaseAgent agent)
    {
        m_worker.hunterCountMoveInIdle = 0;
    }
    public override void Exit(BaseAgent agent) 
    {
        agent.navAI.canMove = true;
    }
}
