/*
 * Marks grid nodes unwalkable where the map texture is fully red. It can copy the same change into
 * other graphs listed by id. Every enabled instance is kept in a static list.
 * AllModifiersModifyNodes renders the hill map camera once and then runs each instance over the
 * given bounds.
 */
using System.Collections.Generic;
using UnityEngine;

using Pathfinding;

public class GraphNodesFromTextureWalkableModifier : GraphNodesFromTextureModifier
{
    [SerializeField]
    private List<int> m_copyChangesToGraphsWithId = new List<int>();
    private List<GridGraph> m_copyChangesToGraphs = new List<GridGraph>();

    protected override void OnEnable()
    {
        base.OnEnable();
        s_modifiers.Add(this);

        foreach (int id in m_copyChangesToGraphsWithId)
        {
            // Graphs are looked up once, at enable time. The same node index is used in every
            // graph, so these graphs must have the same width and layout as m_graph.
            m_copyChangesToGraphs.Add((GridGraph)AstarPath.active.graphs[id]);
        }
    }

    void OnDisable()
    {
        s_modifiers.Remove(this);
    }

    private static List<GraphNodesFromTextureWalkableModifier> s_modifiers = new List<GraphNodesFromTextureWalkableModifier>();



    public static void AllModifiersModifyNodes(Bounds bounds)
    {
        TerrainHillMapCam.instance.Render();
        foreach (GraphNodesFromTextureWalkableModifier modifier in s_modifiers)
        {
            modifier.ModifyNodes(bounds);
        }
    }

    protected override void ModifyNode(Color color, int nodePosX, int nodePosZ)
    {
        // Only an exact red value of 1 blocks a node. Nothing here ever sets a node walkable
        // again.
        if (color.r == 1f)
        {
            int index = nodePosX + nodePosZ * m_graph.width;
            m_graph.nodes[index].Walkable = false;
            foreach (GridGraph graph in m_copyChangesToGraphs)
            {
                graph.nodes[index].Walkable = false;
            }
        }
    }
}
