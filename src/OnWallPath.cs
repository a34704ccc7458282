/*
 * Moves an agent along a chain of wall positions. The public SetPath splits the incoming list into
 * runs of the same wall zone, replans each run with the positions manager's A* search, and
 * NextPathPart then works through the parts one at a time. Within a part the agent starts at the
 * highest index and advances toward index 0. m_currentPosId marks the position the agent holds,
 * and m_targetPosId the one it heads for, at most five steps ahead. UpdatePositionsOccupation
 * claims the nearest free position as the agent moves, and UpdateTargetOnWallPosition chooses the
 * next target around occupied spots, queues and broken positions. Both rely on IsOccupied and on
 * the locks and queue places set on positions, which the Release and Reset methods undo before a
 * part is dropped.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using Drawing;
using static Drawing.Draw;

public class OnWallPath
{
    /// <summary>
    /// States chosen by UpdateTargetOnWallPosition: NEAR_TARGET when the look-ahead is clear,
    /// NEAR_OBSTACLE when a blocked or queued spot cuts it short, and APPROACH_PATH before the
    /// agent has reached the path. NONE is the field's default value until the first update.
    /// </summary>
    public enum PositionsState
    {
        NONE,
        NEAR_TARGET,
        NEAR_OBSTACLE,
        APPROACH_PATH,
    }
    Agent m_agent;

    public PositionsState positionsState;
    /// <summary>
    /// Positions of the current part. Index Count-1 is where the part starts and index 0 is where
    /// it ends, so progress means falling indices. It holds a copy of the m_paths entry, so the
    /// in-place edits and the Clear done here leave m_paths untouched.
    /// </summary>
    List<CharacterWallPosition> m_path = new List<CharacterWallPosition>();
    /// <summary>
    /// Entry position of the current part, at its highest index. It is used as the queue position,
    /// and its wall zone decides whether the agent may keep its old spot.
    /// </summary>
    CharacterWallPosition m_farestOnWallPosition;
    bool m_pathSet = false;
    bool m_pathFinished = false;
    /// <summary>
    /// Set to 0 by each installed part, so reachedEndOfPath holds when both the current and the
    /// target index are 0.
    /// </summary>
    int m_lastPathId = -1;
    /// <summary>
    /// While true, IsOccupied treats go-up and go-down positions as free depending on the agent's
    /// height. OccupyPosition keeps it true only when every position still ahead is a vertical-move
    /// or tower-top one.
    /// </summary>
    public bool m_onlyVerticalMovePositionsLeft = false;
    /// <summary>
    /// Lets the public SetPath replace a path that is already set. It is cleared as soon as it is
    /// honoured.
    /// </summary>
    public bool needUpdate = false;
    /// <summary>
    /// Index in m_path of the position the agent holds, or -1 before any path.
    /// </summary>
    int m_currentPosId = -1;
    /// <summary>
    /// Index the agent is sent toward. After each update it lies within the bounds of m_path.
    /// </summary>
    int m_targetPosId = -1;

    int m_minTargetPos = -1;
    /// <summary>
    /// Throttle for UpdatePositionsOccupation. The timer counts down on every call, and a scan is
    /// skipped while the timer is positive and the agent has moved less than 0.1 since the last
    /// scan.
    /// </summary>
    Vector3 m_lastUpdatePositionsOccupationPosition;
    float m_lastUpdatePositionsOccupationTime;
    /// <summary>
    /// Index one step back toward the agent from the first null or disabled position found ahead,
    /// or -1 while the path is whole. It stays set until TruncatePath or a new part clears it.
    /// </summary>
    int m_pathBrokenAt = -1;
    Vector3 m_originalEndpoint;
    /// <summary>
    /// Value of WAIT_NEAR_LAST_PATH_POSITION before the condition is recomputed, so that any change
    /// forces a new move order.
    /// </summary>
    bool m_oldWaitNearLastPoint;
    /// <summary>
    /// Key in m_paths of the part now held in m_path, or -1 when no parts are held.
    /// </summary>
    int m_currentPathID = -1;
    /// <summary>
    /// Next position, reserved through its agent filter so that other agents see it as occupied. It
    /// is released when the agent moves on or when the position is no longer in the part.
    /// </summary>
    CharacterWallPosition m_lockedNextPosition;
    CharacterWallPosition m_lockedMoveThroughPosition;

    /// <summary>
    /// Position whose agent queue this agent is in. SetQueuePosition leaves the old queue before
    /// taking a new one.
    /// </summary>
    CharacterWallPosition m_queuePosition;

    /// <summary>
    /// Parts of the full route, keyed 0, 1, 2 and so on in travel order, one per run of the same
    /// wall zone, as built by BuildZonePaths.
    /// </summary>
    Dictionary<int, List<CharacterWallPosition>> m_paths = new Dictionary<int, List<CharacterWallPosition>>();

    List<CharacterWallPosition> m_dbgOriginalPathFromAgent;

    /// <summary>
    /// True once the agent stands on a wall position, or once its nav path to the entry is shorter
    /// than 3 units. Until then the target logic only waits near the entry.
    /// </summary>
    bool m_pathApproached;

    public bool pathSet { get { return m_pathSet; } }
    /// <summary>
    /// True when a part is set and both the current and the target index are 0, the end of the
    /// part.
    /// </summary>
    public bool reachedEndOfPath { get { return m_pathSet && m_currentPosId == m_lastPathId && m_currentPosId == m_targetPosId; } }
    public int currentPosId { get { return m_currentPosId; } }
    public int targetPosId { get { return m_targetPosId; } }
    public bool pathFinished { get { return m_pathFinished; } }

    public OnWallPath(Agent agent)
    {
        m_agent = agent;
    }

    /// <summary>
    /// Refuses a new route while one is set, unless needUpdate was raised. An empty list drops
    /// everything. Otherwise the route is split by zone, with the first part starting at the list's
    /// last element, and the first part is installed. The result is that of the private SetPath, or
    /// false when no part was built.
    /// </summary>
    public bool SetPath(List<CharacterWallPosition> path, Vector3 originalEndpoint)
    {
        if (m_pathSet && !this.needUpdate)
        {
            return false;
        }
        this.needUpdate = false;

        if (path.Count == 0)
        {
            this.Reset();
            return false;
        }

        CharacterWallPosition lastPos = path[path.Count - 1];
        if (m_pathSet && m_agent.HaveCondition(Conditions.MOVING_THROUGH_ALLIES_ON_WALL))
        {
            // While moving through allies, the first part is replanned from the agent's present
            // position on the current path instead of from the route's start.
            lastPos = m_path[m_currentPosId];
        }

        m_dbgOriginalPathFromAgent = path;
        this.BuildZonePaths(lastPos, path);

        if (m_paths.Count > 0)
        {
            this.m_originalEndpoint = originalEndpoint;
            this.m_currentPathID = 0;
            return this.SetPath(m_paths[this.m_currentPathID]);
        }

        return false;
    }

    /// <summary>
    /// Installs one part. It works on a copy, so later edits to m_path and the Clear in
    /// ResetCurrentPathPart leave m_paths intact. A part that reduces to nothing useful is skipped
    /// through NextPathPart, which calls back here for the following part, so one call can pass
    /// over several trivial parts.
    /// </summary>
    bool SetPath(List<CharacterWallPosition> _newPath)
    {
        List<CharacterWallPosition> newPath = new List<CharacterWallPosition>(_newPath);

        if (newPath.Count == 0)
        {
            return NextPathPart();
        }

        // Read after the empty check, so an empty list reaches NextPathPart above.
        CharacterWallPosition lastPos = newPath[0];

        // Row the agent should keep to: the row of its present wall position. For player agents,
        // the row of the final target overrides it.
        bool moveSideToSide = false;
        if (m_agent.faction == Factions.PLAYER)
        {
            if (m_agent.haveOnWallPosition)
            {
                moveSideToSide = m_agent.onWallPosition.isInSecondRow;
            }

            if (m_agent.HaveCondition(Conditions.HAVE_FINAL_TARGET_ON_WALL_POSITION))
            {
                moveSideToSide = m_agent.finalTargetWallPosition.isInSecondRow;
            }
        }
        else
        {
            if (m_agent.haveOnWallPosition)
            {
                moveSideToSide = m_agent.onWallPosition.isInSecondRow;
            }
        }

        // Only interior positions are switched to their neighbour in the preferred row; the first
        // and last positions are kept. A neighbour equal to newPath[0] is not used, since that
        // would repeat the end position.
        for (int i = 1; i < newPath.Count - 1; ++i)
        {
            CharacterWallPosition pos = newPath[i];
            if (pos.isInSecondRow != moveSideToSide)
            {
                if (pos.neighbour != null && pos.neighbour != lastPos)
                {
                    newPath[i] = pos.neighbour;
                }
            }
        }

        // Drops ignorable positions that have no usable neighbour, and replaces the first
        // ignorable one that has a non-ignorable neighbour. The scan stops at that replacement, so
        // entries after it are not examined. The i-- keeps the index on the element that shifts
        // into the removed slot.
        for (int i = 0; i < newPath.Count; ++i)
        {
            CharacterWallPosition position = newPath[i];
            if (position.ignorable)
            {
                if (position.neighbour == null)
                {
                    newPath.RemoveAt(i);
                    i--;
                    continue;
                }
                if (position.neighbour != null)
                {
                    if (position.neighbour.ignorable)
                    {
                        newPath.RemoveAt(i);
                        i--;
                        continue;
                    }
                    else
                    {
                        newPath.RemoveAt(i);
                        newPath.Insert(i, position.neighbour);
                        break;
                    }
                }
            }
        }

        // A part with no positions, or with only the agent's own spot, is skipped. A single other
        // position is skipped when the agent has no final target, or when it has one and
        // m_currentPathID is below m_path.Count - 1; otherwise it is installed.
        if (newPath.Count == 0)
        {
            return NextPathPart();
        }
        else if (newPath.Count == 1 && newPath[0] == m_agent.onWallPosition)
        {
            return NextPathPart();
        }
        else if (newPath.Count == 1)
        {
            if (m_agent.finalTargetWallPosition != null)
            {
                if (m_currentPathID < m_path.Count - 1)
                {
                    return NextPathPart();
                }
            }
            else
            {
                return NextPathPart();
            }
        }

        if (newPath.Count >= 1)
        {
            m_pathSet = true;
            m_path = newPath;
            m_pathFinished = false;

            m_lastPathId = 0;
            // The agent begins at the part's entry, the highest index. The target starts there
            // too, until UpdateTargetOnWallPosition moves it.
            m_currentPosId = m_path.Count - 1;
            m_targetPosId = m_path.Count - 1;

            m_farestOnWallPosition = m_path[m_path.Count - 1];

            // Assumed true until OccupyPosition recomputes it for the positions ahead.
            m_onlyVerticalMovePositionsLeft = true;

            m_pathBrokenAt = -1;

            // An agent whose spot lies in a different zone from the part's entry gives that spot
            // up.
            if (m_agent.haveOnWallPosition)
            {
                if (m_agent.onWallPosition.wallZoneID != m_farestOnWallPosition.wallZoneID)
                {
                    m_agent.FreeOnWallPosition();
                }
            }

            // If the agent already stands on a position in the part, progress starts from there
            // instead of from the entry.
            int posId = m_path.IndexOf(m_agent.onWallPosition);
            if (posId != -1)
            {
                m_currentPosId = posId;
            }

            // Reservations on positions that are no longer in the part are dropped, so those
            // positions don't stay blocked for other agents.
            if (m_lockedNextPosition != null)
            {
                if (m_path.IndexOf(m_lockedNextPosition) == -1)
                {
                    this.ReleaseLockedNextPosition();
                }
            }

            if (m_lockedMoveThroughPosition != null)
            {
                if (m_path.IndexOf(m_lockedMoveThroughPosition) == -1)
                {
                    this.ReleaseLockedMoveThroughPosition();
                }
            }

            // An agent that is not yet on any wall position must first approach the entry.
            // UpdatePositionsOccupation sets this flag once the agent gets close.
            m_pathApproached = m_agent.haveOnWallPosition;

            m_agent.AddCondition(Conditions.HAVE_ON_WALL_PATH);
            if (m_pathApproached)
            {
                m_agent.AddCondition(Conditions.ON_WALL_PATH_APPROACHED);
            }

            m_agent.DisableFunnelModifier();
            m_agent.UpdateUseAutoRepath();

            // Joins the queue of the entry position, which the entry check in
            // UpdateTargetOnWallPosition reads through firstAgentInQueue.
            this.SetQueuePosition(m_farestOnWallPosition);
            m_queuePosition.UpdateAgentPositionInQueue(m_agent);

            UpdateTargetOnWallPosition(true);
            
        }

        return true;
    }

    /// <summary>
    /// Chooses the position the agent should walk to, and issues the move only when something
    /// relevant changed or forceUpdate is set. It looks at most five positions ahead: current 7
    /// gives a first guess of 2, and current 3 gives 0. It then stops one short of the first
    /// blocking position.
    /// </summary>
    public void UpdateTargetOnWallPosition(bool forceUpdate)
    {
        if(m_path.Count == 0)
        {
            return;
        }

        // Broken path: wait for graph updates, then non-player agents drop the path, while
        // player ones replan or truncate toward their final target.
        if (CheckIfPathIsBroken())
        {
            // Nothing is decided while graph updates are pending, so the path stays broken and the
            // agent stays stopped.
            if (!GraphUpdater.allUpdatesCompleted) return;

            if (m_agent.faction != Factions.PLAYER)
            {
                Reset();
                return;
            }

            if (m_agent.finalTargetWallPosition == null)
            {
                needUpdate = true;
                m_agent.SetTargetPos(m_originalEndpoint, true);
            }
            else
            {
                // If the final target is disabled or unreachable on the units graph, a new target
                // is sought and the path is cut back to the free stretch before the break.
                // Otherwise a replan to the same target is requested.
                if(m_agent.finalTargetWallPosition.disabled == true || !PathUtilities.IsPathPossible(m_agent.navAI.unitsGraphNode, m_agent.finalTargetWallPosition.unitsGraphNode)) 
                {
                    m_agent.TryFindNewTargetOnWallPosition();
                    TruncatePath();
                }
                else
                {
                    needUpdate = true;
                    m_agent.SetTargetPos(m_agent.finalTargetWallPosition.position, true);
                }
            }
            return;
        }

        PositionsState newPosState = PositionsState.NEAR_TARGET;
        int newTargetPosId = Mathf.Max(m_currentPosId - 5, 0);

        bool forceQueueUpdat = false;
        CharacterWallPosition newTargetPos;
        Vector3 dirToLast;

        if (!m_pathApproached)
        {
            // Target index m_path.Count lies past the end, so the clamp below raises
            // WAIT_NEAR_LAST_PATH_POSITION and the agent waits near the entry.
            newPosState = PositionsState.APPROACH_PATH;
            newTargetPosId = m_path.Count;
        }
        else
        {
            // Walks from the agent's position toward the look-ahead limit and stops at the first
            // position that blocks.
            for (int i = m_currentPosId; i >= newTargetPosId; --i)
            {
                CharacterWallPosition cwPosition = m_path[i];
                if (IsOccupied(cwPosition))
                {
                    bool swapped = false;
                    // A spot held by another faction can be swapped in place for a free,
                    // non-ignorable neighbour that is usable as a target. The i++ cancels the
                    // loop's --i, so the swapped-in position is examined again.
                    if (!cwPosition.HaveAgentFromFaction(m_agent.faction))
                    {
                        foreach (CharacterWallPosition pos in cwPosition.neighbours)
                        {
                            if (pos != null && !pos.ignorable && !IsOccupied(pos) && pos.useAsTarget)
                            {
                                m_path.RemoveAt(i);
                                m_path.Insert(i, pos);
                                i++;
                                forceQueueUpdat = true;
                                swapped = true;
                                break;
                            }
                        }
                    }

                    if(swapped) continue;

                    newPosState = PositionsState.NEAR_OBSTACLE;
                    // The target is set one index back toward the agent: blocked at 4 gives target
                    // 5. Blocked at the entry gives Count, and so a wait.
                    newTargetPosId = i + 1;
                    break;
                }

                if (cwPosition.useAsTarget)
                {
                    // At the entry itself, an agent without a wall position waits unless it is
                    // first in that position's queue, so agents step onto the path in queue order.
                    if (!cwPosition.HaveAgent(m_agent) && i == m_path.Count - 1)
                    {
                        if (m_path.Count > 1)
                        {
                            if (!m_agent.haveOnWallPosition)
                            {
                                if (cwPosition.agentsQueue.Count > 0)
                                {
                                    if (cwPosition.firstAgentInQueue != m_agent)
                                    {
                                        newPosState = PositionsState.NEAR_OBSTACLE;
                                        newTargetPosId = i + 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    
                }
            }
        }

        m_oldWaitNearLastPoint = m_agent.HaveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION);

        m_agent.RemoveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION);
        // Any index past the end means waiting by the entry. The index is clamped so that m_path
        // can still be read.
        if(newTargetPosId > m_path.Count - 1)
        {
            m_agent.AddCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION);
            newTargetPosId = m_path.Count - 1;
        }

        // A non-target spot is skipped by stepping one position back toward the agent; the last
        // index is kept as it is.
        if (!(m_path[newTargetPosId].useAsTarget) && newTargetPosId < m_path.Count - 1)
        {
            newTargetPosId++;
        }

        // When the chosen spot is the agent's final target, the agent goes to it instead of
        // waiting.
        if(m_agent.finalTargetWallPosition == m_path[newTargetPosId])
        {
            m_agent.RemoveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION);
        }

        // A new order is issued in any of these cases: when forced; after a neighbour swap; on a
        // state change; when the target moves further along, to a smaller index; when waiting
        // starts or ends; when the target moves back but not behind the agent; or when the agent
        // is not currently moving to a wall position.
        if (forceUpdate || forceQueueUpdat || positionsState != newPosState || newTargetPosId < m_targetPosId || m_agent.HaveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION) != m_oldWaitNearLastPoint
            || (m_targetPosId < newTargetPosId && newTargetPosId <= m_currentPosId) || m_agent.HaveCondition(Conditions.MOVING_TO_ON_WALL_POSITION) == false)
        {
            positionsState = newPosState;
            m_targetPosId = newTargetPosId;

            newTargetPos = null;
            dirToLast = Vector3.zero;

            // When blocked right where it stands, the agent gives up its reservation of the next
            // position.
            if(positionsState == PositionsState.NEAR_OBSTACLE && m_targetPosId == m_currentPosId)
            {
                ReleaseLockedNextPosition();
            }

            // While waiting, the agent is sent to the entry position, offset horizontally toward
            // itself by 0.35 * 1.5 = 0.525, so that it stops short of the entry.
            if (m_agent.HaveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION))
            {
                newTargetPos = m_path[m_path.Count - 1];
                dirToLast = (m_agent.position - newTargetPos.position);
                dirToLast.y = 0f;
                dirToLast = dirToLast.normalized * 0.35f * 1.5f;
            }
            else
            {
                newTargetPos = m_path[m_targetPosId];
            }
                
            m_agent.SetTargetOnWallPositionAndMoveToIt(newTargetPos, dirToLast);
        }
    }

    /// <summary>
    /// Scans from the agent's index down to 0 for a null or disabled position. On the first hit it
    /// records i + 1 and stops the agent once; a disabled position at 2 gives m_pathBrokenAt 3.
    /// After that, the cached value answers until something clears it.
    /// </summary>
    bool CheckIfPathIsBroken()
    {
        if(m_pathBrokenAt != -1)
        {
            return true;
        }

        for (int i = m_currentPosId; i >= 0; --i)
        {
            if (m_path[i] == null || m_path[i].disabled)
            {
                if (m_pathBrokenAt == -1)
                {
                    m_pathBrokenAt = i + 1;
                    m_agent.StopInPosition();
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps the stretch from the first position after the break that no agent uses as its final
    /// target, up to the agent's index. The start of that stretch becomes the new final target, and
    /// the stretch is set as a fresh route. Example: broken at 3, current 6, position 3 taken and 4
    /// free gives [4, 5, 6], with position 4 as the target. If the range is empty (the agent's own
    /// position was the broken one) or fully taken, the agent is put on the closest wall position
    /// and stopped.
    /// </summary>
    void TruncatePath()
    {
        int idToStart = m_pathBrokenAt;

        int nextPosWithoutAgent = -1;
        for (int i = idToStart; i <= m_currentPosId; ++i)
        {
            if (m_path[i].usedAsFinalTargetPositionByAgent == null)
            {
                nextPosWithoutAgent = i;
                break;
            }
        }

        m_pathBrokenAt = -1;

        if (nextPosWithoutAgent != -1)
        {
            List<CharacterWallPosition> truncatedWallPath = new List<CharacterWallPosition>();
            for (int i = nextPosWithoutAgent; i <= m_currentPosId; ++i)
            {
                truncatedWallPath.Add(m_path[i]);
            }

            // Reset runs only after the copy is made, because it clears m_path.
            Reset();

            int newPosId = 0;

            m_agent.SetFinalTargetPosition(truncatedWallPath[newPosId]);

            // The public SetPath accepts this route because Reset cleared m_pathSet. The list's
            // last element, the agent's current position, becomes the start.
            SetPath(truncatedWallPath, truncatedWallPath[newPosId].position);
        }
        else
        {
            Reset();
            CharacterWallPosition closestPos = OnWallPositionsManager.instance.GetClosestOnWallPosition(m_agent.position);
            m_agent.SetOnWallPosition(closestPos);
            m_agent.SetFinalTargetPosition(null);
            m_agent.SetTargetPos(m_agent.position, true);
        }
    }

    /// <summary>
    /// Decides whether this agent must treat a position as blocked. In vertical-only mode, a go-up
    /// position higher than the agent's spot, or a go-down position lower than it, counts as free.
    /// A position whose agent filter rejects this agent, and which doesn't hold it, is blocked even
    /// when empty. An occupied position is free only if it can be walked through or holds this
    /// agent.
    /// </summary>
    bool IsOccupied(CharacterWallPosition cwPosition)
    {
        if (m_onlyVerticalMovePositionsLeft)
        {
            if (cwPosition.canOccupyIfGoUp)
            {
                if (m_agent.onWallPosition != null)
                {
                    if (m_agent.onWallPosition.position.y < cwPosition.position.y)
                    {
                        return false;
                    }
                }
            }
            if (cwPosition.canOccupyIfGoDown)
            {
                if (m_agent.onWallPosition != null)
                {
                    if (m_agent.onWallPosition.position.y > cwPosition.position.y)
                    {
                        return false;
                    }
                }
            }
        }

        if (!cwPosition.AgentFilterCheck(m_agent) && !cwPosition.HaveAgent(m_agent))
        {
            return true;
        }

        

        if (cwPosition.occupied)
        {
            if (cwPosition.CanWalkThrough(m_agent))
            {
                return false;
            }

            if(cwPosition.HaveAgent(m_agent) == false)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Called repeatedly. It first lets an agent that has not yet approached join the path once its
    /// nav path is short enough. It then claims the closest free position between the agent's index
    /// and the target as the agent moves.
    /// </summary>
    public void UpdatePositionsOccupation(bool forceUpdate)
    {
        // Counted down on every call, even without a path, so the throttle runs on real time.
        m_lastUpdatePositionsOccupationTime -= Time.deltaTime;
        if (!m_pathSet) return;

        if (m_agent.HaveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION) && !m_pathApproached)
        {
            if (m_agent.pathFound)
            {
                // Within 3 units of the entry, the path counts as approached and the agent takes
                // its place in the entry's queue.
                if (m_agent.navAI.remainingDistance < 3f)
                {
                    m_pathApproached = true;
                    m_agent.AddCondition(Conditions.ON_WALL_PATH_APPROACHED);
                    m_agent.UpdateUseAutoRepath();

                    this.SetQueuePosition(m_farestOnWallPosition);
                    m_queuePosition.UpdateAgentPositionInQueue(m_agent);
                }
            }
        }

        // An agent that is still waiting off the wall has no position to update.
        if (m_agent.HaveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION) && !m_agent.haveOnWallPosition)
        {
            return;
        }

        float deltaPosition = Vector3.Distance(m_agent.position, m_lastUpdatePositionsOccupationPosition);

        // Vertical moves are never throttled. Otherwise a scan needs either 0.1 of movement or the
        // 0.25 timer to run out.
        if (!m_agent.navAI.inVerticalMove)
        {
            if (deltaPosition < 0.1f)
            {
                if (m_lastUpdatePositionsOccupationTime > 0f)
                {
                    return;
                }
            }
        }


        m_lastUpdatePositionsOccupationTime = 0.25f;

        m_lastUpdatePositionsOccupationPosition = m_agent.position;

        float minDistToCurrPos = -1f;
        int minDistID = -1;

        // With no position held yet (-1), the scan starts at the entry.
        int lastPosId = m_currentPosId != -1 ? m_currentPosId : m_path.Count - 1;

        int oppositeEnd = m_targetPosId;

        // Moving through allies widens the scan to the end of the part, so the agent can claim any
        // free spot past the allies.
        if (m_agent.HaveCondition(Conditions.MOVING_THROUGH_ALLIES_ON_WALL))
        {
            oppositeEnd = 0;
        }

        for (int i = lastPosId; i >= oppositeEnd; --i)
        {
            float distBuffer = -1;
            // Coming within 0.35 of a position ahead ends the moving-through state. The distance
            // is kept so it isn't computed twice.
            if(i < m_currentPosId && m_agent.HaveCondition(Conditions.MOVING_THROUGH_ALLIES_ON_WALL))
            {
                distBuffer = Vector3.Distance(m_agent.position, m_path[i].position);
                if(distBuffer < 0.35f)
                {
                    m_agent.RemoveCondition(Conditions.MOVING_THROUGH_ALLIES_ON_WALL);
                }
            }

            if (!IsOccupied(m_path[i]) )
            {
                if(distBuffer == -1)
                {
                    distBuffer = Vector3.Distance(m_agent.position, m_path[i].position);
                }
                if (minDistToCurrPos == -1 || distBuffer < minDistToCurrPos)
                {
                    minDistID = i;
                    minDistToCurrPos = distBuffer;
                }
            }
        }

        // A spot is claimed only when the closest free one is within 0.7. When nothing is found
        // the distance stays -1, which also passes this test, so minDistID is checked below.
        bool occupy = minDistToCurrPos < 0.7f;

        if (minDistID != -1 && minDistID != m_currentPosId)
        {
            if(m_agent.onWallPosition != null)
            {
                CharacterWallPosition cwPosition = m_path[minDistID];
                // Factor along the segment from the agent's wall position to the candidate, taken
                // against a 0.1 circle around the agent and used as a measure of progress toward
                // the candidate.
                float interDistance = VectorMath.LineCircleIntersectionFactor(m_agent.position, m_agent.onWallPosition.position, cwPosition.position, 0.1f);
                // When the agent isn't already on a tower top, it enters a tower top, or the last
                // vertical-move position before regular ones, only when the factor reaches 0.95.
                // Other vertical-move positions are claimed from a factor of 0.5, even beyond the
                // 0.7 distance.
                if ((cwPosition.isOnTopOfTower || (minDistID - 1 >= 0 && m_path[minDistID - 1].useVerticalMove == false && m_path[minDistID].useVerticalMove == true)) && (m_agent.onWallPosition.isOnTopOfTower == false && interDistance < 0.95f))
                {
                    occupy = false;
                }
                else if (cwPosition.useVerticalMove && interDistance > 0.5f)
                {
                    occupy = true;
                }
            }
        }

        if ((forceUpdate || minDistToCurrPos != -1 ) && occupy && minDistID != -1)
        {
            OccupyPosition(minDistID);
        }
    }

    /// <summary>
    /// Makes m_path[index] the agent's spot. On a real change it updates the agent, leaves the
    /// queue, has Game check the old spot, moves the reservation to the next position and
    /// recomputes vertical-only mode. Two same-faction agents that each wait for the other's spot
    /// swap places, and reaching index 0 moves on to the next part.
    /// </summary>
    void OccupyPosition(int index)
    {
        CharacterWallPosition newPosition = m_path[index];
        CharacterWallPosition oldPosition = null;

        m_currentPosId = index;
        CharacterWallPosition newTargetPosition;

        // Index 0 gives nextPosId 0 as well, which equals the current index, so no lock is taken.
        int nextPosId = Mathf.Max(m_currentPosId - 1, 0);

        if (m_agent.onWallPosition != newPosition)
        {
            oldPosition = m_agent.onWallPosition;
            m_agent.SetOnWallPosition(newPosition);

            this.ClearQueuePosition();

            if(oldPosition != null)
            {
                Game.instance.CheckIfAnyAgentNeedsOnWallPosition(oldPosition);
            }
            

            ReleaseLockedNextPosition();
            if(m_lockedMoveThroughPosition == newPosition)
            {
                ReleaseLockedMoveThroughPosition();
            }

            if (nextPosId != m_currentPosId)
            {
                if(!IsOccupied(m_path[nextPosId]))
                {
                    LockPositionForMyAgent(m_path[nextPosId]);
                }
            }

            m_onlyVerticalMovePositionsLeft = true;
            // Vertical-only mode holds when every position ahead is a vertical-move or tower-top
            // one.
            for(int i = index - 1; i >= 0; --i)
            {
                if( m_path[i].useVerticalMove == false && m_path[i].isOnTopOfTower == false)
                {
                    m_onlyVerticalMovePositionsLeft = false;
                    break;
                }
            }
        }

        newTargetPosition = nextPosition;

        if(newTargetPosition != null)
        {
            if(IsOccupied(newTargetPosition))
            {
                // If the agent on the next spot belongs to our faction and is heading for ours,
                // both step forward at once so that neither blocks the other.
                Agent agentAtNextPosition = newTargetPosition.HaveAgentFromFactionWithNextPosition(m_agent.faction, newPosition);
                if(agentAtNextPosition != null)
                {
                    this.SwitchToNextPosition();
                    agentAtNextPosition.onWallPath.SwitchToNextPosition();
                    return;
                }
            }
        }

        // While moving through allies, reaching the end of the part doesn't move on to the next
        // part.
        if (m_currentPosId == 0 && !m_agent.HaveCondition(Conditions.MOVING_THROUGH_ALLIES_ON_WALL))
        {
            NextPathPart();
        }
    }

    /// <summary>
    /// Forces a step to the next index, as the swap in OccupyPosition does, and then reissues the
    /// move order.
    /// </summary>
    public void SwitchToNextPosition()
    {
        this.OccupyPosition(m_currentPosId - 1);
        UpdateTargetOnWallPosition(true);
    }

    void ReleaseLockedNextPosition()
    {
        // Removing this agent from the filter makes the position usable by others again.
        if(m_lockedNextPosition != null)
        {
            m_lockedNextPosition.ResetAgentFilter(m_agent);
            m_lockedNextPosition = null;
        }
    }

    void ReleaseLockedMoveThroughPosition()
    {
        if (m_lockedMoveThroughPosition != null)
        {
            m_lockedMoveThroughPosition.ResetAgentFilter(m_agent);
            m_lockedMoveThroughPosition = null;
        }
    }

    /// <summary>
    /// Reserves a free position for this agent through its agent filter, replacing any earlier
    /// reservation. IsOccupied for other agents then sees the position as blocked.
    /// </summary>
    public void LockPositionForMyAgent(CharacterWallPosition position)
    {
        if(IsOccupied(position) == false)
        {
            ReleaseLockedNextPosition();
            m_lockedNextPosition = position;
            m_lockedNextPosition.AddAgentFilter(m_agent);
        }
    }

    /// <summary>
    /// True when the position is the one after the agent's, at index current - 1, or 0 at the end.
    /// Always false while the agent waits near the entry.
    /// </summary>
    public bool IsPositionNext(CharacterWallPosition position)
    {
        if (!pathSet) return false;

        bool waitNearPosition = m_agent.HaveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION);

        if (waitNearPosition == true) return false;

        int nextPosId = waitNearPosition ? m_currentPosId : Mathf.Max(m_currentPosId - 1, 0);
        if (nextPosId != m_currentPosId || !waitNearPosition)
        {
            if(m_path[nextPosId] == position)
            {
                return true;
            }
        }

        return false;
    }

    public void SetCurrentPathId(CharacterWallPosition position)
    {
        // Gives -1 if the position is not in the part.
        m_currentPosId = this.m_path.IndexOf(position);
    }

    /// <summary>
    /// At index 0 or 1, a free end position is taken at once by setting the agent's spot directly.
    /// Otherwise a melee attack may start when the next position is the agent's own or holds no
    /// agent of its faction.
    /// </summary>
    public bool CanStartMeleeAttack()
    {
        int nextPosId = Mathf.Max(m_currentPosId - 1, 0);
        if (nextPosId == 0)
        {
            if(!IsOccupied(m_path[0]))
            {
                m_currentPosId = 0;
                m_agent.SetOnWallPosition(m_path[0]);
                return true;
            }
        }
        
        return m_path.Count > 0 && ( m_path[nextPosId] == m_agent.onWallPosition || m_path[nextPosId].HaveAgentFromFaction(m_agent.faction) == null);
    }

    public void OnDrawGizmoz()
    {
    }

    public bool CanMoveInPath()
    {
        // False once the agent stands on its target position.
        return m_targetPosId != m_currentPosId;
    }

    Vector3 gizmoOffset = new Vector3(0f, 0.9f, 0f);
    Vector3 m_distanceDelta = Vector3.zero;
    /// <summary>
    /// Yellow spheres and lines show the part raised by 0.9; a wire sphere marks the current spot
    /// and a green one marks the target.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        if(m_pathSet)
        {
            Gizmos.color = Color.yellow;
            for (int i = 0; i < m_path.Count; ++i)
            {
                CharacterWallPosition position = m_path[i];
                Gizmos.DrawSphere(position.position + gizmoOffset, 0.21f);
            }
           

            for (int i = 0; i < m_path.Count - 1; ++i)
            {
                Gizmos.DrawLine(m_path[i].position + gizmoOffset, m_path[i+1].position + gizmoOffset);
            }

            if (m_currentPosId != -1)
            {
                Gizmos.DrawWireSphere(m_path[m_currentPosId].position, 0.9f);
            }

            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(m_path[m_targetPosId].position, 1f);
        }
        
    }

    /// <summary>
    /// Drops the current part and undoes everything it set on the agent and on positions: the queue
    /// place, the reservations and the path conditions. m_paths is kept so that NextPathPart can
    /// continue.
    /// </summary>
    void ResetCurrentPathPart()
    {
        if (m_pathSet)
        {
            ClearQueuePosition();
            m_pathSet = false;
            m_pathFinished = true;
            m_path.Clear();

            if(m_lockedNextPosition != null)
            {
                this.ReleaseLockedNextPosition();
            }

            if (m_lockedMoveThroughPosition != null)
            {
                this.ReleaseLockedMoveThroughPosition();
            }

            m_agent.RemoveCondition(Conditions.MOVING_THROUGH_ALLIES_ON_WALL);

            m_agent.RemoveCondition(Conditions.HAVE_ON_WALL_PATH);
            m_agent.RemoveCondition(Conditions.ON_WALL_PATH_APPROACHED);

            m_agent.RemoveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION);
            m_agent.DBGResetTargetOnWallPosition();

            m_agent.UpdateUseAutoRepath();

            m_onlyVerticalMovePositionsLeft = false;
        }
    }

    void ResetAllPaths()
    {
        m_currentPathID = -1;
        m_paths.Clear();
    }

    /// <summary>
    /// Drops the current part and all remaining parts.
    /// </summary>
    public void Reset()
    {
        ResetCurrentPathPart();
        this.ResetAllPaths();
    }

    /// <summary>
    /// Advances to the next zone part, which may in turn skip empty parts. After the last part, if
    /// that part had more than one position, the agent is sent on to the original endpoint; the
    /// parts are then cleared and false is returned.
    /// </summary>
    public bool NextPathPart()
    {
        ResetCurrentPathPart();

        if (this.m_currentPathID < this.m_paths.Count - 1)
        {
            this.m_currentPathID++;
            return this.SetPath(m_paths[m_currentPathID]);
        }
        else
        {
            if(m_currentPathID >= 0)
            {
                if(m_paths.Count > m_currentPathID)
                {
                    if(m_paths[m_currentPathID].Count > 1)
                    {
                        m_agent.SetTargetPos(m_originalEndpoint, true);
                    }
                }
            }
        }

        this.ResetAllPaths();
        return false;
    }

    public void SetTargetOnWallPosition(CharacterWallPosition position)
    {
        m_targetPosId = m_path.IndexOf(position);
    }

    void ClearQueuePosition()
    {
        this.SetQueuePosition(null);
    }

    /// <summary>
    /// Only leaves the old queue. Callers join the new one through UpdateAgentPositionInQueue.
    /// </summary>
    void SetQueuePosition(CharacterWallPosition newPos)
    {
        if(m_queuePosition != null)
        {
            m_queuePosition.RemoveAgentFromQueue(m_agent);
        }

        m_queuePosition = newPos;
    }

    /// <summary>
    /// Horizontal unit direction from the agent's position to the next one. Zero when there is no
    /// path, when the path has fewer than two positions, or at index 0.
    /// </summary>
    public Vector3 AimToNextPoint()
    {
        if(!m_pathSet)
        {
            return Vector3.zero;
        }

        if (m_path.Count < 2)
        {
            return Vector3.zero;
        }

        if(m_currentPosId > 0)
        {
            int nextPos = m_currentPosId - 1;
            var vec = m_path[nextPos].position - m_path[m_currentPosId].position;
            vec.y = 0f;
            vec.Normalize();
            return vec;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Splits the route, read from its last element backward, into runs of the same wall zone. Each
    /// run is replanned with A* from its first to its last position, with part 0 starting at
    /// startPos. A zone is compared only with the previous element, so zones A, A, B, A give three
    /// parts: [A, A], [B] and [A].
    /// </summary>
    void BuildZonePaths(CharacterWallPosition startPos, List<CharacterWallPosition> _path)
    {
        int pathId = 0;
        int zoneId = -1;
        m_paths.Clear();

        List<CharacterWallPosition> reversedPath = new List<CharacterWallPosition>(_path);
        reversedPath.Reverse();

        foreach (CharacterWallPosition cw in reversedPath)
        {
            if(zoneId == -1)
            {
                zoneId = cw.wallZoneID;
                m_paths.Add(pathId, new List<CharacterWallPosition>());
            }
            else if(zoneId != cw.wallZoneID)
            {
                zoneId = cw.wallZoneID;
                pathId++;
                m_paths.Add(pathId, new List<CharacterWallPosition>());
            }
            
            m_paths[pathId].Add(cw);
        }

        Dictionary<int, List<CharacterWallPosition>> newPaths = new Dictionary<int, List<CharacterWallPosition>>();

        foreach (var kvp in m_paths)
        {
            var startPosForZone = kvp.Key == 0 ? startPos : kvp.Value[0];
            var lastPosForZone = kvp.Value[kvp.Value.Count - 1];

            var path = OnWallPositionsManager.instance.FindPathAStar(startPosForZone.id, lastPosForZone.id, false, startPosForZone.isOnLadder, lastPosForZone.isOnLadder);
            newPaths.Add( kvp.Key, path );
        }

        m_paths = newPaths;
    }

    /// <summary>
    /// Entry of the following part, at its last index. Returns this part's entry when there is no
    /// following part or it is empty.
    /// </summary>
    public CharacterWallPosition NextPathFirstPosition()
    {
        if(m_currentPathID == m_paths.Count - 1)
        {
            return m_farestOnWallPosition;
        }
        else
        {
            List<CharacterWallPosition> path = m_paths[m_currentPathID + 1];
            if (path.Count == 0)
                return m_farestOnWallPosition;
            return path[path.Count - 1];
        }
    }

    /// <summary>
    /// Position at current - 1, where the agent moves next, or null at index 0 or with no position.
    /// </summary>
    public CharacterWallPosition nextPosition
    {
        get
        {
            if(m_currentPosId > 0)
            {
                return m_path[m_currentPosId - 1];
            }
            return null;
        }
    }

    public CharacterWallPosition currentPosition
    {
        get
        {
            // Returns null for index 0 as well as for -1.
            if (m_currentPosId > 0)
            {
                return m_path[m_currentPosId];
            }
            return null;
        }
    }

    /// <summary>
    /// Distinct ladders on the positions from the agent's index back to the entry, reversed so that
    /// they run from the entry end toward the agent.
    /// </summary>
    public List<SiegeLadderBase> GetLaddersInPath()
    {
        List<SiegeLadderBase> laddersInPath = new List<SiegeLadderBase>();
        if (!pathSet) return laddersInPath;

        for (int i = m_currentPosId; i < m_path.Count; ++i)
        {
            CharacterWallPosition wp = m_path[i];
            if (wp.ladder == null)
            {
                continue;
            }

            if(!laddersInPath.Contains(wp.ladder))
            {
                laddersInPath.Add(wp.ladder);
            }
        }

        laddersInPath.Reverse();
        return laddersInPath;
    }

    public CharacterWallPosition farestWallPosition
    {
        // Entry of the part; needs a non-empty path.
        get { return m_path[m_path.Count - 1]; }
    }

    public CharacterWallPosition lastWallPosition
    {
        // End of the part, at index 0; needs a non-empty path.
        get { return m_path[0]; }
    }

    public Vector3 originalEndpoint
    {
        get { return this.m_originalEndpoint; }
    }

    public int pathLength
    {
        get { return m_path.Count; }
    }
}
