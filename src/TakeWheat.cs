/*
 * Plays the take-wheat animation for one second, then completes. If the working building is dead
 * or gone, it resets the worker's work and fails.
 */
using UnityEngine;

public class TakeWheat : BaseTask
{
	float m_currentTakeTime;
	float m_takeTime = 1f;
	WorkerAgent m_worker;

	public static TakeWheat Instance()
	{
		return new TakeWheat();
	}

	public override void Enter(BaseAgent agent)
	{
		m_worker = agent as WorkerAgent;

		m_currentTakeTime = 0f;
		agent.PlayAnimation(AgentAnimationType.MAN_TAKE_WHEAT);
	}

	public override TaskStatus Update(BaseAgent agent)
	{
		if (m_worker.IsWorkingBuildingDeadOrNull())
		{
			m_worker.ResetWork();
			return TaskStatus.FAILED;
		}


		// The timer counts up, so at 60 frames per second the task completes on about the 60th
		// frame.
		m_currentTakeTime += Time.deltaTime;

		if (m_currentTakeTime >= m_takeTime)
			return TaskStatus.COMPLETED;

		return TaskStatus.NOT_COMPLETED;
	}


	public override void Exit(BaseAgent agent)
	{
		base.Exit(agent);
	}
}
