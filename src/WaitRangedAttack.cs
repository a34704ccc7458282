/*
 * Holds a ranged agent in place and turns it toward its enemy until it may shoot. Enter plays the
 * combat stand animation, locks the agent's position and randomizes its attack time. Update fails
 * if the enemy is gone or in its home, if the ranged attack may not continue, if a wall or tower
 * has an enemy ladder in radius, if the enemy is inside a tower, or if a non-building enemy is out
 * of range. Otherwise it completes with ATTACK_TIME when the agent faces within 5 degrees and
 * attackTime is set, or else keeps turning. OnFailed clears the enemy.
 */
using UnityEngine;

public class WaitRangedAttack : BaseTask
{
    protected Agent m_agent;

    public static WaitRangedAttack Instance()
    {
        return new WaitRangedAttack();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_agent = (Agent)(baseAgent);
        m_agent.PlayAnimation(AgentAnimationType.COMBAT_STAND, 0.0f, 1.0f, 0.25f);
        m_agent.LockInPositionForCombat();
        m_agent.RandomAttackTime();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_agent.EnemyDeadOrNull() || m_agent.EnemyInHome() || !m_agent.canContinueRangedAttack)
        {
            return TaskStatus.FAILED;
        }

        if (m_agent.enemy is BaseWallSegment || m_agent.enemy is Tower)
        {
            if (m_agent.HaveCondition(Conditions.ENEMY_HAVE_LADDER_IN_RADIUS))
            {
                return TaskStatus.FAILED;
            }
        }

        if(m_agent.enemy.HaveCondition(Conditions.INSIDE_TOWER))
        {
            return TaskStatus.FAILED;
        }

        var pos = m_agent.enemy.position - m_agent.position;
        // Range is the magnitude of the XYZtoXY projection of the offset; buildings skip this
        // test.
        if (HandyFunctions.XYZtoXY(pos).magnitude > m_agent.attackRadius && !(m_agent.enemy is BaseBuilding))
        {
            return TaskStatus.FAILED;
        }

        var forward = (Vector3)HandyFunctions.XYZtoXY(m_agent.forward);
        // An enemy 4 degrees off with attackTime set completes the task; one 6 degrees off keeps
        // the agent turning.
        if (Mathf.Abs(HandyFunctions.AngleBetweenVector(HandyFunctions.XYZtoXY(pos), forward)) < 5 && m_agent.attackTime)
        {
            m_agent.AddCondition(Conditions.ATTACK_TIME);
            return TaskStatus.COMPLETED;
        }

        float angularSpeed = 0.5f;
        // Siege bases turn at 0.1 instead of 0.5.
        if (m_agent.isSiegeBase)
        {
            angularSpeed = 0.1f;
        }

        m_agent.RotateTowards(m_agent.enemy.position, angularSpeed);
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        Agent agent = (Agent)(baseAgent);

        // The flag is set back to true on exit, so the next run of this task does not fail
        // straight away on a stale value.
        agent.canContinueRangedAttack = true;
        agent.ReleaseCombatLockWithDelay();
    }

    public override void OnFailed(BaseAgent baseAgent)
    {
        base.OnFailed(baseAgent);
        ((Agent)(baseAgent)).ResetEnemyObject();
    }

}
