/*
 * Does nothing on enter or exit and never finishes, so it runs until something else replaces it.
 */
using UnityEngine;

public class HidenSiegeAgentIdle : BaseTask
{
    public static HidenSiegeAgentIdle Instance()
    {
        return new HidenSiegeAgentIdle();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {

    }
}
