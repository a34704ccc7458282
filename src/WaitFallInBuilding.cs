/*
 * Holds an agent in a combat stance while the building it is in falls. Enter frees its wall spot,
 * clears its final target, stops it, and enables navigation with searching and the graph
 * constraint off. It also remembers the agent's building and raises the combat alarm. Update
 * completes when IN_FALLING_BUILDING is gone or the agent is in a different building. Exit
 * restores the constraint and clears the falling flag, and OnCompleted drops the alarm.
 */
using UnityEngine;

public class WaitFallInBuilding : BaseTask
{
    private BaseBuilding m_startBuilding;

    public static WaitFallInBuilding Instance()
    {
        return new WaitFallInBuilding();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        Agent agent = (Agent)(baseAgent);
        agent.FreeOnWallPosition();
        agent.SetFinalTargetPosition(null);
        baseAgent.StopInPosition();
        agent.EnableNavAIMovement(true);
        agent.navAI.canSearch = false;
        // The graph constraint stays off during the fall, and Exit turns it back on.
        agent.navAI.constrainInsideGraph = false;
        // The building recorded here is what Update compares against to detect that the agent has
        // moved to another building.
        m_startBuilding = agent.building;
        baseAgent.animator.PlayAnim(AgentAnimationType.COMBAT_STAND, 0.0f, 1.0f, 0.25f);
        agent.AddCondition(Conditions.COMBAT_ALLARMED);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        Agent agent = (Agent)(baseAgent);

        if (!(agent.HaveCondition(Conditions.IN_FALLING_BUILDING)))
        {
            return TaskStatus.COMPLETED;
        }
        else if (agent.building != m_startBuilding)
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        Agent agent = (Agent)(baseAgent);
        agent.EnableNavAIMovement(true);
        agent.SetConditionFast(Conditions.IN_FALLING_BUILDING, false);
        baseAgent.navAI.constrainInsideGraph = true;
    }

    public override void OnCompleted(BaseAgent baseAgent)
    {
        baseAgent.RemoveCondition(Conditions.COMBAT_ALLARMED);
    }
}
