/*
 * Walks a recruit to a training place that matches its combat type at its military workplace. On
 * arrival, the place's training target becomes the worker's enemy, with ENEMY_IN_ATTACK_RADIUS and
 * WORKER_TRAINING set. A failure resets the work and the training place and requests a think next
 * frame. An interrupt drops the place and the training condition.
 */
using UnityEngine;

public class WorkerMoveToTrainigPlace : WorkerMove
{
	WorkerAgent m_worker;
	MilitaryBuilding m_targetBarrack;
	TrainingPlace m_place;

	public static WorkerMoveToTrainigPlace Instance()
	{
		return new WorkerMoveToTrainigPlace();
	}

	public override void Enter(BaseAgent agent)
	{
		base.Enter(agent);

		m_worker = agent as WorkerAgent;
		m_targetBarrack = m_worker.workPlace as MilitaryBuilding;

		CombatType combatType = m_targetBarrack.GetRecruitCombatType(m_worker.recruitData.type);
		m_place = m_targetBarrack.GetTrainingPlace(combatType);
		// With no matching place, the worker gets no target and the first Update fails.
		if (m_place == null)
			return;
		m_worker.SetTrainingPlace(m_place);
		m_worker.MoveToPoint(m_place.position);
	}

	public override TaskStatus Update(BaseAgent agent)
	{
		if(m_place == null)
			return TaskStatus.FAILED;

		if (m_worker.IsWorkingBuildingDeadOrNull())
			return TaskStatus.FAILED;

		// The task fails as soon as the barrack no longer queues this recruit.
		if (!m_targetBarrack.HaveRecruitInQue(m_worker.recruitData))
			return TaskStatus.FAILED;

		return base.Update(agent);
	}

	public override void OnFailed(BaseAgent baseAgent)
	{
		base.OnFailed(baseAgent);

		m_worker.ResetWork();
		m_worker.ThinkOnNextFrame();

		m_worker.ResetTrainingPlace();
	}

	public override void OnInterrupt(BaseAgent baseAgent)
	{
		base.OnInterrupt(baseAgent);

		m_worker.ResetTrainingPlace();
		m_worker.RemoveCondition(Conditions.WORKER_TRAINING);
	}

	public override void OnCompleted(BaseAgent baseAgent)
	{
		base.OnCompleted(baseAgent);

		m_worker.SetEnemy(m_place.trainingTarget);
		m_worker.AddCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);
		m_worker.AddCondition(Conditions.WORKER_TRAINING);
	}
}
