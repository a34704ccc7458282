/*
 * Keeps a worker standing for a random 5 to 10 seconds. If its working building is dead or gone,
 * the task fails and resets the worker's work. An interrupt restores the base move speed.
 */
using UnityEngine;

public class StandNearBuilding : Stand
{
	WorkerAgent m_worker;
	float m_standTime;


	public static StandNearBuilding Instance()
	{
		return new StandNearBuilding();
	}

	public override void Enter(BaseAgent agent)
	{
		base.Enter(agent);
		m_worker = agent as WorkerAgent;
		m_standTime = Random.Range(5f, 10f);
	}

	public override TaskStatus Update(BaseAgent agent)
	{
		if (m_worker.IsWorkingBuildingDeadOrNull())
		{
			m_worker.ResetWork();
			return TaskStatus.FAILED;
		}

		TaskStatus status = base.Update(agent);

		m_standTime -= Time.deltaTime;

		if (m_standTime <= 0f)
			status = TaskStatus.COMPLETED;

		return status;
	}

	public override void OnInterrupt(BaseAgent agent)
	{
		base.OnInterrupt(agent);

		m_worker.SetBaseMoveSpeed();
	}
	public override void Exit(BaseAgent agent)
	{
		base.Exit(agent);
	}
}
