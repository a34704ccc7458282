/*
 * Turns a worker into a military unit. Enter has the workplace create a unit from the worker's
 * recruit data, then resets, deregisters and destroys the worker.
 */
using UnityEngine;

public class WorkerBecomeWarrior : BaseTask
{
	public static WorkerBecomeWarrior Instance()
	{
		return new WorkerBecomeWarrior();
	}

	public override void Enter(BaseAgent agent)
	{
		WorkerAgent worker = agent as WorkerAgent;

		((MilitaryBuilding)worker.workPlace).CreateUnit(worker.recruitData);

		worker.ResetWork();
        WorkerManager.instance.RemoveWorker(worker);
        worker.DestroyNow();
	}

	public override void Exit(BaseAgent baseAgent)
	{
		base.Exit(baseAgent);
		
		baseAgent.RemoveCondition(Conditions.WORKER_TRAINING);
	}
}
