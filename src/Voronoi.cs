/*
 * Builds a Voronoi diagram over a square on the XZ plane with a sweep line that moves toward
 * smaller z. Sites are either read from a child object or generated, and each is pushed into an
 * event queue. Each popped event either adds an arch to the beach-line tree or removes one on a
 * circle event. Once the queue is empty, FinishAlgorithm closes open edges, clips them to the
 * square, turns edge ends into VoronoiPoint objects shared with their sites, adds corner points
 * and merges close points, and it can start the whole run again. Most inspector booleans act as
 * one-shot buttons polled in Update. Points and sites can be captured in a VoronoiSave, written
 * with BinaryFormatter on a worker thread and rebuilt by Load.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Voronoi : MonoBehaviour
{
    #region singleton
    /// <summary>
    /// Set in OnEnable, so it refers to the most recently enabled Voronoi component.
    /// </summary>
    private static Voronoi m_instance = null;
    #endregion

    [SerializeField, Space(10)]
    private bool m_drawParabolas = true;
    [SerializeField]
    private bool m_drawEdges = true;
    [SerializeField]
    private int m_sideSize = 240;
    [SerializeField]
    private float m_pointPerUnits = 21.81f;
    /// <summary>
    /// Width (x) and depth (z) of the square, centred on this transform. Every border test and clip
    /// reads it.
    /// </summary>
    private Vector2 m_size = Vector2.one;
    [SerializeField]
    private float m_randomRadius = 2; //for random generation points
    [SerializeField, Space(10)]
    private float m_mergeDistance = 1;
    [SerializeField]
    private float m_speed = 1; //speed of sites when animation
    /// <summary>
    /// Replaced with a fresh queue by Clear, RegeneratePoints and Animate. UpdateAlgorithm drains
    /// it one event per call.
    /// </summary>
    private VoronoiEventsQueue m_queue = new VoronoiEventsQueue();
    private List<VoronoiSite> m_sites = new List<VoronoiSite>();
    private BeachSearchTree m_tree = new BeachSearchTree();
    /// <summary>
    /// Foci of every arch added so far. HandlePoint appends to it, and only the parabola gizmo
    /// reads it.
    /// </summary>
    private List<Vector3> m_parabolasPoints = new List<Vector3>();
    private List<Vector3> m_parabolasIntersection = new List<Vector3>();
    /// <summary>
    /// z of the sweep line. It starts at +infinity and is set to each popped event's z, so it moves
    /// in the direction events come out of the queue.
    /// </summary>
    private float m_sweepLinePosition = float.PositiveInfinity;
    /// <summary>
    /// Debug segments drawn in black. UpdateAlgorithm clears them before every event.
    /// </summary>
    private List<Vector3[]> m_lines = new List<Vector3[]>();
    /// <summary>
    /// Every edge of the diagram. Items are added through AddEdge, trimmed and clipped in
    /// FinishAlgorithm, and read by CreateSitesPoints.
    /// </summary>
    private List<VoronoiEdge> m_edges = new List<VoronoiEdge>();
    /// <summary>
    /// The four corners of the square. They are also added to m_points, so they take part in point
    /// lookup and merging.
    /// </summary>
    private List<VoronoiPoint> m_borderPoints = new List<VoronoiPoint>();
    /// <summary>
    /// Vertices of the final diagram. These are the objects UpdateSave stores and Load recreates.
    /// </summary>
    private List<VoronoiPoint> m_points = new List<VoronoiPoint>();
    private List<VoronoiPoint> m_cachePoint = new List<VoronoiPoint>();
    [SerializeField]
    private LoadPoints m_loadPoint;
    [SerializeField]
    private bool m_next;
    [SerializeField]
    private bool m_prev;
    [SerializeField]
    private PointSetType m_setType; //generate new sites for creating voronoi cells

    [SerializeField, Space(10)]
    private bool m_generateCells;
    [SerializeField, Space(10)]
    private bool m_voronoiAlgorithm;
    [SerializeField]
    private bool m_algorithmStep;
    [SerializeField]
    private bool m_finishAlgorithm;
    [SerializeField]
    private bool m_printForTest;
    [SerializeField]
    private bool m_saveToFile;
    
    [SerializeField, Space(10)]
    private bool m_animate;
    /// <summary>
    /// Number of completed Animate passes. SaveDebug writes it as each line's prefix.
    /// </summary>
    private int m_countAnimation = 0;

    /// <summary>
    /// Number of VoronoiAlgorithm runs. From the second run on, Clear is called first so old sites
    /// and points are destroyed.
    /// </summary>
    private int m_count = 0;

    #region holders
    private GameObject m_finalPoints;
    private GameObject m_sitesContaner;
    private GameObject m_pointsContaner;
    #endregion

    //for generating process
    private int m_regenerateCount = 0;

    // serialization
    private VoronoiSave m_save = null;
    public const string VORONOI_SAVE_ENDING = "_voronoi.bytes";
    /// <summary>
    /// While true, CreatePoints skips the child named points and generates fresh sites. Regenerate
    /// sets it, and GenerateCells and the m_voronoiAlgorithm button reset it.
    /// </summary>
    private bool m_inRegeneratePoints = false;

    private float m_startTime = 0; //for test

    private string m_savePath;

    public float sweepLine { get { return m_sweepLinePosition; } }
    public float height { get { return m_size.y; } }
    public List<VoronoiSite> sites { get { return m_sites; } }
    public List<VoronoiPoint> points { get { return m_points; } }

    /// <summary>
    /// Sites per row and rows per grid. For example, 240 / 21.81 gives 11.
    /// </summary>
    public int rowSize { get { return (int)(m_sideSize / m_pointPerUnits); } }
    public int sideSize
    {
        get { return m_sideSize; }
        set { m_sideSize = value; }
    }

    public static Voronoi instance
    {
        get { return m_instance; }
    }


    //Gizmos
    void OnDrawGizmos()
    {
        GDrawSize();
        GDrawPoints();
        GDrawEvents();
        GDrawSweepLine();
        GDrawLines();
        GDrawEdges();

        if (m_tree != null)
        {
            m_tree.DrawTree(m_drawParabolas);
        }
        m_sites.ForEach(x => x.Draw());
    }
    private void GDrawLines()
    {
        Gizmos.color = Color.black;
        foreach (var item in m_lines)
        {
            Gizmos.DrawLine(item[0], item[1]);
        }
    }
    private void GDrawEvents()
    {
        m_queue.Draw();
    }
    private void GDrawSize()
    {
    }
    private void GDrawPoints()
    {
        var col = Gizmos.color;
        Gizmos.color = Color.red;
        foreach (var item in m_sites)
        {
            Gizmos.DrawCube(item.position, Vector3.one / 2);
        }
        Gizmos.color = col;
    }
    void GDrawSweepLine()
    {
        Gizmos.color = Color.yellow;
        // Drawn as a fixed 200-unit segment around world x = 0, not scaled to m_size.
        Gizmos.DrawLine(new Vector3(-100, 0, m_sweepLinePosition), new Vector3(100, 0, m_sweepLinePosition));
        Gizmos.color = Color.white;
    }
    /// <summary>
    /// Samples each focus's parabola with the sweep line as directrix: z = ((x - fx)^2 + fz^2 -
    /// L^2) / (2(fz - L)), at steps of 2 on each side. For focus (0,0,10) and L = 6, x = 0 gives
    /// 64/8 = 8, halfway between focus and line, and x = 2 gives 68/8 = 8.5. When fz - L is at most
    /// epsilon, a vertical run at the focus x is drawn instead.
    /// </summary>
    private void GDrawParabolas()
    {
        if (!m_drawParabolas)
        {
            return;
        }
        Gizmos.color = Color.red;
        int maxCount = 100;
        float step = 2;
        for (int p = 0; p < m_parabolasPoints.Count; p++)
        {
            List<Vector3> parabolas = new List<Vector3>();
            for (int i = maxCount / 2; i >= 0; i--)
            {
                float x = m_parabolasPoints[p].x - i * step;
                float t = Mathf.Pow(x - m_parabolasPoints[p].x, 2) + Mathf.Pow(m_parabolasPoints[p].z, 2) - Mathf.Pow(m_sweepLinePosition, 2);
                float b = 2 * (m_parabolasPoints[p].z - m_sweepLinePosition);
                if (b <= Mathf.Epsilon)
                {
                    parabolas.Add(new Vector3(m_parabolasPoints[p].x, 0, m_sweepLinePosition + i * step / 2));
                    continue;
                }
                float z = t / b;
                parabolas.Add(new Vector3(x, 0, z));
            }
            for (int i = 0; i < maxCount / 2; i++)
            {
                float x = m_parabolasPoints[p].x + i * step;
                float t = Mathf.Pow(x - m_parabolasPoints[p].x, 2) + Mathf.Pow(m_parabolasPoints[p].z, 2) - Mathf.Pow(m_sweepLinePosition, 2);
                float b = 2 * (m_parabolasPoints[p].z - m_sweepLinePosition);
                float z = t / b;
                if (b <= Mathf.Epsilon)
                {
                    parabolas.Add(new Vector3(m_parabolasPoints[p].x, 0, m_sweepLinePosition + i * step / 2));
                    continue;
                }
                parabolas.Add(new Vector3(x, 0, z));
            }
            for (int i = 1; i < parabolas.Count; i++)
            {
                Gizmos.DrawLine(parabolas[i - 1], parabolas[i]);
            }
        }
        Gizmos.color = Color.green;
        foreach (var item in m_parabolasIntersection)
        {
            Gizmos.DrawCube(item, Vector3.one / 2);
        }
        Gizmos.color = Color.white;
    }
    private void GDrawFoundPoints()
    {
        Gizmos.color = Color.black;
        foreach (var item in m_points)
        {
            Gizmos.DrawCube(item.position, Vector3.one);
        }
        Gizmos.color = Color.white;
    }
    private void GDrawEdges()
    {
        if (!m_drawEdges)
        {
            return;
        }
        Gizmos.color = Color.green;
        for (int i = 0; i < m_edges.Count; i++)
        {
            var item = m_edges[i];
            // Each edge is drawn in red and its paired neighbour, if any, in blue, so both halves
            // of a split edge are visible.
            VoronoiEdge n = item.m_neighbour;
            GDrawEdge(item, false);
            if (n != null)
            {
                GDrawEdge(n, true);
            }
        }
        Gizmos.color = Color.white;
    }
    private void GDrawEdge(VoronoiEdge edge, bool isNaig)
    {
        if (isNaig)
        {
            Gizmos.color = Color.blue;
        }
        else
        {
            Gizmos.color = Color.red;
        }
        // A NaN end marks an edge that is still open, so it is drawn as a 50-unit ray along its
        // direction.
        if (float.IsNaN(edge.m_endPoint.x))
        {
            Gizmos.DrawLine(edge.m_startPoint, edge.m_startPoint + 50 * edge.m_direction);
            return;
        }
        Gizmos.DrawLine(edge.m_startPoint, edge.m_endPoint);
    }


    //Algorithm
    private void OnEnable()
    {
        m_instance = this;
        // Holders must exist before CreatePoints and CreateSitePoint, which parent new objects to
        // them.
        CreateHolders();
    }
    private void UpdateLoadSet()
    {
        // Loads the next or previous point set through m_loadPoint and sweeps it. FinishAlgorithm
        // is not called here, so edges stay open.
        if (m_next)
        {
            m_next = false;
            m_loadPoint.Next();
            VoronoiAlgorithm();
        }
        if (m_prev)
        {
            m_prev = false;
            m_loadPoint.Prev();
            VoronoiAlgorithm();
        }
    }
    void Update()
    {
        UpdateLoadSet();
        if (m_generateCells)
        {
            m_generateCells = false;
            GenerateCells();
        }
        if (m_voronoiAlgorithm)
        {
            m_voronoiAlgorithm = false;
            // A manual run starts from the child point set rather than regenerated sites and
            // resets the regeneration counter.
            m_inRegeneratePoints = false;
            m_regenerateCount = 0;
            VoronoiAlgorithm();
        }
        if (m_algorithmStep)
        {
            m_algorithmStep = false;
            UpdateAlgorithm();
        }
        if (m_printForTest)
        {
            m_printForTest = false;
            string text = "";
            foreach (var item in m_sites)
            {
                // Each site becomes two ceiled integers, |x + 50| * 10 and |z - 50| * 10. A site
                // at (12.34, 0, 7.5) prints "624,425,".
                text += (Mathf.CeilToInt((Mathf.Abs((item.position.x + 50)) * 10))).ToString() + "," + (Mathf.CeilToInt((Mathf.Abs((item.position.z - 50)) * 10))).ToString() + ",";
            }
            print(text);
        }
        if (m_finishAlgorithm)
        {
            // This flag is cleared inside FinishAlgorithm rather than here.
            FinishAlgorithm();
        }
        if (m_saveToFile)
        {
            m_saveToFile = false;
            SaveDebug();
        }
        if(m_animate)
        {
            // m_animate is never cleared, so a full rebuild runs every frame while it stays on.
            Animate();
        }
    }

    /// <summary>
    /// True as soon as any site reports broken edges.
    /// </summary>
    bool HaveBrokenEdges()
    {
        foreach (var item in m_sites)
        {
            if (item.HaveBrokenEdges())
            {
                return true;
            }
        }
        return false;
    }
    private void FinishAlgorithm()
    {
        m_finishAlgorithm = false;
        // Closes every edge still held by the beach-line tree, starting at its root. This must run
        // before the neighbour merge below, which reads m_endPoint.
        FinishEdge(m_tree.root);
        for (int i = 0; i < m_edges.Count; i++)
        {
            var item = m_edges[i];
            // Paired edges share a start and run in opposite directions. Moving this edge's start
            // to the neighbour's end makes it span both halves, after which the neighbour is
            // destroyed and unlinked.
            if (item.m_neighbour != null)
            {
                item.m_startPoint = item.m_neighbour.m_endPoint;
                item.m_neighbour.Destroy();
                item.m_neighbour = null;
            }
        }
        // The order matters. Out-of-square sites go first, which includes the fake top site. Edges
        // are clipped before their ends become points, and corners enter m_points before
        // CreateSitesPoints so edge ends landing exactly on a corner reuse it. FinishVoronoiCells
        // needs m_borderPoints, and merging runs last, over every point.
        RemoveSiteOutBoards();
        RemovePointsOutBorder();
        CutEdgesByBorder();
        CreateBorderPoints();
        CreateSitesPoints();
        FinishVoronoiCells();
        MergeNearPoint();

        if (HaveBrokenEdges())
        {
            Debug.Log("Have broken edge");
            // Regenerate runs AllAlgorithm, which calls FinishAlgorithm again, so this path
            // repeats with new random sites until no site reports broken edges.
            Regenerate();
            return;
        }
        List<VoronoiPoint> points = GetMoreFiveSitePoints();
        // A vertex shared by more than four sites triggers another generation, but only while
        // fewer than 15 regenerations have run. The message is printed after that nested run
        // returns.
        if (points.Count > 0 && m_regenerateCount < 15)
        {
            Regenerate();
            print("HAVE 5+ POINTS(" + points.Count.ToString() + ")");
        }
        print("regen number: " + m_regenerateCount.ToString());
    }
    private IEnumerator Pause()
    {
        yield return new WaitForSeconds(1f);
    }
    IEnumerator RegenerateCoroutine(List<VoronoiPoint> points)
    {
        yield return new WaitForSeconds(0.1f);
    }
    private void Regenerate()
    {
        // The flag makes CreatePoints generate new sites, and the counter feeds the 15-run limit
        // in FinishAlgorithm.
        m_inRegeneratePoints = true;
        m_regenerateCount++;
        AllAlgorithm();
    }
    private void Regenerate(List<VoronoiPoint> points)
    {
        // Moves every site of each given point to a random spot within m_randomRadius, retrying
        // until the spot is inside the square, then rebuilds from the moved sites.
        foreach (var item in points)
        {
            foreach (var point in item.sites)
            {
                Vector3 pos = Vector3.zero;
                do
                {
                    pos = point.position + Random.insideUnitCircle.XYtoXYZ() * m_randomRadius;
                } while (!IsPointInBorder(pos));
                point.transform.position = pos;
            }
        }
        RegeneratePoints();
    }
    /// <summary>
    /// Rebuilds the diagram from the current site positions without creating new grid sites. Each
    /// site is cleared and requeued, another fake top site is appended by CreateAddPoint, and the
    /// sweep and finishing pass run in full.
    /// </summary>
    private void RegeneratePoints()
    {
        m_regenerateCount++;
        m_edges.Clear();
        m_tree = new BeachSearchTree();
        m_parabolasPoints.Clear();
        m_lines.Clear();
        m_parabolasIntersection.Clear();
        m_queue = new VoronoiEventsQueue();
        m_points.ForEach(x => Destroy(x.gameObject));
        m_borderPoints.Clear();
        m_points.Clear();
        foreach (var item in m_sites)
        {
            item.Clear();
            m_queue.Push(new VoronoiEventPoint(item));
        }
        CreateAddPoint();
        while (!m_queue.IsEmpty())
        {
            UpdateAlgorithm();
        }
        FinishAlgorithm();
    }

    /// <summary>
    /// Moves the sites and rebuilds the whole diagram in one call. Sites already outside the square
    /// are neither moved nor queued, so RemoveSiteOutBoards deletes them during the finishing pass.
    /// </summary>
    private void Animate()
    {        
        m_edges.Clear();
        m_tree = new BeachSearchTree();
        m_parabolasPoints.Clear();
        m_lines.Clear();
        m_parabolasIntersection.Clear();
        m_queue = new VoronoiEventsQueue();
        m_points.ForEach(x => Destroy(x.gameObject));
        m_borderPoints.Clear();
        m_points.Clear();
        foreach (var item in m_sites)
        {
            item.Clear();
            if (IsPointInBorder(item.transform.position))
            {
                // The step is speed times frame time. With m_speed 1 and a 0.02 s frame, a site
                // moves 0.02 units.
                Vector3 toPosition = item.transform.position + item.direction.normalized * m_speed * Time.deltaTime;
                while (!IsPointInBorder(toPosition))
                {
                    // Turns the heading by a random 30 to 60 degrees about the y axis until the
                    // next step stays inside the square, which bounces sites off the border.
                    item.direction = Quaternion.AngleAxis(Random.Range(30, 60), Vector3.up) * item.direction;
                    toPosition = item.transform.position + item.direction.normalized * m_speed * Time.deltaTime;
                }
                item.transform.position = toPosition;
                m_queue.Push(new VoronoiEventPoint(item));
            }
        }
        CreateAddPoint();
        while (!m_queue.IsEmpty())
        {
            UpdateAlgorithm();
        }
        FinishAlgorithm();
        m_countAnimation++;
    }

    public void GenerateCells()
    {
        // The only place m_size follows m_sideSize. Call this before the other entry points if the
        // side length has changed.
        m_size.Set(m_sideSize, m_sideSize);
        m_startTime = Time.realtimeSinceStartup;
        m_regenerateCount = 0;
        AllAlgorithm();
        // The snapshot is refreshed only here, so Save writes the diagram from the last
        // GenerateCells, not later edits.
        UpdateSave();

        print("generation time :" + (Time.realtimeSinceStartup - m_startTime).ToString() + " seconds");
        m_inRegeneratePoints = false;
    }
    public void UpdateSave()
    {
        // m_save is created on first use and then reinitialised in place from the current points
        // and sites.
        if (m_save == null)
        {
            m_save = new VoronoiSave();
        }
        m_save.Init(m_points, m_sites);
    }
    private void VoronoiAlgorithm()
    {
        // The first run keeps whatever objects exist. Later runs destroy the previous sites and
        // points.
        if (m_count > 0)
        {
            Clear();
        }
        CreatePoints();
        m_count++;
        // Processes every queued event, including circle events pushed while the loop runs, until
        // the queue is empty.
        while (!m_queue.IsEmpty())
        {
            UpdateAlgorithm();
        }
    }
    /// <summary>
    /// A full build: sweep the sites, then close, clip and convert the edges.
    /// </summary>
    private void AllAlgorithm()
    {
        VoronoiAlgorithm();
        FinishAlgorithm();
    }
    public void UpdateAlgorithm()
    {
        // An empty queue leaves the sweep line and debug lines untouched.
        if (m_queue.IsEmpty())
        {
            return;
        }
        m_lines.Clear();
        VoronoiEvent voronoiEvent = m_queue.Pop();
        // The sweep line jumps straight to the event's z before the event is handled, and
        // CheckCircleEvent compares against that value.
        m_sweepLinePosition = voronoiEvent.point.z;
        if (voronoiEvent.type == VoronoiEventType.POINT)
        {
            HandlePoint(voronoiEvent as VoronoiEventPoint);
        }
        if (voronoiEvent.type == VoronoiEventType.CIRCLE)
        {
            HandleCircle(voronoiEvent as VoronoiEventCircle);
        }
    }
    public void RemoveEvent(VoronoiEvent e)
    {
        m_queue.Remove(e);
    }
    public void AddEdge(VoronoiEdge edge)
    {
        m_edges.Add(edge);
    }
    /// <summary>
    /// Computes where the edges above node meet. The circle around that meeting point through the
    /// arch's focus reaches down to z = centre.z - radius. For centre (0,0,4) and focus (3,0,8),
    /// the radius is 5, so the bottom is at -1, which is queued when the sweep line is at 2. No
    /// event is made when a neighbour arch is missing or both neighbours report the same xPosition.
    /// </summary>
    public void CheckCircleEvent(BeachNode node)
    {
        BeachNode leftParent = m_tree.GetLeftParent(node);
        BeachNode rightParent = m_tree.GetRightParent(node);

        BeachNode left = m_tree.GetLeft(node);
        BeachNode right = m_tree.GetRight(node);
        if (left == null || right == null || left.xPosition == right.xPosition)
        {
            return;
        }

        Vector3 centerEdgesIntersection = GetEdgeIntersection(leftParent.edge, rightParent.edge);
        // NaN means the two edge rays do not meet in front of their start points, so no circle
        // exists.
        if (float.IsNaN(centerEdgesIntersection.x) || float.IsNaN(centerEdgesIntersection.z))
        {
            return;
        }
        float distanceToCircle = Vector3.Distance(node.arch.position, centerEdgesIntersection);
        float xCircleFront = centerEdgesIntersection.z - distanceToCircle;
        // Only circles whose bottom lies at or below the sweep line, within 0.001, become events.
        // The event stores the centre and the bottom point and is linked to the node so it can
        // later be removed.
        if (xCircleFront < m_sweepLinePosition || Mathf.Abs(xCircleFront - m_sweepLinePosition) < 0.001f)
        {
            VoronoiEventCircle circle = new VoronoiEventCircle(new Vector3(centerEdgesIntersection.x, 0, centerEdgesIntersection.z), new Vector3(centerEdgesIntersection.x, 0, centerEdgesIntersection.z - distanceToCircle), node);
            node.circleEvent = circle;
            m_queue.Push(circle);
        }
    }
    //get edges intersection considering only in line not in ray
    Vector3 GetEdgeIntersection(VoronoiEdge edge0, VoronoiEdge edge1)
    {
        // Each edge is stretched 20000 units along its direction and tested as a segment. A
        // crossing behind either start point, or beyond that length, gives NaN.
        var point = LinesIntersectionOnlyInLine(XYZtoXY(edge0.m_startPoint), XYZtoXY(edge0.m_startPoint + edge0.m_direction.normalized * 20000), XYZtoXY(edge1.m_startPoint), XYZtoXY(edge1.m_startPoint + edge1.m_direction.normalized * 20000));
        return new Vector3(point.x, 0, point.y);
    }
    /// <summary>
    /// Closes each open edge under node by picking an end x on the side its direction points to, at
    /// least 10 units past the start. With a half width of 120 and a start at x 115 heading +x,
    /// max(120, 125) gives 125, so the end lies outside and is clipped later. z comes from the edge
    /// line z = m_f * x + m_g.
    /// </summary>
    void FinishEdge(BeachNode node)
    {
        float x = 0;
        if (node.edge.m_direction.x > 0)
        {
            x = Mathf.Max(transform.position.x + m_size.x / 2, node.edge.m_startPoint.x + 10);
        }
        else
        {
            x = Mathf.Min(transform.position.x - m_size.x / 2, node.edge.m_startPoint.x - 10);
        }
        node.edge.m_endPoint = new Vector3(x, 0, node.edge.m_f * x + node.edge.m_g);
        // Exact float equality, so an end is recorded only when the border x itself was chosen.
        if(node.edge.m_endPoint.x == transform.position.x + m_size.x / 2 || node.edge.m_endPoint.x == transform.position.x - m_size.x / 2)
        {
            m_tree.points.Add(node.edge.m_endPoint);
        }
        // Leaves are arches and hold no edge, so recursion stops at them.
        if (!node.leftNode.isLeaf)
        {
            FinishEdge(node.leftNode);
        }
        if (!node.rightNode.isLeaf)
        {
            FinishEdge(node.rightNode);
        }
    }

    private void CreateBorderPoints()
    {
        // The corners are listed in the order top left, top right, bot left, bot right, and each
        // becomes a named point in both m_borderPoints and m_points.
        Vector3 topLeftPoint = transform.position + new Vector3(-m_size.x / 2, 0, m_size.y / 2);
        Vector3 topRightPoint = transform.position + new Vector3(m_size.x / 2, 0, m_size.y / 2);
        Vector3 botRightPoint = transform.position + new Vector3(m_size.x / 2, 0, -m_size.y / 2);
        Vector3 botLeftPoint = transform.position + new Vector3(-m_size.x / 2, 0, -m_size.y / 2);
        VoronoiPoint borderPoint0 = CreateSitePoint(topLeftPoint, "top left");
        VoronoiPoint borderPoint1 = CreateSitePoint(topRightPoint, "top right");
        VoronoiPoint borderPoint2 = CreateSitePoint(botLeftPoint, "bot left");
        VoronoiPoint borderPoint3 = CreateSitePoint(botRightPoint, "bot right");

        m_borderPoints.Add(borderPoint0);
        m_borderPoints.Add(borderPoint1);
        m_borderPoints.Add(borderPoint2);
        m_borderPoints.Add(borderPoint3);

        //add them to final points
        m_points.Add(borderPoint0);
        m_points.Add(borderPoint1);
        m_points.Add(borderPoint2);
        m_points.Add(borderPoint3);
    }

    /// <summary>
    /// The comparisons are strict, so sites exactly on the border stay. The fake site from
    /// CreateAddPoint sits at z = centre + m_size.y, above the top edge at centre + m_size.y / 2,
    /// so it is always removed here.
    /// </summary>
    private void RemoveSiteOutBoards()
    {
        Vector3 topLeftPoint = transform.position + new Vector3(-m_size.x / 2, 0, m_size.y / 2);
        Vector3 botRightPoint = transform.position + new Vector3(m_size.x / 2, 0, -m_size.y / 2);
        for (int i = 0; i < m_sites.Count; i++)
        {
            Vector3 sitePosition = m_sites[i].position;
            if (sitePosition.x < topLeftPoint.x || sitePosition.x > botRightPoint.x || sitePosition.z < botRightPoint.z || sitePosition.z > topLeftPoint.z)
            {
                Destroy(m_sites[i].gameObject);
                m_sites.RemoveAt(i);
                // The index steps back after RemoveAt so the site shifted into this slot is still
                // checked.
                i--;
            }
        }
    }
    private void RemovePointsOutBorder()
    {
        Vector3 topLeftPoint = transform.position + new Vector3(-m_size.x / 2, 0, m_size.y / 2);
        Vector3 botRightPoint = transform.position + new Vector3(m_size.x / 2, 0, -m_size.y / 2);
        for (int i = 0; i < m_tree.points.Count; i++)
        {
            Vector3 point = m_tree.points[i];
            // A point counts as outside only when it is past a side by more than 0.001, so values
            // a rounding error beyond the border are kept.
            if ((Mathf.Abs(point.x - topLeftPoint.x) > 0.001f && point.x < topLeftPoint.x) ||
            (Mathf.Abs(point.x - botRightPoint.x) > 0.001f && point.x > botRightPoint.x)
            || (Mathf.Abs(point.z - botRightPoint.z) > 0.001f && point.z < botRightPoint.z)
            || (Mathf.Abs(point.z - topLeftPoint.z) > 0.001f && point.z > topLeftPoint.z))
            {
                m_tree.points.RemoveAt(i);
                i--;
            }
        }
    }
    private void CutEdgesByBorder()
    {
        Vector3 topLeftPoint = transform.position + new Vector3(-m_size.x / 2, 0, m_size.y / 2);
        Vector3 topRightPoint = transform.position + new Vector3(m_size.x / 2, 0, m_size.y / 2);
        Vector3 botRightPoint = transform.position + new Vector3(m_size.x / 2, 0, -m_size.y / 2);
        Vector3 botLeftPoint = transform.position + new Vector3(-m_size.x / 2, 0, -m_size.y / 2);

        KeyValuePair<Vector3, Vector3> top = new KeyValuePair<Vector3, Vector3>(topLeftPoint, topRightPoint);
        KeyValuePair<Vector3, Vector3> right = new KeyValuePair<Vector3, Vector3>(topRightPoint, botRightPoint);
        KeyValuePair<Vector3, Vector3> bot = new KeyValuePair<Vector3, Vector3>(botLeftPoint, botRightPoint);
        KeyValuePair<Vector3, Vector3> left = new KeyValuePair<Vector3, Vector3>(topLeftPoint, botLeftPoint);

        List<VoronoiEdge> edgesToRemove = new List<VoronoiEdge>();

        foreach (var item in m_edges)
        {
            // A NaN end fails every comparison in IsPointInBorder and so counts as outside.
            bool startPointIsInBoard = IsPointInBorder(item.m_startPoint);
            bool endPointIsInBoard = IsPointInBorder(item.m_endPoint);
            // Edges with both ends inside and a real end point need no clipping.
            if (!(float.IsNaN(item.m_endPoint.x)) && startPointIsInBoard && endPointIsInBoard)
            {
                continue;
            }
            // Intersects the edge segment with all four sides. Sides it does not cross give NaN.
            Vector2 topIntersection = LinesIntersectionOnlyInLine(XYZtoXY(item.m_startPoint), XYZtoXY(item.m_endPoint), XYZtoXY(top.Key), XYZtoXY(top.Value));
            Vector2 rightIntersection = LinesIntersectionOnlyInLine(XYZtoXY(item.m_startPoint), XYZtoXY(item.m_endPoint), XYZtoXY(right.Key), XYZtoXY(right.Value));
            Vector2 botIntersection = LinesIntersectionOnlyInLine(XYZtoXY(item.m_startPoint), XYZtoXY(item.m_endPoint), XYZtoXY(bot.Key), XYZtoXY(bot.Value));
            Vector2 leftIntersection = LinesIntersectionOnlyInLine(XYZtoXY(item.m_startPoint), XYZtoXY(item.m_endPoint), XYZtoXY(left.Key), XYZtoXY(left.Value));
            // Both ends are outside and no side is crossed, so the edge lies wholly outside the
            // square.
            if (!startPointIsInBoard && !endPointIsInBoard && float.IsNaN(topIntersection.x) && float.IsNaN(rightIntersection.x) && float.IsNaN(botIntersection.x) && float.IsNaN(leftIntersection.x))
            {
                edgesToRemove.Add(item);
                continue;
            }

            if (!float.IsNaN(topIntersection.x))
            {
                // An end is moved to a side's crossing only if it lies beyond that particular
                // side. Each moved end is also recorded in the tree's point list.
                if (!startPointIsInBoard && item.m_startPoint.z > transform.position.z + m_size.y / 2)
                {
                    item.m_startPoint = new Vector3(topIntersection.x, 0, topIntersection.y);
                    m_tree.points.Add(item.m_startPoint);
                }
                if (!endPointIsInBoard && item.m_endPoint.z > transform.position.z + m_size.y / 2)
                {
                    item.m_endPoint = new Vector3(topIntersection.x, 0, topIntersection.y);
                    m_tree.points.Add(item.m_endPoint);
                }
            }
            if (!float.IsNaN(rightIntersection.x))
            {
                if (!startPointIsInBoard && item.m_startPoint.x > transform.position.x + m_size.x / 2)
                {
                    item.m_startPoint = new Vector3(rightIntersection.x, 0, rightIntersection.y);
                    m_tree.points.Add(item.m_startPoint);
                }
                if (!endPointIsInBoard && item.m_endPoint.x > transform.position.x + m_size.x / 2)
                {
                    item.m_endPoint = new Vector3(rightIntersection.x, 0, rightIntersection.y);
                    m_tree.points.Add(item.m_endPoint);
                }
            }
            if (!float.IsNaN(botIntersection.x))
            {
                if (!startPointIsInBoard && item.m_startPoint.z < transform.position.z - m_size.y / 2)
                {
                    item.m_startPoint = new Vector3(botIntersection.x, 0, botIntersection.y);
                    m_tree.points.Add(item.m_startPoint);
                }
                if (!endPointIsInBoard && item.m_endPoint.z < transform.position.z - m_size.y / 2)
                {
                    item.m_endPoint = new Vector3(botIntersection.x, 0, botIntersection.y);
                    m_tree.points.Add(item.m_endPoint);
                }
            }
            if (!float.IsNaN(leftIntersection.x))
            {
                if (!startPointIsInBoard && item.m_startPoint.x < transform.position.x - m_size.x / 2)
                {
                    item.m_startPoint = new Vector3(leftIntersection.x, 0, leftIntersection.y);
                    m_tree.points.Add(item.m_startPoint);
                }
                if (!endPointIsInBoard && item.m_endPoint.x < transform.position.x - m_size.x / 2)
                {
                    item.m_endPoint = new Vector3(leftIntersection.x, 0, leftIntersection.y);
                    m_tree.points.Add(item.m_endPoint);
                }
            }

        }


        // Removal is deferred because m_edges is being enumerated by the foreach above.
        edgesToRemove.ForEach(x => m_edges.Remove(x));
        edgesToRemove.Clear();
    }
    /// <summary>
    /// Inclusive on all four sides, with no tolerance.
    /// </summary>
    private bool IsPointInBorder(Vector3 point)
    {
        Vector3 topLeftPoint = transform.position + new Vector3(-m_size.x / 2, 0, m_size.y / 2);
        Vector3 botRightPoint = transform.position + new Vector3(m_size.x / 2, 0, -m_size.y / 2);
        if (point.x >= topLeftPoint.x && point.x <= botRightPoint.x &&
        point.z <= topLeftPoint.z && point.z >= botRightPoint.z)
        {
            return true;
        }
        return false;
    }

    //algorithm
    private void HandlePoint(VoronoiEventPoint e)
    {
        // Registers the focus for the parabola gizmo and clears the previous step's intersection
        // markers before inserting the arch.
        m_parabolasPoints.Add(e.point);
        m_parabolasIntersection.Clear();
        m_tree.AddArch(new VoronoiArch(e.site), e.m_name);
    }
    private void HandleCircle(VoronoiEventCircle e)
    {
        // Removes the arch stored in the circle event from the beach-line tree.
        m_tree.RemoveNode(e.arch);
    }
    /// <summary>
    /// Writes both parabolas as a*x^2 + b*x + c and solves the difference for x. For foci (0,0,10)
    /// and (4,0,8) with L = 6: a1 = 1/8, a2 = 1/8, b2 = -2, c1 = 8, c2 = 3, and d = 2.5. That gives
    /// x of about 1.68 and 14.32, and z of about 8.35 at the first. The matching points are
    /// appended to m_parabolasIntersection.
    /// </summary>
    private void ParabolaIntersection(Vector3 focus0, Vector3 focus1)
    {
        float dp = 2 * (focus0.z - m_sweepLinePosition);
        float dp1 = 2 * (focus1.z - m_sweepLinePosition);
        float a1, b1, c1, a2, b2, c2;
        // A focus on the sweep line collapses its parabola to a vertical line at the focus x, so z
        // is read from the other parabola. The point is added twice to keep two entries per call.
        if (Mathf.Abs(dp) <= Mathf.Epsilon)
        {
            float x = focus0.x;
            float z = (Mathf.Pow(focus0.x - focus1.x, 2) + Mathf.Pow(focus1.z, 2) - Mathf.Pow(m_sweepLinePosition, 2)) / dp1;
            m_parabolasIntersection.Add(new Vector3(x, 0, z));
            m_parabolasIntersection.Add(new Vector3(x, 0, z));
            return;
        }
        a1 = 1 / dp;
        a2 = 1 / dp1 - a1;
        b1 = -2 * focus0.x / dp;
        b2 = -2 * focus1.x / dp1 - b1;
        c1 = (Mathf.Pow(focus0.x, 2) + Mathf.Pow(focus0.z, 2) - Mathf.Pow(m_sweepLinePosition, 2)) / dp;
        c2 = (Mathf.Pow(focus1.x, 2) + Mathf.Pow(focus1.z, 2) - Mathf.Pow(m_sweepLinePosition, 2)) / dp1 - c1;
        float d = Mathf.Pow(b2, 2) - 4 * a2 * c2;
        if (Mathf.Abs(d) < 0)
        {
            return;
        }
        if (d <= Mathf.Epsilon)
        {
            float x = -b2 / (2 * a2);
            float z = a1 * Mathf.Pow(x, 2) + b1 * x + c1;
            m_parabolasIntersection.Add(new Vector3(x, 0, z));
            m_parabolasIntersection.Add(new Vector3(x, 0, z));
            return;
        }
        float x1 = (-b2 - Mathf.Sqrt(d)) / (2 * a2);
        float x2 = (-b2 + Mathf.Sqrt(d)) / (2 * a2);
        float z1 = a1 * (Mathf.Pow(x1, 2)) + b1 * x1 + c1;
        float z2 = a1 * (Mathf.Pow(x2, 2)) + b1 * x2 + c1;
        m_parabolasIntersection.Add(new Vector3(x1, 0, z1));
        m_parabolasIntersection.Add(new Vector3(x2, 0, z2));
    }
    /// <summary>
    /// Segment-to-segment test. t is the position along p1-p2 and u along p3-p4, and both must lie
    /// in [0, 1]. For p1 (0,0), p2 (2,0), p3 (1,-1), p4 (1,1): d = -4, t = u = 0.5, and the result
    /// is (1,0). Parallel segments make d zero, the check fails and NaN is returned.
    /// </summary>
    public static Vector2 LinesIntersectionOnlyInLine(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        float d = (p1.x - p2.x) * (p4.y - p3.y) - (p1.y - p2.y) * (p4.x - p3.x);
        float da = (p1.x - p3.x) * (p4.y - p3.y) - (p1.y - p3.y) * (p4.x - p3.x);
        float db = (p1.x - p2.x) * (p1.y - p3.y) - (p1.y - p2.y) * (p1.x - p3.x);
        var t = da / d;
        var u = db / d;
        if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
        {
            float x = p1.x + t * (p2.x - p1.x);
            float y = p1.y + t * (p2.y - p1.y);
            return new Vector2(x, y);
        }
        return new Vector2(float.NaN, float.NaN);
    }
    /// <summary>
    /// Intersects the two infinite lines through each pair using slopes, and draws both as 20-unit
    /// magenta debug rays. With debugInfo3D, the 2D y is moved to world z for drawing. For A
    /// (0,0)-(2,2) and B (0,2)-(2,0), the slopes 1 and -1 give (1,1).
    /// </summary>
    public static Vector2 LinesIntersection(Vector2 A1, Vector2 A2, Vector2 B1, Vector2 B2, bool debugInfo3D = false)
    {
        if (debugInfo3D)
        {
            Vector3 _A1 = A1;
            Vector3 _A2 = (A2 - A1).normalized * 20 + A1;
            _A1.z = _A1.y;
            _A1.y = 0;
            _A2.z = _A2.y;
            _A2.y = 0;
            Debug.DrawLine(_A1, _A2, Color.magenta);

            Vector3 _B1 = B1;
            Vector3 _B2 = (B2 - B1).normalized * 20 + B1;
            _B1.z = _B1.y;
            _B1.y = 0;
            _B2.z = _B2.y;
            _B2.y = 0;
            Debug.DrawLine(_B1, _B2, Color.magenta);
        }
        else
        {
            Debug.DrawLine(A1, (A2 - A1).normalized * 20 + A1, Color.magenta);
            Debug.DrawLine(B1, (B2 - B1).normalized * 20 + B1, Color.magenta);
        }

        Vector2 result = new Vector2();
        float a = LineSlope(A1, A2);
        float b = LineSlope(B1, B2);
        // Equal slopes, including two same-signed vertical lines, return NaN.
        if (a == b)
        {
            result.x = float.NaN;
            result.y = float.NaN;
            return result;
        }
        // A vertical line fixes x, and the other line's slope gives y.
        if (float.IsInfinity(a) && !float.IsInfinity(b))
        {
            result.x = A1.x;
            result.y = (A1.x - B1.x) * b + B1.y;
            return result;
        }
        if (float.IsInfinity(b) && !float.IsInfinity(a))
        {
            result.x = B1.x;
            result.y = (B1.x - A1.x) * a + A1.y;
            return result;
        }
        result.x = (a * A1.x - b * B1.x + B1.y - A1.y) / (a - b);
        result.y = b * (result.x - B1.x) + B1.y;
        return result;
    }
    public static float LineSlope(Vector2 A, Vector2 B)
    {
        // A zero x difference gives positive or negative infinity, or NaN when the two points
        // coincide.
        return (B.y - A.y) / (B.x - A.x);
    }
    public static Vector2 XYZtoXY(Vector3 vec)
    {
        // Maps world x and z into 2D x and y. Height is dropped.
        return new Vector2(vec.x, vec.z);
    }

    //holders
    private void CreateHolders()
    {
        // Runs once per lifetime. It builds final points with sites and points beneath it, all at
        // zero local offset.
        if (m_finalPoints == null)
        {
            m_finalPoints = new GameObject();
            m_finalPoints.name = "final points";
            m_finalPoints.transform.SetParent(transform);
            m_sitesContaner = new GameObject();
            m_sitesContaner.name = "sites";
            m_sitesContaner.transform.SetParent(m_finalPoints.transform);
            m_pointsContaner = new GameObject();
            m_pointsContaner.name = "points";
            m_pointsContaner.transform.SetParent(m_finalPoints.transform);
            m_finalPoints.transform.localPosition = Vector3.zero;
            m_sitesContaner.transform.localPosition = Vector3.zero;
            m_pointsContaner.transform.localPosition = Vector3.zero;
        }
    }

    //create points
    private void CreatePoints()
    {
        //load from save
        if(!m_inRegeneratePoints && transform.Find("points").gameObject.activeSelf)
        {
            m_sites = new List<VoronoiSite>(transform.Find("points").GetComponentsInChildren<VoronoiSite>());
            foreach (var item in m_sites)
            {
                // Loaded sites are moved under the sites holder, and each event is named after its
                // GameObject.
                item.transform.SetParent(m_sitesContaner.transform);
                VoronoiEventPoint point = new VoronoiEventPoint(item);
                point.m_name = item.gameObject.name;
                m_queue.Push(point);
            }
        }
        else
        {
            int rowCount = 0;
            int collumnCount = 0;
            // For a 240 side, rowSize 11 gives cellSize 21.82 and xPosition 20. The first cell
            // centre is the top-left corner plus (10, 0, -10), and 121 positions are made.
            float cellSize = m_size.x / rowSize;
            float xPosition = m_size.x / (rowSize + 1);
            Vector3 toPosition = transform.position + new Vector3(-m_size.x / 2, 0, m_size.y / 2) + new Vector3(xPosition / 2, 0, -xPosition / 2);
            int positionCount = rowSize * rowSize;
            if (m_setType == PointSetType.HEXAGON)
            {
                // Hexagon rows are 0.75 cellSize apart, so more rows fit. For 240: the rows take
                // 11 * 16.36 = 180, floor(60 / 16.36) = 3 extra rows, and 154 positions in total.
                toPosition.x += xPosition / 2;
                float upHieght = cellSize * 0.75f;
                float newSquareSide = rowSize * upHieght;
                int remainSpace = Mathf.FloorToInt((m_size.y - newSquareSide) / upHieght);
                positionCount += rowSize * remainSpace;
            }
            Vector3 curPosition = toPosition;
            for (int i = 0; i < positionCount; i++)
            {
                Vector3 point = transform.position;
                do
                {
                    switch (m_setType)
                    {
                        case PointSetType.RANDOM:
                            point += new Vector3(Random.Range(-m_size.x / 2, m_size.x / 2), transform.position.y, Random.Range(-m_size.y / 2, m_size.y / 2));
                            break;
                        case PointSetType.SQUARE:
                            point = curPosition + Random.insideUnitCircle.XYtoXYZ() * m_randomRadius;
                            break;
                        case PointSetType.HEXAGON:
                            point = curPosition + Random.insideUnitCircle.XYtoXYZ() * m_randomRadius;
                            break;
                    }
                } while (!CheckPoint(point) || !IsPointInBorder(point));
                switch (m_setType)
                {
                    case PointSetType.SQUARE:
                        curPosition += new Vector3(cellSize, 0, 0);
                        collumnCount++;
                        if (collumnCount == rowSize)
                        {
                            rowCount++;
                            collumnCount = 0;
                            curPosition.x = toPosition.x;
                            curPosition -= new Vector3(0, 0, cellSize);
                        }
                        break;
                    case PointSetType.HEXAGON:
                        // Hexagon columns are sqrt(3)/2 * cellSize apart (about 18.9 for a 240
                        // side), and every odd row is shifted by half of that.
                        float hexCellH = Mathf.Sqrt(3) * cellSize / 2;
                        curPosition += new Vector3(hexCellH, 0, 0);
                        collumnCount++;
                        if (collumnCount == rowSize)
                        {
                            rowCount++;
                            collumnCount = 0;
                            curPosition.x = rowCount % 2 == 0 ? toPosition.x : toPosition.x + hexCellH / 2;
                            curPosition -= new Vector3(0, 0, cellSize * 0.75f);
                        }
                        break;
                }

                CreateSite(point);
            }
        }
        CreateAddPoint();
    }

    private void CreateAddPoint()
    {
        // Sorts sites from highest to lowest z. The comparer never returns 0, and at least two
        // sites must exist for the indexing below.
        m_sites.Sort((x, y) => { return x.position.z > y.position.z ? -1 : 1; });
        // The extra site takes the mean x of the two highest sites and lies a full side length
        // above the centre, so it is above every site inside the square.
        Vector3 firstPoint = new Vector3((m_sites[0].position.x + m_sites[1].position.x) / 2, 0, transform.position.z + m_size.y);
        CreateSite(firstPoint).name = "fakePoint";
    }

    /// <summary>
    /// Parents the new site to the sites holder and names it after the current site count. Load
    /// passes false because its sites are not swept.
    /// </summary>
    private GameObject CreateSite(Vector3 position, bool addToQueue = true)
    {
        GameObject point = new GameObject();
        point.transform.SetParent(m_sitesContaner.transform);
        point.transform.position = position;
        point.name = "p" + m_sites.Count.ToString();
        VoronoiSite site = point.AddComponent<VoronoiSite>();
        m_sites.Add(site);
        if (addToQueue)
        {
            m_queue.Push(new VoronoiEventPoint(site));
        }
        return point;
    }

    private bool CheckPoint(Vector3 point)
    {
        //check if another point has same X or Z position
        if (m_randomRadius > 0)
        {
            foreach (VoronoiSite item in m_sites)
            {
                // Mathf.Approximately compares with a relative tolerance, so only near-identical x
                // or z values reject a candidate.
                if (Mathf.Approximately(point.x, item.position.x) || Mathf.Approximately(point.z, item.position.z))
                {
                    return false;
                }
            }
        }
        return true;
    }
    private void Clear()
    {
        // Resets all per-run state and destroys site and point GameObjects. Holders and m_count
        // are kept.
        m_edges.Clear();
        m_tree = new BeachSearchTree();
        m_parabolasPoints.Clear();
        m_lines.Clear();
        m_parabolasIntersection.Clear();
        m_sites.ForEach(x => Destroy(x.gameObject));
        m_sites.Clear();
        m_queue = new VoronoiEventsQueue();
        m_points.ForEach(x => Destroy(x.gameObject));
        m_points.Clear();
        m_borderPoints.Clear();
    }

    private void SaveDebug()
    {
        string path = "Assets/save/saveTest5.txt";
        if (!File.Exists(path))
        {
            File.Create(path).Close();
        }
        // Appends one line per call, shaped like "[3]1.5;2|4;-7", with sites separated by | and
        // x;z inside each site.
        string content = "[" + m_countAnimation.ToString() + "]";
        for (int i = 0; i < m_sites.Count; i++)
        {
            Vector3 position = m_sites[i].position;
            content += position.x.ToString() + ";" + position.z.ToString();
            if (i < m_sites.Count - 1)
            {
                content += "|";
            }
        }
        StreamWriter writer = new StreamWriter(path, true);
        writer.WriteLine(content);
        // The writer opens in append mode, so earlier lines are kept.
        writer.Close();


    }

    /// <summary>
    /// For sites whose cells are not closed, adds each corner point for which that site is the
    /// nearest one, and registers the link in both directions.
    /// </summary>
    private void FinishVoronoiCells()
    {
        foreach (var item in m_sites)
        {
            if (item.IsClosedEdges())
            {
                continue;
            }
            foreach (var point in m_borderPoints)
            {
                if (!item.ContainsPoint(point) && IsClosestSiteToPoint(item, point))
                {
                    item.AddPoint(point, true);
                    point.AddSite(item);
                }
            }
        }
    }

    private bool IsClosestSiteToPoint(VoronoiSite site, VoronoiPoint point)
    {
        // Ties go to the earlier site in m_sites because the comparison is strict, so each corner
        // is assigned to one site.
        VoronoiSite closestSite = m_sites[0];
        foreach (var item in m_sites)
        {
            if (Vector3.Distance(item.position, point.position) < Vector3.Distance(closestSite.position, point.position))
            {
                closestSite = item;
            }
        }

        return site == closestSite;
    }

    private void CreateSitesPoints()
    {
        // Adds the holder's height to every created point. Lookups still compare with the raw edge
        // position.
        Vector3 centerPoints = new Vector3(0, transform.position.y, 0);
        foreach (var item in m_edges)
        {
            // Exact Vector3 equality is used, so edge ends must match bit for bit to share a
            // point. Near misses are joined later by MergeNearPoint.
            VoronoiPoint point = m_points.Find(x => x.position.Equals(item.m_startPoint));
            if (point == null)
            {
                VoronoiPoint voronoiPoint = null;
                voronoiPoint = CreateSitePoint(item.m_startPoint + centerPoints, "p" + m_points.Count.ToString());
                // Both sites of the edge are linked to the point and the point to both sites,
                // whether it is new or reused.
                voronoiPoint.AddSite(item.leftSite);
                voronoiPoint.AddSite(item.rightSite);
                item.leftSite.AddPoint(voronoiPoint, true);
                item.rightSite.AddPoint(voronoiPoint, true);
                m_points.Add(voronoiPoint);
            }
            else
            {
                point.AddSite(item.leftSite);
                point.AddSite(item.rightSite);
                item.leftSite.AddPoint(point, true);
                item.rightSite.AddPoint(point, true);
            }

            point = m_points.Find(x => x.position.Equals(item.m_endPoint));
            if (point == null)
            {
                VoronoiPoint voronoiPoint = null;
                voronoiPoint = CreateSitePoint(item.m_endPoint + centerPoints, "p" + m_points.Count.ToString());
                voronoiPoint.AddSite(item.leftSite);
                voronoiPoint.AddSite(item.rightSite);
                item.leftSite.AddPoint(voronoiPoint, true);
                item.rightSite.AddPoint(voronoiPoint, true);
                m_points.Add(voronoiPoint);
            }
            else
            {
                point.AddSite(item.leftSite);
                point.AddSite(item.rightSite);
                item.leftSite.AddPoint(point, true);
                item.rightSite.AddPoint(point, true);
            }
        }
    }

    //m_mergeDistance
    private void MergeNearPoint()
    {
        for (int i = 0; i < m_points.Count; i++)
        {
            // The current point is added to its own group, all members are replaced in their sites
            // by one merged point, and the members are destroyed. The merged point is appended to
            // the end, so it is itself checked again later in this loop.
            List<VoronoiPoint> close = GetPointInDistance(m_points[i], m_mergeDistance);
            if (close.Count > 0)
            {
                close.Add(m_points[i]);
                VoronoiPoint createdPoint = CreateMergedPoint(close);
                if (createdPoint != null)
                {
                    m_points.Add(createdPoint);
                }
                for (int j = 0; j < close.Count; j++)
                {
                    VoronoiPoint p = close[j];
                    int ind = m_points.IndexOf(p);
                    foreach (VoronoiSite s in p.sites)
                    {
                        s.ReplacePoint(p, createdPoint);
                        createdPoint.AddSite(s);
                    }

                    m_points.Remove(p);
                    p.transform.SetParent(null);
                    Destroy(p.gameObject);
                    // Every removed point at or before i shifts the list left, so i is lowered to
                    // keep the next unchecked point at i + 1. The current point is always in the
                    // group, so i drops at least once.
                    if (ind <= i)
                    {
                        i--;
                    }
                }
            }
        }
    }
    private VoronoiPoint CreateMergedPoint(List<VoronoiPoint> points)
    {
        // Returns null only for an empty list. MergeNearPoint always passes at least two points.
        VoronoiPoint createdPoint = null;
        if (points.Count > 0)
        {
            Vector3 averagePosition = Vector3.zero;
            string mergedName = "";
            bool isLiesInBorderFound = false;
            foreach (var item in points)
            {
                // If any member lies on the border, the merged point takes the position of the
                // last such member, so it stays on the border. Otherwise the positions are
                // averaged, so (1,0,2) and (3,0,4) give (2,0,3). The name joins the members'
                // names, each followed by a slash.
                if(IsLiesInBorder(item.position))
                {
                    averagePosition = item.position;
                    isLiesInBorderFound = true;
                }
                if(!isLiesInBorderFound)
                {
                    averagePosition += item.position;
                }
                mergedName += item.name + "/";
            }
            if(!isLiesInBorderFound)
            {
                averagePosition /= points.Count;
            }
            createdPoint = CreateSitePoint(averagePosition, mergedName);
        }
        return createdPoint;
    }

    /// <summary>
    /// use only if point have neighbors
    /// </summary>
    public bool IsLiesInBorder(Vector3 point)
    {
        // True when within 0.01 of the line of any side, without checking that the point is inside
        // the square.
        return Mathf.Abs(point.x - (transform.position.x + m_size.x / 2)) < 0.01f ||
        Mathf.Abs(point.x - (transform.position.x - m_size.x / 2)) < 0.01f ||
        Mathf.Abs(point.z - (transform.position.z + m_size.y / 2)) < 0.01f ||
        Mathf.Abs(point.z - (transform.position.z - m_size.y / 2)) < 0.01f;
    }
    private List<VoronoiPoint> GetPointInDistance(VoronoiPoint point, float distance)
    {
        List<VoronoiPoint> points = new List<VoronoiPoint>();
        foreach (var item in m_points)
        {
            // Skips the point itself by reference. The distance test is inclusive.
            if (item == point)
            {
                continue;
            }
            if (Vector3.Distance(item.position, point.position) <= distance)
            {
                points.Add(item);
            }
        }
        return points;
    }
    private List<VoronoiPoint> GetMoreFiveSitePoints()
    {
        List<VoronoiPoint> points = new List<VoronoiPoint>();
        foreach (var item in m_points)
        {
            // Collects vertices shared by five or more sites. FinishAlgorithm uses them as a
            // reason to regenerate.
            if (item.sites.Count > 4)
            {
                points.Add(item);
            }
        }
        return points;
    }

    private VoronoiPoint CreateSitePoint(Vector3 poisition, string name)
    {
        GameObject newPoint = new GameObject();
        newPoint.name = name;
        newPoint.transform.SetParent(m_pointsContaner.transform);
        newPoint.transform.position = poisition;
        // Every created point is parented to the points holder.
        return newPoint.AddComponent<VoronoiPoint>();
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    #region Save/Load
    public void Save(string saveName)
    {
        // The worker thread reads m_savePath and m_save when it runs, so neither should be
        // replaced or reinitialised until the write ends.
        m_savePath = HandyFunctions.SavePath(saveName, VORONOI_SAVE_ENDING);
        System.Threading.Thread saveThread = new System.Threading.Thread(SaveToFileInThread);
        saveThread.Start();
    }
    void SaveToFileInThread()
    {
        // FileMode.Create makes a new file or truncates an existing one before the snapshot is
        // serialised.
        FileStream file = File.Open(m_savePath, FileMode.Create);
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        formatter.Serialize(file, m_save);
        file.Close();
    }
    public void Load(string saveName)
    {
        // While the main menu is loading, the save comes from a TextAsset in Resources rather than
        // from disk.
        if(Game.IN_MAIN_MENU_LOAD)
        {
            Stream outStream = new MemoryStream((Resources.Load("Main menu save/mm_voronoi") as TextAsset).bytes);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            m_save = formatter.Deserialize(outStream) as VoronoiSave;
        }
        else
        {
            FileStream file = File.Open(HandyFunctions.SavePath(saveName, VORONOI_SAVE_ENDING), FileMode.Open);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The binder allows only the save's own types in the stream; any other type makes Deserialize throw.
            formatter.Binder = new VoronoiSaveBinder();
            m_save = formatter.Deserialize(file) as VoronoiSave;
            file.Close();
        }

        // Existing sites and points are destroyed before the saved ones are built.
        Clear();
        // Points are created first and keyed by id so sites can resolve their point ids. An id
        // missing from this map throws KeyNotFoundException, and a repeated id throws in Add.
        Dictionary<int, VoronoiPoint> pointsPairs = new Dictionary<int, VoronoiPoint>();
        foreach (var item in m_save.points)
        {
            VoronoiPoint point = CreateSitePoint(item.position.V, "p" + item.id);
            point.LoadID(item.id);
            m_points.Add(point);
            pointsPairs.Add(item.id, point);
        }
        foreach (var item in m_save.sites)
        {
            // Loaded sites are not queued, so no sweep runs. Their ids, closed state and point
            // links come from the save.
            VoronoiSite site = CreateSite(item.position.V, false).GetComponent<VoronoiSite>();
            site.LoadID(item.id);
            site.LoadIsClosed(item.isClosed);
            foreach (var id in item.pointsIDs)
            {
                site.AddPoint(pointsPairs[id], false);
            }
        }
    }

    /// <summary>
    /// Resolves only the type names a voronoi save holds and rejects everything else.
    /// </summary>
    private sealed class VoronoiSaveBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// The saved object graph consists only of these types, including the generic lists.
        /// </summary>
        private static readonly System.Type[] s_saveTypes = { typeof(VoronoiSave), typeof(VoronoiPointSave), typeof(VoronoiSiteSave), typeof(Vector3Ser),
            typeof(List<VoronoiPointSave>), typeof(List<VoronoiSiteSave>), typeof(List<int>) };

        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // With throwOnError false, an unresolved name yields null, which is not in the list
            // and so ends in the exception below.
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName, false);
            if (System.Array.IndexOf(s_saveTypes, type) >= 0)
                return type;

            throw new System.Runtime.Serialization.SerializationException("Unexpected type in voronoi save: " + typeName);
        }
    }
    #endregion
}
