/*
 * Sends a siege workshop worker running to a build place whose siege needs a worker. It claims the
 * place on Enter and releases it on interrupt.
 */
using UnityEngine;

public class SiegeBuilderGoToSiege : WorkerMove
{
	WorkerAgent m_worker;
	bool m_haveSiege = true;
	SiegeBuildPlace m_place;

	public static SiegeBuilderGoToSiege Instance()
	{
		return new SiegeBuilderGoToSiege();
	}

	public override void Enter(BaseAgent baseAgent)
	{
		base.Enter(baseAgent);

		m_worker = baseAgent as WorkerAgent;
		SiegeWorkshop siegeWorkshop = m_worker.workPlace as SiegeWorkshop;

		m_haveSiege = siegeWorkshop.haveSiegeNeedWorker;

		if (m_haveSiege)
		{
			m_place = siegeWorkshop.GetPlaceWithFreeSiege();
			m_worker.SetTargetPos(m_place.position);
			m_worker.PlayRunAnim();
			m_place.SetWorker(m_worker);
		}
	}

	public override TaskStatus Update(BaseAgent baseAgent)
	{
		TaskStatus status = base.Update(baseAgent);

		// With no such siege, the move still updates but the task reports failure.
		if (!m_haveSiege)
			status = TaskStatus.FAILED;

		return status;
	}

	public override void OnInterrupt(BaseAgent baseAgent)
	{
		base.OnInterrupt(baseAgent);
		m_place.ResetWorker();
	}
}
