/*
 * Serves only workers with BUILDER_24_7. A building qualifies when the base rules hold and it is
 * below full health.
 */
using Pathfinding;
using UnityEngine;

public class BuildingsRepairQueue : BuildingsQueue
{
    protected override void Start()
    {
        base.Start();
        m_type = BuildingsQueueType.REPAIR;
    }

    protected override bool IsWorkerFree(WorkerAgent worker)
    {
        bool free = base.IsWorkerFree(worker);
        
        if (free)
        {
            // This is the reverse of the recruit queue's rule.
            if (!worker.HaveCondition(Conditions.BUILDER_24_7))
            {
                free = false;
            }
        }

        return free;
    }

    protected override bool IsNeedWorker(BaseBuilding building)
    {
        return base.IsNeedWorker(building) && !building.fullHealth;
    }
}
