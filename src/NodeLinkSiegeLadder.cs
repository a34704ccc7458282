using UnityEngine;
using Pathfinding;

/// <summary>
/// Graph link from the foot of a siege ladder (this transform) to the wall top (end). While too many
/// agents crowd its foot the link costs far more, so further agents path to other ladders while the
/// ones at its foot, with no other way up, still climb.
/// </summary>
public class NodeLinkSiegeLadder : NodeLink2
{
    [SerializeField]
    private int m_maxQueueSize = 4;
    [SerializeField]
    private float m_queueRadius = 2f;
    [SerializeField]
    private float m_fullQueueCostFactor = 100f;

    /// <summary>
    /// Runs inside an A* work item, so relinking at a new cost changes the graph safely.
    /// </summary>
    public void CheckQueueSize()
    {
        int queueSize = 0;
        foreach (Agent agent in Game.instance.GetAgentsInRadius2(transform.position, m_queueRadius))
        {
            // The ladder itself is an agent standing at its foot.
            if (!(agent is SiegeBase))
            {
                queueSize++;
            }
        }

        float factor = queueSize < m_maxQueueSize ? 1f : m_fullQueueCostFactor;
        if (factor != costFactor)
        {
            costFactor = factor;
            // Relinks the nodes at the new cost.
            OnGraphsPostUpdate();
        }
    }
}
