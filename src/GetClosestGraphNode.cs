/*
 * Each frame, asks the active A* graphs for the node nearest this transform, using the walkability
 * and graph-mask filters set in the inspector. It records that node's area and draws a gizmo line
 * to the node.
 */
using UnityEngine;

public class GetClosestGraphNode : MonoBehaviour
{
    public bool walkable = true;
    public bool constrainWalkability = false;
    public int nodeArea = -1;
    public int graphMask = 1;

    Pathfinding.NNInfo info;

    void Update()
    {
        // graphMask is a bit field, so 1 selects only graph 0. nodeArea keeps its last value when
        // no node is found.
        info = AstarPath.active.GetNearest(transform.position, new Pathfinding.NNConstraint() { graphMask = (Pathfinding.GraphMask)graphMask, constrainWalkability = constrainWalkability, walkable = walkable});
        if (info.node != null)
        {
            nodeArea = (int)info.node.Area;
        }
    }

    void OnDrawGizmos()
    {
        if (info.node != null)
        {
            Gizmos.DrawLine(transform.position, info.position);
            Gizmos.DrawWireSphere(info.position, 0.125f);
        }
    }
}
