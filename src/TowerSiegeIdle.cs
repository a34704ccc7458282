/*
 * Idle task for a siege tower; it never completes or fails on its own.
 */
using UnityEngine;

public class TowerSiegeIdle : BaseTask
{
    public static TowerSiegeIdle Instance()
    {
        return new TowerSiegeIdle();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        return TaskStatus.NOT_COMPLETED;
    }
}
