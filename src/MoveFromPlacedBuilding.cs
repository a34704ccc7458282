/*
 * Moves an agent off a spot covered by a newly placed building, toward the nearest walkable node
 * with tag 0 in its seeker's graphs. Navigation may leave the graph during this move, and Exit
 * turns the constraint back on.
 */
using UnityEngine;
using Pathfinding.RVO;
using Pathfinding;


public class MoveFromPlacedBuilding : Move
{
    Agent m_agent;

    public static MoveFromPlacedBuilding Instance()
    {
        return new MoveFromPlacedBuilding();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_agent = baseAgent as Agent;

        m_agent.EnableNavAIMovement(true);
        // Allows the agent to move even though its current position may no longer lie inside the
        // graph.
        m_agent.navAI.constrainInsideGraph = false;

        NNConstraint constraint = new NNConstraint();
        constraint.graphMask = m_agent.seeker.graphMask;
        constraint.constrainTags = true;
        // tags is a bit mask, so a value of 1 selects tag 0 only.
        constraint.tags = 1;
        constraint.constrainWalkability = true;
        constraint.walkable = true;
        var snappedAgentPosition = AstarPath.active.GetNearest(baseAgent.position, constraint);

        // Searches now so the agent starts leaving at once.
        m_agent.SetTargetPos((Vector3)snappedAgentPosition.node.position, true);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.navAI.constrainInsideGraph = true;
    }
}
