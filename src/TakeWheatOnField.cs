/*
 * Plays the take-wheat animation for a random 3 to 7 seconds, then completes. If the working
 * building is dead or gone, it resets the worker's work and fails.
 */
using UnityEngine;

public class TakeWheatOnField : BaseTask
{
	float m_timeToNextPoint;
	WorkerAgent m_worker;

	public static TakeWheatOnField Instance()
	{
		return new TakeWheatOnField();
	}

	public override void Enter(BaseAgent agent)
	{
		base.Enter(agent);

		m_worker = agent as WorkerAgent;

		m_timeToNextPoint = Random.Range(3f, 7f);
		agent.PlayAnimation(AgentAnimationType.MAN_TAKE_WHEAT);
	}

	public override TaskStatus Update(BaseAgent agent)
	{
		if (m_worker.IsWorkingBuildingDeadOrNull())
		{
			m_worker.ResetWork();
			return TaskStatus.FAILED;
		}

		// Counts down from the random duration drawn in Enter.
		m_timeToNextPoint -= Time.deltaTime;

		if (m_timeToNextPoint <= 0f)
			return TaskStatus.COMPLETED;


		return TaskStatus.NOT_COMPLETED;
	}


	public override void Exit(BaseAgent agent)
	{
		base.Exit(agent);


	}
}
