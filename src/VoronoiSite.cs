using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A seed of the Fortune sweep and the cell around it. points are the cell's corners, unsorted
/// (MapCell sorts them). A closed cell lies wholly inside the map: none of its corners is on the
/// map border, so its own edges close it.
/// </summary>
public class VoronoiSite : MonoBehaviourWithID
{
    private const float BORDER_TOLERANCE = 0.01f;

    private List<VoronoiPoint> m_points = new List<VoronoiPoint>();
    private bool m_isClosed = false;
    private Vector3 m_direction = Vector3.zero;

    /// <summary>
    /// Read live from the transform: animation and regeneration move the site and read it back in
    /// the same frame.
    /// </summary>
    public Vector3 position { get { return transform.position; } }
    public List<VoronoiPoint> points { get { return m_points; } }
    public bool isClosed { get { return m_isClosed; } }

    /// <summary>
    /// Heading used while animating; a random one is picked on first use.
    /// </summary>
    public Vector3 direction
    {
        get
        {
            if (m_direction == Vector3.zero)
            {
                m_direction = Random.insideUnitCircle.normalized.XYtoXYZ();
            }
            return m_direction;
        }
        set { m_direction = value; }
    }

    public void LoadIsClosed(bool val)
    {
        m_isClosed = val;
    }

    /// <summary>
    /// updateClosed is true while generating; a load passes false because isClosed comes from the
    /// save.
    /// </summary>
    public void AddPoint(VoronoiPoint point, bool updateClosed)
    {
        if (!m_points.Contains(point))
        {
            m_points.Add(point);
        }

        if (updateClosed)
        {
            m_isClosed = IsClosedEdges();
        }
    }

    /// <summary>
    /// When the merged point is already a corner of this cell the old one is only dropped.
    /// </summary>
    public void ReplacePoint(VoronoiPoint oldPoint, VoronoiPoint mergedPoint)
    {
        int index = m_points.IndexOf(oldPoint);
        if (index < 0)
        {
            return;
        }

        if (m_points.Contains(mergedPoint))
        {
            m_points.RemoveAt(index);
        }
        else
        {
            m_points[index] = mergedPoint;
        }
        m_isClosed = IsClosedEdges();
    }

    public bool ContainsPoint(VoronoiPoint point)
    {
        return m_points.Contains(point);
    }

    public bool IsClosedEdges()
    {
        if (m_points.Count < 3)
        {
            return false;
        }

        foreach (VoronoiPoint point in m_points)
        {
            if (Voronoi.instance.IsLiesInBorder(point.position))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Walks the corners around the site. Two neighbouring corners must be the ends of one edge
    /// (they share another site) or both lie on the map border; every corner must lie inside the
    /// map and turn the same way, as a merge of near corners can bend one inward, which the cell's
    /// rounded outline cannot take. Anything else means an edge was lost or left unclipped.
    /// </summary>
    public bool HaveBrokenEdges()
    {
        if (m_points.Count < 3)
        {
            return true;
        }

        List<VoronoiPoint> sorted = SortedPoints();
        for (int i = 0; i < sorted.Count; i++)
        {
            VoronoiPoint a = sorted[i];
            VoronoiPoint b = sorted[(i + 1) % sorted.Count];

            if (!IsInsideMap(a.position))
            {
                return true;
            }

            bool borderSide = Voronoi.instance.IsLiesInBorder(a.position) && Voronoi.instance.IsLiesInBorder(b.position);
            if (!borderSide && !ShareOtherSite(a, b))
            {
                return true;
            }

            Vector3 c = sorted[(i + 2) % sorted.Count].position;
            if ((b.position.x - a.position.x) * (c.z - b.position.z) - (b.position.z - a.position.z) * (c.x - b.position.x) < 0f)
            {
                return true;
            }
        }
        return false;
    }

    public void Clear()
    {
        m_points.Clear();
        m_isClosed = false;
    }

    public void Draw()
    {
        List<VoronoiPoint> sorted = SortedPoints();
        for (int i = 0; i < sorted.Count; i++)
        {
            Gizmos.DrawLine(sorted[i].position, sorted[(i + 1) % sorted.Count].position);
        }
    }

    private bool ShareOtherSite(VoronoiPoint a, VoronoiPoint b)
    {
        foreach (VoronoiSite site in a.sites)
        {
            if (site != this && b.sites.Contains(site))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// NaN coordinates count as outside.
    /// </summary>
    private bool IsInsideMap(Vector3 point)
    {
        Vector3 center = Voronoi.instance.transform.position;
        float half = Voronoi.instance.height / 2f + BORDER_TOLERANCE;
        return Mathf.Abs(point.x - center.x) <= half && Mathf.Abs(point.z - center.z) <= half;
    }

    private List<VoronoiPoint> SortedPoints()
    {
        Vector3 center = position;
        List<VoronoiPoint> sorted = new List<VoronoiPoint>(m_points);
        sorted.Sort((x, y) => Mathf.Atan2(x.position.z - center.z, x.position.x - center.x).CompareTo(Mathf.Atan2(y.position.z - center.z, y.position.x - center.x)));
        return sorted;
    }
}
