/*
 * Idle task for a trebuchet; it never completes or fails on its own.
 */
using UnityEngine;

public class TrebuchetIdle : BaseTask
{
    public static TrebuchetIdle Instance()
    {
        return new TrebuchetIdle();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        return TaskStatus.NOT_COMPLETED;
    }
}
