/*
 * Runs an agent from inside a building to that building's exit position using the base Move
 * behaviour, and on exit clears the agent's inside-building state.
 */
using UnityEngine;

public class MoveFromBuilding : Move
{
    public static MoveFromBuilding Instance()
    {
        return new MoveFromBuilding();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        Agent agent = baseAgent as Agent;

        agent.PlayRunAnim();

        // Requires insideBuilding to be set when the task starts.
        agent.MoveToPoint(agent.insideBuilding.exitBuildingPosition);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);

        Agent agent = baseAgent as Agent;

        agent.ResetInsideBuilding();
    }
}
