/*
 * Walks a farm worker at half speed to a random point around its Farm, chosen by the farm for this
 * worker, with auto repath on during the move. The workplace is checked each frame, and a dead or
 * missing one resets the work and fails the task.
 */
using UnityEngine;

public class MoveToPointNearFarm : WorkerMove
{
    private WorkerAgent m_worker;

    public static MoveToPointNearFarm Instance()
    {
        return new MoveToPointNearFarm();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_worker = agent as WorkerAgent;

        // The workplace must be a Farm, or the call below throws on null.
        Farm farm = m_worker.workPlace as Farm;
        
        m_worker.navAI.useAutoRepath = true;

        m_worker.SetMoveSpeedMultiplier(0.5f);

        m_worker.SetTargetPos(farm.GetRandomPointInAroundFarm(m_worker), false);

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
    public override void OnInterrupt(BaseAgent agent)
    {
        base.OnInterrupt(agent);

        m_worker.SetBaseMoveSpeed(false);
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);

        // Speed is restored on interrupt and on a normal exit.
        m_worker.SetBaseMoveSpeed(false);
        // Auto repath is switched off only on a normal exit, not on an interrupt.
        m_worker.navAI.useAutoRepath = false;
    }
}
