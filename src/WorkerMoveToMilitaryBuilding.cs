/*
 * Walks a recruit to its military workplace's squad spawn position, releasing any training place
 * first. The move fails if the building is dead or gone, or no longer queues the recruit. A
 * failure resets the worker's work and makes it think again next frame.
 */
using UnityEngine;

public class WorkerMoveToMilitaryBuilding : WorkerMove
{
	WorkerAgent m_worker;
	MilitaryBuilding m_targetBarrack;

	public static WorkerMoveToMilitaryBuilding Instance()
	{
		return new WorkerMoveToMilitaryBuilding();
	}

	public override void Enter(BaseAgent agent)
	{
		base.Enter(agent);

		m_worker = agent as WorkerAgent;
		m_targetBarrack = m_worker.workPlace as MilitaryBuilding;

		m_worker.MoveToPoint(m_targetBarrack.squadSpawnPosition);

		m_worker.ResetTrainingPlace();
	}


	public override TaskStatus Update(BaseAgent agent)
	{
		if (m_worker.IsWorkingBuildingDeadOrNull())
			return TaskStatus.FAILED;

		if (!m_targetBarrack.HaveRecruitInQue(m_worker.recruitData))
			return TaskStatus.FAILED;

		return base.Update(agent);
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
		m_worker.RemoveCondition(Conditions.WORKER_TRAINING);
	}
}
