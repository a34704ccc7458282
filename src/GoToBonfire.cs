/*
 * Moves a worker to a random spot near the castle bonfire that no free worker already holds. Enter
 * picks the spot. Update runs the inherited move, or fails if there was no castle. OnCompleted
 * adds WORKER_STAND_NEAR_BONFIRE, which StandNearBonfire clears on exit.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class GoToBonfire : WorkerMove
{
    List<WorkerAgent> m_freeWorkers = new List<WorkerAgent>();
    bool m_isFail;
    WorkerAgent m_worker;

    public static GoToBonfire Instance()
    {
        return new GoToBonfire();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        m_isFail = false;
        m_worker = baseAgent as WorkerAgent;
        m_freeWorkers = WorkerManager.instance.GetFreeWorkers();

        if (Castle.instance == null)
        {
            m_isFail = true;
            return;
        }

        int maxAttempts = 20;
        Vector3 pos = Castle.instance.bonfirePosition;
        Vector3 targetPos = Vector3.zero;

        // Up to 20 tries are made, with the counter dropping before each draw. If every candidate
        // clashes, the last one is still used.
        do
        {
            maxAttempts--;
            targetPos = pos + HandyFunctions.XYtoXYZ(Random.insideUnitCircle.normalized) * Random.Range(Castle.instance.minBonfireRadius, Castle.instance.maxBonfireRadius);
            targetPos.y = TerrainEditor.instance.terrain.SampleHeight(targetPos);
        }
        while (!IsPosFree(targetPos) && maxAttempts > 0);

        m_worker.GoToBonfire(targetPos);
    }

    public override void OnCompleted(BaseAgent baseAgent)
    {
        base.OnCompleted(baseAgent);

        baseAgent.AddCondition(Conditions.WORKER_STAND_NEAR_BONFIRE);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_isFail)
        {
            return TaskStatus.FAILED;
        }

        return base.Update(baseAgent);
    }

    /// <summary>
    /// A spot is taken when it lies within 0.2 units of any free worker's bonfirePosition: a spot
    /// 0.15 away is rejected and one 0.25 away is accepted.
    /// </summary>
    bool IsPosFree(Vector3 pos)
    {
        foreach (WorkerAgent freeWorker in m_freeWorkers)
        {
            if (Vector3.Magnitude(freeWorker.bonfirePosition - pos) < 0.2f)
                return false;
        }

        return true;
    }
}
