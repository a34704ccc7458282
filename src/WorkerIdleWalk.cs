/*
 * Walks a worker slowly, at 0.3 speed, to a random point of the map cell it stands in, with
 * automatic repathing on. Exit turns repathing off and restores the base speed.
 */
using UnityEngine;

public class WorkerIdleWalk : WorkerMove
{
    WorkerAgent m_worker;

    public static WorkerIdleWalk Instance()
    {
        return new WorkerIdleWalk();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_worker = baseAgent as WorkerAgent;
        baseAgent.navAI.useAutoRepath = true;

        m_worker.SetMoveSpeedMultiplier(0.3f);
        m_worker.PlayWalkAnim();

        MapCell cell = Map.instance.GetCell(m_worker.position);
        // The random point is offset by the cell position, and its height is taken from the
        // terrain.
        Vector3 target = cell.GetRandomPoint() + cell.position;
        target.y = TerrainEditor.instance.terrain.SampleHeight(target);
        m_worker.SetTargetPos(target);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.navAI.useAutoRepath = false;
        ((WorkerAgent)baseAgent).SetBaseMoveSpeed();
    }
}
