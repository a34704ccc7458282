/*
 * Marks a spot beside a building where an agent, ram, ladder or siege tower can stand, tied to a
 * graph node. Every enabled instance sits in a static list so UpdateAllPositionsGraphNode and
 * UpdateAllPositionsYPos can refresh them together, and after Init each also refreshes when its
 * building's graph updates. A position is usable only while active and at the right height; agent
 * changes are copied one level into both neighbour lists so overlapping spots share occupancy.
 * m_dbgOccupied forces a position to look occupied.
 */
using System.Collections.Generic;
using UnityEngine;
using GraphMod;

public class NearBuildingPosition : WithGraphNode
{
    public static int ID = 0;
    private static List<NearBuildingPosition> allNearbuildingPositions = new List<NearBuildingPosition>();

    [SerializeField]
    private List<NearBuildingPosition> m_initialOverlapedNeighbourBuildingPositions = new List<NearBuildingPosition>();
    [SerializeField]
    private List<NearBuildingPosition> m_overlapedNeighbourBuildingPositions = new List<NearBuildingPosition>();
    public Agent m_mainAgent;
    public List<Agent> m_agents = new List<Agent>();
    private bool m_active = true; //Становится неактивным если к данной позиции невозможно добраться или если выбранная GraphPoint далека от точного положения
    private bool m_rightHeight = true;
    [SerializeField]
    private NearBuildingPositionType m_type = NearBuildingPositionType.AGENT;
    public bool m_dbgOccupied;

    private int m_nbpID = -1;

    private BaseBuilding m_building;

    private Color notActiveColor = new Color(0.1f, 0.1f,0.1f,0.25f);
    private Color freeColor = new Color(1, 1, 1, 1);
    private Color occupiedColor = new Color(1, 0, 0, 1);

    //===============================================================================

    private void Start()
    {
        // Each started instance takes the next value of the static counter for its name.
        m_nbpID = ID;
        gameObject.name = "nbp_" + m_nbpID.ToString();
        ID++;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Each overlapped neighbour drops its link back to this position before the list is
        // cleared.
        foreach (NearBuildingPosition item in m_overlapedNeighbourBuildingPositions)
        {
            item.RemoveNeighbour(this);
        }
        m_overlapedNeighbourBuildingPositions.Clear();
    }

    public void Init(BaseBuilding building)
    {
        m_building = building;
        m_building.graphUpdater.OnGraphUpdated += OnGraphUnderBuildingUpdated; // подписывемся на ивент обновления графа 
    }

    private void OnEnable()
    {
        allNearbuildingPositions.Add(this);
    }

    private void OnDisable()
    {
        // m_building is null if Init never ran, so the unsubscribe is guarded.
        if (m_building && m_building.graphUpdater) {
            m_building.graphUpdater.OnGraphUpdated -= OnGraphUnderBuildingUpdated;
        }
        allNearbuildingPositions.Remove(this);
    }

    private void OnGraphUnderBuildingUpdated()
    {
        UpdateNode();
        UpdateYPos();
    }

    private void OnDrawGizmos()
    {
        // Grey translucent when inactive, red when occupied, white when free; inactive positions
        // draw a smaller sphere.
        if (!active) {
            Gizmos.color = notActiveColor;
        } else if (HaveMainAgent()) {
            Gizmos.color = occupiedColor;
        } else {
            Gizmos.color = freeColor;
        }

        foreach (NearBuildingPosition posn in m_overlapedNeighbourBuildingPositions)
        {
            Gizmos.DrawLine(transform.position, posn.transform.position);
        }
        foreach (NearBuildingPosition posn in m_initialOverlapedNeighbourBuildingPositions)
        {
            Gizmos.DrawLine(transform.position, posn.transform.position);
        }
        Gizmos.DrawWireSphere(transform.position, active ? 0.4f : 0.2f);
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }

    public void UpdateYPos()
    {
        // Requires Init, since the sampled height is compared with the building's base y.
        float newYPos = TerrainEditor.instance.terrain.SampleHeight(position);
        float diff = newYPos - m_building.position.y;
        float absDiff = Mathf.Abs(diff);
        m_rightHeight = false;
        // Tolerance depends on type: agents within 0.65, rams within 0.35, ladders and siege
        // towers within 0.05 or up to 0.1 above. Example: diff 0.08 passes for a ladder, -0.08
        // fails; any other type always fails.
        if (m_type == NearBuildingPositionType.AGENT) {
            m_rightHeight = absDiff < 0.65f;
        } else if (m_type == NearBuildingPositionType.SIEGE_TOWER || m_type == NearBuildingPositionType.LADDER) {
            m_rightHeight = absDiff < 0.05f || (diff > 0 && diff < 0.1f);
        } else if (m_type == NearBuildingPositionType.RAM) {
            m_rightHeight = absDiff < 0.35f;
        }
        // The position snaps to the terrain only when the height fits; otherwise it stays put and
        // the position turns inactive.
        if (m_rightHeight) {
            position = new Vector3(position.x, newYPos, position.z);
        }
    }

    /// <summary>
    /// free also needs active, so an unreachable or wrong-height position is never free.
    /// </summary>
    public bool free { get => m_mainAgent == null && !m_dbgOccupied && active; }
    public bool active { get => m_active && m_rightHeight; }
    public void SetActive(bool flag) => m_active = flag;
    public void ClearNeighbours() => m_overlapedNeighbourBuildingPositions.Clear();
    public void AddNeighbour(NearBuildingPosition pos) 
    { 
        // Duplicate links are ignored.
        if (!m_overlapedNeighbourBuildingPositions.Contains(pos)) {
            m_overlapedNeighbourBuildingPositions.Add(pos);
        }
    }
    public void RemoveNeighbour(NearBuildingPosition pos) => m_overlapedNeighbourBuildingPositions.Remove(pos);
    public void AddInitialNeighbour(NearBuildingPosition pos) 
    { 
        if (!m_initialOverlapedNeighbourBuildingPositions.Contains(pos)) {
            m_initialOverlapedNeighbourBuildingPositions.Add(pos);
        }
    }

    public void AddAgent(Agent agent, bool recursive)
    {
        if (!m_agents.Contains(agent)) {
            m_agents.Add(agent);
        }

        // Neighbours get recursive false, so changes spread exactly one level and mutual
        // neighbours don't recurse forever.
        if (recursive) {
            foreach (NearBuildingPosition item in m_overlapedNeighbourBuildingPositions)
            {
                item.AddAgent(agent, false);
            }
            foreach (NearBuildingPosition item in m_initialOverlapedNeighbourBuildingPositions)
            {
                item.AddAgent(agent, false);
            }
        }
    }

    public void RemoveAgent(Agent agent, bool recursive)
    {
        m_agents.Remove(agent);
        // Removing an agent also clears it as main agent here and, when recursive, in each
        // neighbour.
        if (m_mainAgent == agent) {
            m_mainAgent = null;
        }

        if (recursive) {
            foreach (NearBuildingPosition item in m_overlapedNeighbourBuildingPositions)
            {
                item.RemoveAgent(agent, false);
            }
            foreach (NearBuildingPosition item in m_initialOverlapedNeighbourBuildingPositions)
            {
                item.RemoveAgent(agent, false);
            }
        }
    }

    public void SetMainAgent(Agent agent, bool inNeighboursToo)
    {
        m_mainAgent = agent;
        if (inNeighboursToo) {
            foreach (NearBuildingPosition item in m_overlapedNeighbourBuildingPositions)
            {
                item.SetMainAgent(agent, false);
            }
            foreach (NearBuildingPosition item in m_initialOverlapedNeighbourBuildingPositions)
            {
                item.SetMainAgent(agent, false);
            }
        }
    }

    public bool IsMainAgent(Agent agent)
    {
        // A debug-occupied position reports that no agent is its main agent.
        if (m_dbgOccupied) {
            return false;
        }

        return m_mainAgent == agent;
    }

    public bool HaveMainAgent()
    {
        return m_mainAgent != null || m_dbgOccupied;
    }

    public override void UpdateNode()
    {
        base.UpdateNode();
        // UpdateNode only ever clears m_active, here when there is no node or the node lies over
        // 0.4 from the position; only SetActive sets it true again.
        if (unitsGraphNode == null) {
            m_active = false;
            return;
        }
        if (Vector3.Distance((Vector3)unitsGraphNode.position, position) > 0.4f) {
            m_active = false;
        }
    }

    public static void UpdateAllPositionsGraphNode()
    {
        foreach (NearBuildingPosition item in allNearbuildingPositions)
        {
            item.UpdateNode();
        }
    }
    public static void UpdateAllPositionsYPos()
    {
        foreach (NearBuildingPosition item in allNearbuildingPositions)
        {
            item.UpdateYPos();
        }
    }

    /// <summary>
    /// A debug-occupied position counts as holding exactly one agent.
    /// </summary>
    public int agentsCount { get => m_dbgOccupied ? 1 : m_agents.Count; }
    public bool haveAgent { get => m_agents.Count > 0 || m_dbgOccupied; }
    public NearBuildingPositionType type { get => m_type; set => m_type = value; }
}
