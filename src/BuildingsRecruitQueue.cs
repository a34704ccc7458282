/*
 * Serves only workers without BUILDER_24_7, and only buildings whose WorkingPlace has a free
 * place.
 */
using UnityEngine;

public class BuildingsRecruitQueue : BuildingsQueue
{
    protected override void Start()
    {
        base.Start();
        m_type = BuildingsQueueType.RECRUIT;
    }

    protected override bool IsWorkerFree(WorkerAgent worker)
    {
        bool free = base.IsWorkerFree(worker);

        if(free)
        {
            if(worker.HaveCondition(Conditions.BUILDER_24_7))
            {
                free = false;
            }
        }

        return free;
    }

    protected override bool IsNeedWorker(BaseBuilding building)
    {
        // Replaces the base rule entirely, so builders on the way and build progress are not
        // checked here.
        return building.GetComponent<WorkingPlace>().haveFreePlace;
    }


}
