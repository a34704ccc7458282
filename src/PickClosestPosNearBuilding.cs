/*
 * Chooses a free spot next to a building for a worker and stores it in targetNearBuildingPos.
 * Enter picks the building, keeps its free positions of the worker's position type, drops those
 * the graph cannot reach, and sends one multi-target path request. OnPathFound later sets either
 * m_target with m_pathFound, or m_pathFail. Update waits for one of those flags: found completes
 * the task, while fail tries a direct free-position lookup and otherwise resets the work and
 * fails. Exit cancels any path request still pending.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class PickClosestPosNearBuilding : BaseTask
{
    /// <summary>
    /// Set by Enter, Update and the path callback, and polled by Update each frame.
    /// </summary>
    private bool m_pathFound;
    private bool m_pathFail;

    private List<NearBuildingPosition> m_possibleTargets;
    private NearBuildingPosition m_target;

    public static PickClosestPosNearBuilding Instance()
    {
        return new PickClosestPosNearBuilding();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_pathFail = false;
        m_pathFound = false;
        m_target = null;
        
        WorkerAgent agent = baseAgent as WorkerAgent;

        BaseBuilding bb = agent.workPlace;
        
        // Builders with a build or repair job, or the round-the-clock builder condition, use
        // builderTarget instead of the workplace when it is set.
        if (agent.HaveCondition(Conditions.BUILDER_24_7) ||
            agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING) ||
            agent.HaveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR))
        {
            if (agent.builderTarget != null)
            {
                bb = agent.builderTarget;
            }
        }
        

        if(bb == null)
        {
            // With no building, a worker returning to work completes with a null target instead of
            // failing.
            if(baseAgent.HaveCondition(Conditions.RETURN_TO_WORK))
            {
                m_pathFound = true;
                return;
            }

            m_pathFail = true;
            return;
        }
        
        m_possibleTargets = new List<NearBuildingPosition>();

        foreach(NearBuildingPosition nbp in bb.nearBuildingPositionsManager.shuffledPositions)
        {
            if(nbp.free && nbp.type == agent.nearBuildingPositionType)
            {
                m_possibleTargets.Add(nbp);
            }
        }

        // A single candidate is taken at once, with no reachability check and no path request.
        if(m_possibleTargets.Count == 1)
        {
            m_target = m_possibleTargets[0];
            m_pathFound = true;
            return;
        }

        // Removes candidates with no graph connection to the agent's node. The index steps back
        // after RemoveAt, so the element that slides into that slot is checked too.
        for(int i = 0; i < m_possibleTargets.Count; i++)
        {
            if (!PathUtilities.IsPathPossible(agent.unitsGraphNode, m_possibleTargets[i].unitsGraphNode))
            {
                m_possibleTargets.RemoveAt(i);
                i--;
            }
        }

        // Filled in the same order as m_possibleTargets, so the path's chosen index maps straight
        // back to a candidate.
        Vector3[] targetsPositions = new Vector3[m_possibleTargets.Count];

        for(int i = 0; i < m_possibleTargets.Count; i++)
        {
            targetsPositions[i] = (Vector3)m_possibleTargets[i].unitsGraphNode.position;
        }

        // With pathsForAll false, the search stops at the nearest reachable target, and graph mask
        // 1 limits it to the first graph. The result arrives later through OnPathFound.
        agent.closestEnemySeeker.StartMultiTargetPath(agent.position, targetsPositions, false, OnPathFound, 1);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if(m_pathFail)
        {
            WorkerAgent agent = baseAgent as WorkerAgent;

            // The fallback prefers builderTarget whenever it is set, regardless of builder
            // conditions, and uses the workplace only when it is null.
            BaseBuilding bb = agent.builderTarget;
        
            if(bb == null && agent.workPlace != null)
            {
                bb = agent.workPlace;
            }

            if(bb != null)
            {
                // Asks for a free AGENT position on the terrain graph that is reachable from the
                // agent's node.
                m_target = bb.nearBuildingPositionsManager.GetFreeNearBuildingPositions(NearBuildingPositionType.AGENT, GameGraphType.TERRAIN_GRAPH, baseAgent.unitsGraphNode, true);

                if(m_target != null)
                {
                    m_pathFound = true;
                    m_pathFail = false;
                    // Returns NOT_COMPLETED even on success, so the found branch completes the
                    // task on the next frame.
                    return TaskStatus.NOT_COMPLETED;
                }
            }

            (baseAgent as WorkerAgent).ResetWork();
            return TaskStatus.FAILED;
        }

        if(m_pathFound)
        {
            WorkerAgent workerAgent = baseAgent as WorkerAgent;
            // Null when the RETURN_TO_WORK shortcut was taken.
            workerAgent.targetNearBuildingPos = m_target;
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        ((Agent)baseAgent).closestEnemySeeker.CancelCurrentPathRequest(true);
    }

    /// <summary>
    /// Sets exactly one of the two flags. A path error, or a chosen target not marked as found,
    /// counts as failure.
    /// </summary>
    private void OnPathFound(Path path)
    {
        if (path.error)
        {
            m_pathFail = true;
        }
        else
        {
            MultiTargetPath mp = (MultiTargetPath)path;

            if (mp.targetsFound[mp.chosenTarget] == true)
            {
                m_target = m_possibleTargets[mp.chosenTarget];
                m_pathFound = true;
            }
            else
            {
                m_pathFail = true;
            }
        }
    }
}
