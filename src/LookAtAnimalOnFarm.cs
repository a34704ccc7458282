/*
 * Keeps a farm worker standing for 5 to 10 seconds, turning toward the farm centre each frame,
 * then completes. Movement is switched off in Enter and back on in Exit, and an interrupt restores
 * base speed. If the workplace is dead or gone, the work is reset and the task fails.
 */
using UnityEngine;

public class LookAtAnimalOnFarm : BaseTask
{
    private WorkerAgent m_worker;

    private float m_timeToNextPoint;

    private Farm m_farm;

    public static LookAtAnimalOnFarm Instance()
    {
        return new LookAtAnimalOnFarm();
    }

    public override void Enter(BaseAgent agent)
    {
        m_worker = agent as WorkerAgent;

        // The workplace must be a Farm, because Update reads farmCenter from it every frame.
        m_farm = m_worker.workPlace as Farm;

        m_timeToNextPoint = Random.Range(5.0f, 10.0f);

        m_worker.EnableNavAIMovement(false);

        m_worker.PlayAnimation(AgentAnimationType.STAND, 0.0f, 1.0f, 0.25f);
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if(m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        m_timeToNextPoint -= Time.deltaTime;

        m_worker.RotateTowards(m_farm.farmCenter, 1.0f);

        if(m_timeToNextPoint <= 0.0f)
        {
            return TaskStatus.COMPLETED;
        }
        else
        {
            return TaskStatus.NOT_COMPLETED;
        }
    }

    public override void OnInterrupt(BaseAgent agent)
    {
        m_worker.SetBaseMoveSpeed(false);
    }

    public override void Exit(BaseAgent agent)
    {
        m_worker.EnableNavAIMovement(true);
    }
}
