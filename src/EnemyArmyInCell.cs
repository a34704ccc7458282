/*
 * Defines an enemy army that starts inside a map cell. The constructor reads the cell's path
 * toward the player area and measures how wide the cell is across the direction of travel. That
 * width, shortened by a margin, caps the danger one line can hold, and the midpoint of the
 * crossing becomes the spawn position. Spawning is allowed once the cell's crystal-dropped flag is
 * set or the debug switch is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyArmyInCell : EnemyArmy
{
    private MapCell m_startCell;
    private PathToPlayerArea m_path;
    private float m_lineSize;
    public bool m_debugSpawn;
    /// <summary>
    /// Margin taken off the measured crossing width; FindSpawnPosition adds it back so it can find
    /// the true midpoint.
    /// </summary>
    private float m_lingeDecr = 2;

    /// <summary>
    /// The first two points, in 2D, where the perpendicular segment crosses the cell outline.
    /// </summary>
    private List<Vector2> m_intersectionsWithCell = new List<Vector2>();

    public EnemyArmyInCell(MapCell startCell, float danger) : base(danger)
    {
        m_startCell = startCell;
        m_path = m_startCell.GetComponent<PathToPlayerArea>();
        FindLineSize();
    }

    /// <summary>
    /// Walks the outline's edges until two crossings are found; the modulo on the second index
    /// wraps the last edge back to the first point. A NaN x marks an edge the segment misses. The
    /// indexing after the loop needs two crossings. Example: crossings 10 apart give m_lineSize 10
    /// - 2 = 8.
    /// </summary>
    private void FindLineSize()
    {
        // The two end points sit 50 units from the cell centre, on either side, after turning the
        // travel direction 90 degrees each way about the Y axis.
        Vector3 dir = (m_path.path[1].position - m_startCell.position);
        Vector3 dir2 = Quaternion.Euler(0f, 90f, 0f) * dir;
        Vector3 perpPoint1 = m_startCell.position + dir2.normalized * 50f;
        dir2 = Quaternion.Euler(0f, -90f, 0f) * dir;
        Vector3 perpPoint2 = m_startCell.position + dir2.normalized * 50f;
        for (int i = 0; i < m_startCell.cellPoints.Count; i++)
        {
            var point1 = m_startCell.cellPoints[i % m_startCell.cellPoints.Count];
            var point2 = m_startCell.cellPoints[(i+1) % m_startCell.cellPoints.Count];
            var intersect = HandyFunctions.LinesIntersectionOnlyInLine(
                HandyFunctions.XYZtoXY(point1.transform.position),
                HandyFunctions.XYZtoXY(point2.transform.position),
                HandyFunctions.XYZtoXY(perpPoint1),
                HandyFunctions.XYZtoXY(perpPoint2)
                );
            if(!float.IsNaN(intersect.x)) m_intersectionsWithCell.Add(intersect);
            if(m_intersectionsWithCell.Count == 2) { break; }
        }
        m_lineSize = Vector2.Distance(m_intersectionsWithCell[0], m_intersectionsWithCell[1]) - m_lingeDecr;

        Debug.DrawLine(new Vector3(m_intersectionsWithCell[0].x, 8, m_intersectionsWithCell[0].y), 
            new Vector3(m_intersectionsWithCell[1].x, 8, m_intersectionsWithCell[1].y));

    }

    protected override bool armyCanBeSpawned
    {
        get
        {
            return m_startCell.GetComponent<CellUnderAttack>().crystalDroped || m_debugSpawn;
        }
    }

    public override float GetMaxLineDanger(EnemyLineData data)
    {
        return data.GetMaxDanger(m_lineSize);
    }

    /// <summary>
    /// Steps half the full crossing width from the first hit toward the second, which lands on the
    /// midpoint. For example, hits at (0,0) and (10,0) give m_lineSize 8, a step of (8 + 2) / 2 =
    /// 5, and a spawn point at (5,0). The height comes from the terrain when one exists, otherwise
    /// 0.
    /// </summary>
    protected override void FindSpawnPosition(float offset)
    {
        Vector2 spawnXY = m_intersectionsWithCell[0] + (m_intersectionsWithCell[1] - m_intersectionsWithCell[0]).normalized * ((m_lineSize + m_lingeDecr) / 2);
        m_spawnPosition = HandyFunctions.XYtoXYZ(
            spawnXY, 
            TerrainEditor.instance.terrain ? TerrainEditor.instance.terrain.SampleHeight(HandyFunctions.XYtoXYZ(spawnXY, 0f)) : 0f
            );
    }

    /// <summary>
    /// The second path node, which FindLineSize also uses as the direction of travel.
    /// </summary>
    public override Transform GetTargetTransform()
    {
        return m_path.path[1].transform;
    }
}
