/*
 * Sends a worker back to its workplace. A worker with no workplace instead drops its work, is
 * flagged as needing new work and walks idle to its last day position. Update, OnInterrupt and
 * Exit only defer to the inherited move.
 */
using UnityEngine;

public class ReturnToWork : WorkerMove
{
	WorkerAgent m_worker;

	public static ReturnToWork Instance()
	{
		return new ReturnToWork();
	}

	public override void Enter(BaseAgent agent)
	{
		base.Enter(agent);

		m_worker = agent as WorkerAgent;
		m_worker.RemoveCondition(Conditions.RETURN_TO_WORK);

		if (m_worker.workPlace != null)
		{
			m_worker.workPlace.SetWorkerInPlace(m_worker, true);
			m_worker.MoveToTargetBuilding();
			m_worker.AddCondition(m_worker.NewGetWorkConditionByBuilding(m_worker.workPlace));
		}
		else
		{
			m_worker.ResetWork();
			m_worker.AddCondition(Conditions.WORKER_NEED_CHANGE_WORK);
			m_worker.MoveToPoint(m_worker.lastDayPosition);
			m_worker.AddCondition(Conditions.WORKER_IDLE);
		}
	}

	public override TaskStatus Update(BaseAgent agent)
	{
		return base.Update(agent);
	}

	public override void OnInterrupt(BaseAgent baseAgent)
	{
		base.OnInterrupt(baseAgent);
	}
	public override void Exit(BaseAgent agent)
	{
		base.Exit(agent);
	}
}
