/*
 * Adds recruit-training checks to WaitMeleeAttack. Enter caches the worker and its military
 * workplace. Each Update runs the base wait, then fails if the workplace is dead or null or this
 * recruit has left the queue; otherwise it advances training. Failure resets the work and asks for
 * a new decision next frame. Interruption clears the training place and conditions.
 */
using UnityEngine;

public class RecruitWaitMeleeAttack : WaitMeleeAttack
{
    WorkerAgent m_worker;
    MilitaryBuilding m_targetBarrack;
        
    public static RecruitWaitMeleeAttack Instance()
    {
        return new RecruitWaitMeleeAttack();
    }
        
    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_worker = (WorkerAgent)baseAgent;
        m_targetBarrack = ((MilitaryBuilding)m_worker.workPlace);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // The base wait is updated before the checks, and its status is returned only when both
        // checks pass.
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
