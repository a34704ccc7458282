/*
 * Gives a scene object cached pathfinding nodes by delegating to a WithGraphNodeNoMono helper.
 * UpdateNode copies the transform's position into the helper before refreshing, because the helper
 * has no transform of its own.
 */
using UnityEngine;
using Pathfinding;

public class WithGraphNode : CachedMonoBehaviour
{
    protected WithGraphNodeNoMono m_withGraphNodeNoMono = new WithGraphNodeNoMono();

    public virtual void UpdateNode()
    {
        m_withGraphNodeNoMono.position = transform.position;
        m_withGraphNodeNoMono.UpdateNode();
    }

    public GraphNode unitsGraphNode
    {
        get
        {
            return m_withGraphNodeNoMono.unitsGraphNode;
        }
    }
    public GraphNode terrainGraphNode
    {
        get
        {
            return m_withGraphNodeNoMono.terrainGraphNode;
        }
    }

    protected virtual void OnDrawGizmosSelected()
    {
    }

    /// <summary>
    /// Any graph type other than UNITS_GRAPH yields the terrain node.
    /// </summary>
    public GraphNode GetGraphNode(GameGraphType graphType)
    {
        if (graphType == GameGraphType.UNITS_GRAPH)
            return m_withGraphNodeNoMono.unitsGraphNode;
        return m_withGraphNodeNoMono.terrainGraphNode;
    }
}
