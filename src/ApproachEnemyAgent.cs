/*
 * Moves an agent into attack range of its current enemy and completes once it is close enough, or
 * when a melee agent finds another enemy it can hit at once. Each Update checks again that the
 * enemy is alive, reachable on the agent's graph and within agro radius. It also fails if a
 * different attacker is hurting the agent nearby. Movement goes through UpdateTarget, which
 * throttles retargeting on wall paths. Failure or interruption clears the enemy, while completion
 * adds ENEMY_IN_ATTACK_RADIUS.
 */
using UnityEngine;
using Pathfinding;

public class ApproachEnemyAgent : MoveCombatAgent
{
    const float MAX_ENEMY_OFFSET = 0.2f;
    const float SQR_MAX_ENEMY_OFFSET = MAX_ENEMY_OFFSET * MAX_ENEMY_OFFSET;

    public new const float MAX_Y_DELTA = 0.65f;

    protected bool m_attackClosestEnemy = true;

    /// <summary>
    /// Enemy position at Enter, used as the target when the agent is on a wall path and the enemy
    /// has no wall position.
    /// </summary>
    Vector3 m_originalenemyPosition;
    /// <summary>
    /// Last target sent on a wall path. It is zero at Enter, so the first wall-path UpdateTarget
    /// retargets unless the target is within 0.2 of the origin.
    /// </summary>
    Vector3 m_lastEnemyPos;
    float m_closeEnemyCheckTime = 0;
    bool canStartAttackChecked = false;

    Vector3 m_initialEnemyPosition;

    /// <summary>
    /// While true, an orc ignores agro radius; cleared once the enemy moves more than
    /// m_maxOffsetFromInitialPosition from its Enter position.
    /// </summary>
    bool m_enemyInInitialPosition;
    bool m_approachEnemyWhileItInInitialPosition;
    float m_approachRadius;

    float m_maxOffsetFromInitialPosition = 5.0f;

    public static ApproachEnemyAgent Instance()
    {
        return new ApproachEnemyAgent();
    }
    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        if (ht.enemy == null)
            return;

        m_playRunAnimOnEnter = false;

        if(ht.faction == Factions.ORCS)
            ht.ResetFormation();

        m_lastEnemyPos = Vector3.zero;
        m_closeEnemyCheckTime = 0.25f;
        m_originalenemyPosition = ht.enemy.position;

        // The pre-combat position is saved only when OUT_OF_STAND_POSITION is not yet set, so
        // later approaches keep the first saved position.
        if(!ht.HaveCondition(Conditions.OUT_OF_STAND_POSITION))
        {
            ht.SavePositionBeforeCombat();
            ht.AddCondition(Conditions.OUT_OF_STAND_POSITION);
        }
        ht.AddCondition(Conditions.COMBAT_ALLARMED);

        m_initialEnemyPosition = ht.enemy.position;
        m_enemyInInitialPosition = true;
        if(ht.faction == Factions.ORCS)
            m_approachEnemyWhileItInInitialPosition = true;

        canStartAttackChecked = false;

        // Ranged agents stop short of full range: an attack radius of 10 gives an approach radius
        // of 8.
        m_approachRadius = ht.combatType == CombatType.MELEE ? ht.attackRadius : ht.attackRadius * 0.8f;
    }
    public override TaskStatus Update(BaseAgent baseAgent)
    {
        baseAgent.UpdateRunAnimBlend(false);

        var agent = (Agent)baseAgent;

        if (agent.EnemyDeadOrNull() || agent.EnemyInHome())
            return TaskStatus.FAILED;

        var graph = agent.mainGraphNode;
        var target = ((BaseAgent)agent.enemy).GetGraphNode(agent.mainGraphType);

        if (graph == null ||
            target == null)
            return TaskStatus.FAILED;


        if (!PathUtilities.IsPathPossible(graph, target))
            return TaskStatus.FAILED;

        var deltaY = Mathf.Abs(agent.position.y - agent.enemy.position.y);
        var distance = HandyFunctions.Distance2BetweenVector3(agent.position, agent.enemy.position);
        // Distance is measured to the enemy's edge: 3.0 to its centre with radius 0.5 gives 2.5.
        distance -= agent.enemy.radius;

        if(agent.HaveCondition(Conditions.TAKE_DAMAGE))
        {
            if(agent.lastEnemyThatHitMe != null &&  agent.lastEnemyThatHitMe != agent.enemy )
            {
                bool haveToCheck = true;
                if(agent.HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK) && 
                   !agent.enemies.Contains(agent.lastEnemyThatHitMe))
                {
                    haveToCheck = false;
                }
                if(haveToCheck)
                {
                    var distanceUntilAttacker = Vector3.Distance(agent.position, agent.lastEnemyThatHitMe.position);
                    // A melee agent reacts to an attacker up to 2.5 times its attack radius away,
                    // so an attack radius of 2 gives 5. Failing here also clears the current enemy
                    // through OnFailed.
                    var radius = ht.combatType == CombatType.MELEE ? agent.attackRadius * 2.5f : ht.attackRadius;
                    if (distanceUntilAttacker < radius)
                        return TaskStatus.FAILED;
                }
            }
        }

        if (m_approachEnemyWhileItInInitialPosition && m_enemyInInitialPosition)
        {
            if(Vector3.Distance(ht.enemy.position, m_initialEnemyPosition) > m_maxOffsetFromInitialPosition)
            {
                m_enemyInInitialPosition = false;
            }
        }
        // Agro radius is enforced only after the leash above ends; user-picked targets and
        // neutrals are never limited by it.
        if(!m_approachEnemyWhileItInInitialPosition || !m_enemyInInitialPosition)
        {
            if (!agent.HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK) && 
                  agent.faction != Factions.NEUTRALS && 
                  distance > agent.agroRadius)
              return TaskStatus.FAILED;
        }

        if (distance < m_approachRadius)
        {
            // Melee agents must also be within 0.65 vertically; ranged agents complete on distance
            // alone.
            if (agent.combatType == CombatType.RANGED || deltaY < MAX_Y_DELTA)
            {
                return TaskStatus.COMPLETED;
            }
        }
        // Run animation, combat lock release and the first target are done once, on the first
        // Update that finds the enemy out of range.
        if (!canStartAttackChecked)
        {
            PlayRunAnim( agent );
            agent.ReleaseCombatLockWithDelay();
            canStartAttackChecked = true;
            UpdateTarget(agent, agent.enemy.position);
        }

        // Every 0.25 seconds a melee agent checks for any enemy it can hit right now, switches to
        // it and completes immediately.
        if (m_attackClosestEnemy && 
            ht.combatType == CombatType.MELEE)
        {
            m_closeEnemyCheckTime -= Time.deltaTime;
            if (m_closeEnemyCheckTime < 0)
            {
                m_closeEnemyCheckTime = 0.25f;
                var enemyToAttack = agent.GetEnemyICanAttackRightNow();
                if (enemyToAttack != null)
                {
                    agent.SetEnemy(enemyToAttack);
                    return TaskStatus.COMPLETED;
                }
            }
        }

        var enemyAsDoor = agent.enemy as BuildingDoor;
        if(enemyAsDoor)
        {
            // An opened door fails the task; otherwise the target is half a unit in front of the
            // door along its forward axis.
            if(enemyAsDoor.opened)
                return TaskStatus.FAILED;
            UpdateTarget(agent, agent.enemy.position + enemyAsDoor.transform.forward * 0.5f);
        }
        else if (agent.inOnWallPath && ((Agent)agent.enemy).onWallPosition == null)
        {
            UpdateTarget(agent, m_originalenemyPosition);
        }
        else
        {
            UpdateTarget(agent, agent.enemy.position);
        }
     
        agent.IncAgentRVORadius();

        if(agent.onWallPath.pathSet && agent.onWallPath.currentPosId == agent.onWallPath.targetPosId)
        {
            agent.RotateTowards(agent.enemy.position, 0.25f);
        }
        if(agent.haveShield)
        {
            agent.UpdateShield(agent.enemy);
        }
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        var agent = (Agent)baseAgent;
        base.Exit(baseAgent);
    }
    public override void OnCompleted(BaseAgent baseAgent)
    {
        baseAgent.AddCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);
        base.OnCompleted(baseAgent);
    }
    /// <summary>
    /// On a wall path, the target is resent only if it moved more than 0.2 from the last one, which
    /// also flags the path for update and sets running. Off a wall path it is resent every call,
    /// running only for neutrals.
    /// </summary>
    public void UpdateTarget( Agent agent,  Vector3 target)
    {
        bool changeTargetPos = true;
        bool setRun = false;
        if (agent.onWallPath.pathSet)
        {
            if (HandyFunctions.DistanceSqr(m_lastEnemyPos, target) > SQR_MAX_ENEMY_OFFSET)
            {
                agent.onWallPath.needUpdate = true;
                m_lastEnemyPos = target;
                setRun = true;
            }
            else
            {
                changeTargetPos = false;
            }
        }
        else if(agent.faction == Factions.NEUTRALS)
        {
            setRun = true;
        }

        if(changeTargetPos)
        {
            agent.SetTargetPos(target, setRun);
        }
    }
    public override void OnFailed(BaseAgent baseAgent)
    {
        base.OnFailed(baseAgent);
        ((Agent)baseAgent).ResetEnemyObject();
    }
    public override void OnInterrupt(BaseAgent baseAgent)
    {
        base.OnInterrupt(baseAgent);
        ((Agent)baseAgent).ResetEnemyObject();
    }
}
