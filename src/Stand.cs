/*
 * Stops the agent in place with navigation movement off and can play the stand animation, while
 * the LookAtTarget base keeps running. Update fails once NEED_MOVE_TO_TARGET is set and otherwise
 * never ends. Exit turns movement back on.
 */
using UnityEngine;

public class Stand : LookAtTarget
{
    /// <summary>
    /// Subclasses can set this to false to skip the stand animation in Enter.
    /// </summary>
    protected bool m_playStandAnim = true;
    
    public static Stand Instance()
    {
        return new Stand();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        
        bool pathFound = baseAgent.pathFound;

        baseAgent.StopInPosition();
        
        baseAgent.EnableNavAIMovement(false);

        if (m_playStandAnim)
        {
            baseAgent.PlayStandAnim();
        }
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        base.Update(baseAgent);
        
        if (baseAgent.HaveCondition(Conditions.NEED_MOVE_TO_TARGET))
        {
            return TaskStatus.FAILED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        baseAgent.EnableNavAIMovement(true);
    }
}
