/*
 * Answers questions about walls meeting at map points and detects whether walls enclose a cell. A
 * single instance, registered in Start, serves other components. Point queries gather walls from
 * every cell touching the point through GetWalls. Cylinder tests need at least two distinct wood
 * or stone wall edges at a point. IsHaveClosedCell collects cylinder points in the captured area,
 * then DFS walks walled edges between them looking for a loop, sharing the visited array and found
 * flag, both reset each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallsAnalyzer : MonoBehaviour
{
    private static WallsAnalyzer m_instance;
    private List<MapPoint> m_points = new List<MapPoint>();
    private List<MapPoint> m_pointsWithCylinder = new List<MapPoint>();
    private bool[] m_dfsClosed;
    private bool m_closedCellFound;

    public static WallsAnalyzer instance
    {
        get { return m_instance; }
    }

    private void Start()
    {
        // instance stays null until Start runs.
        m_instance = this;
    }

    private void Update()
    {
    }

    public BaseWallSegment GetStoneWall(MapPoint point)
    {
        var walls = GetWalls(point, false);
        foreach (var wall in walls)
        {
            if (wall.type == BuildingType.STONE_WALL)
            {
                return wall;
            }
        }
        return null;
    }

    public bool HaveWallInThisPoint(MapCell currenCell, int currentEdgeId, MapPoint point)
    {
        var walls = GetWalls(point, true);
        // Walls on the caller's own cell and edge are excluded, so only other walls count.
        walls.RemoveAll(x => x.cell == currenCell && x.edgeId == currentEdgeId);
        return walls.Count > 0;
    }

    public bool IsNeedCylinderInPoint(MapCell currenCell, int currentEdgeId, MapPoint point, bool includeCurrentEdge = true)
    {
        var walls = GetWalls(point, false);
        // By default the caller's own edge counts toward the cylinder test.
        if (!includeCurrentEdge)
        {
            walls.RemoveAll(x => x.cell == currenCell && x.edgeId == currentEdgeId);
        }
        return HaveWallsForCylinder(walls);
    }

    public bool CanShowCylinder(MapPoint point)
    {
        if(!point.haveCylinder)
        {
            return false;
        }
        var walls = GetWalls(point, true);
        return HaveWallsForCylinder(walls);
    }

    /// <summary>
    /// True when at least two distinct (cell, edge id) pairs exist and at least two of them have a
    /// wood or stone wall on that edge. Duplicates count once: two walls on the same cell and edge
    /// give a count of 1 and false.
    /// </summary>
    private bool HaveWallsForCylinder(List<BaseWallSegment> walls)
    {
        Dictionary<MapCell, List<int>> dict = new Dictionary<MapCell, List<int>>();
        int allCellsCount = 0;
        foreach (var wall in walls)
        {
            if (dict.ContainsKey(wall.cell))
            {
                if (!dict[wall.cell].Contains(wall.edgeId))
                {
                    allCellsCount++;
                    dict[wall.cell].Add(wall.edgeId);
                }
            }
            else
            {
                dict.Add(wall.cell, new List<int>());
                allCellsCount++;
                dict[wall.cell].Add(wall.edgeId);
            }
        }
        if (allCellsCount > 1)
        {
            int type = 0;
            foreach (var item in dict)
            {
                foreach (int edge in item.Value)
                {
                    BuildingType wallType = item.Key.WallTypeOnEdge(edge);
                    if (wallType == BuildingType.WOOD_WALL
                        || wallType == BuildingType.STONE_WALL)
                    {
                        type++;
                    }
                }
            }
            if (type >= 2)
            {
                return true;
            }
        }

        return false;
    }

    public List<BaseWallSegment> GetWalls(MapPoint point, bool onlyBuilt, bool onlyNearPoint = false)
    {
        var result = new List<BaseWallSegment>();
        foreach (var cell in point.cells)
        {
            var walls = cell.GetWallsWithPoint(point.gameObject, onlyBuilt);
            // Walls with neither end at a wall corner are removed; the index steps back after
            // RemoveAt so the next item isn't skipped.
            if (onlyNearPoint)
            {
                for (int i = 0; i < walls.Count; i++)
                {

                    var wall = walls[i];
                    if (!wall.startIsWallCorner && !wall.endIsWallCorner)
                    {
                        walls.RemoveAt(i);
                        i--;
                    }
                }
            }
            result.AddRange(walls);
        }
        return result;
    }

    /// <summary>
    /// The visited array matches the cylinder list, and a search starts from every unreached point,
    /// so separate groups are all checked.
    /// </summary>
    public bool IsHaveClosedCell()
    {
        FindPoints();

        m_dfsClosed = new bool[m_pointsWithCylinder.Count];
        m_closedCellFound = false;
        for (int i = 0; i < m_pointsWithCylinder.Count; i++)
        {
            if(!m_dfsClosed[i])
            {
                DFS(m_pointsWithCylinder[i], null);

            }
        }

        return m_closedCellFound;
    }

    private void FindPoints()
    {
        m_points.Clear();

        foreach (MapCell cell in Map.instance.capturedArea.cells)
        {
            foreach (MapPoint capturedPoint in cell.mapPoints)
            {
                if (!m_points.Contains(capturedPoint))
                {
                    m_points.Add(capturedPoint);
                }
            }
        }
        m_pointsWithCylinder = m_points.FindAll(x => x.haveCylinder);
    }

    /// <summary>
    /// Undirected cycle search: reaching a visited neighbour other than the point we came from
    /// means a loop. Once found, remaining calls return at once.
    /// </summary>
    private void DFS(MapPoint point, MapPoint parent)
    {
        if(m_closedCellFound)
        {
            return;
        }
        int index = MapPointIndex(point);
        m_dfsClosed[index] = true;
        var neighbours = GetNeighboursWithWall(point);
        // Neighbours without a cylinder or outside the captured area are dropped, so MapPointIndex never returns -1 here.
        neighbours.RemoveAll(x => !x.haveCylinder || MapPointIndex(x) < 0);
        foreach (MapPoint neighbour in neighbours)
        {
            int neighbourIndex = MapPointIndex(neighbour);
            if (!m_dfsClosed[neighbourIndex])
            {
                DFS(neighbour, point);
            }
            else if(neighbour != parent)
            {
                m_closedCellFound = true;
            }
        }
    }

    /// <summary>
    /// Points sharing a cell with point, each once, where that cell reports a wall on the edge
    /// between them.
    /// </summary>
    private List<MapPoint> GetNeighboursWithWall(MapPoint point)
    {
        var result = new List<MapPoint>();
        foreach (MapCell cell in point.cells)
        {
            var neighboursPoints = cell.GetNeighboursPoints(point);
            foreach (MapPoint neighboursPoint in neighboursPoints)
            {
                if (!result.Contains(neighboursPoint) && cell.HaveWallOnEdge(point.gameObject, neighboursPoint.gameObject, false))
                {
                    result.Add(neighboursPoint);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Linear search; -1 for points not in the cylinder list.
    /// </summary>
    private int MapPointIndex(MapPoint point)
    {
        return m_pointsWithCylinder.IndexOf(point);
    }
}
