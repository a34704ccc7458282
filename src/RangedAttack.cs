/*
 * Runs one ranged attack. Enter starts the attack animation, locks the agent in position and
 * clears the attack conditions. Update keeps the agent facing its enemy until ATTACK_ENDED is set,
 * then saves the attack time and completes. Exit clears ATTACK_ENDED again and releases the combat
 * lock after a delay.
 */
using UnityEngine;

public class RangedAttack : BaseTask
{
    public static RangedAttack Instance()
    {
        return new RangedAttack();
    }
    
    public override void Enter(BaseAgent baseAgent)
    {
        Agent agent = (Agent) baseAgent;
        
        agent.StopRunAnim();

        if (agent.agentType == AgentType.CATAPULT)
        {
            ((Catapult) agent).AttackAnim();
        }
        else
        {
            // Upward share of the shot force: 0.25 for most agents, 0 for workers, and 0.75 for
            // workers with ARCHER_RECRUIT.
            float upForceFlat = 0.25f;
            
            if (agent.isWorker)
            {
                upForceFlat = 0;
                if (agent.HaveCondition(Conditions.ARCHER_RECRUIT))
                {
                    upForceFlat = 0.75f;
                }
            }

            Vector3 shotForce = agent.GetArrowShotForce(true, upForceFlat);
            agent.PlayRangedAttackAnim(shotForce);
        }
        


        agent.LockInPositionForCombat();

        // Clearing ATTACK_ENDED here stops a flag left by an earlier attack from completing this
        // one on the first Update.
        agent.RemoveCondition(Conditions.ATTACK_TIME);
        agent.RemoveCondition(Conditions.ATTACK_ENDED);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        Agent agent = (Agent) baseAgent;
        
        if (agent.enemy)
        {
            agent.UpdateLastEnemyPos();
            
            agent.RotateTowards(agent.enemy.position);
        }
        
        if (agent.HaveCondition(Conditions.ATTACK_ENDED))
        {
            agent.SaveAttackTime();
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        Agent agent = (Agent)baseAgent;
        agent.RemoveCondition(Conditions.ATTACK_ENDED);
        
        agent.ReleaseCombatLockWithDelay();
    }
}
