/*
 * Maintains the set of captured map cells and builds a single mesh that covers them, along with
 * the placement tests that use that set. RebuildMesh makes a fan mesh for each cell and combines
 * them. It then calls Smooth, which traces the outer border of the captured cells into loops and
 * computes rounded corner points along those loops, plus a second set shifted by the border
 * offset. SmoothMesh reads those three border tables and replaces the combined mesh with rings and
 * strips built from them, so it must run after RebuildMesh whenever the cells change.
 * AddCapturedCell follows that order and then re-renders the capture projection;
 * IsBuildingInBuildingArea tests a building's box footprint against the captured cells.
 */
using Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CapturedArea : MonoBehaviour
{
    /// <summary>
    /// Raised by AddCapturedCell with the newly added cell, after both mesh passes have finished.
    /// </summary>
    public delegate void CaptureAreaIncreased(MapCell cell);

    public event CaptureAreaIncreased onCaptureAreaIncreased;

    /// <summary>
    /// Radius of the rounded corners and the length of the straight run placed at axis-aligned
    /// border points.
    /// </summary>
    [SerializeField] private float m_roundedRadius;
    /// <summary>
    /// Sideways shift applied when building the second border set in FindInsideBorder.
    /// </summary>
    [SerializeField] private float m_borderOffset;
    /// <summary>
    /// Each border point yields m_roundSegments + 1 positions in both smoothed tables, and
    /// SmoothMesh indexes those tables with that stride.
    /// </summary>
    [SerializeField] private int m_roundSegments;
    /// <summary>
    /// One-shot inspector toggles: Update clears each flag and runs the matching rebuild once.
    /// </summary>
    [SerializeField] private bool m_rebuild;
    [SerializeField] private bool m_smoothMesh;
    [SerializeField] private float m_additionalPointsStep;
    [SerializeField] private Terrain m_terrain;

    /// <summary>
    /// Captured cells, in insertion order; the order fixes the vertex layout in SmoothMesh.
    /// </summary>
    private List<MapCell> m_cells;
    private Mesh m_mesh;
    private MeshRenderer m_meshRenderer;
    private List<Color> m_colors;

    /// <summary>
    /// Per-cell fan meshes from the last RebuildMesh, cleared and refilled on each rebuild.
    /// </summary>
    private Dictionary<MapCell, Mesh> m_meshesWithAddPoints;
    private List<GameObject> m_cardinalGates;
    private List<GameObject> m_zoneGates;

    /// <summary>
    /// Border loops keyed 0, 1, 2… in discovery order, each an ordered walk of map points along the
    /// edge of the captured set.
    /// </summary>
    private Dictionary<int, List<MapPoint>> m_border;
    /// <summary>
    /// Both tables use the same keys as m_border and hold m_roundSegments + 1 positions per border
    /// point, in border order.
    /// </summary>
    private Dictionary<int, List<Vector3>> m_insideBorder;
    private Dictionary<int, List<Vector3>> m_smoothBorder;

    /// <summary>
    /// Construction lines and circle centres collected while the corners are rounded.
    /// </summary>
    private List<KeyValuePair<Vector3, Vector3>> m_debugLines;
    private List<KeyValuePair<Vector3, Vector3>> m_debugInsideBorderLines;
    private List<Vector3> m_debugCirclePoints;

    public float additionalPointsStep { get { return m_additionalPointsStep; } }
    /// <summary>
    /// Returns the live list, so changes made by callers skip the mesh rebuild.
    /// </summary>
    public List<MapCell> cells { get { return m_cells; } }

    /// <summary>
    /// Sets default tuning values and allocates every collection, so the lists and tables are never
    /// null.
    /// </summary>
    public CapturedArea() : base()
    {
        m_roundedRadius = 1f;
        m_borderOffset = 1f;
        m_roundSegments = 5;
        m_additionalPointsStep = 0.5f;

        m_cells = new List<MapCell>();
        m_colors = new List<Color> { Color.red, Color.black, Color.cyan, Color.green, Color.yellow };

        m_meshesWithAddPoints = new Dictionary<MapCell, Mesh>();
        m_cardinalGates = new List<GameObject>();
        m_zoneGates = new List<GameObject>();
        m_border = new Dictionary<int, List<MapPoint>>();
        m_insideBorder = new Dictionary<int, List<Vector3>>();
        m_smoothBorder = new Dictionary<int, List<Vector3>>();

        m_debugLines = new List<KeyValuePair<Vector3, Vector3>>();
        m_debugInsideBorderLines = new List<KeyValuePair<Vector3, Vector3>>();
        m_debugCirclePoints = new List<Vector3>();
    }

    private void OnDrawGizmos()
    {
    }

    private void Start()
    {
        
    }

    private void OnEnable()
    {
        // AddCapturedCell switches this renderer on and off, so it depends on OnEnable having run
        // first.
        m_meshRenderer = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        // Each flag is cleared before its work runs, so one inspector tick triggers exactly one
        // rebuild.
        if (m_rebuild)
        {
            m_rebuild = false;

            RebuildMesh();
        }
        if (m_smoothMesh)
        {
            m_smoothMesh = false;

            SmoothMesh();
        }
    }

    /// <summary>
    /// ClearCells and AddCell edit the list without rebuilding, and AddCell does not reject
    /// duplicates; the mesh stays stale until a rebuild runs.
    /// </summary>
    public void ClearCells()
    {
        m_cells.Clear();
    }

    public void AddCell(MapCell cell)
    {
        m_cells.Add(cell);
    }

    /// <summary>
    /// A cell already in the list causes no rebuild and no event, but the projection is still
    /// re-rendered.
    /// </summary>
    public void AddCapturedCell(MapCell cell)
    {
        if (!m_cells.Contains(cell))
        {
            m_cells.Add(cell);
            // RebuildMesh must come first: its Smooth step fills the border tables that SmoothMesh
            // reads.
            RebuildMesh();
            SmoothMesh();

            onCaptureAreaIncreased?.Invoke(cell);
        }

        // The renderer is on only while the capture camera renders, so the mesh appears in that
        // projection and stays hidden otherwise.
        m_meshRenderer.enabled = true;
        CaptureAreaCam.RenderCaptureAreaProjection();
        m_meshRenderer.enabled = false;
    }

    /// <summary>
    /// Builds a fan mesh for each cell from its outsideMesh, where vertex 0 is the fan centre and
    /// vertices 1..n form the rim. It inserts midpoints on rim edges shared with a captured
    /// neighbour, then combines all the cell meshes in world space and recomputes the border data.
    /// </summary>
    private void RebuildMesh()
    {
        m_meshesWithAddPoints.Clear();

        if (m_mesh == null)
        {
            m_mesh = new Mesh();
            m_mesh.name = "capturedAreaMesh";
        }

        CombineInstance[] combine = new CombineInstance[m_cells.Count];
        // The cell meshes are combined with each cell's local-to-world matrix, so this object sits
        // at the origin to keep the result where the cells are.
        transform.position = Vector3.zero;

        for (int i = 0; i < m_cells.Count; i++)
        {
            Mesh meshBase = m_cells[i].outsideMesh;
            float height = m_cells[i].height;

            Dictionary<int, Vector3> additionPoints = new Dictionary<int, Vector3>();
            List<int> edgeVertexIndexes = new List<int>();
            // Starts at 1 to skip the fan centre; the rim wraps so that the last vertex's next is
            // vertex 1.
            for (int j = 1; j < meshBase.vertices.Length; j++)
            {
                Vector3 point = meshBase.vertices[j];
                Vector3 previous = j <= 1 ? meshBase.vertices[meshBase.vertices.Length - 1] : meshBase.vertices[j - 1];
                Vector3 next = j < meshBase.vertices.Length - 1 ? meshBase.vertices[j + 1] : meshBase.vertices[1];

                // Rim vertices whose surrounding cells are all captured get UV zero in the merge
                // below.
                if (HasAllNeighborInCpturedArea(m_cells[i], point))
                {
                    edgeVertexIndexes.Add(j);
                }

                // If the edge from this vertex to the next is also an edge of a captured
                // neighbour, a midpoint vertex is queued right after it.
                if (HasEdgeWithNeighborInMesh(m_cells[i], point, next))
                {
                    // The key is the vertex's index after insertion, shifted by the midpoints
                    // already queued. For example, midpoints after vertices 2 and 4 get keys 3
                    // (2+1+0) and 6 (4+1+1), because original vertex 4 has moved to index 5.
                    additionPoints.Add(j + 1 + additionPoints.Count, point + (next - point) / 2);
                }
            }

            // Walks the final index range once: queued keys take the midpoint, and every other
            // slot takes the next original vertex in order.
            Vector3[] newVertexes = new Vector3[meshBase.vertices.Length + additionPoints.Count];
            Vector2[] newUV = new Vector2[newVertexes.Length];
            int oldIndex = 0;
            for (int j = 0; j < newVertexes.Length; j++)
            {
                if (additionPoints.ContainsKey(j))
                {
                    newVertexes[j] = additionPoints[j];
                    newUV[j] = Vector2.zero;
                }
                else
                {
                    newVertexes[j] = meshBase.vertices[oldIndex];
                    // Interior vertices and midpoints get UV zero, while border rim vertices keep
                    // the source UV.
                    if (edgeVertexIndexes.Contains(oldIndex))
                    {
                        newUV[j] = Vector2.zero;
                    }
                    else
                    {
                        newUV[j] = meshBase.uv[oldIndex];
                    }
                    oldIndex++;
                }

                // Every vertex, the centre included, is flattened to the cell's height.
                newVertexes[j].y = height;
            }

            // A fan of N vertices has N−1 triangles (centre, rim j, rim j+1). With N = 7, j runs
            // 0..5 and the last triangle is (6, 1, 0), closing the rim.
            int[] triangles = new int[(newVertexes.Length - 1) * 3];
            for (int j = 0; j < newVertexes.Length - 1; j++)
            {
                int side1 = j;
                int side2 = j == newVertexes.Length - 2 ? 0 : j + 1;

                triangles[j * 3] = side1 + 1;
                triangles[j * 3 + 1] = side2 + 1;
                triangles[j * 3 + 2] = 0;
            }

            Mesh cellMesh = new Mesh();
            cellMesh.vertices = newVertexes;
            cellMesh.triangles = triangles;
            cellMesh.uv = newUV;

            m_meshesWithAddPoints.Add(m_cells[i], cellMesh);
            combine[i].mesh = cellMesh;
            combine[i].transform = m_cells[i].transform.localToWorldMatrix;
        }

        // True merges everything into a single submesh.
        m_mesh.CombineMeshes(combine, true);
        transform.GetComponent<MeshFilter>().mesh = m_mesh;

        // Recomputes m_border, m_smoothBorder and m_insideBorder for the current cell set.
        Smooth();
    }

    /// <summary>
    /// Works in world space. It returns false for points that Voronoi reports as lying in its
    /// border and for points with no MapPoint. Otherwise it returns true only if every neighbour
    /// that GetNeighbors returns for the point, excluding this cell, is captured; an empty
    /// neighbour list also gives true.
    /// </summary>
    private bool HasAllNeighborInCpturedArea(MapCell cell, Vector3 vert)
    {
        Vector3 worldVert = cell.transform.TransformPoint(vert);

        if (Voronoi.instance.IsLiesInBorder(worldVert))
        {
            return false;
        }

        MapPoint mapPoint = cell.GetMapPoint(worldVert);
        if (mapPoint != null)
        {
            foreach (var nextCell in mapPoint.GetNeighbors(cell))
            {
                if (!m_cells.Contains(nextCell))
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }
    /// <summary>
    /// Compares world-space endpoints exactly with each rim edge of captured neighbours, in either
    /// direction, so shared vertices must transform to identical values to match.
    /// </summary>
    private bool HasEdgeWithNeighborInMesh(MapCell cell, Vector3 p0, Vector3 p1)
    {
        Vector3 point0 = cell.transform.TransformPoint(p0);
        Vector3 point1 = cell.transform.TransformPoint(p1);

        for (int i = 0; i < m_cells.Count; i++)
        {
            if (cell.HasNeighbour(m_cells[i]))
            {
                Vector3[] vertecis = m_cells[i].outsideMesh.vertices;

                for (int j = 1; j < vertecis.Length; j++)
                {
                    Vector3 localPoint0 = vertecis[j];
                    Vector3 localPoint1 = j < vertecis.Length - 1 ? vertecis[j + 1] : vertecis[1];

                    Vector3 mapPoint0 = m_cells[i].transform.TransformPoint(localPoint0);
                    Vector3 mapPoint1 = m_cells[i].transform.TransformPoint(localPoint1);

                    if ((point0.Equals(mapPoint0) && point1.Equals(mapPoint1)) || (point0.Equals(mapPoint1) && point1.Equals(mapPoint0)))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the captured neighbour whose map-point loop contains the edge p0–p1 in either
    /// direction, or null when that edge borders uncaptured ground. Positions are compared exactly
    /// in world space, and the loop wraps from the last map point to the first.
    /// </summary>
    private MapCell NeighborByEdgeInCell(MapCell cell, Vector3 p0, Vector3 p1)
    {
        Vector3 point0 = p0;
        Vector3 point1 = p1;

        for (int i = 0; i < m_cells.Count; i++)
        {
            if (cell.HasNeighbour(m_cells[i]))
            {
                List<MapPoint> mapPoints = m_cells[i].mapPoints;

                for (int j = 0; j < mapPoints.Count; j++)
                {
                    Vector3 mapPoint0 = mapPoints[j].transform.position;
                    Vector3 mapPoint1 = j < mapPoints.Count - 1 ? mapPoints[j + 1].transform.position : mapPoints[0].transform.position;

                    Vector3 localPoint0 = mapPoint0;
                    Vector3 localPoint1 = mapPoint1;

                    if ((point0.Equals(localPoint0) && point1.Equals(localPoint1)) || (point0.Equals(localPoint1) && point1.Equals(localPoint0)))
                    {
                        return m_cells[i];
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The order matters: SmoothBorders clears the debug lists and m_insideBorder, which
    /// FindInsideBorder then refills.
    /// </summary>
    private void Smooth()
    {
        DivideBorderZones();
        SmoothBorders();
        FindInsideBorder();
    }

    /// <summary>
    /// Walks the boundary of the union of captured cells. From the current point it steps to the
    /// cell's next point; if that edge is shared with another captured cell, it moves into that
    /// cell at the same point and tries again. Otherwise the edge lies on the border and the point
    /// is added to the current loop.
    /// </summary>
    private void DivideBorderZones()
    {
        m_border.Clear();

        // Distinct map points of all captured cells; points are removed as the walk visits them or
        // as they prove fully interior.
        List<MapPoint> notUsedPoints = new List<MapPoint>();
        foreach (MapCell cell in m_cells)
        {
            foreach (MapPoint mapPoint in cell.mapPoints)
            {
                if (!notUsedPoints.Contains(mapPoint))
                {
                    notUsedPoints.Add(mapPoint);
                }
            }
        }

        // Both lookups return null when no captured cell touches uncaptured ground, for example on
        // an empty or fully enclosed area; no loop is built then.
        MapCell startCell = FindStartCell();
        if (startCell == null)
        {
            return;
        }
        MapPoint startPoint = FindStartPoint(startCell);
        if (startPoint == null)
        {
            return;
        }
        MapPoint currentPoint = startPoint;
        MapCell currentCell = startCell;

        // Keys run 0..n−1 without gaps, so m_border.Count − 1 is always the loop being filled.
        m_border.Add(0, new List<MapPoint>());
        m_border[m_border.Count - 1].Add(startPoint);
        notUsedPoints.Remove(startPoint);

        int safety = 0;
        do
        {
            safety++;

            // Border edges append the next point and advance; shared edges only switch the cell,
            // so several passes can happen at one point.
            MapPoint nextMapPoint = currentCell.GetNextPoint(currentPoint);
            MapCell cellByEdge = NeighborByEdgeInCell(currentCell, currentPoint.transform.position, nextMapPoint.transform.position);
            if (cellByEdge == null)
            {
                if (!m_border[m_border.Count - 1].Contains(nextMapPoint))
                {
                    m_border[m_border.Count - 1].Add(nextMapPoint);
                }
                currentPoint = nextMapPoint;
                notUsedPoints.Remove(nextMapPoint);
            }
            else
            {
                currentCell = cellByEdge;
            }

            // A loop is closed once the walk is back at its starting cell and point; the remaining
            // points are then scanned for another border loop, such as one around a hole.
            if (startCell == currentCell && currentPoint == startPoint)
            {
                // The i--, i++ pair leaves i at 0, so each pass looks at the first remaining
                // point. Points with only captured neighbours are removed, and the scan stops
                // either at a point touching uncaptured ground, which opens a new loop, or when
                // the list is empty.
                for (int i = 0; i < notUsedPoints.Count; i--, i++)
                {
                    MapPoint point = notUsedPoints[i];
                    List<MapCell> neighbors = point.GetNeighbors(null);
                    bool breakToWhile = false;

                    foreach (var item in neighbors)
                    {
                        if (!m_cells.Contains(item))
                        {
                            // The new loop starts in the last captured cell found among the
                            // point's neighbours.
                            foreach (var nextCell in neighbors)
                            {
                                if (m_cells.Contains(nextCell))
                                {
                                    startCell = nextCell;
                                }
                            }

                            startPoint = point;
                            currentCell = startCell;
                            currentPoint = startPoint;
                            breakToWhile = true;
                            m_border.Add(m_border.Count, new List<MapPoint>());
                            m_border[m_border.Count - 1].Add(startPoint);

                            break;
                        }
                    }

                    if (breakToWhile)
                    {
                        break;
                    }
                    else
                    {
                        notUsedPoints.Remove(point);
                    }
                }
            }
        } while (safety < 1000 && notUsedPoints.Count > 0);
    }

    /// <summary>
    /// For each border point A, with previous point B and next point C, emits m_roundSegments + 1
    /// positions at the height of the point. Where B, A and C share an x or a z value, it emits a
    /// straight run centred on A; at any other corner, it emits an arc of radius m_roundedRadius
    /// tangent to both edges.
    /// </summary>
    private void SmoothBorders()
    {
        m_smoothBorder.Clear();
        m_debugCirclePoints.Clear();
        m_debugLines.Clear();
        m_debugInsideBorderLines.Clear();
        m_insideBorder.Clear();

        foreach (KeyValuePair<int, List<MapPoint>> item in m_border)
        {
            m_smoothBorder.Add(item.Key, new List<Vector3>());
            m_insideBorder.Add(item.Key, new List<Vector3>());

            for (int i = 0; i < item.Value.Count; i++)
            {
                // Loops are closed, so the first point's previous point is the last one and the
                // last point's next point is the first.
                int prevIndex = i == 0 ? item.Value.Count - 1 : i - 1;
                int nextIndex = (i + 1) % item.Value.Count;

                MapPoint point = item.Value[i];
                MapPoint next = item.Value[nextIndex];
                MapPoint prev = item.Value[prevIndex];

                Vector3 A = point.transform.position;
                Vector3 B = prev.transform.position;
                Vector3 C = next.transform.position;

                if (PointsOnOneLine(A, B, C))
                {
                    // Crossing with up gives a horizontal normal to the edge, and the 90° turn
                    // about the vertical brings it back parallel to B–A, so the run lies along the
                    // edge.
                    Vector3 ABNormal = Vector3.Cross(B - A, Vector3.up);
                    ABNormal = Quaternion.AngleAxis(90, Vector3.down) * ABNormal;
                    Vector3 previousStart = A - ABNormal.normalized * m_roundedRadius / 2f;
                    Vector3 nextStart = A + ABNormal.normalized * m_roundedRadius / 2f;
                    previousStart.y = point.GetHeightForCaptureArea();
                    nextStart.y = previousStart.y;

                    m_smoothBorder[item.Key].Add(previousStart);
                    // With the default radius of 1 and 5 segments, the run spans 1 unit centred on
                    // A, with points 0.2 apart.
                    float  interval = Vector3.Distance(nextStart, previousStart) / m_roundSegments;
                    for (int j = 1; j < m_roundSegments; j++)
                    {
                        Vector3 next1 = previousStart + ABNormal.normalized * interval * j;
                        next1.y = previousStart.y;
                        m_smoothBorder[item.Key].Add(next1);
                    }
                    m_smoothBorder[item.Key].Add(nextStart);

                    continue;
                }

                // The sign of the turn picks which side of the corner both edge lines are shifted
                // to.
                float angle = HandyFunctions.AngleBetweenVector(HandyFunctions.XYZtoXY(B - A), HandyFunctions.XYZtoXY(A - C));

                Vector3 normal1 = Vector3.Cross(B - A, Vector3.up);
                Vector3 normal2 = Vector3.Cross(A - C, Vector3.up);
                Vector3 cross1 = Mathf.Sign(-angle) * normal1;
                Vector3 cross2 = Mathf.Sign(-angle) * normal2;

                // Both edges are shifted by the radius toward the chosen side; where the shifted
                // lines cross is the centre of a circle tangent to both edges.
                KeyValuePair<Vector3, Vector3> l1 = new KeyValuePair<Vector3, Vector3>(A + cross1.normalized * m_roundedRadius, B + cross1.normalized * m_roundedRadius);
                m_debugLines.Add(l1);

                KeyValuePair<Vector3, Vector3> l2 = new KeyValuePair<Vector3, Vector3>(A + cross2.normalized * m_roundedRadius, C + cross2.normalized * m_roundedRadius);
                m_debugLines.Add(l2);

                // The 2D result's y is read back as world z.
                Vector2 intersection = HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(l1.Key), HandyFunctions.XYZtoXY(l1.Value), HandyFunctions.XYZtoXY(l2.Key), HandyFunctions.XYZtoXY(l2.Value));
                Vector3 center = new Vector3(intersection.x, 0.0f, intersection.y);

                // Moving back from the centre along each normal gives the tangent points on the
                // two edges.
                Vector3 start = center - cross1.normalized * m_roundedRadius;
                Vector3 end = center - cross2.normalized * m_roundedRadius;

                Vector3 startToCenter = (start - center).normalized;
                Vector3 endToCenter = (end - center).normalized;

                // Acos of x, negated when z < 0, gives each direction's angle in the xz plane over
                // the full circle.
                float angleStart = Mathf.Acos(startToCenter.x);
                float angleEnd = Mathf.Acos(endToCenter.x);

                if (startToCenter.z < 0f)
                {
                    angleStart *= -1;
                }
                if (endToCenter.z < 0f)
                {
                    angleEnd *= -1;
                }

                // Takes the shorter way round. For example, 170° and −170° differ by 340°, which
                // becomes 20°; the turn sign then sets the direction of the sweep.
                float angleofBigArc = Mathf.Abs(angleEnd - angleStart);
                if (angleofBigArc >= Mathf.PI)
                {
                    angleofBigArc = Mathf.PI * 2 - angleofBigArc;
                }
                angleofBigArc *= Mathf.Sign(-angle);

                float angleInterval = angleofBigArc / m_roundSegments;

                start.y = point.GetHeightForCaptureArea();
                end.y = start.y;

                m_smoothBorder[item.Key].Add(start);
                // Start, m_roundSegments − 1 points in between, and end: a 90° arc with 5 segments
                // steps 18°.
                for (int j = 1; j < m_roundSegments; j++)
                {
                    float angle1 = angleStart - angleInterval * j;
                    Vector3 next1 = center + new Vector3(m_roundedRadius * Mathf.Cos(angle1), 0f, m_roundedRadius * Mathf.Sin(angle1));
                    next1.y = start.y;

                    m_smoothBorder[item.Key].Add(next1);
                }
                m_smoothBorder[item.Key].Add(end);
            }
        }
    }
    /// <summary>
    /// Returns true only when all points share the same x or all share the same z, so collinear
    /// points on a diagonal still count as a corner.
    /// </summary>
    private bool PointsOnOneLine(params Vector3[] points)
    {
        bool x = true, z = true;

        for (int i = 0; i < points.Length - 1; i++)
        {
            if (points[i].x != points[i + 1].x)
            {
                x = false;
                break;
            }
        }

        for (int i = 0; i < points.Length - 1; i++)
        {
            if (points[i].z != points[i + 1].z)
            {
                z = false;
                break;
            }
        }

        return x || z;
    }
    /// <summary>
    /// Same construction as SmoothBorders, applied to a shifted border. Straight runs move sideways
    /// by m_borderOffset along the edge normal, and corner edge lines are offset by a signed border
    /// offset plus the radius.
    /// </summary>
    private void FindInsideBorder()
    {
        m_insideBorder.Clear();

        foreach (KeyValuePair<int, List<MapPoint>> item in m_border)
        {
            m_insideBorder.Add(item.Key, new List<Vector3>());

            for (int i = 0; i < item.Value.Count; i++)
            {
                MapPoint point = item.Value[i];
                Vector3 A = point.transform.position;
                Vector3 B = i == 0 ? item.Value[item.Value.Count - 1].transform.position : item.Value[i - 1].transform.position;
                Vector3 C = i == item.Value.Count - 1 ? item.Value[0].transform.position : item.Value[i + 1].transform.position;

                if (PointsOnOneLine(A, B, C))
                {
                    Vector3 ABCross = Vector3.Cross(B - A, Vector3.up);
                    Vector3 ABNormal = Quaternion.AngleAxis(90, Vector3.down) * ABCross;
                    // The sideways shift follows ABCross alone, whatever the direction of the
                    // turn.
                    Vector3 previousStart = A + ABCross.normalized * m_borderOffset - ABNormal.normalized * m_roundedRadius / 2f;
                    Vector3 nextStart = A + ABCross.normalized * m_borderOffset + ABNormal.normalized * m_roundedRadius / 2f;
                    previousStart.y = point.GetHeightForCaptureArea();
                    nextStart.y = previousStart.y;

                    m_insideBorder[item.Key].Add(previousStart);
                    float interval = Vector3.Distance(nextStart, previousStart) / m_roundSegments;
                    for (int j = 1; j < m_roundSegments; j++)
                    {
                        Vector3 next1 = previousStart + ABNormal.normalized * interval * j;
                        next1.y = previousStart.y;
                        m_insideBorder[item.Key].Add(next1);
                    }
                    m_insideBorder[item.Key].Add(nextStart);

                    continue;
                }

                float angle = HandyFunctions.AngleBetweenVector(HandyFunctions.XYZtoXY(B - A), HandyFunctions.XYZtoXY(A - C));

                Vector3 cross1 = Vector3.Cross(B - A, Vector3.up) * Mathf.Sign(-angle);
                Vector3 cross2 = Vector3.Cross(A - C, Vector3.up) * Mathf.Sign(-angle);

                // With the defaults (offset 1, radius 1), a turn whose sign(−angle) is +1 shifts
                // the lines by 2, and one whose sign is −1 shifts them by 0. In that second case
                // both lines pass through A, so the centre lands on A.
                float borderOffset = Mathf.Sign(-angle) * m_borderOffset + m_roundedRadius;
                KeyValuePair<Vector3, Vector3> l1 = new KeyValuePair<Vector3, Vector3>(A + cross1.normalized * borderOffset, B + cross1.normalized * borderOffset);
                m_debugInsideBorderLines.Add(l1);

                KeyValuePair<Vector3, Vector3> l2 = new KeyValuePair<Vector3, Vector3>(A + cross2.normalized * borderOffset, C + cross2.normalized * borderOffset);
                m_debugInsideBorderLines.Add(l2);

                Vector2 intersection = Vector2.zero;
                // Corners of exactly 90° use LinesIntersectionOnlyInLine, and all other corners
                // use LinesIntersection with false.
                if (Mathf.Abs(angle) == 90)
                {
                    intersection = HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(l1.Key), HandyFunctions.XYZtoXY(l1.Value), HandyFunctions.XYZtoXY(l2.Key), HandyFunctions.XYZtoXY(l2.Value));
                }
                else
                {
                    intersection = HandyFunctions.LinesIntersection(HandyFunctions.XYZtoXY(l1.Key), HandyFunctions.XYZtoXY(l1.Value), HandyFunctions.XYZtoXY(l2.Key), HandyFunctions.XYZtoXY(l2.Value), false);
                }
                Vector3 center = new Vector3(intersection.x, 0.0f, intersection.y);
                m_debugCirclePoints.Add(center);

                // Tangent points are found at the radius from the centre, not at the combined
                // offset used to place the lines.
                Vector3 start = center - cross1.normalized * m_roundedRadius;
                Vector3 end = center - cross2.normalized * m_roundedRadius;

                Vector3 startToCenter = (start - center).normalized;
                Vector3 endToCenter = (end - center).normalized;

                float angleStart = Mathf.Acos(startToCenter.x);
                float angleEnd = Mathf.Acos(endToCenter.x);

                if (startToCenter.z < 0f)
                {
                    angleStart *= -1;
                }
                if (endToCenter.z < 0f)
                {
                    angleEnd *= -1;
                }

                float angleofBigArc = Mathf.Abs(angleEnd - angleStart);
                if (angleofBigArc >= Mathf.PI)
                {
                    angleofBigArc = Mathf.PI * 2 - angleofBigArc;
                }
                angleofBigArc *= Mathf.Sign(-angle);

                float angleInterval = angleofBigArc / m_roundSegments;

                start.y = point.GetHeightForCaptureArea();
                end.y = start.y;

                m_insideBorder[item.Key].Add(start);
                for (int j = 1; j < m_roundSegments; j++)
                {
                    float angle1 = angleStart - angleInterval * j;
                    Vector3 next1 = center + new Vector3(m_roundedRadius * Mathf.Cos(angle1), 0f, m_roundedRadius * Mathf.Sin(angle1));
                    next1.y = start.y;

                    m_insideBorder[item.Key].Add(next1);
                }
                m_insideBorder[item.Key].Add(end);
            }
        }
    }

    /// <summary>
    /// Rebuilds the visible mesh from the border tables. It relies on Smooth having run for the
    /// current cells, because border positions are read with a stride of m_roundSegments + 1 per
    /// point.
    /// </summary>
    private void SmoothMesh()
    {
        List<Vector3> newVertexes = new List<Vector3>();
        List<Vector2> UV = new List<Vector2>();

        // Section one holds one mass-centre vertex per cell, so cell i's centre is vertex i.
        for (int i = 0; i < m_cells.Count; i++)
        {
            newVertexes.Add(m_cells[i].massCenter);
            UV.Add(Vector2.zero);
        }
        // Section two is an inner ring with m_roundSegments + 1 vertices per map point of each
        // cell. Border points copy their m_insideBorder block, and other points repeat their own
        // position.
        for (int i = 0; i < m_cells.Count; i++)
        {
            List<MapPoint> mapPoints = m_cells[i].mapPoints;
            for (int j = 0; j < mapPoints.Count; j++)
            {
                KeyValuePair<int, int> indexInBorder = FindIndexInBorder(mapPoints[j]);
                if (indexInBorder.Key >= 0 && indexInBorder.Value >= 0)
                {
                    for (int k = 0; k <= m_roundSegments; k++)
                    {
                        // The point's position in its loop, times the stride, locates its block;
                        // SmoothBorders and FindInsideBorder produce exactly that many positions
                        // per point.
                        newVertexes.Add(m_insideBorder[indexInBorder.Key][(m_roundSegments + 1) * indexInBorder.Value + k]);
                        UV.Add(Vector2.zero);
                    }
                }
                else
                {
                    for (int k = 0; k <= m_roundSegments; k++)
                    {
                        newVertexes.Add(mapPoints[j].transform.position);
                        UV.Add(Vector2.zero);
                    }
                }
            }
        }
        // Marks the start of section three, the outer ring. It has the same per-cell, per-point
        // layout, so an outer index minus this value plus the cell count gives the matching inner
        // index.
        int centersCount = newVertexes.Count;
        for (int i = 0; i < m_cells.Count; i++)
        {
            List<MapPoint> mapPoints = m_cells[i].mapPoints;
            for (int j = 0; j < mapPoints.Count; j++)
            {
                KeyValuePair<int, int> indexInBorder = FindIndexInBorder(mapPoints[j]);
                if (indexInBorder.Key >= 0 && indexInBorder.Value >= 0)
                {
                    for (int k = 0; k <= m_roundSegments; k++)
                    {
                        // Outer border vertices get UV one, and every other vertex gets UV zero.
                        newVertexes.Add(m_smoothBorder[indexInBorder.Key][(m_roundSegments + 1) * indexInBorder.Value + k]);
                        UV.Add(Vector2.one);
                    }
                }
                else
                {
                    for (int k = 0; k <= m_roundSegments; k++)
                    {
                        newVertexes.Add(mapPoints[j].transform.position);
                        UV.Add(Vector2.zero);
                    }
                }
            }
        }

        // First pass: each cell's inner ring is fanned to that cell's centre vertex.
        List<int> triangles = new List<int>();
        int offsetCenter = 0;
        for (int i = 0; i < m_cells.Count; i++)
        {
            List<MapPoint> points = m_cells[i].mapPoints;
            for (int j = 0; j < points.Count; j++)
            {
                for (int k = 0; k <= m_roundSegments; k++)
                {
                    // For example, with 2 cells, 5 segments (stride 6) and a first cell of 4
                    // points, that cell's ring is indices 2..25, and index 25 wraps to 2.
                    int sidePoint0 = m_cells.Count + offsetCenter + (m_roundSegments + 1) * j + k;
                    int sidePoint1 = sidePoint0 == offsetCenter + points.Count * (m_roundSegments + 1) - 1 + m_cells.Count ? m_cells.Count + offsetCenter : sidePoint0 + 1;

                    triangles.Add(sidePoint0);
                    triangles.Add(sidePoint1);
                    triangles.Add(i);
                }
            }

            // Advancing by mapPointCount assumes it equals the number of entries in mapPoints.
            offsetCenter += m_cells[i].mapPointCount * (m_roundSegments + 1);
        }
        // Second pass: strips of quads join the outer and inner rings along border edges.
        offsetCenter = 0;
        for (int i = 0; i < m_cells.Count; i++)
        {
            List<MapPoint> points = m_cells[i].mapPoints;

            for (int j = 0; j < points.Count; j++)
            {
                int offsetPointIndex = centersCount + offsetCenter;
                int nextPointIndex = offsetPointIndex + j;
                // Pairs point j with the next point in the cell, wrapping from the last to the
                // first.
                int prevPointIndex = j == points.Count - 1 ? offsetPointIndex : offsetPointIndex + j + 1;

                KeyValuePair<int, int> indexInBorder0 = FindIndexInBorder(points[nextPointIndex - offsetPointIndex]);
                if (indexInBorder0.Key >= 0 && indexInBorder0.Value >= 0)
                {
                    KeyValuePair<int, int> indexInBorder1 = FindIndexInBorder(points[prevPointIndex - offsetPointIndex]);

                    // A strip is built only when both points lie on a border loop and no captured
                    // cell shares the edge between them.
                    if (indexInBorder1.Key >= 0 && indexInBorder1.Value >= 0 && NeighborByEdgeInCell(m_cells[i], points[nextPointIndex - offsetPointIndex].transform.position, points[prevPointIndex - offsetPointIndex].transform.position) == null)
                    {
                        for (int k = 0; k <= m_roundSegments; k++)
                        {
                            // The last k of a point's block connects to the first vertex of the
                            // next point's block, bridging the gap between neighbouring corners.
                            nextPointIndex = offsetPointIndex + (m_roundSegments + 1) * j + k;
                            prevPointIndex = nextPointIndex == offsetPointIndex + points.Count * (m_roundSegments + 1) - 1 ? offsetPointIndex : nextPointIndex + 1;

                            triangles.Add(nextPointIndex);
                            triangles.Add(prevPointIndex);
                            // Each quad is two triangles over outer indices n and n+1 and their
                            // inner counterparts.
                            triangles.Add(nextPointIndex - centersCount + m_cells.Count);

                            triangles.Add(prevPointIndex);
                            triangles.Add(prevPointIndex - centersCount + m_cells.Count);
                            triangles.Add(nextPointIndex - centersCount + m_cells.Count);
                        }
                    }
                }
            }

            offsetCenter += m_cells[i].mapPointCount * (m_roundSegments + 1);
        }

        Mesh mesh = new Mesh();
        mesh.vertices = newVertexes.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = UV.ToArray();

        // Replaces the combined mesh on the MeshFilter; m_mesh itself is left as RebuildMesh built
        // it.
        transform.GetComponent<MeshFilter>().mesh = mesh;
    }

    /// <summary>
    /// Returns the loop key and the point's position within that loop, or (−1, −1) when the point
    /// is on no loop.
    /// </summary>
    private KeyValuePair<int, int> FindIndexInBorder(MapPoint point)
    {
        foreach (KeyValuePair<int, List<MapPoint>> borderZone in m_border)
        {
            foreach (var p in borderZone.Value)
            {
                if (p == point)
                {
                    return new KeyValuePair<int, int>(borderZone.Key, borderZone.Value.IndexOf(p));
                }
            }
        }

        return new KeyValuePair<int, int>(-1, -1);
    }

    /// <summary>
    /// Exact-match linear search over m_mesh vertices; returns −1 when the point is not found.
    /// </summary>
    private int FindIndexInVertecis(Vector3 point)
    {
        Vector3[] vertecis = m_mesh.vertices;

        for (int i = 0; i < vertecis.Length; i++)
        {
            if (vertecis[i] == point)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the first captured cell in list order that has an uncaptured neighbour, or null.
    /// </summary>
    private MapCell FindStartCell()
    {
        for (int i = 0; i < m_cells.Count; i++)
        {
            foreach (var neighbors in m_cells[i].neighbors)
            {
                if (!m_cells.Contains((MapCell)neighbors))
                {
                    return m_cells[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first map point of the cell that touches an uncaptured cell, or null.
    /// </summary>
    private MapPoint FindStartPoint(MapCell cell)
    {
        foreach (MapPoint mapPoint in cell.mapPoints)
        {
            foreach (var item in mapPoint.GetNeighbors(cell))
            {
                if (!m_cells.Contains(item))
                {
                    return mapPoint;
                }
            }
        }

        return null;
    }

    public void ShowTowerPoints(bool showAll)
    {
        foreach (var item in m_cells)
        {
            item.ShowTowerPoints(showAll);
        }
    }

    public void HideTowerPoints()
    {
        foreach (var item in m_cells)
        {
            item.HideTowerPoints();
        }
    }

    public void ShowGatePoints(bool flag)
    {
        foreach (var item in m_cells)
        {
            item.ShowGatePoints(flag);
        }
    }

    /// <summary>
    /// The building's collider decides the result.
    /// </summary>
    public bool IsBuildingInBuildingArea(BaseBuilding building)
    {
        return IsColliderInBuildingArea(building.GetColliderForCollision());
    }

    /// <summary>
    /// Returns true as soon as the segment crosses any edge of a captured cell's INSIDE outline.
    /// Edges facing a neighbour whose captured flag is set are skipped, so only edges toward
    /// uncaptured ground can block.
    /// </summary>
    private bool IsLineCollideWithArea(Vector3 start, Vector3 end)
    {
        foreach (MapCell cell in m_cells)
        {
            List<GameObject> cellPoints = cell.cellPoints;
            // The same index is used in cellPoints and in these outline points, so the two lists
            // must match in count and order.
            List<Vector3> cellLocalPoints = new List<Vector3>(cell.GetAreaPoints(MapCell.CellAreaType.INSIDE));

            for (int i = 0; i < cellPoints.Count; i++)
            {
                int nextIndex = i;
                int prevIndex = i > 0 ? i - 1 : cellPoints.Count - 1;

                GameObject prevPoint = cellPoints[prevIndex];
                GameObject point = cellPoints[nextIndex];
                Vector3 localPrevPoint = cellLocalPoints[prevIndex];
                Vector3 localPoint = cellLocalPoints[nextIndex];

                if (cell.GetNeighbor(prevPoint, point) is MapCell neighborCell)
                {
                    if (neighborCell.captured) continue;
                }

                // A NaN component in the result is read as no crossing.
                Vector3 intersection = (Vector3)HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(start), HandyFunctions.XYZtoXY(end), HandyFunctions.XYZtoXY(localPrevPoint), HandyFunctions.XYZtoXY(localPoint));
                if (!(float.IsNaN(intersection.x) || float.IsNaN(intersection.y)))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Accepts the footprint only if at least one corner is inside the area and none of the four
    /// sides crosses an edge toward uncaptured ground.
    /// </summary>
    private bool IsColliderInBuildingArea(BoxCollider collider)
    {
        // Only the collider's own local scale is applied to its size.
        Vector3 colliderScale = collider.transform.localScale;
        Vector3 colliderSize = new Vector3(collider.size.x * colliderScale.x, collider.size.y * colliderScale.y, collider.size.z * colliderScale.z);
        Vector3 localColliderCenter = collider.center + collider.transform.localPosition;
        // Corners are built in the parent's space from the collider centre plus its local position
        // and half the scaled size, then converted to world space by the parent, which must
        // therefore exist.
        Vector3 forwardRight = collider.gameObject.transform.parent.TransformPoint(localColliderCenter + new Vector3(+colliderSize.x / 2, 0, +colliderSize.z / 2));
        Vector3 forwardLeft = collider.gameObject.transform.parent.TransformPoint(localColliderCenter + new Vector3(+colliderSize.x / 2, 0, -colliderSize.z / 2));
        Vector3 backwardRight = collider.gameObject.transform.parent.TransformPoint(localColliderCenter + new Vector3(-colliderSize.x / 2, 0, +colliderSize.z / 2));
        Vector3 backwardLeft = collider.gameObject.transform.parent.TransformPoint(localColliderCenter + new Vector3(-colliderSize.x / 2, 0, -colliderSize.z / 2));


        // Rejected only when all four corners are outside; a single corner inside passes this
        // test.
        if (!IsPointInArea(forwardRight) && !IsPointInArea(forwardLeft) && !IsPointInArea(backwardRight) && !IsPointInArea(backwardLeft))
        {
            return false;
        }
        if (IsLineCollideWithArea(forwardRight, forwardLeft))
        {
            return false;
        }
        if (IsLineCollideWithArea(forwardLeft, backwardLeft))
        {
            return false;
        }
        if (IsLineCollideWithArea(backwardLeft, backwardRight))
        {
            return false;
        }
        if (IsLineCollideWithArea(backwardRight, forwardRight))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The area type depends on SelectionManager's selected cell, which must be set. If the
    /// neighbour across its closest edge is not a captured MapCell, the tighter INSIDE_ROUNDED
    /// outline is used; otherwise OUTSIDE_ROUNDED is used. The point then passes if it lies in any
    /// captured cell.
    /// </summary>
    private bool IsPointInArea(Vector3 point)
    {
        GameObject p0 = null, p1 = null;

        MapCell selectedMapCell = SelectionManager.instance.selectedCell;

        selectedMapCell.GetClosestEdge(point, out p0, out p1);
        WallCreator neighbor = selectedMapCell.GetNeighbor(p0, p1);

        MapCell.CellAreaType areaType = MapCell.CellAreaType.OUTSIDE_ROUNDED;

        // A neighbour that is not a MapCell becomes null here, which HaveCell treats as not
        // captured.
        if (!HaveCell(neighbor as MapCell))
        {
            areaType = MapCell.CellAreaType.INSIDE_ROUNDED;
        }

        foreach (MapCell cell in cells)
        {
            if (cell.IsPointInCell(point, areaType))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first cell with a matching id, or null.
    /// </summary>
    public MapCell GetCell(int id)
    {
        foreach (var cell in m_cells)
        {
            if (cell.id == id)
            {
                return cell;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the captured cells that have at least one neighbour outside the set, in list order.
    /// </summary>
    public List<MapCell> GetEdgeCells()
    {
        List<MapCell> edgeCells = new List<MapCell>();
        foreach (var cell in m_cells)
        {
            List<WallCreator> neightbors = cell.neighbors;
            bool allNeighborsCaptured = true;

            foreach (WallCreator neighbor in neightbors)
            {
                if (!m_cells.Contains(neighbor))
                {
                    allNeighborsCaptured = false;
                    break;
                }
            }
            if (!allNeighborsCaptured)
            {
                edgeCells.Add(cell);
            }
        }

        return edgeCells;
    }

    public bool HaveCell(MapCell cell)
    {
        return m_cells.Contains(cell);
    }

    public int cellsCount { get { return m_cells.Count; } }
}
