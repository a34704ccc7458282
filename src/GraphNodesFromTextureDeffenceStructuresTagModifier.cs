/*
 * Tags nodes on the upper layers of a layered grid graph as defence structures when they stand
 * clearly above the terrain. The terrain height comes from the red channel of the base class's
 * texture. OnEnable publishes the component as the static instance.
 */
using UnityEngine;

using Pathfinding;

public class GraphNodesFromTextureDeffenceStructuresTagModifier : GraphNodesFromTextureModifier
{
    private static GraphNodesFromTextureDeffenceStructuresTagModifier m_instance;
    public static GraphNodesFromTextureDeffenceStructuresTagModifier instance { get => m_instance; }

    public float MIN_DEF_STRUCT_TAG_HEIGHT = 0.1f;

    private LayerGridGraph m_layeredGridGraph;

    protected override void OnEnable()
    {
        base.OnEnable();
        m_instance = this;
        m_layeredGridGraph = (Pathfinding.LayerGridGraph)m_graph;
    }

    protected override void ModifyNode(Color color, int nodePosX, int nodePosZ)
    {
        // The base class assigns m_graph in Start, which runs after OnEnable, so the cast is done
        // again here.
        m_layeredGridGraph = (Pathfinding.LayerGridGraph)m_graph;
        // Layer 0 is skipped, so only nodes stacked above the lowest layer can get the tag.
        for (int i = 1; i < m_layeredGridGraph.LayerCount; i++)
        {
            GraphNode node = m_layeredGridGraph.GetNode(nodePosX, nodePosZ, i);
            if (node != null)
            {
                // Example: r=0.05 gives 5 m. A node at y=5.2 is 0.2 above that, which exceeds 0.1,
                // so it is tagged.
                float terrainHeight = color.r * 100f; // color value to meters
                if (((Vector3)node.position).y - terrainHeight > MIN_DEF_STRUCT_TAG_HEIGHT)
                {
                    node.Tag = (uint)Consts.NavTags.DEFENCE_STRUCTURES;
                }
            }
        }
    }
}
