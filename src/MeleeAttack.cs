/*
 * Plays one melee swing while the agent is locked in place, keeping it turned toward its enemy.
 * ATTACK_ENDED is cleared on entry so a leftover flag cannot end the swing early. The task then
 * waits for that flag, records the attack time and completes. Exit clears the flag again and
 * releases the lock after a delay.
 */
using UnityEngine;
using Pathfinding.RVO;

public class MeleeAttack : BaseTask
{
    public static MeleeAttack Instance()
    {
        return new MeleeAttack();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        Agent ht = (Agent)baseAgent;

        ht.MeleeAttackAnim();
        ht.StopRunAnim();
        ht.LockInPositionForCombat();

        ht.RemoveCondition(Conditions.ATTACK_TIME);
        ht.RemoveCondition(Conditions.ATTACK_ENDED);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        Agent ht = (Agent)baseAgent;
        // The enemy may disappear mid-swing; the task still waits for the attack to end.
        if (ht.enemy)
            ht.RotateTowards(ht.enemy.position, 0.5f);

        if (ht.HaveCondition(Conditions.ATTACK_ENDED))
        {
            ht.SaveAttackTime();
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        Agent ht = (Agent)baseAgent;
        ht.RemoveCondition(Conditions.ATTACK_ENDED);
        ht.ReleaseCombatLockWithDelay();
    }

    public override void OnInterrupt(BaseAgent baseAgent)
    {
        base.OnInterrupt(baseAgent);
    }
}
