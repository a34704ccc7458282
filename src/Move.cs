/*
 * Base movement task. Enter starts the run animation and automatic repathing. Update blends the
 * run animation and completes once a found path has been followed to its end. Exit turns repathing
 * off and clears the move request conditions. Subclasses set the destination; Move only watches
 * for arrival.
 */
using UnityEngine;

public class Move : BaseTask
{
    protected bool m_playRunAnimOnEnter = true;
    protected bool m_updateRunAnimBlend = true;

    public static Move Instance()
    {
        return new Move();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        // Reset on every Enter, so a subclass that turns blending off must do so after calling
        // base Enter.
        m_updateRunAnimBlend = true;
        if (m_playRunAnimOnEnter)
            PlayRunAnim(baseAgent);

        baseAgent.needAutoRepath = true;
        baseAgent.RemoveCondition(Conditions.NEED_MOVE_TO_INPUT_POSITION);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_updateRunAnimBlend)
            baseAgent.UpdateRunAnimBlend();

        if (baseAgent.pathFound && baseAgent.navAI.reachedEndOfPath)
        {
            baseAgent.RemoveCondition(Conditions.CAN_ATTACK_WHILE_MOVING);
            return TaskStatus.COMPLETED;
        }
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        // A move started by user input skips OnSomeMoveTaskExit even when NEED_MOVE_TO_TARGET is
        // still set.
        if (!baseAgent.HaveCondition(Conditions.WORKER_MOVE_FROM_USER_INPUT))
        {
            if (baseAgent.HaveCondition(Conditions.NEED_MOVE_TO_TARGET))
                baseAgent.OnSomeMoveTaskExit();
        }

        baseAgent.needAutoRepath = false;
        baseAgent.RemoveCondition(Conditions.NEED_MOVE_TO_INPUT_POSITION);
        baseAgent.RemoveCondition(Conditions.NEED_MOVE_FROME_PLACED_BUILDING);
    }

    public override void OnCompleted(BaseAgent baseAgent)
    {
        // These are cleared only on completion, so a failed or interrupted move keeps
        // NEED_MOVE_TO_TARGET.
        baseAgent.RemoveCondition(Conditions.NEED_MOVE_TO_TARGET);
        baseAgent.RemoveCondition(Conditions.WORKER_MOVE_FROM_USER_INPUT);
        baseAgent.OnMoveCompleted();
    }

    protected void PlayRunAnim(BaseAgent baseAgent)
    {
        baseAgent.PlayRunAnim();
    }
}
