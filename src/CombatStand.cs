/*
 * Holds a combat agent locked in place in a combat stance and turns it toward the first enemy
 * while it may attack enemies in its aggro radius. The task fails once the agent can engage an
 * enemy, and completes after more than one second with nothing to face, clearing the alarmed state
 * on completion.
 */
using UnityEngine;
using Pathfinding.RVO;
using UnityEngine.Rendering;

public class CombatStand : BaseTask
{
    float m_time;

    public static CombatStand Instance()
    {
        return new CombatStand();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_time = 0;

        Agent ht = (Agent)baseAgent;
        ht.LockInPositionForCombat();
        ht.ResetRVORadius();
        if (baseAgent.animator)
            baseAgent.animator.PlayAnim(AgentAnimationType.COMBAT_STAND);
        // COMBAT_ALLARMED outlasts Exit and is cleared only in OnCompleted, so a failed stand
        // leaves the agent alarmed.
        ht.AddCondition(Conditions.COMBAT_ALLARMED);
        ht.AddCondition(Conditions.IN_COMBAT_STAND);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        Agent ht = (Agent)baseAgent;
        if (ht.canEngageEnemy)
        {
            return TaskStatus.FAILED;
        }

        if (ht.enemies.Count > 0 && ht.canAttackEnemiesInAgroRadius)
        {
            ht.RotateTowards(ht.enemies[0].position, 1f);
            // Any enemy it can face restarts the one-second calm timer.
            m_time = 0;
        }
        else
        {
            m_time += Time.deltaTime;
            if (m_time > 1f)
            {
                return TaskStatus.COMPLETED;
            }
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        Agent ht = (Agent)baseAgent;
        ht.ReleaseCombatLockWithDelay();
        ht.RemoveCondition(Conditions.IN_COMBAT_STAND);
    }

    public override void OnCompleted(BaseAgent baseAgent)
    {
        baseAgent.RemoveCondition(Conditions.COMBAT_ALLARMED);
    }
}
