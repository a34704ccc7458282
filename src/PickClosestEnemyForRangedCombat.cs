/*
 * Chooses a ranged target in one pass in Enter by scoring the agent's living enemies and keeping
 * the lowest score. Update then applies it with SetEnemy and completes, or fails when nothing was
 * picked. An agent with an onWallPosition counts as fixed, and may pick only enemies inside
 * attackRadius that CachedRagedCombatManager allows a shot at.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using System.Linq;

public class PickClosestEnemyForRangedCombat : BaseTask
{
    private AliveObject target;

    public static PickClosestEnemyForRangedCombat Instance()
    {
        return new PickClosestEnemyForRangedCombat();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        target = null;
        Agent agent = (Agent)baseAgent;

        bool fixedRangedAgent = false;

        if (agent.onWallPosition != null)
        {
            fixedRangedAgent = true;
        }


        Dictionary<AliveObject, float> targetDist = new Dictionary<AliveObject, float>();
        for (int i = 0; i < agent.enemies.Count; i++)
        {
            var t = agent.enemies[i];
            if (t == null || t.dead)
                continue;
            bool add = false;
            // This is the distance on the XZ plane, set against attackRadius; it outweighs the
            // attacker and priority terms at range.
            var dist = HandyFunctions.Distance2BetweenVector3(agent.position, t.position);
            if (!fixedRangedAgent)
            {
                add = true;
            }
            else
            {
                if (dist < agent.attackRadius && CachedRagedCombatManager.instance.CanStartRangedCombatBetweenPositions(baseAgent.position, t.position, agent.arrowSpeed))
                {
                    add = true;
                }
            }
            if (add)
            {

                // The score is distance plus half the AssignsAsEnemy count plus prio. For example,
                // distance 12, a count of 4 and a ram give 12 + 2 + 2.5 = 16.5, so crowded targets
                // and siege engines are taken less.
                var nEnemies = Game.instance.AssignsAsEnemy(t) * 0.5f;
                float prio = 0;
                if (t is Agent)
                {
                    var otherAgent = (Agent)t;
                    if (otherAgent.agentType == AgentType.SIEGE_TOWER || otherAgent.agentType == AgentType.RAM || otherAgent.agentType == AgentType.CATAPULT)
                    {
                        prio = 2.5f;
                    }
                }
                targetDist.Add(t, dist + nEnemies + prio);
            }
        }

        if (targetDist.Count > 0)
        {
            foreach (KeyValuePair<AliveObject, float> entry in targetDist.OrderBy(key => key.Value))
            {
                // Set only when the pick is in range; a ground agent approaches one out of range first.
                if (HandyFunctions.Distance2BetweenVector3(agent.position, entry.Key.position) < agent.attackRadius)
                    agent.AddCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);
                target = entry.Key;
                return;
            }
        }
        else if (fixedRangedAgent)
        {
            // A fixed agent with nothing in reach drops its user-selected enemy, and target stays
            // null, so Update fails.
            agent.ResetUserSelectedEnemy();
        }
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {

        // target is set only in Enter, so Update decides on its first call.
        if (target == null)
        {
            return TaskStatus.FAILED;
        }
        if (target != null)
        {
            ((Agent)baseAgent).SetEnemy(target);
            return TaskStatus.COMPLETED;
        }
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        
    }
}
