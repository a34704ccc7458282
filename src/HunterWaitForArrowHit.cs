/*
 * Keeps a hunter in combat stance for up to four seconds after a shot. It completes as soon as
 * HUNTER_NEED_GO_TO_SHOT_ANIMAL appears, and when time runs out it clears the target and fails.
 */
using UnityEngine;

public class HunterWaitForArrowHit : Stand
{
    float m_waitTime;

    public static HunterWaitForArrowHit Instance()
    {
        return new HunterWaitForArrowHit();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_playStandAnim = false;
        base.Enter(baseAgent);

        m_waitTime = 4f;
        baseAgent.PlayAnimation(AgentAnimationType.COMBAT_STAND, 0f,0);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        m_waitTime -= Time.deltaTime;

        // Checked before the timeout, so a hit reported on the last frame still counts.
        if (baseAgent.HaveCondition(Conditions.HUNTER_NEED_GO_TO_SHOT_ANIMAL))
            return TaskStatus.COMPLETED;

        if (m_waitTime < 0)
        {
            ((WorkerAgent)baseAgent).ResetEnemyObject();
            return TaskStatus.FAILED;
        }

        return base.Update(baseAgent);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
    }
}
