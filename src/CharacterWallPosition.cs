/*
 * Represents one standing spot in a graph of wall positions that agents walk along. It registers
 * with OnWallPositionsManager on enable and unregisters on disable or destroy. AddConnections
 * links positions in both directions, and ClearConnections removes this position from each linked
 * position, so links stay mutual. The agents standing here, a queue of agents ordered by distance,
 * and an agent filter decide whether the spot counts as occupied, whether another agent can pass,
 * and who may take it. Game.instance is asked to reset agents' targets when the position goes
 * away.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using System;

public class CharacterWallPosition : WithGraphNode
{
    [SerializeField] private MeshRenderer m_indicator;
    [SerializeField] private CharacterWallPosition m_neighbour;
    [SerializeField] private Material materialCanReach;
    [SerializeField] private Material materialCanNotReach;
    [SerializeField] private bool m_destroyIfOverlap = true;
    [SerializeField] private bool m_useVerticalMove;
    [SerializeField] private Agent m_usedAsFinalTargetPositionByAgent;
    [SerializeField] private bool m_isOnLadder;
    [SerializeField] private bool m_canBeUsedByPlayer = true;
    [SerializeField] private bool m_useAsTarget = true;
    [SerializeField] private bool m_canOccupyIfGoUp;
    [SerializeField] private bool m_canOccupyIfGoDown;
    [SerializeField] private List<CharacterWallPosition> m_connections = new List<CharacterWallPosition>();
    [SerializeField] private List<CharacterWallPosition> m_neighbours = new List<CharacterWallPosition>();
    [SerializeField] private bool m_disabled;
    [SerializeField] private float m_penalty;
    [Space(10)]
    [SerializeField] private bool m_removeConnectionsOnDisable = true;
    [Space(10)]
    [SerializeField] private bool m_openDoorsIfOccupiedByEnemy;

    public bool includeInSearch = true;	

    public const float RADIUS = 0.35f;
    public const float OCCUPY_POSITION_RADIUS = 0.7f;
    /// <summary>
    /// Equals RADIUS squared: 0.35 * 0.35 = 0.1225, as a float.
    /// </summary>
    public const float RADIUS_SQUARE = 0.122499995f;

    [SerializeField] private bool m_occupied;
    [SerializeField] private bool m_ignorable;
    [SerializeField] private List<Agent> m_agents = new List<Agent>();
    [SerializeField] private List<Agent> m_agentsQueue = new List<Agent>();
    [SerializeField] private bool m_alsoUsePoinGraphNodes;

    public bool becomeIgnorableOnDelete;

    /// <summary>
    /// Starts at -1 and is only read and written through distanceToTarget; nothing in this class
    /// computes it.
    /// </summary>
    private float m_distanceToTarget = -1;
    [SerializeField] private List<Agent> m_filterAgents = new List<Agent>();
    public bool isOnTopOfTower;
    public bool ignoreAgentInEnemySeach;

    public bool canSkipMeAsTarget = true;
    [SerializeField] private int m_posId = -1;
    [SerializeField] private int m_wallZoneID = -1;
    /// <summary>
    /// Static, so it is shared by every instance and counts up across all positions that run Start.
    /// </summary>
    private static int NEXT_WALL_ZONE_ID = 1;

    [Space(10)]
    public bool m_debugMarked;
    public bool m_debugIsOccupied;

    private Color m_gizmoWhiteAlpha = new Color(1.0f, 1.0f, 1.0f, 0.25f);
    private Color m_gizmoRedAlpha = new Color(1.0f, 0.0f, 0.0f, 0.5f);
    private Color m_gizmoBlueAlpha = new Color(0.0f, 0.0f, 1.0f, 0.5f);
    private Color m_gizmoGreyAlpha = new Color(0.0f, 0.0f, 0.0f, 0.5f);
    private Color m_gizmoGreenAlpha = new Color(0.5f, 1.0f, 0.0f, 1.0f);

    private static Vector3 gizmoOffset = new Vector3(0, 0, 0);

    private bool m_onTower;
    private BaseBuilding m_building;
    private SiegeLadderBase m_ladder;

    [SerializeField] private bool m_isInSecondRow;
    [SerializeField] private bool m_isInsideBuilding;

    private bool m_occupiedByTrebuchet;

    void Start()
    {
        // Graph node updates for this position skip the terrain node.
        m_withGraphNodeNoMono.updateTerrainNode = false;
        HideIndicator();
        Tower tower = GetComponentInParent<Tower>();
        // Only towers above level 1 mark the position as on a tower.
        if (tower != null && tower.lvl > 1)
        {
            m_onTower = true;
        }
        if (m_neighbour != null)
        {
            m_neighbours.Add(m_neighbour);
        }

        // A zone id set in the inspector is kept. The counter still advances on every Start, so
        // ids handed out automatically never repeat among themselves: if NEXT is 1 and a preset
        // position starts first, the counter becomes 2, and the next unset position gets 2.
        if (m_wallZoneID == -1)
        {
            m_wallZoneID = NEXT_WALL_ZONE_ID;
        }
        NEXT_WALL_ZONE_ID++;
    }

    /// <summary>
    /// The id is what FindPathAStar and GetSave use. Renaming the object makes the id visible in
    /// the hierarchy.
    /// </summary>
    public void SetPosID(int id)
    {
        m_posId = id;
        gameObject.name = "cwPos " + m_posId;
    }

	private void OnEnable()
	{
        // The building and ladder are looked up again on every enable, so reparenting is picked up
        // the next time the position is enabled.
        m_building = GetComponentInParent<BaseBuilding>();
        m_ladder = GetComponentInParent<SiegeLadderBase>();
        OnWallPositionsManager.instance.AddPosition(this);
        if (m_alsoUsePoinGraphNodes)
        {
            // Switches the graph mask to 5 only when the point graph nodes option is set;
            // otherwise the inherited mask is left as it is.
            m_withGraphNodeNoMono.graphMask = 5;
        }
    }

    bool m_ApplicationQuitting = false;
    /// <summary>
    /// Sets the flag that makes OnDestroy skip all cleanup during shutdown.
    /// </summary>
    private void OnApplicationQuit()
    {
        m_ApplicationQuitting = true;
    }

    protected override void OnDestroy()
    {
        // While a scene loads or the game quits, this returns early, which also skips
        // base.OnDestroy, the connection cleanup and unregistering.
        if (Game.IN_SCENE_LOAD || m_ApplicationQuitting)
            return;

        // Agents are only reset during daytime.
        if (SunAndMoon.instance.isDay)
        {
            Game.instance.ResetCharacterWallPositionForAgent(this);
        }
        base.OnDestroy();
        // Runs after base.OnDestroy and removes this position from every connected position's
        // list, so no neighbour keeps a link to the destroyed object.
        ClearConnections();
        OnWallPositionsManager.instance.RemovePosition(this);
    }

	/// <summary>
	/// OnEnable registers with the manager again, but connections cleared here are not rebuilt by
	/// this class.
	/// </summary>
	private void OnDisable()
	{
        Game.instance.ResetFinalTargetWallPositionForAgent(this);
        if (m_removeConnectionsOnDisable)
        {
            ClearConnections();
        }
        OnWallPositionsManager.instance.RemovePosition(this);
    }

    public void MyDestroy()
    {
        // Destroy is deferred to the end of the frame, so the flag is set first to mark the object
        // as gone right away.
        m_destoyed = true;
        Destroy(gameObject);
    }

    private void OnDrawGizmos()
    {
        // Colour priority is debug mark, then ignorable, then occupied, then white. Disabled
        // overrides the colour to red. Ignorable and disabled each halve the radius, so an
        // ignorable disabled spot draws at 0.35 / 2 / 2 = 0.0875.
        float radius = RADIUS;
        if (m_filterAgents.Count > 0)
        {
            Gizmos.color = Color.cyan;
            // gizmoOffset is zero, so the filter, target and main spheres are all drawn at the
            // same centre.
            Gizmos.DrawSphere(transform.position + gizmoOffset * 2, radius / 2);
        }
        if (m_usedAsFinalTargetPositionByAgent != null)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawSphere(transform.position + gizmoOffset * 3, radius / 2);
        }

        if (m_debugMarked)
        {
            Gizmos.color = m_gizmoBlueAlpha;
        }
        else if (ignorable)
        {
            Gizmos.color = m_gizmoGreyAlpha;
            radius /= 2;
        }
        else if (occupied)
        {
            Gizmos.color = m_gizmoRedAlpha;
        }
        else
        {
            Gizmos.color = m_gizmoWhiteAlpha;
        }

        if (disabled)
        {
            radius = radius / 2;
            Gizmos.color = Color.red;
        }

        Gizmos.DrawSphere(transform.position + gizmoOffset, radius);

        foreach (var connection in m_connections)
        {
            Gizmos.DrawLine(transform.position + gizmoOffset, connection.transform.position + gizmoOffset);
        }
    }

    public void ShowIndicator(bool pathPossible)
    {
        m_indicator.enabled = true;
        m_indicator.sharedMaterial = pathPossible ? materialCanReach : materialCanNotReach;
    }

    public void HideIndicator()
    {
        m_indicator.enabled = false;
    }

    /// <summary>
    /// Links in one direction only. Self-links and duplicates are ignored.
    /// </summary>
    public void AddConnection(CharacterWallPosition position)
    {
        if (position == this)
        {
            return;
        }
        if (!m_connections.Contains(position))
        {
            m_connections.Add(position);
        }
    }

    public bool HaveConnection(CharacterWallPosition position)
    {
        return m_connections.Contains(position);
    }

    /// <summary>
    /// Runs A* from position to this one. Starting after the first path entry, it walks the path in
    /// order and returns true if the entry with position's id comes before any occupied entry that
    /// isn't ignorable. A blocker first, or a path of fewer than two entries, gives false.
    /// </summary>
    public bool HaveDirrectConnection(CharacterWallPosition position)
    {
        List<CharacterWallPosition> queue = OnWallPositionsManager.instance.FindPathAStar(position.id, id, true, false, false);
        for (int i = 1; i < queue.Count; i++)
        {
            CharacterWallPosition wp = queue[i];
            if (wp.id == position.id)
            {
                return true;
            }
            if (!wp.ignorable && wp.occupied)
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Calls AddConnection on both ends, so each pair ends up linked both ways.
    /// </summary>
    public void AddConnections(List<CharacterWallPosition> positions)
    {
        foreach (var position in positions)
        {
            AddConnection(position);
            position.AddConnection(this);
        }
    }

    /// <summary>
    /// Returns the first match in the order agents were added.
    /// </summary>
    public Agent HaveAgentFromFaction(Factions faction)
    {
        foreach (var agent in m_agents)
        {
            if (agent.faction == faction)
            {
                return agent;
            }
        }
        return null;
    }

    public Agent HaveAgentFromFactionWithNextPosition(Factions faction, CharacterWallPosition nextPosition)
    {
        foreach (var agent in m_agents)
        {
            if (agent.faction == faction && agent.onWallPath.pathSet && agent.onWallPath.nextPosition == nextPosition)
            {
                return agent;
            }
        }
        return null;
    }

    /// <summary>
    /// The asking agent is skipped. Any other melee agent locked in position, enemy agent, agent
    /// needing to move to its target, or agent with a wall path set blocks passage. An empty spot
    /// allows it.
    /// </summary>
    public bool CanWalkThrough(Agent agent)
    {
        if (m_debugIsOccupied)
            return false;

        foreach (var a in m_agents)
        {
            if (a == agent)
            {
                continue;
            }
            if (a.combatType == CombatType.MELEE && a.HaveCondition(Conditions.COMBAT_LOCKED_IN_POSITION))
            {
                return false;
            }

            // The early allow only applies when the ranged, locked friendly agent is alone in the
            // list. If the asking agent is also listed, Count is 2, so this branch never fires and
            // the later checks decide.
            if (m_agents.Count == 1 && !FactionsHepler.IsEnemy(agent.faction, a.faction) && a.combatType == CombatType.RANGED && a.HaveCondition(Conditions.COMBAT_LOCKED_IN_POSITION))
            {
                return true;
            }

            if (FactionsHepler.IsEnemy(agent.faction, a.faction))
            {
                return false;
            }
            if (a.HaveCondition(Conditions.NEED_MOVE_TO_TARGET))
            {
                return false;
            }
            if (a.onWallPath.pathSet)
            {
                return false;
            }
        }

        return true;
    }

    public Agent HaveEnemyAgent(Factions toFaction)
    {
        foreach (var agent in m_agents)
        {
            if (FactionsHepler.IsEnemy(agent.faction, toFaction))
            {
                return agent;
            }
        }
        return null;
    }

    public bool HaveAgent(Agent agent)
    {
        return m_agents.Contains(agent);
    }

    public Agent GetDirrectConnectedEnemyAgentFromSquad()
    {
        return null;
    }

    public bool canBeUsedByPlayer
    {
        get
        {
            return m_canBeUsedByPlayer;
        }
        set
        {
            m_canBeUsedByPlayer = value;
        }
    }

    public int id
    {
        get { return m_posId; }
    }

    public void RemoveConnection(CharacterWallPosition position)
    {
        m_connections.Remove(position);
    }

    /// <summary>
    /// Removes this position from each connected position's list first, so links are dropped on
    /// both sides before this list is cleared.
    /// </summary>
    public void ClearConnections()
    {
        foreach (var connection in m_connections)
        {
            connection.RemoveConnection(this);
        }
        m_connections.Clear();
    }

    public CharacterWallPosition neighbour
    {
        get
        {
            return m_neighbour;
        }
        set
        {
            m_neighbour = value;
        }
    }

    /// <summary>
    /// Duplicates are ignored, so an agent is counted once in occupied and agentsCount.
    /// </summary>
    public void AddAgent(Agent byAgent)
    {
        if (!m_agents.Contains(byAgent))
        {
            m_agents.Add(byAgent);
        }
    }

    public void RemoveAgent(Agent byAgent)
    {
        m_agents.Remove(byAgent);
    }

    public bool occupied
    {
        // Counts as occupied if the explicit flag is set, any agent is standing here, or the debug
        // flag is set.
        get { return m_occupied || m_agents.Count > 0 || m_debugIsOccupied; }
    }

    public bool canBeUsed
    {
        // Looks only at the explicit flag and ignorable, not at agents standing here, so it can be
        // true while occupied is true.
        get { return !m_occupied && !ignorable; }
    }

    public bool onTower
    {
        get { return m_onTower; }
    }

    public int agentsCount
    {
        get
        {
            return m_agents.Count;
        }
    }

    public bool destroyIfOverlap
    {
        get
        {
            // An ignorable position never reports that it should be destroyed on overlap.
            return m_destroyIfOverlap && !ignorable;
        }
    }

    public bool isOnLadder
    {
        get
        {
            return m_isOnLadder;
        }
    }

    public bool isInSecondRow
    {
        get
        {
            return m_isInSecondRow;
        }
        set
        {
            m_isInSecondRow = value;
        }
    }

    public Agent usedAsFinalTargetPositionByAgent
    {
        get
        {
            return m_usedAsFinalTargetPositionByAgent;
        }
        set
        {
            m_usedAsFinalTargetPositionByAgent = value;
        }
    }

    public List<Agent> agentsQueue
    {
        get
        {
            return m_agentsQueue;
        }
    }
    
    public Agent firstAgentInQueue
    {
        get
        {
            // Indexes directly, so callers must make sure agentsQueue is not empty.
            return m_agentsQueue[0];
        }
    }

    public int wallZoneID
    {
        get
        {
            return m_wallZoneID;
        }
        set
        {
            m_wallZoneID = value;
        }
    }

    public bool useAsTarget
    {
        get
        {
            return m_useAsTarget;
        }
    }

    public bool canOccupyIfGoUp
    {
        get
        {
            return m_canOccupyIfGoUp;
        }
    }

    public bool canOccupyIfGoDown
    {
        get
        {
            return m_canOccupyIfGoDown;
        }
    }

    public bool useVerticalMove
    {
        get
        {
            return m_useVerticalMove;
        }
    }

    public bool disabled
    {
        get
        {
            return m_disabled;
        }
        set
        {
            m_disabled = value;
        }
    }

    public bool openDoorsIfOccupiedByEnemy
    {
        get
        {
            return m_openDoorsIfOccupiedByEnemy;
        }
    }

    public bool occupiedByTrebuchet
    {
        get
        {
            return m_occupiedByTrebuchet;
        }
        set
        {
            m_occupiedByTrebuchet = value;
        }
    }

    public bool removeConnectionsOnDisable
    {
        get
        {
            return m_removeConnectionsOnDisable;
        }
        set
        {
            m_removeConnectionsOnDisable = value;
        }
    }

    public bool isInsideBuilding
    {
        get
        {
            return m_isInsideBuilding;
        }
    }

    public float penalty
    {
        get
        {
            return m_penalty;
        }
        set
        {
            m_penalty = value;
        }
    }

    public bool ignorable
    {
        get
        {
            return m_ignorable;
        }
        set
        {
            m_ignorable = value;
            // Setting ignorable to true also turns off canBeUsedByPlayer. Setting it back to false
            // does not restore that flag.
            if (m_ignorable)
            {
                m_canBeUsedByPlayer = false;
            }
        }
    }
    
    public void AddAgentFilter(Agent agent)
    {
        m_filterAgents.Add(agent);
    }

    public void ResetAgentFilter(Agent agent)
    {
        m_filterAgents.Remove(agent);
    }

    /// <summary>
    /// Keeps the queue sorted nearest-first by current distance to this position. The agent is
    /// removed, then inserted before the first agent that is farther away. With distances [1, 3]
    /// and the agent at 2, it lands at index 1, giving [1, 2, 3]. Ties go after equal entries, and
    /// an agent not yet queued is added.
    /// </summary>
    public void UpdateAgentPositionInQueue(Agent agent)
    {
        m_agentsQueue.Remove(agent);
        for (int i = 0; i < m_agentsQueue.Count; i++)
        {
            if (Vector3.Distance(m_agentsQueue[i].position, position) > Vector3.Distance(agent.position, position))
            {
                m_agentsQueue.Insert(i, agent);
                return;
            }
        }
        m_agentsQueue.Add(agent);
    }

    public void RemoveAgentFromQueue(Agent agent)
    {
        m_agentsQueue.Remove(agent);
    }

    /// <summary>
    /// Either condition on any agent other than ignoreAgent is enough.
    /// </summary>
    public bool HaveAgentsInCombatLockedStateOrInCombatStand(Agent ignoreAgent)
    {
        foreach (var agent in m_agents)
        {
            if (agent == ignoreAgent)
            {
                continue;
            }
            if (agent.HaveCondition(Conditions.COMBAT_LOCKED_IN_POSITION))
            {
                return true;
            }
            if (agent.HaveCondition(Conditions.IN_COMBAT_STAND))
            {
                return true;
            }
        }
        return false;
    }

    public bool haveFilterAgents
    {
        get
        {
            return m_filterAgents.Count > 0;
        }
    }

    /// <summary>
    /// Passes only if every filter entry is this agent, and an empty filter passes anyone. Filter
    /// [A] lets A through but not B; filter [A, B] rejects both. Adding A twice means one
    /// ResetAgentFilter still leaves A in the filter.
    /// </summary>
    public bool AgentFilterCheck(Agent agent)
    {
        for (var i = 0; i < m_filterAgents.Count; i++)
        {
            if (m_filterAgents[i] != agent)
            {
                return false;
            }                
        }
        return true;
    }

    public float GetMaxDistanceToConnectedPos()
    {
        // Returns -1 when there are no connections. Otherwise it returns the largest value of
        // HandyFunctions.Distance2BetweenVector3 to any connection.
        float max = -1;
        foreach (var connection in m_connections)
        {
            float d = HandyFunctions.Distance2BetweenVector3(position, connection.position);
            if (d > max)
            {
                max = d;
            }
        }
        return max;
    }

    public override void UpdateNode()
    {
        base.UpdateNode();
        // A position without a units graph node after the update becomes ignorable, which also
        // clears canBeUsedByPlayer.
        if (m_withGraphNodeNoMono.unitsGraphNode == null)
        {
            ignorable = true;
        }
    }

    public List<CharacterWallPosition> connections
    {
        get
        {
            return m_connections;
        }
    }

    public List<CharacterWallPosition> neighbours
    {
        get
        {
            return m_neighbours;
        }
    }

    public BaseBuilding building
    {
        get
        {
            return m_building;
        }
    }

    public SiegeLadderBase ladder
    {
        get
        {
            return m_ladder;
        }
    }

    public float distanceToTarget
    {
        get
        {
            return m_distanceToTarget;
        }
        set
        {
            m_distanceToTarget = value;
        }
    }

    public CharacterWallPositionSave GetSave()
    {
        CharacterWallPositionSave save = default;
        save.id = id;
        save.position.V = position;
        save.ignorable = ignorable;
        save.disabled = disabled;
        // -1 marks no neighbour. A neighbour whose id was never set is also -1, so it is saved as
        // having no neighbour.
        save.neighbourId = m_neighbour != null ? m_neighbour.id : -1;
        save.neighbourSaved = save.neighbourId != -1;
        return save;
    }
}
