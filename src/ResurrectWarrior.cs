/*
 * Has a church worker resurrect a dead warrior over up to 25 seconds. Enter takes the warrior the
 * church already has loaded, or else one from Game, and registers it with the church. Update
 * writes progress back to the church and counts down. OnCompleted revives the warrior inside the
 * workplace. Exit unregisters it whether the task finished or not.
 */
using UnityEngine;

public class ResurrectWarrior : BaseTask
{
	float m_resTime;
	float m_maxResTime = 25f;
	Agent m_warriorToResurrect;
	WorkerAgent m_worker;
	Church m_church;

	public static ResurrectWarrior Instance()
	{
		return new ResurrectWarrior();
	}

	public override void Enter(BaseAgent agent)
	{
		m_worker = agent as WorkerAgent;
		m_church = m_worker.workPlace as Church;

		m_warriorToResurrect = m_church.GetLoadedResAgent();

		if (m_warriorToResurrect == null)
		{
			m_warriorToResurrect = Game.instance.TakeDeadWarrior();
		}

		if (m_warriorToResurrect == null)
		{
			return;
		}


		m_church.AddResAgent(m_warriorToResurrect);
		m_warriorToResurrect.AddCondition(Conditions.BEING_RESURRECTED);

		agent.PlayAnimation(AgentAnimationType.MAN_HIT_PICKAXE);

		// Earlier progress carries over. At 40% done, the timer starts at 0.6 × 25 = 15 seconds.
		m_resTime = (1f - m_church.GetResPercent(m_warriorToResurrect)) * m_maxResTime;
	}


	public override TaskStatus Update(BaseAgent agent)
	{
		if (m_warriorToResurrect == null)
			return TaskStatus.FAILED;

		// Progress is written before the decrement, so the first frame reports exactly the resumed
		// percentage.
		m_church.UpdateResPercent(m_warriorToResurrect, 1f - m_resTime / m_maxResTime);

		m_resTime -= Time.deltaTime;

		if (m_resTime < 0f)
			return TaskStatus.COMPLETED;

		return TaskStatus.NOT_COMPLETED;
	}

	public override void OnCompleted(BaseAgent baseAgent)
	{
		m_warriorToResurrect.transform.position = m_worker.workPlace.workerLoadPositionInWorld;

		Vector3 exitPosition = m_worker.workPlace.exitBuildingPosition;
		m_warriorToResurrect.transform.forward = exitPosition - m_warriorToResurrect.transform.position;

		m_warriorToResurrect.Resurrect();
		m_warriorToResurrect.SetInsideBuilding(m_worker.workPlace);
	}

	public override void OnInterrupt(BaseAgent baseAgent)
	{
	}

	public override void Exit(BaseAgent baseAgent)
	{
		if (m_warriorToResurrect)
		{
			m_warriorToResurrect.RemoveCondition(Conditions.BEING_RESURRECTED);
			m_church.RemoveResAgent(m_warriorToResurrect);
		}

		m_warriorToResurrect = null;
	}
}
