/*
 * Makes a lumberjack chop its current tree. Enter starts the axe animation, aims the worker at the
 * tree and zeroes workActions. Each Update ticks the tree and completes after five work actions,
 * moving the resource to the building, or completes once the tree is gone. The task fails and
 * resets the worker's work if the work building is dead or null. Both interrupt and exit free the
 * tree.
 */
using UnityEngine;

public class ChoppingTree : Stand
{
    WorkerAgent m_worker = null;

    public static ChoppingTree Instance()
    {
        return new ChoppingTree();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        m_worker = baseAgent as WorkerAgent;
        m_worker.animator.PlayAnim(AgentAnimationType.MAN_HIT_AXE, 0.0f, 1.0f, 0.25f);

        m_useLookAim = true;
        m_lookAim = m_worker.currentTree.position - m_worker.position;

        // This counter is compared against 5 in Update.
        m_worker.workActions = 0;
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        base.Update(baseAgent);

        if (m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        // This check comes before the tree check, so a worker that has reached five actions
        // delivers its resource even if the tree has just been removed.
        if (m_worker.workActions >= 5)
        {
            m_worker.MoveResouceToBuilding();
            return TaskStatus.COMPLETED;
        }

        if (m_worker.currentTree == null || m_worker.currentTree.removed)
        {
            m_worker.RemoveCondition(Conditions.WORKER_LUMMBERJACK_NEAR_TREE);
            return TaskStatus.COMPLETED;
        }

        m_worker.currentTree.Update();

        return TaskStatus.NOT_COMPLETED;
    }

    public override void OnInterrupt(BaseAgent agent)
    {
        if (m_worker.currentTree != null)
        {
            m_worker.currentTree.isFree = true;
            m_worker.SetTree(null);
        }

        m_worker.navAI.canMove = true;
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);

        if (m_worker.currentTree != null)
        {
            m_worker.currentTree.isFree = true;
        }

        m_worker.SetTree(null);
        m_worker.RemoveCondition(Conditions.WORKER_LUMMBERJACK_NEAR_TREE);
    }
}
