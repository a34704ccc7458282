/*
 * Sends the agent toward the unit graph node of its final on-wall target position. Update fails if
 * that position is cleared, and completes once both HAVE_ON_WALL_PATH and PATH_FOUND hold.
 */
using UnityEngine;

public class ResumeOnWallPath : BaseTask
{
    private Agent m_agent; 
    
    public static ResumeOnWallPath Instance()
    {
        return new ResumeOnWallPath();
    }
    
    public override void Enter(BaseAgent baseAgent)
    {
        m_agent = (Agent)baseAgent;
        
        // finalTargetWallPosition is read without a null check here, so it has to be set before
        // the task starts.
        m_agent.SetTargetPos((Vector3)m_agent.finalTargetWallPosition.unitsGraphNode.position, true);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_agent.finalTargetWallPosition == null)
        {
            return TaskStatus.FAILED;
        }
        
        if (baseAgent.HaveCondition(Conditions.HAVE_ON_WALL_PATH) && baseAgent.HaveCondition(Conditions.PATH_FOUND))
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }
}
