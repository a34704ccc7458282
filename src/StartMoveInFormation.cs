/*
 * Starts an agent moving to its formation slot. Enter requests a path to that slot with movement
 * paused, enables auto-repath and drops COMBAT_ALLARMED. Update waits for PATH_FOUND, and Exit
 * re-enables movement.
 */
using UnityEngine;

public class StartMoveInFormation : BaseTask
{
    public static StartMoveInFormation Instance()
    {
        return new StartMoveInFormation();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        Agent agent = (Agent)(baseAgent);

        agent.SetTargetPos(agent.formation.GetPosition(agent.formationPosId), true);
        // Movement stays off until Exit, which runs after PATH_FOUND completes the task, so the
        // agent does not set off before its path exists.
        agent.navAI.canMove = false;
        agent.needAutoRepath = true;
        agent.RemoveCondition(Conditions.COMBAT_ALLARMED);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        TaskStatus baseStatus = TaskStatus.NOT_COMPLETED;

        if (baseAgent.HaveCondition(Conditions.PATH_FOUND))
        {
            baseStatus = TaskStatus.COMPLETED;
        }

        return baseStatus;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        baseAgent.navAI.canMove = true;
    }

}
