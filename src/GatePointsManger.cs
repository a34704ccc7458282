/*
 * Creates gate points on the edges of map cells. It is a scene singleton that rebuilds points
 * whenever the Map reports a newly generated map. For each edge of each cell, it decides whether a
 * gate may sit there. Edges without a neighbour, or with a neighbour at the same height, qualify
 * directly. An edge between cells of different heights qualifies only where terrain slopes on both
 * cells meet. AddGatePoint reuses a point already on the same edge, so two cells sharing an edge
 * get the same GatePoint. The cell records that point at the edge's index.
 */
using System.Collections.Generic;
using UnityEngine;

public class GatePointsManger : MonoBehaviour
{
    [SerializeField]
    private GameObject m_gatePlacePrefab;

    [SerializeField, HideInInspector]
    private List<GatePoint> m_gatePoints = new List<GatePoint>();

    [SerializeField]
    private Map m_map;

    private static GatePointsManger m_instance;

    public List<GatePoint> gatePoints
    {
        get { return m_gatePoints; }
    }

    public static GatePointsManger instance
    {
        get { return m_instance; }
    }

    private void OnEnable()
    {
        // The last enabled instance becomes the singleton.
        m_instance = this;
        m_map.onNewMapGenerated += OnNewMapGenerated;
    }

    private void OnDisable()
    {
        m_map.onNewMapGenerated -= OnNewMapGenerated;
    }

    private void OnNewMapGenerated()
    {
        CreateGatePoints();
    }

    public void CreateGatePoints()
    {
        float t = Time.realtimeSinceStartup;

        foreach (var cell in m_map.cells)
        {
            // The cell's boundary points, in order; edge i runs from point i to the next point.
            var c = cell.GetComponent<MapCell>().cellPoints;

            for (int i = 0; i < c.Count; i++)
            {
                GameObject A = c[i];
                // The modulo closes the polygon: with 4 points, edge 3 joins point 3 back to point
                // 0.
                GameObject B = c[(i + 1) % c.Count];

                var n = (MapCell)cell.GetNeighbor(A, B);
                // A neighbour at a different height needs a slope between the two cells; a missing
                // neighbour or equal heights skip this block and go straight to AddGatePoint.
                if (n != null && n.height != cell.height)
                {
                    var t1 = cell.GetResources(ResourceType.TERRAIN_SLOPE);
                    var t2 = n.GetResources(ResourceType.TERRAIN_SLOPE);
                    if (t1.Count == 0 || t2.Count == 0)
                        continue;
                    
                    bool sh = false;

                    foreach (TerrainSlope t3 in t1)
                    {
                        foreach (TerrainSlope t4 in t2)
                        {
                            // A slope on this cell must lie on the edge of a slope on the
                            // neighbour; one match is enough, and both loops stop there.
                            if (t3.IsOnEdge(t4.A, t4.B))
                            {
                                sh = true;
                                break;
                            }
                        }
                        if (sh)
                            break;
                    }

                    if (!sh)
                        continue;
                }

                GatePoint g = AddGatePoint(A, B);
                // Null means the edge was too short for a gate.
                if (g != null)
                {
                    // For a shared edge this is the point the neighbour already created, so both
                    // cells reference one GatePoint.
                    cell.GetComponent<MapCell>().AddGatePoint(g, i);
                }
            }

            t = Time.realtimeSinceStartup - t;
        }
    }

    public GatePoint GetGatePoint(int id)
    {
        // Linear search by id; null when no point has that id.
        foreach (GatePoint p in m_gatePoints)
        {
            if (p.id == id)
                return p;
        }
        return null;
    }

    public GatePoint AddGatePoint(GameObject A, GameObject B, bool overlapCheck = true)
    {
        if (overlapCheck)
        {
            // если между точками меньше 7 метров, то игнорим точку
            if ((B.transform.position - A.transform.position).magnitude < 7)
            {
                return null;
            }

            foreach (GatePoint p in m_gatePoints)
            {
                // An existing point on this edge is returned instead of creating a duplicate.
                if (p.IsOnEdge(A, B))
                {
                    return p;
                }
            }
        }

        // Only reached when the edge is new or overlapCheck is false, in which case the length
        // limit and reuse are both bypassed.
        GameObject go = Instantiate(m_gatePlacePrefab);
        GatePoint g = go.GetComponent<GatePoint>();
        g.transform.parent = this.transform;
        g.Init(A, B);

        m_gatePoints.Add(g);

        return g;
    }
}
