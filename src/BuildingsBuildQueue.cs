/*
 * Sends workers to buildings that are not yet built. When any candidate holds BUILDER_24_7, only
 * such workers stay in the path search.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class BuildingsBuildQueue : BuildingsQueue
{
    protected override void Start()
    {
        base.Start();
        m_type = BuildingsQueueType.BUILDING;
    }

    protected override void AdditionalWorkerFilter(List<WorkerAgent> workers)
    {
        bool have24workerbuilder = false;

        foreach(WorkerAgent worker in workers)
        {
            if (worker.HaveCondition(Conditions.BUILDER_24_7))
            {
                have24workerbuilder = true;
            }
        }

        if(have24workerbuilder)
        {
            // The index steps back after RemoveAt so that the element shifted into slot i is also
            // checked; e.g. with [A, B, C], removing A makes B the new slot 0.
            for (int i = 0; i < workers.Count; i++)
            {
                if (!workers[i].HaveCondition(Conditions.BUILDER_24_7))
                {
                    workers.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    protected override bool IsNeedWorker(BaseBuilding building)
    {
        return base.IsNeedWorker(building) && !building.builded;
    }
}
