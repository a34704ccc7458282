/*
 * Runs a miner to a free place at the mine that its workplace's ResourceBuilding refers to, and
 * stores that place on the worker. Update fails if the workplace is gone or the worker lacks
 * WORKER_CAN_REACH_WORK_PLACE. On arrival it adds WORKER_MINER_NEAR_MINE, which Mining clears on
 * exit. Auto repath is on only for the move.
 */
using UnityEngine;

public class MoveToMine : WorkerMove
{
    private WorkerAgent m_worker;
    public static MoveToMine Instance()
    {
        return new MoveToMine();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_worker = agent as WorkerAgent;
        
        m_worker.navAI.useAutoRepath = true;

        // The workplace must carry a ResourceBuilding whose resource is a MiningResource;
        // otherwise the lookup or the cast throws.
        MiningResource resource = (MiningResource)m_worker.workPlace.GetComponent<ResourceBuilding>().resource;

        m_worker.SetMiningPlace(resource.GetFreePlace(m_worker.position));

        m_worker.SetTargetPos(m_worker.miningPlace.position, true);

        m_worker.PlayRunAnim();
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if(m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        if(!m_worker.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE))
        {
            return TaskStatus.FAILED;
        }

        TaskStatus ts = base.Update(agent);

        if(ts == TaskStatus.COMPLETED)
        {
            agent.AddCondition(Conditions.WORKER_MINER_NEAR_MINE);
        }

        return ts;
    }

    public override void OnInterrupt(BaseAgent agent)
    {
        base.OnInterrupt(agent);

        m_worker.SetBaseMoveSpeed(false);
    }
    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);

        m_worker.SetBaseMoveSpeed(false);
        
        m_worker.navAI.useAutoRepath = false;
    }
}
