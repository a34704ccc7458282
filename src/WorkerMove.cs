/*
 * The base move for workers, which picks speed and animation from the load carried. On completion
 * it marks moves ordered by the user as idle.
 */
using UnityEngine;

public class WorkerMove : Move
{
	public static WorkerMove Instance()
	{
		return new WorkerMove();
	}

	public override void Enter(BaseAgent baseAgent)
	{
		base.Enter(baseAgent);

		Agent agent = baseAgent as Agent;

		if (agent == null)
			return;

		// Speed is reset to full first, so subclasses that set their own multiplier after
		// base.Enter, such as WorkerIdleWalk, take effect. A worker with a cart or meat moves at
		// 0.33.
		agent.SetMoveSpeedMultiplier(1f);

		if (agent.HaveCondition(Conditions.NEED_MOVE_RESOURCE_TO_BUILDING))
		{
			agent.SetMoveSpeedMultiplier(0.33f);
			agent.PlayAnimation(AgentAnimationType.WORKER_ALL_WALK_CART, -1f, 1f, 0f);
			m_updateRunAnimBlend = false;
		}
		else if (agent.HaveCondition(Conditions.HUNTER_WITH_MEAT))
		{
			agent.SetMoveSpeedMultiplier(0.33f);
			agent.PlayWalkAnim();
		}
	}

	public override void OnCompleted(BaseAgent baseAgent)
	{

		if (baseAgent.HaveCondition(Conditions.WORKER_MOVE_FROM_USER_INPUT))
		{
			baseAgent.AddCondition(Conditions.WORKER_IDLE);
		}

		base.OnCompleted(baseAgent);

	}
}
