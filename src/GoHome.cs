/*
 * Walks a worker home at the end of the day. Enter makes lumberjacks and miners deposit their
 * resource, records the last day position and targets the home, or the castle if there is no home.
 * It also releases the worker's workplace slot and turns on cell tracking. Update relies on
 * WorkerMove and adds WORKER_IN_HOME on arrival. Exit turns cell tracking off.
 */
using UnityEngine;

public class GoHome : WorkerMove
{
    private WorkerAgent m_worker = null;

    public static GoHome Instance()
    {
        return new GoHome();
    }

    public override void Enter(BaseAgent agent)
    {
        m_worker = (agent as WorkerAgent);

        if (m_worker.HaveCondition(Conditions.LUMBERJACK) || m_worker.HaveCondition(Conditions.MINER))
        {
            // Resources are deposited before base.Enter sets up the move.
            m_worker.PutResourceToBuilding();
        }

        base.Enter(agent);
        m_worker.SetLastDayPosition(agent.position);

        if (m_worker.home != null)
        {
            m_worker.SetTargetPos(m_worker.home.position, true);
        }
        else if (Castle.instance != null)
        {
            m_worker.SetTargetPos(Castle.instance.position, true);
        }

        if (m_worker.workPlace != null)
        {
            m_worker.workPlace.SetWorkerInPlace(m_worker, false);
        }

        m_worker.RemoveCondition(Conditions.WORKER_IDLE);
        m_worker.AddCondition(Conditions.UPDATE_CELL_UNDER_AGENT);
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        TaskStatus status = base.Update(agent);

        if (m_worker.home == null)
        {
            return TaskStatus.FAILED;
        }
        else if (!Map.instance.gatesOpened && m_worker.cell != m_worker.home.cell)
        {
            return TaskStatus.FAILED;
        }

        if (status == TaskStatus.COMPLETED)
        {
            m_worker.AddCondition(Conditions.WORKER_IN_HOME);
        }

        return status;
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);
        m_worker.RemoveCondition(Conditions.UPDATE_CELL_UNDER_AGENT);
    }
}
