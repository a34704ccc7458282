/*
 * Drives a combat agent toward the building held in its enemy slot, either to a free slot around
 * that building (melee agents, when addUseNearBuildingPos allows it) or straight at the building's
 * position. Enter picks the mode and starts a search. FindClosestNearBuildingPosition gathers up
 * to three free, reachable slots and either takes the only one or asks the seeker for a
 * multi-target path, whose callback OnPathFound commits the chosen slot through SetFoundTarget.
 * Update fails on a dead enemy, a failed search or a path that is no longer possible, and
 * completes once the agent claims its slot or gets close enough to the building.
 */
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;

public class ApproachEnemyBuilding: MoveCombatAgent
{
    //biases
    protected bool m_useNearBuildingPos;
    protected BaseBuilding m_enemyBuilding;
    //------

    protected bool m_targetPosFound;
    /// <summary>
    /// Set when no reachable slot exists or the multi-target path comes back with an error; Update
    /// then fails on its next tick.
    /// </summary>
    protected bool m_pathFailed;
    /// <summary>
    /// OnPathFound indexes this list with the path's chosen target, so its order has to match the
    /// targets array sent to the seeker.
    /// </summary>
    List<NearBuildingPosition> m_reachablePositions = new List<NearBuildingPosition>();

    const float MAX_PATH_POSSIBLE_CHECK_TIME = 1f;
    /// <summary>
    /// Not reset in Enter, so a fresh instance starts at zero and its first Update runs the path
    /// check at once.
    /// </summary>
    float m_pathPossibleCheckTime;

    public static ApproachEnemyBuilding Instance()
    {
        return new ApproachEnemyBuilding();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        m_targetPosFound = false;
        m_pathFailed = false;
        // Orc agents drop their formation before they approach.
        if (ht.faction == Factions.ORCS)
        {
            ht.ResetFormation();
        }
        m_useNearBuildingPos = ht.combatType == CombatType.MELEE && addUseNearBuildingPos;
        // The cast assumes the current enemy is a building; any other enemy type throws here.
        m_enemyBuilding = (BaseBuilding)ht.enemy;

        if (ht.useOnWallPath)
            ht.onWallPath.Reset();

        if (m_useNearBuildingPos)
            FindClosestNearBuildingPosition();
        else
        {
            // Direct mode needs no slot search, so the target is set immediately and a path search
            // is requested now.
            UpdateTarget(true);
            m_targetPosFound = true;
        }
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (ht.EnemyDeadOrNull())
        {
            ht.ResetEnemyObject();
            
            return TaskStatus.FAILED;
        }
        if (m_pathFailed)
        {
            return TaskStatus.FAILED;
        }

        // Example: at 60 fps the timer loses about 0.017 each frame, so the path-possibility check
        // runs roughly once per second.
        m_pathPossibleCheckTime -= Time.deltaTime;
        if (m_pathPossibleCheckTime < 0)
        {
            m_pathPossibleCheckTime = MAX_PATH_POSSIBLE_CHECK_TIME;
            if (!m_enemyBuilding.nearBuildingPositionsManager.IsPathPossible(ht.nearBuildingPositionType, ht.mainGraphType, ht.mainGraphNode))
            {
                return TaskStatus.FAILED;
            }
        }

        // The base status is discarded. The base still updates the run blend and may clear
        // conditions, but the status returned below is decided here.
        base.Update(baseAgent);

        if (!m_targetPosFound)
            return TaskStatus.NOT_COMPLETED;

        if (m_useNearBuildingPos)
        {
            // If the slot is gone or another agent already holds it as main agent, a fresh search
            // starts instead of continuing.
            if (ht.nearBuildingPosition == null || ht.nearBuildingPosition.HaveMainAgent())
            {
                FindClosestNearBuildingPosition();

                return TaskStatus.NOT_COMPLETED;
            }
            else
            {
                // This counts as arrival when less than 0.4 units of path remain and the enemy is
                // already inside attack radius, even if the path end has not been reached.
                bool inAttackRadiusOnTheRun = ((ht.navAI.remainingDistance < 0.4f) && ht.IsAgentInAttackRadius(ht.enemy));

                if ((!ht.inOnWallPath) &&
                    (ht.pathFound && (ht.navAI.reachedEndOfPath || inAttackRadiusOnTheRun)) &&
                    !ht.nearBuildingPosition.HaveMainAgent())
                {
                    // Marks this agent as the slot's main agent, which makes HaveMainAgent true
                    // for every other agent checking the slot.
                    ht.nearBuildingPosition.SetMainAgent(ht, true);
                    return TaskStatus.COMPLETED;
                }
            }
        }
        else if (Vector3.Distance(ht.position, ht.GetEnemyBuildingPosition()) < ht.attackRadius * 0.66f)
        {
            return TaskStatus.COMPLETED;
        }

        ht.IncAgentRVORadius();

        // Refreshes the destination each tick without forcing a new search.
        UpdateTarget(false);

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
    }

    public override void OnFailed(BaseAgent baseAgent)
    {
        base.OnFailed(baseAgent);

        baseAgent.RemoveCondition(Conditions.OUT_OF_STAND_POSITION);
    }

    public override void OnCompleted(BaseAgent baseAgent)
    {
        base.OnCompleted(baseAgent);

        baseAgent.AddCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);
    }

    void FindClosestNearBuildingPosition()
    {
        m_pathFailed = false;
        m_targetPosFound = false;
        m_reachablePositions = new List<NearBuildingPosition>();
        // The manager's shuffled list gives a random pick among equal slots. The loop stops after
        // three matches to limit the path-possibility checks.
        foreach (NearBuildingPosition n in m_enemyBuilding.nearBuildingPositionsManager.shuffledPositions)
        {
            if (n.type == ht.nearBuildingPositionType && n.free)
            {
                if (PathUtilities.IsPathPossible(ht.mainGraphNode, n.GetGraphNode(ht.mainGraphType)))
                {
                    m_reachablePositions.Add(n);
                    if (m_reachablePositions.Count == 3)
                        break;
                }
            }
        }

        // A single candidate needs no path comparison and is taken directly.
        if (m_reachablePositions.Count == 1)
            SetFoundTarget(m_reachablePositions[0]);
        else if (m_reachablePositions.Count > 1)
        {
            Vector3[] targets = new Vector3[m_reachablePositions.Count];
            for (int i = 0; i < m_reachablePositions.Count; i++)
            {
                targets[i] = m_reachablePositions[i].position;
            }

            // Requests one path toward several targets; the seeker reports which target it chose
            // when it calls OnPathFound.
            ht.closestEnemySeeker.StartMultiTargetPath(ht.position, targets, true, OnPathFound, 1);
        }
        else
            m_pathFailed = true;

    }

    void OnPathFound(Path path)
    {
        if (path.error)
        {
            m_pathFailed = true;
        }
        else
        {
            // The cast holds because the request in FindClosestNearBuildingPosition was a
            // multi-target path.
            MultiTargetPath mpath = (MultiTargetPath)path;
            
            // chosenTarget indexes both targetsFound and m_reachablePositions, since the targets
            // array was built in list order.
            if (mpath.targetsFound[mpath.chosenTarget])
                SetFoundTarget(m_reachablePositions[mpath.chosenTarget]);
            else
                m_pathFailed = true;
        }
    }

    void SetFoundTarget(NearBuildingPosition position)
    {
        m_targetPosFound = true;
        ht.SetNearBuildingPosition(position);

        UpdateTarget(true);
    }

    public void UpdateTarget(bool searchNow = false)
    {
        // In slot mode this reads the agent's slot, so SetFoundTarget must have run first.
        Vector3 target = m_useNearBuildingPos ? ht.nearBuildingPosition.position : m_enemyBuilding.position;
        // A 0.05 offset along forward (z) is added; for example, a slot at (4, 0, 7) becomes (4,
        // 0, 7.05).
        Vector3 jitterXY = Vector3.forward * 0.05f;
        
        // While a path along the wall is set, the destination is left to that path.
        if (!ht.onWallPath.pathSet)
        {
            ht.SetTargetPos(target + jitterXY, searchNow);
        }
    }

    /// <summary>
    /// A subclass can return false to force a direct approach even for melee agents.
    /// </summary>
    protected virtual bool addUseNearBuildingPos { get { return true; } }
}
