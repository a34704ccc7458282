/*
 * Stops the agent as SiegeCantMove does, clears SIEGE_NEED_AGENT_IN_PLACE and releases the
 * ladder's agents. Update always returns NOT_COMPLETED, and Exit restores movement through the
 * base.
 */
using UnityEngine;

public class SiegeLadderInactive : SiegeCantMove
{
    public static SiegeLadderInactive Instance()
    {
        return new SiegeLadderInactive();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        
        (baseAgent as SiegeLadderBase).RemoveCondition(Conditions.SIEGE_NEED_AGENT_IN_PLACE);
        (baseAgent as SiegeLadderBase).ReleaseAgents();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
    }
}
