using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ground-plane segment that blocks paths, registered in the map cell it stands in so that path
/// checks (PickEnemyBuilding) only test the segments of the cells a path crosses.
/// </summary>
public abstract class LineSegmentInCell : MonoBehaviour
{
    private static Dictionary<MapCell, List<LineSegmentInCell>> s_segments = new Dictionary<MapCell, List<LineSegmentInCell>>();

    protected Vector3 m_start;
    protected Vector3 m_end;
    protected BaseBuilding m_building;
    private MapCell m_cell;

    public Vector3 start { get { return m_start; } }
    public Vector3 end { get { return m_end; } }
    public BaseBuilding building { get { return m_building; } }
    public bool alive { get { return m_building != null && !m_building.dead; } }

    /// <summary>
    /// Null when no segment was ever registered in the cell.
    /// </summary>
    public static List<LineSegmentInCell> GetLineSegments(MapCell cell)
    {
        List<LineSegmentInCell> segments;
        s_segments.TryGetValue(cell, out segments);
        return segments;
    }

    /// <summary>
    /// Moves the registration to cell; null unregisters. Compares references, since the old cell may
    /// already be destroyed.
    /// </summary>
    protected void SetCell(MapCell cell)
    {
        if (ReferenceEquals(m_cell, cell))
        {
            return;
        }

        if (!ReferenceEquals(m_cell, null))
        {
            List<LineSegmentInCell> old = s_segments[m_cell];
            old.Remove(this);
            if (old.Count == 0)
            {
                s_segments.Remove(m_cell);
            }
        }

        m_cell = cell;
        if (!ReferenceEquals(cell, null))
        {
            List<LineSegmentInCell> segments;
            if (!s_segments.TryGetValue(cell, out segments))
            {
                segments = new List<LineSegmentInCell>();
                s_segments.Add(cell, segments);
            }
            segments.Add(this);
        }
    }

    protected virtual void OnDestroy()
    {
        SetCell(null);
    }
}
