using UnityEngine;
using Pathfinding;

/// <summary>
/// Graph link from the foot of a siege ladder (this transform) to the wall top (end). While too many
/// agents crowd its foot the link is switched off, so further agents path to other ladders.
/// </summary>
public class NodeLinkSiegeLadder : NodeLink2
{
    [SerializeField]
    private int m_maxQueueSize = 4;
    [SerializeField]
    private float m_queueRadius = 2f;

    /// <summary>
    /// Runs inside an A* work item, so switching the link changes the graph safely.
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

        enabled = queueSize < m_maxQueueSize;
    }
}
