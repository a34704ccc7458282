/*
 * Holds a melee agent next to its enemy until its attack time. Enter plays the combat stand
 * animation and locks the agent in position. Each Update runs a series of checks, any of which
 * fails the task. If none fail, the task completes with ATTACK_TIME when attackTime is set, and
 * otherwise the agent turns toward the enemy. Exit releases the lock with a delay. OnFailed and
 * OnInterrupt clear the enemy differently depending on whether the user picked it.
 */
using UnityEngine;

public class WaitMeleeAttack : BaseTask
{
    private Agent m_agent;

    public static WaitMeleeAttack Instance()
    {
        return new WaitMeleeAttack();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        // m_agent is set here and later read by ResetEnemy on failure or interrupt.
        m_agent = (Agent)(baseAgent);
        m_agent.PlayAnimation(AgentAnimationType.COMBAT_STAND, 0.0f, 1.0f, 0.25f);
        m_agent.LockInPositionForCombat();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        Agent agent = (Agent)(baseAgent);

        if (agent.EnemyDeadOrNull() || agent.EnemyInHome())
        {
            return TaskStatus.FAILED;
        }

        // Buildings are checked with IsAgentInAttackRadius, because the XZ distance test further
        // down skips them.
        if (agent.enemy is BaseBuilding && !agent.IsAgentInAttackRadius(agent.enemy))
        {
            return TaskStatus.FAILED;
        }

        if (agent.NeedAgrToAttakingEnemyWhileAttackBuilding())
        {
            return TaskStatus.FAILED;
        }

        // Walls and towers are dropped as enemies when an enemy ladder is in radius.
        if (agent.enemy is BaseWallSegment || agent.enemy is Tower)
        {
            if (agent.HaveCondition(Conditions.ENEMY_HAVE_LADDER_IN_RADIUS))
            {
                agent.ResetEnemyObject();
                return TaskStatus.FAILED;
            }
        }

        // A user-picked enemy is given up once it is no longer in the agent's enemies list.
        if (agent.HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK) && !agent.enemies.Contains(agent.enemy))
        {
            return TaskStatus.FAILED;
        }

        // Only the main agent at a building position may attack from it.
        if (agent.nearBuildingPosition && !agent.nearBuildingPosition.IsMainAgent(agent))
        {
            return TaskStatus.FAILED;
        }

        if (agent.enemy is Tower)
        {
            Tower enemyTower = (Tower)(agent.enemy);
            // An opened gate tower is no longer attacked, and the enemy is cleared.
            if (enemyTower.isGate && enemyTower.doorOpend)
            {
                agent.ResetEnemyObject();
                return TaskStatus.FAILED;
            }
        }

        var pos = agent.enemy.position - agent.position;
        // A height difference of 0.7 fails the task; 0.6 passes.
        if (Mathf.Abs(pos.y) > 0.65f)
        {
            return TaskStatus.FAILED;
        }

        // At an XZ distance of 2.5 with enemy radius 0.5 and attackRadius 1.8, the gap of 2.0
        // exceeds 1.8, so the task fails.
        if (HandyFunctions.MagnitudeXZ(pos) - agent.enemy.radius > agent.attackRadius && !(agent.enemy is BaseBuilding))
        {
            return TaskStatus.FAILED;
        }

        // Attack time is checked only after every range check has passed.
        if (agent.attackTime)
        {
            agent.AddCondition(Conditions.ATTACK_TIME);
            return TaskStatus.COMPLETED;
        }

        if (agent.enemy)
        {
            agent.RotateTowards(agent.enemy.position, 0.5f);
        }

        // The main-agent check runs again after turning.
        if (agent.nearBuildingPosition && !agent.nearBuildingPosition.IsMainAgent(agent))
        {
            return TaskStatus.FAILED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        Agent agent = (Agent)(baseAgent);

        agent.ReleaseCombatLockWithDelay();
    }

    public override void OnFailed(BaseAgent baseAgent)
    {
        ResetEnemy();
        base.OnFailed(baseAgent);
    }

    public override void OnInterrupt(BaseAgent baseAgent)
    {
        ResetEnemy();
        base.OnInterrupt(baseAgent);
    }

    private void ResetEnemy()
    {
        // A user-picked enemy keeps its enemy object and only loses ENEMY_IN_ATTACK_RADIUS; any
        // other enemy is reset.
        if (m_agent.HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK))
        {
            m_agent.RemoveCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);
        }
        else
        {
            m_agent.ResetEnemyObject();
        }
    }
}
