/*
 * Walks a worker at 0.3 speed to a point just in front of its workplace, failing with a work reset
 * if the workplace is gone. Speed is restored on interrupt and on exit.
 */
using UnityEngine;

public class MoveToPointInFromOfBuilding : Move
{
    private WorkerAgent m_worker;
    private FishingHouse m_building;

    public static MoveToPointInFromOfBuilding Instance()
    {
        return new MoveToPointInFromOfBuilding();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_worker = agent as WorkerAgent;

        m_worker.SetMoveSpeedMultiplier(0.3f);

        m_worker.PlayWalkAnim();

        FindNextPoint();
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

        m_worker.SetBaseMoveSpeed(false);
    }

    private void FindNextPoint()
    {
        Vector3 point = Vector3.zero;

        // At most 10 samples are taken; if all of them fall outside the cell's rounded area, the
        // last one is used anyway.
        int failSafeCounter = 10;

        do
        {
            // The point lies half the building's combat depth plus 1.5 units along its forward
            // axis, shifted by up to 1 unit. With m_combatSizeZ 4, that is 3.5 units ahead.
            point = m_worker.workPlace.position + m_worker.workPlace.transform.forward * (m_worker.workPlace.m_combatSizeZ / 2.0f + 1.5f) + HandyFunctions.XYtoXYZ(Random.insideUnitCircle, 0.0f) * 1.0f;
            failSafeCounter--;
        }
        while (!m_worker.workPlace.cell.IsPointInCell(point, MapCell.CellAreaType.OUTSIDE_ROUNDED) && failSafeCounter > 0);

        m_worker.SetTargetPos(point, true);
    }
}
