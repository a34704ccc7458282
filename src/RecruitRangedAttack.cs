/*
 * Adds the same recruit-training checks as RecruitMeleeAttack to RangedAttack. Update fails when
 * the workplace is gone or this recruit is no longer queued, and otherwise advances training. A
 * completed shot sets canContinueRangedAttack on the worker. Failure resets the work, and
 * interruption clears the training place.
 */
using UnityEngine;

public class RecruitRangedAttack : RangedAttack
{
    WorkerAgent m_worker;
    MilitaryBuilding m_targetBarrack;
        
    public static RecruitRangedAttack Instance()
    {
        return new RecruitRangedAttack();
    }
        
    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_worker = (WorkerAgent)baseAgent;
        m_targetBarrack = (MilitaryBuilding)m_worker.workPlace;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // The base Update runs first, so the agent still turns toward its enemy and saves the
        // attack time even on a frame where this task then fails.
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
    
    public override void OnCompleted(BaseAgent baseAgent)
    {
        base.OnCompleted(baseAgent);
        m_worker.canContinueRangedAttack = true;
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
