/*
 * Keeps a miner in place swinging a pickaxe and turned toward the mining place until workActions
 * reaches 7. It then moves the resource to the building and completes.
 */
using UnityEngine;

public class Mining : BaseTask
{
    private WorkerAgent m_worker;

    public static Mining Instance()
    {
        return new Mining();
    }

    public override void Enter(BaseAgent agent)
    {
        m_worker = agent as WorkerAgent;

        m_worker.PlayAnimation(AgentAnimationType.MAN_HIT_PICKAXE, 0.0f, 1.0f, 0.25f);

        m_worker.EnableNavAIMovement(false);

        // The counter starts at 0 on every run, so each mining run needs seven actions.
        m_worker.workActions = 0;
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        if(m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        if(m_worker.workActions >= 7)
        {
            m_worker.MoveResouceToBuilding();

            return TaskStatus.COMPLETED;
        }
        else
        {
            m_worker.RotateTowardsAim(m_worker.miningPlace.forward, 1.0f);
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent agent)
    {
        m_worker.SetBaseMoveSpeed(false);
        m_worker.ResetMiningPlace();
        m_worker.EnableNavAIMovement(true);

        // Clears the flag that MoveToMine set on arrival, so it no longer holds once this task
        // exits.
        agent.RemoveCondition(Conditions.WORKER_MINER_NEAR_MINE);
    }
}
