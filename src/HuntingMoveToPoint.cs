/*
 * Runs a hunter to a random point within 8 units of itself inside its workplace cell, and on
 * arrival may add READY_TO_HUNT. Each move raises hunterCountMoveInIdle, which drives that roll,
 * and an interrupt sets the counter back to 0.
 */
using UnityEngine;

public class HuntingMoveToPoint : WorkerMove
{
    private WorkerAgent m_worker;
    private MapCell m_cell;

    public static HuntingMoveToPoint Instance()
    {
        return new HuntingMoveToPoint();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_worker = agent as WorkerAgent;
        m_cell = m_worker.workPlace.cell;

        GoToNextPoint();
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if (m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        TaskStatus ts = base.Update(agent);

        if(ts == TaskStatus.COMPLETED)
        {
            // The chance is (count + 1) / 10: a count of 0 gives 0.1 and a count of 4 gives 0.5. A
            // count of 10 or more gives a value above 1, which always passes because Random.value
            // never exceeds 1.
            if(Random.value < (m_worker.hunterCountMoveInIdle + 1) / 10.0f)
            {
                agent.AddCondition(Conditions.READY_TO_HUNT);
            }
        }

        return ts;
    }

    public override void OnInterrupt(BaseAgent agent)
    {
        m_worker.hunterCountMoveInIdle = 0;
    }
    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);

    }

    private void GoToNextPoint()
    {
        Vector3 point = Vector3.zero;

        // Samples again until the point lands in the cell's rounded area; there is no cap on
        // retries.
        do
        {
            point = m_worker.transform.position + HandyFunctions.XYtoXYZ(Random.insideUnitCircle, 0.0f) * 8.0f;
        }
        while (!m_cell.IsPointInCell(point, MapCell.CellAreaType.OUTSIDE_ROUNDED));

        m_worker.SetTargetPos(point, false);
        m_worker.PlayRunAnim();

        // Raises the counter read by the READY_TO_HUNT roll in Update.
        m_worker.hunterCountMoveInIdle += 200;
    }
}
