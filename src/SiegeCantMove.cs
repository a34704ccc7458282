/*
 * Holds the agent still, with navigation movement off, for as long as SIEGE_CANT_MOVE is set, and
 * completes once it clears. Exit turns navigation movement back on.
 */
using UnityEngine;

public class SiegeCantMove : BaseTask
{
    public static SiegeCantMove Instance()
    {
        return new SiegeCantMove();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        baseAgent.EnableNavAIMovement(false);
        baseAgent.StopInPosition();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (!baseAgent.HaveCondition(Conditions.SIEGE_CANT_MOVE))
        {
            return TaskStatus.COMPLETED;
        }
        
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        baseAgent.EnableNavAIMovement(true);
    }
}
