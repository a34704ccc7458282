/*
 * Walks a fisher at half speed to the spot its FishingHouse hands out. Enter first registers the
 * worker with the house and only then asks for that worker's position. An interrupt unregisters
 * the worker, while a normal exit keeps the registration and only restores speed and switches auto
 * repath off.
 */
using UnityEngine;

public class MoveToFishingPlace : WorkerMove
{
    private WorkerAgent m_worker;
    private FishingHouse m_building;

    public static MoveToFishingPlace Instance()
    {
        return new MoveToFishingPlace();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_worker = agent as WorkerAgent;
        
        m_worker.navAI.useAutoRepath = true;

        m_worker.SetMoveSpeedMultiplier(0.5f);

        m_worker.PlayWalkAnim();

        m_building = m_worker.workPlace as FishingHouse;

        // The worker is added here and removed only in OnInterrupt.
        m_building.AddFishman(m_worker);

        Vector3 point = m_building.GetFishmanPosition(m_worker);

        m_worker.SetTargetPos(point, false);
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

        m_building.RemoveFishman(m_worker);
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);

        m_worker.SetBaseMoveSpeed(false);

        m_worker.navAI.useAutoRepath = false;
    }
}
