/*
 * Sends the agent back to where it stood before combat, requests a path search at once, and clears
 * OUT_OF_STAND_POSITION. Update completes on its first call without waiting for the agent to
 * arrive.
 */
using UnityEngine;
using Pathfinding;

public class ReturnOnPosition : BaseTask
{
    
    public static ReturnOnPosition Instance()
    {
        return new ReturnOnPosition();
    }
    
    public override void Enter(BaseAgent baseAgent)
    {
        Agent agent = (Agent)baseAgent;
        
        agent.SetTargetPos(agent.GetPositionBeforeCombat());
        agent.navAI.SearchPath();
        
        agent.RemoveCondition(Conditions.OUT_OF_STAND_POSITION);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        return TaskStatus.COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
    }
}
