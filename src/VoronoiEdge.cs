using UnityEngine;

/// <summary>
/// A half-edge traced by a beach-line breakpoint: it starts at m_startPoint and runs along
/// m_direction, on the bisector of leftSite and rightSite (the line z = m_f * x + m_g).
/// m_endPoint stays NaN until the breakpoint dies. A site event makes two twins from one start
/// point; m_neighbour links them until the sweep ends and they are joined into one edge.
/// </summary>
public class VoronoiEdge
{
    public Vector3 m_startPoint;
    public Vector3 m_endPoint = new Vector3(float.NaN, 0, float.NaN);
    public Vector3 m_direction;
    public float m_f;
    public float m_g;
    public VoronoiEdge m_neighbour;

    public VoronoiSite leftSite { get; private set; }
    public VoronoiSite rightSite { get; private set; }

    /// <summary>
    /// The sweep runs toward lower z, so the direction is the left-to-right vector turned
    /// clockwise: the side the breakpoint moves to as the sweep advances.
    /// </summary>
    public VoronoiEdge(Vector3 start, VoronoiSite left, VoronoiSite right)
    {
        m_startPoint = start;
        leftSite = left;
        rightSite = right;

        Vector3 a = left.position;
        Vector3 b = right.position;
        m_f = (b.x - a.x) / (a.z - b.z);
        m_g = start.z - m_f * start.x;
        m_direction = new Vector3(b.z - a.z, 0, -(b.x - a.x));
    }

    /// <summary>
    /// Drops the links of a twin that was joined into its neighbour.
    /// </summary>
    public void Destroy()
    {
        m_neighbour = null;
        leftSite = null;
        rightSite = null;
    }
}
