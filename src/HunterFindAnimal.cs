/*
 * Checks for prey in a single frame. It fails when the workplace cell has no animal spawner or no
 * animal lies within the worker's attack radius. Otherwise it sets that animal as the enemy, adds
 * ENEMY_IN_ATTACK_RADIUS and completes.
 */
using UnityEngine;

public class HunterFindAnimal : BaseTask
{
    private WorkerAgent m_worker;

    public static HunterFindAnimal Instance()
    {
        return new HunterFindAnimal();
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        m_worker = agent as WorkerAgent;

        if (m_worker.workPlace.cell.animalSpawner == null)
        {
            return TaskStatus.FAILED;
        }

        AliveObject ao = m_worker.workPlace.cell.animalSpawner.GetAnimalInAttackRadius(m_worker.position, m_worker.attackRadius);

        if(ao == null)
        {
            return TaskStatus.FAILED;
        }
        else
        {
            m_worker.SetEnemy(ao);
            agent.AddCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);

            return TaskStatus.COMPLETED;
        }
    }

    /// <summary>
    /// Uses the m_worker that Update sets, and clears the idle-move counter that HuntingMoveToPoint
    /// raises.
    /// </summary>
    public override void Exit(BaseAgent agent)
    {
        m_worker.hunterCountMoveInIdle = 0;
    }
}
