/*
 * Sends a lumberjack running to the tree its Sawmill reports as closest to cut, marks that tree as
 * not free, and stores it on the worker. Completion is decided here by distance, not by the base
 * move result: within 1.6 units the task adds WORKER_LUMMBERJACK_NEAR_TREE and completes. It fails
 * if no tree was found, the tree was removed, the workplace is gone, or the worker cannot reach
 * its work place. The unreachable case and an interrupt both give the tree back, while a normal
 * exit keeps it marked.
 */
using UnityEngine;

public class MoveToTree : WorkerMove
{
    private WorkerAgent m_worker;

    private BaseBuilding m_sawmill;

    private Tree2 m_tree;

    public static MoveToTree Instance()
    {
        return new MoveToTree();
    }

    public override void Enter(BaseAgent agent)
    {
        base.Enter(agent);

        m_worker = agent as WorkerAgent;
        
        m_worker.navAI.useAutoRepath = true;

        m_sawmill = m_worker.workPlace;
        
        FindNewTree();

        if(m_tree != null)
        {
            // A tree still held from an earlier run is marked free and logged as an error before
            // the new one is set.
            if(m_worker.currentTree != null)
            {
                m_worker.currentTree.isFree = true;
                Debug.LogError("MoveToTree: _worker.currentTree != null!");
            }

            m_worker.SetTargetPos(m_tree.position, false);
            m_worker.PlayRunAnim();
            m_worker.SetTree(m_tree);
        }
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        // Advances the move each frame; its status is ignored, because distance decides completion
        // below.
        base.Update(agent);

        TaskStatus ts = TaskStatus.NOT_COMPLETED;

        if(m_tree == null)
        {
            return TaskStatus.FAILED;
        }

        if(m_tree.removed)
        {
            return TaskStatus.FAILED;
        }

        if (m_worker.IsWorkingBuildingDeadOrNull())
        {
            m_worker.ResetWork();
            return TaskStatus.FAILED;
        }

        if(!m_worker.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE))
        {
            FreeTree();
            return TaskStatus.FAILED;
        }
        
        m_worker.UpdateRunAnimBlend(false);

        // Measured in 3D from the worker's transform, so a height difference counts too.
        if(Vector3.Distance(m_worker.transform.position, m_tree.position) <= 1.6f)
        {
            m_worker.AddCondition(Conditions.WORKER_LUMMBERJACK_NEAR_TREE);
            return TaskStatus.COMPLETED;
        }

        return ts;
    }

    public override void OnInterrupt(BaseAgent agent)
    {
        base.OnInterrupt(agent);

        FreeTree();
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);
        m_worker.navAI.useAutoRepath = false;
    }

    /// <summary>
    /// Marks the tree free and clears the worker's tree. It does nothing when no tree is held, so a
    /// second call is harmless.
    /// </summary>
    private void FreeTree()
    {
        if(m_tree != null)
        {
            m_tree.isFree = true;
            m_tree = null;
            m_worker.SetTree(null);
        }
    }

    private void FindNewTree()
    {
        Sawmill sm = m_sawmill as Sawmill;
        m_tree = sm.GetClosestTreeToCut();

        if(m_tree != null)
        {
            m_tree.isFree = false;
        }
        else
        {
            // With no tree, this condition is raised and m_tree stays null, so the first Update
            // fails.
            m_worker.AddCondition(Conditions.WORKER_LUMMBERJACK_HAVE_NO_TREES);
        }
    }
}
