/*
 * Adds recruit-training checks to MeleeAttack for a worker assigned to a military building. Enter
 * caches the worker and casts its workplace to MilitaryBuilding. Each Update runs the base attack,
 * then fails if the workplace is dead or null or this recruit is no longer queued; otherwise it
 * advances training and returns the base status. On failure the worker's work is reset and it
 * thinks again next frame. On interrupt its training place and conditions are cleared.
 */
using UnityEngine;

public class RecruitMeleeAttack : MeleeAttack
{
    WorkerAgent m_worker;
    MilitaryBuilding m_targetBarrack;
        
    public static RecruitMeleeAttack Instance()
    {
        return new RecruitMeleeAttack();
    }
        
    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_worker = (WorkerAgent)baseAgent;
        m_targetBarrack = ((MilitaryBuilding)m_worker.workPlace);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        TaskStatus status = base.Update(baseAgent);

        if (m_worker.IsWorkingBuildingDeadOrNull())
        {
            return TaskStatus.FAILED;
        }

        if (!m_targetBarrack.HaveRecruitInQue(m_worker.recruitData))
        {
            return TaskStatus.FAILED;
        }
        
        m_worker.UpdateRecruitTraining();
            
        return status;
    }
        
    public override void OnFailed(BaseAgent baseAgent)
    {
        base.OnFailed(baseAgent);
        m_worker.ResetWork();
        m_worker.ThinkOnNextFrame();
    }

    public override void OnInterrupt(BaseAgent baseAgent)
    {
        base.OnInterrupt(baseAgent);
        m_worker.ResetTrainingPlace();
            
        baseAgent.RemoveCondition(Conditions.WORKER_TRAINING);
        baseAgent.RemoveCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);
        baseAgent.RemoveCondition(Conditions.WORKER_TRAINING);
    }
}
