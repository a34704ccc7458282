/*
 * Retags the A* nodes inside a box around this object. The tag is the configured m_navTag, or a
 * forced tag passed by the caller. Only the graphs in graphMask are affected. The update changes
 * tags only and does not recheck physics.
 */
using UnityEngine;


using Pathfinding;

public class GraphTagChanger : MonoBehaviour
{
    /// <summary>
    /// Bits 0 and 3 are set, so graphs 0 and 3 are selected.
    /// </summary>
    public int graphMask = 9;
    public Vector3 m_navTagRebuildSize = new Vector3(0,0,0);
    private float m_meshRebuildOffsetY = 2f;
    public Vector3 m_meshRebuildSizeOffset = new Vector3(0f,0f,0f);

    public Consts.NavTags m_navTag = Consts.NavTags.BASIC_GROUND;
    public void UpdateNavMeshTag(bool forceTag = false, Consts.NavTags newTag = Consts.NavTags.BASIC_GROUND)
    {
        // The box bottom sits 2 units below the transform. Example: size.y=6 puts the centre 1
        // unit up, so the box spans -2 to +4.
        GraphUpdateObject guo = new GraphUpdateObject(GetBounds(m_navTagRebuildSize));

        guo.modifyTag = true;
        guo.setTag = (int)m_navTag;
        if (forceTag)
        {
            guo.setTag = (int)newTag;
        }
        guo.nnConstraint.graphMask = (Pathfinding.GraphMask)graphMask; //need to set this directly bc we are changing tags
        // Without a physics recheck, walkability stays as it is and only tags change.
        guo.updatePhysics = false;

        AstarPath.active.UpdateGraphs(guo);
    }

    Bounds GetBounds(Vector3 size) => new Bounds(gameObject.transform.position + new Vector3(0f, size.y/2f - m_meshRebuildOffsetY, 0f) + m_meshRebuildSizeOffset, new Vector3(size.x, size.y, size.z));

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // The gizmo uses the same centre and size as GetBounds.
        Gizmos.DrawWireCube(gameObject.transform.position + new Vector3(0f, m_navTagRebuildSize.y / 2f - m_meshRebuildOffsetY, 0f) + m_meshRebuildSizeOffset, new Vector3(m_navTagRebuildSize.x, m_navTagRebuildSize.y, m_navTagRebuildSize.z));
    }
}
