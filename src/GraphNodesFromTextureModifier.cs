/*
 * Base for components that change grid graph nodes from a rendered map texture. ModifyNodes first
 * copies the part of the render texture under the given bounds into a readable Texture2D. It then
 * walks every graph node inside those bounds and maps each node to a texture pixel. TryModifyNode
 * passes that pixel's colour to the virtual ModifyNode, which subclasses override. Start must
 * already have fetched the graph by m_graphId. The render texture must already hold the current
 * image.
 */
using UnityEngine;

//Astar
using Pathfinding;

public class GraphNodesFromTextureModifier : MonoBehaviour
{
    /// <summary>
    /// World x and z are divided by this value with no offset, so the map is taken to span 0 to 240
    /// units from the origin.
    /// </summary>
    private const float MAP_SIZE = 240f;

    [SerializeField]
    private RenderTexture m_renderTexture;
    [SerializeField]
    private TextureFormat m_textureFormat = TextureFormat.R16;
    [SerializeField]
    private BoxCollider m_bdgBoundsCollider;
    [SerializeField]
    private int m_graphId = 0;


    protected GridGraph m_graph;

    public Texture2D m_texture;
    private Vector2Int m_regionPos;
    private Vector2Int m_regionSize;

    protected virtual void OnEnable()
    {

    }
    protected virtual void Start()
    {
        m_graph = (GridGraph)AstarPath.active.graphs[m_graphId];
    }

    private void UpdateTexture(Bounds bounds)
    {
        if (m_texture == null)
        {
            // The texture is created once, at the render texture's size, and reused. Only the
            // region read by the latest call holds current pixels.
            m_texture = new Texture2D(m_renderTexture.width, m_renderTexture.height, m_textureFormat, false);
        }

        Vector2 convertedPos = new Vector2(bounds.min.x / MAP_SIZE, bounds.min.z / MAP_SIZE);
        Vector2 convertedSize = new Vector2(bounds.size.x / MAP_SIZE, bounds.size.z / MAP_SIZE);

        // Example: bounds.min.x=60 on a 1024-wide texture gives 60/240*1024=256.
        m_regionPos = new Vector2Int((int)(convertedPos.x * m_texture.width), (int)(convertedPos.y * m_texture.height));
        m_regionSize = new Vector2Int((int)(convertedSize.x * m_texture.width), (int)(convertedSize.y * m_texture.height));

        RenderTexture.active = m_renderTexture;
        // The source rect's y is mirrored from the top (height minus y minus size). The pixels are
        // written at the unmirrored region position, so TryModifyNode can look them up with
        // world-derived coordinates.
        m_texture.ReadPixels(new Rect(
            m_regionPos.x, 
            m_texture.height - m_regionPos.y-m_regionSize.y,
            m_regionSize.x,
            m_regionSize.y), m_regionPos.x, m_regionPos.y);
        m_texture.Apply();
    }

    public void DBGTestModifyNodes()
    {
        ModifyNodes(m_bdgBoundsCollider.bounds);
    }

    public virtual void ModifyNodes(Bounds bounds)
    {

        float time = Time.realtimeSinceStartup;

        UpdateTexture(bounds);

        float time2 = Time.realtimeSinceStartup;

        // The bounds become fractions of the map, then node counts. Indices are truncated toward
        // zero.
        Vector2 convertedPos = HandyFunctions.XYZtoXY(bounds.min)/ MAP_SIZE;
        Vector2 convertedSize = HandyFunctions.XYZtoXY(bounds.size)/ MAP_SIZE;

        // Example: a nodeSize of 0.5 gives 480 nodes across.
        int graphResolution = (int)(MAP_SIZE / m_graph.nodeSize);

        Vector2Int convertedPosInGraphNodes = new Vector2Int((int)(convertedPos.x * graphResolution), (int)(convertedPos.y * graphResolution));
        Vector2Int convertedSizeInGraphNodes = new Vector2Int((int)(convertedSize.x * graphResolution), (int)(convertedSize.y * graphResolution));

        // If the graph does not cover exactly the 240-unit map, the method logs the error and
        // changes nothing.
        if (graphResolution != m_graph.width)
        {
            Debug.LogError("GraphNodesFromTextureModifier: graph size != map size. Nodes modification by texture disabled! "+ "mapSizeInGraphNodes: " + graphResolution.ToString() + " m_graph.nodeSize: " + m_graph.nodeSize.ToString() + " m_graph.width: " + m_graph.width.ToString());
            return;
        }

        for (int x = convertedPosInGraphNodes.x; x < convertedPosInGraphNodes.x + convertedSizeInGraphNodes.x; x++)
        {
            for (int y = convertedPosInGraphNodes.y; y < convertedPosInGraphNodes.y + convertedSizeInGraphNodes.y; y++)
            {
                // Nodes are stored row by row: z row times width, plus x.
                GraphNode node = m_graph.nodes[y*m_graph.width + x];

                Vector3 pos = (Vector3)node.position;

                // The pixel comes from the node's own world position, not from the loop indices.
                Vector2Int texPos = new Vector2Int((int)(pos.x / MAP_SIZE * m_renderTexture.width), (int)(pos.z / MAP_SIZE * m_renderTexture.height));

                TryModifyNode(x, y, texPos);
            }
        }

        // Logs the texture read time and the node pass time separately.
        Debug.Log("GraphNodesFromTextureModifier. Total time: " + (Time.realtimeSinceStartup-time).ToString() + " Texture time: "+ (time2-time).ToString()+ " Graph time: " + (Time.realtimeSinceStartup - time- (time2 - time)).ToString());
    }

    protected virtual void ModifyNode(Color color, int nodePosX, int nodePosZ)
    {
        
    }    

    public void TryModifyNode(int nodePosX, int nodePosZ, Vector2Int texturePos)
    {
        // Pixels outside the region read by the last UpdateTexture may hold old data, so such
        // nodes are skipped.
        Vector2Int texPosLocal = texturePos - m_regionPos;
        if (texPosLocal.x < 0 || texPosLocal.y < 0 || 
            texPosLocal.x >= m_regionSize.x || texPosLocal.y >= m_regionSize.y) 
        {
            return;
        }

        Color color = m_texture.GetPixel(texturePos.x, texturePos.y);

        ModifyNode(color, nodePosX, nodePosZ);
    }
}
