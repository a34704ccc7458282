/*
 * Caches the A* nodes nearest a stored position. One comes from the graphs selected by graphMask
 * and, while updateTerrainNode is set, one is forced from graph index 3. The getters refresh
 * lazily, looking a node up again only when it is missing or, for the units node, destroyed.
 */
using UnityEngine;
using Pathfinding;

public class WithGraphNodeNoMono
{
    /// <summary>
    /// One constraint is shared by every instance. Its graphMask is rewritten before each query, so
    /// each lookup in UpdateNode sets the mask it needs just before running.
    /// </summary>
    static NNConstraint cachedNNConstraint; 
    private Vector3 m_position = Vector3.zero;
    private NNInfo m_unitsGraphNodeInfo;
    private NNInfoInternal m_terrainGraphNodeInfo;
    public bool updateTerrainNode = true;
    public int graphMask = 1;

    public void UpdateNode()
    {
        if (cachedNNConstraint == null)
        {
            cachedNNConstraint = new NNConstraint();
            cachedNNConstraint.distanceXZ = false;
        }

        cachedNNConstraint.graphMask = graphMask;
        m_unitsGraphNodeInfo = AstarPath.active.GetNearest(position, cachedNNConstraint);

        if (updateTerrainNode)
        {
            // Mask 8 is bit 3, matching the graph at index 3 queried on the next line.
            cachedNNConstraint.graphMask = 8;
            m_terrainGraphNodeInfo = AstarPath.active.graphs[3].GetNearestForce(position, cachedNNConstraint);
        }
    }

    public GraphNode unitsGraphNode
    {
        get
        {
            if (m_unitsGraphNodeInfo.node == null || m_unitsGraphNodeInfo.node.Destroyed)
                UpdateNode();
            return m_unitsGraphNodeInfo.node;
        }
    }
    public GraphNode terrainGraphNode
    {
        get
        {
            if (m_terrainGraphNodeInfo.node == null)
                UpdateNode();
            return m_terrainGraphNodeInfo.node;
        }
    }

    public Vector3 position
    {
        get
        {
            return m_position;
        }
        set
        {
            m_position = value;
        }
    }
}
