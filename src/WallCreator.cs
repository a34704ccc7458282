/*
 * Keeps the wall segments that run along the edges of one polygonal cell. The cell's corners are
 * the ordered point objects, and edge i joins point i to point (i+1) mod count.
 * ShowEdgeWallPreview splits an edge into segments through CreateWallsFromAToB and AddWallSegment,
 * which puts them in the alive list, and links them to the nearest corner-ending segments on other
 * edges. After that, BuildEdgeWall places those same segments and relinks their neighbours, or
 * HideEdgeWallPreview removes them. Tower and gate placement runs through
 * RecutWallSegementsIfHaveTowersOnThem, which restores segment sizes, calls the map's
 * CutWallsWithTower and then applies the cuts queued by AddWallCut with ApplyCuts. Alive and dead
 * segments live in two lists, merged into a cached allWalls list that is rebuilt lazily after
 * changes made through AddWall, RemoveWall, AddDeadWall or RemoveDeadWall.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Several calls pass `this as MapCell`, which yields null when the runtime object is not a
/// MapCell.
/// </summary>
public class WallCreator : CachedMonoBehaviour
{
    /// <summary>
    /// Ordered corner points of the cell. Every edge lookup walks this list with wraparound, so
    /// reordering it renumbers the edgeId meaning of every existing wall.
    /// </summary>
    [SerializeField]
    protected List<GameObject> m_tempPointObjects = new List<GameObject>();

    /// <summary>
    /// Wall prefabs chosen by GetWallSegmentPrefab. The fence is the fallback for any type other
    /// than WOOD_WALL and STONE_WALL.
    /// </summary>
    [SerializeField]
    private BaseWallSegment m_woodFenceSegment;

    [SerializeField]
    private BaseWallSegment m_woodWallSegment;

    [SerializeField]
    private BaseWallSegment m_stoneWallSegment;

    /// <summary>
    /// Instantiated once per edge under m_wallSegmentCollidersHolder. Showing and hiding toggles
    /// that holder as a group.
    /// </summary>
    [SerializeField]
    private WallSegmentCollider m_wallSegmentColliderPrefab;
    [SerializeField]
    private Transform m_wallSegmentCollidersHolder;
    /// <summary>
    /// Parent transform for every segment created by either AddWallSegment overload.
    /// </summary>
    [SerializeField]
    private Transform m_physHolder;

    [SerializeField]
    private GameObject m_wallCylinderColliderPrefab;

    [SerializeField]
    private Transform m_checkTransform;

    [SerializeField]
    private Material m_ghostMaterial;

    /// <summary>
    /// Preview (ghost) segments land here as well as built ones. Adding to or removing from this
    /// list directly does not set m_allWallsDirty, so allWalls would go stale.
    /// </summary>
    public List<BaseWallSegment> m_aliveWalls = new List<BaseWallSegment>();
    protected List<BaseWallSegment> m_deadWalls = new List<BaseWallSegment>();

    /// <summary>
    /// Cache of m_aliveWalls followed by m_deadWalls, valid only while m_allWallsDirty is false.
    /// </summary>
    private List<BaseWallSegment> m_allWalls = new List<BaseWallSegment>();
    private bool m_allWallsDirty = true;

    /// <summary>
    /// Pending cuts added by AddWallCut. ApplyCuts consumes them and ClearCuts discards them.
    /// </summary>
    private List<WallSegmentCutInfo> m_cuts = new List<WallSegmentCutInfo>();

    public int wallPartCounter;
    public bool wallPartFlag = true;

    [SerializeField]
    protected List<BaseBuilding> m_aliveBuildings = new List<BaseBuilding>();
    protected List<BaseBuilding> m_deadBuildings = new List<BaseBuilding>();

    protected Vector3 m_massCenter = Vector3.zero;

    /// <summary>
    /// Cells consulted so that a shared edge gets a single segment collider and so that corner
    /// queries also see the other side's walls.
    /// </summary>
    protected List<WallCreator> m_neighbors = new List<WallCreator>();
    protected List<WallCreator> m_edgeNeighbors = new List<WallCreator>();

    /// <summary>
    /// Maps each gate point to the id of the edge it sits on. AddGatePoint fills it, and a
    /// duplicate key throws.
    /// </summary>
    [SerializeField]
    protected Dictionary<GatePoint, int> m_gatePoints = new Dictionary<GatePoint, int>(); // int is edgeId

    [SerializeField]
    private List<WallSegmentCollider> m_wallSegmentColliders = new List<WallSegmentCollider>();
    private List<WallSegmentCollider> m_savedWallSegmentColliders = new List<WallSegmentCollider>();

    protected bool m_needBuildWalls;

    private List<HidenEdge> m_hidenEdges = new List<HidenEdge>();
    private int m_createdWalls;
    private List<int> m_rebuildedEdgesIds = new List<int>();

    private bool m_occupiedNeutrals;

    public BaseWallSegment m_beforeRemovedEdge;
    public BaseWallSegment m_afterRemovedEdge;
    /// <summary>
    /// Segment colliders start hidden and appear only after ShowWallSegmentColliders.
    /// </summary>
    public virtual void Start()
    {
        HideWallSegmentColliders();
    }

    protected virtual void Update()
    {

    }

    protected virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Vector3 textOffset = new Vector3(0, -0.5f, 0);
    }

    protected virtual void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
    }

    /// <summary>
    /// Creates ghost segments for the edge between A and B and links them into the neighbour chain.
    /// Because AddWallSegment adds each one to m_aliveWalls, BuildEdgeWall and HideEdgeWallPreview
    /// later find them by edge id. The edge must have nonzero length: coincident A and B give zero
    /// segments, and walls[0] would throw.
    /// </summary>
    public List<BaseWallSegment> ShowEdgeWallPreview(Transform A, Transform B, BuildingType type, bool canPlace)
    {
        List<BaseWallSegment> walls = new List<BaseWallSegment>();
        int edgeId = GetEdgeId(A, B);

        // Looked up before the new segments exist. The last step of GetBeforeEdgeSegment checks
        // edgeId itself, so doing this afterwards could return one of the new segments.
        BaseWallSegment beforeRemove = GetBeforeEdgeSegment(edgeId);
        BaseWallSegment afterRemove = GetAfterEdgeSegment(edgeId);

        walls.AddRange(CreateWallsFromAToB(A.transform, B.transform, edgeId, false, type));

        // Links the new segments into a closed ring first. For three walls: 0→next 1, prev 2;
        // 1→next 2, prev 0; 2→next 0, prev 1.
        for (int i = 0; i < walls.Count; i++)
        {
            int index = i - 1;
            if (index < 0)
                index += walls.Count;

            walls[i].SetNeighbourWallSegment(walls[(i + 1) % walls.Count], walls[index], false);
        }

        // The ring ends are then replaced by the neighbouring edges' corner segments, either of
        // which may be null when no other edge has a qualifying wall.
        walls[0].SetNeighbourWallSegment(walls[0].nextWallSegment, beforeRemove, true);
        walls[walls.Count - 1].SetNeighbourWallSegment(afterRemove, walls[walls.Count - 1].prevWallSegment, true);

        // Sizing and ghost display run only after all neighbour links are set.
        foreach (BaseWallSegment wall in walls)
        {
            wall.UpdateSize();
            wall.ShowGhost(canPlace);
            wall.UpdateOutline();
        }

        return walls;
    }

    /// <summary>
    /// Matches by edge id alone, so every alive wall on that edge gets RemoveBuilding(true), not
    /// only ghosts from ShowEdgeWallPreview.
    /// </summary>
    public void HideEdgeWallPreview(Transform A, Transform B)
    {
        int edgeId = GetEdgeId(A, B);

        for (int i = 0; i < m_aliveWalls.Count; i++)
        {
            if (m_aliveWalls[i].edgeId == edgeId)
            {
                m_aliveWalls[i].RemoveBuilding(true);
                i--;
            }
        }
    }

    /// <summary>
    /// Creates no segments. It converts the alive segments already on the edge, normally the
    /// preview from ShowEdgeWallPreview, so with no preview present it returns an empty list.
    /// </summary>
    public List<BaseWallSegment> BuildEdgeWall(WallSegmentCollider _wallSegmentCollider)
    {
        int edgeId = GetEdgeId(_wallSegmentCollider.A, _wallSegmentCollider.B);
        BaseWallSegment beforeRemove = GetBeforeEdgeSegment(edgeId);
        BaseWallSegment afterRemove = GetAfterEdgeSegment(edgeId);
        List<BaseWallSegment> newWalls = new List<BaseWallSegment>();

        for (int i = 0; i < m_aliveWalls.Count; i++)
        {
            if (m_aliveWalls[i].edgeId == edgeId)
            {
                m_aliveWalls[i].StartBuilding(true);
                m_aliveWalls[i].Place(this as MapCell);
                m_aliveWalls[i].wallSegmentCollider = _wallSegmentCollider;
                newWalls.Add(m_aliveWalls[i]);
            }
        }

        // When either side has no corner segment, the links set during the preview are left
        // unchanged.
        if (beforeRemove != null && afterRemove != null)
            UpdateWallsNeighbours(beforeRemove, afterRemove, newWalls);

        return newWalls;
    }

    /// <summary>
    /// For each tower standing on a cell corner, it restores the original size of segments on the
    /// one or two edges meeting at that corner, skipping ignoreEdgeId. Then it runs the cut pass
    /// once per collected tower or gate.
    /// </summary>
    public void RecutWallSegementsIfHaveTowersOnThem(List<Tower> towersList, int ignoreEdgeId)
    {
        List<BaseWallSegment> wallsToApplyCut = new List<BaseWallSegment>();
        List<Tower> gates = new List<Tower>();
        foreach (Tower tower in towersList)
        {
            for (int pointIndex = 0; pointIndex < m_tempPointObjects.Count; pointIndex++)
            {
                GameObject startPoint = m_tempPointObjects[pointIndex];
                GameObject endPoint = m_tempPointObjects[(pointIndex + 1) % m_tempPointObjects.Count];

                if (tower.isTower && tower.mapPoint == startPoint)
                {
                    // Wraps to the last point for corner 0. With 5 points, pointIndex 0 gives
                    // previousPointIndex 4, meaning edge 4 runs from point 4 to point 0.
                    int previousPointIndex = (pointIndex - 1) < 0 ? m_tempPointObjects.Count - 1 : pointIndex - 1;
                    GameObject previousPoint = m_tempPointObjects[previousPointIndex];

                    // Edge previousPointIndex ends at this corner and edge pointIndex starts at
                    // it, so together they cover both walls touching the tower.
                    if (previousPointIndex != ignoreEdgeId && HaveWallOnEdge(previousPoint, startPoint))
                    {
                        wallsToApplyCut.AddRange(RestoreOriginalSizeOfWalls(tower.mapPoint, previousPointIndex));
                        if (!gates.Contains(tower))
                        {
                            gates.Add(tower);
                        }
                    }

                    if (pointIndex != ignoreEdgeId && HaveWallOnEdge(startPoint, endPoint))
                    {
                        wallsToApplyCut.AddRange(RestoreOriginalSizeOfWalls(tower.mapPoint, pointIndex));
                        if (!gates.Contains(tower))
                        {
                            gates.Add(tower);
                        }
                    }
                }
                else if (tower.isGate)
                {
                    gates.Add(tower);
                }
               
            }
        }

        foreach (Tower gate in gates)
        {
            // The restored segments go to the map cut, and ApplyCuts then runs whatever cuts are
            // queued in m_cuts for this gate.
            Map.instance.CutWallsWithTower(gate, wallsToApplyCut);
            ApplyCuts(gate);

            OnWallPositionsManager.instance.DestroyOverlapingWithQuadOnWallPositions(gate.transform, gate.m_combatSizeX, gate.m_combatSizeZ);
        }
    }

    /// <summary>
    /// Direction-independent. With 4 points, (p3, p0) and (p0, p3) both give 3. Returns -1 when the
    /// two transforms are not consecutive corners.
    /// </summary>
    public int GetEdgeId(Transform A, Transform B)
    {
        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            Transform start = m_tempPointObjects[i % m_tempPointObjects.Count].transform;
            Transform end = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count].transform;

            if ((start == A && end == B) || (start == B && end == A))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Walks edges backwards from the one before edgeId and returns the first segment on an
    /// occupied edge whose end is still an original corner, or null.
    /// </summary>
    private BaseWallSegment GetBeforeEdgeSegment(int edgeId)
    {
        BaseWallSegment beforeRemove = null;

        // i only bounds the walk to Count steps while pointIndex goes negative. With Count 4 and
        // edgeId 0, the edges visited are 3, 2, 1, 0.
        for (int i = 0, pointIndex = edgeId; i < m_tempPointObjects.Count; i++, pointIndex--)
        {
            // C# % keeps the sign of the dividend, so -1 % 4 is -1. A single + Count then maps it
            // to 3, because |x % Count| is always below Count.
            int previousPointIndex = (pointIndex - 1) % m_tempPointObjects.Count;
            int currentPointIndex = pointIndex % m_tempPointObjects.Count;

            if (previousPointIndex < 0)
                previousPointIndex = previousPointIndex + m_tempPointObjects.Count;
            if (currentPointIndex < 0)
                currentPointIndex = currentPointIndex + m_tempPointObjects.Count;

            GameObject previousPoint = m_tempPointObjects[previousPointIndex];
            GameObject currentPoint = m_tempPointObjects[currentPointIndex];

            if (HaveWallOnEdge(previousPoint, currentPoint))
            {
                foreach (BaseWallSegment wall in allWalls)
                {
                    if (wall.edgeId == previousPointIndex && wall.endIsOriginalWallCorner)
                    {
                        beforeRemove = wall;
                        break;
                    }
                }

                if (beforeRemove != null)
                    break;
            }
        }

        return beforeRemove;
    }

    /// <summary>
    /// Walks edges forwards starting after edgeId and returns the first segment whose start is an
    /// original corner. It visits Count-1 edges, so with Count 4 and edgeId 1 it checks 2, 3, 0.
    /// </summary>
    private BaseWallSegment GetAfterEdgeSegment(int edgeId)
    {
        BaseWallSegment afterRemove = null;

        for (int pointIndex = edgeId + 1; pointIndex < m_tempPointObjects.Count + edgeId; pointIndex++)
        {
            int currentPointIndex = pointIndex % m_tempPointObjects.Count;
            int nextPointIndex = (pointIndex + 1) % m_tempPointObjects.Count;

            GameObject currentPoint = m_tempPointObjects[currentPointIndex];
            GameObject nextPoint = m_tempPointObjects[nextPointIndex];

            if (HaveWallOnEdge(currentPoint, nextPoint))
            {
                foreach (BaseWallSegment wall in allWalls)
                {
                    if (wall.edgeId == currentPointIndex && wall.startIsOriginalWallCorner)
                    {
                        afterRemove = wall;
                        break;
                    }
                }

                if (afterRemove != null)
                    break;
            }
        }

        return afterRemove;
    }

    /// <summary>
    /// Splits the edge into equal segments of at most 5 units, marks interior joints as
    /// non-corners, and flags the centre segment when the count is odd.
    /// </summary>
    private List<BaseWallSegment> CreateWallsFromAToB(Transform A, Transform B, int edgeId, bool fromRebuildEdge, BuildingType type = BuildingType.WOOD_FENCE)
    {
        float yOffset = 0f;
        Vector3 a = A.position + new Vector3(0, yOffset, 0);
        Vector3 b = B.position + new Vector3(0, yOffset, 0);
        // Normalized before y is zeroed, so the horizontal step is shorter than segmentLength when
        // A and B differ in height. The last segment's end is pinned to b regardless.
        Vector3 direction = (b - a).normalized;
        direction.y = 0;
        float maxSegmentLength = 5f;
        float edgeLength = Vector3.Distance(a, b);


        // An edge 12 long gives CeilToInt(2.4) = 3 segments of 4. An edge 10 long gives 2 segments
        // of 5. A zero-length edge gives 0 segments and an empty list.
        int segmentsCount = Mathf.CeilToInt((edgeLength) / maxSegmentLength);
        float segmentLength = edgeLength / segmentsCount;

        // Segment starts sit at the lower end's height, so start points keep that y while only the
        // final end takes b's own y.
        float worldBottom = Mathf.Min(a.y, b.y);

        Vector3 startPosition = new Vector3(a.x, worldBottom, a.z);
        bool middle = (segmentsCount % 2) > 0;
        List<BaseWallSegment> createdWalls = new List<BaseWallSegment>();
        BaseWallSegment first = null;
        for (int i = 0; i < segmentsCount; i++)
        {
            Vector3 endPosition = startPosition + direction * segmentLength;
            // Forces the last end exactly onto b so that floating-point drift along the edge
            // cannot leave a gap.
            if (i == segmentsCount - 1)
            {
                endPosition = b;
            }

            BaseWallSegment wall = AddWallSegment(startPosition, endPosition, edgeId, A.gameObject, B.gameObject, m_createdWalls, type);
            m_createdWalls++;

            // Only the outer ends of the edge stay corners. With 3 segments: the first loses its
            // end, the second loses both, and the last loses its start because startPosition has
            // moved off a.
            if (i == 0 && segmentsCount > 1)
            {
                wall.SetEndIsWallCorner(false);
            }
            else if (i > 0 && i < segmentsCount - 1 && segmentsCount > 2)
            {
                wall.SetStartIsWallCorner(false);
                wall.SetEndIsWallCorner(false);
            }
            else if (i == segmentsCount - 1)
            {

                // Vector3.Equals is exact. For a single segment the start remains a corner only
                // when a is the lower point, because startPosition uses worldBottom for y.
                if (!startPosition.Equals(a))
                {
                    wall.SetStartIsWallCorner(false);
                }

                if (!endPosition.Equals(b))
                {
                    wall.SetEndIsWallCorner(false);
                }
            }

            // Runs after positions and corner flags are final, so RestoreOriginalSizeOfWalls later
            // returns the segment to this state.
            wall.SaveOriginalStartEndVals();

            // With 3 segments, index 3/2 = 1 is the middle one. Even counts mark none.
            if (middle && i == segmentsCount / 2)
            {
                wall.isMiddleWall = true;
            }


            if (first == null)
            {
                first = wall;
            }

            startPosition = startPosition + direction * segmentLength;

            createdWalls.Add(wall);
        }
        return createdWalls;
    }

    /// <summary>
    /// Creates one segment collider per edge, except edges for which a neighbour cell already holds
    /// a collider. m_neighbors must be filled first, and whichever cell runs this first owns a
    /// shared edge's collider.
    /// </summary>
    protected void CreateWallSegmentsCollider()
    {
        for (int pointIndex = 0; pointIndex < m_tempPointObjects.Count; pointIndex++)
        {
            Transform start = m_tempPointObjects[pointIndex % m_tempPointObjects.Count].transform;
            Transform end = m_tempPointObjects[(pointIndex + 1) % m_tempPointObjects.Count].transform;
            bool skip = false;

            foreach (WallCreator neighbor in m_neighbors)
            {
                if (neighbor.HaveSegmentCollider(start.gameObject, end.gameObject))
                {
                    skip = true;
                }
            }

            if (skip == true)
            {
                continue;
            }

            WallSegmentCollider wallSegmentCollider = Instantiate(m_wallSegmentColliderPrefab, m_wallSegmentCollidersHolder).GetComponent<WallSegmentCollider>();
            wallSegmentCollider.Init(start.position, end.position, start, end, pointIndex, this as MapCell);

            m_wallSegmentColliders.Add(wallSegmentCollider);
        }
    }

    /// <summary>
    /// Spawns a cylinder collider at a wall joint and registers it on the segment. The prefab must
    /// have a child named "part", otherwise stone walls hit a null reference.
    /// </summary>
    public void CreateCylinder(BaseWallSegment wallSegment, Vector3 cylinderPos, float cylinderOffset)
    {
        GameObject newCylinder = Instantiate(m_wallCylinderColliderPrefab, cylinderPos, new Quaternion(), transform);
        // Cylinder is 0.3 wider than the wall, and its height is half the wall height plus the
        // offset.
        newCylinder.transform.localScale = new Vector3(wallSegment.wallWidth + 0.3f, wallSegment.wallHeight / 2 + cylinderOffset, wallSegment.wallWidth + 0.3f);
        Transform part = newCylinder.transform.Find("part");
        if (wallSegment)
        {
            wallSegment.SetCylinder(newCylinder, cylinderPos, cylinderOffset);
        }
        
        // For stone walls, the child is scaled back to the wall width. With wallWidth 1 the parent
        // is 1.3 wide, so part gets 1/1.3 ≈ 0.77, which gives an effective width of 1.
        if(wallSegment.type == BuildingType.STONE_WALL)
        {
            part.gameObject.SetActive(true);
            part.localScale = new Vector3(wallSegment.wallWidth / newCylinder.transform.localScale.x, 1, wallSegment.wallWidth / newCylinder.transform.localScale.z);
        }
        
    }

    /// <summary>
    /// Instantiates the prefab for the type under m_physHolder, suffixes the name with number,
    /// initialises geometry, and registers the segment as alive.
    /// </summary>
    public BaseWallSegment AddWallSegment(Vector3 start, Vector3 end, int edgeId, GameObject A, GameObject B, int number, BuildingType type)
    {
        GameObject wallSegment = GetWallSegmentPrefab(type);
        BaseWallSegment wall = Instantiate(wallSegment, m_physHolder).GetComponent<BaseWallSegment>();
        wall.gameObject.name += number.ToString();
        wall.Init(start, end, edgeId, A, B, this);
        AddWall(wall);

        return wall;
    }

    /// <summary>
    /// Restores a segment from save data. It is still registered as alive whatever state Load sets.
    /// </summary>
    public BaseWallSegment AddWallSegment(WallSave wallSave)
    {
        GameObject wallSegment = GetWallSegmentPrefab(wallSave.type);
        BaseWallSegment wall = Instantiate(wallSegment, m_physHolder).GetComponent<BaseWallSegment>();
        wall.Load(wallSave);
        AddWall(wall);

        return wall;
    }

    private GameObject GetWallSegmentPrefab(BuildingType type)
    {
        GameObject wallSegment = m_woodFenceSegment.gameObject;
        if (type == BuildingType.WOOD_WALL)
        {
            wallSegment = m_woodWallSegment.gameObject;
        }
        else if (type == BuildingType.STONE_WALL)
        {
            wallSegment = m_stoneWallSegment.gameObject;
        }

        return wallSegment;
    }

    /// <summary>
    /// Runs in two passes: first it unlinks and removes segments flagged deleteOnApplyCuts, then it
    /// applies queued corner cuts for the gate. Returns true only when cuts were queued.
    /// </summary>
    public bool ApplyCuts(Tower gate)
    {
        foreach (BaseWallSegment wall in allWalls)
        {
            // The prev and next of a flagged segment must both be non-null, since they are
            // relinked to point at each other around it.
            if(wall.deleteOnApplyCuts)
            {
                wall.prevWallSegment.SetNeighbourWallSegment(wall.nextWallSegment, wall.prevWallSegment.prevWallSegment, true);
                wall.nextWallSegment.SetNeighbourWallSegment(wall.nextWallSegment.nextWallSegment, wall.prevWallSegment, true);

                wall.RemoveBuilding(true);

                // RemoveDeadWall edits m_deadWalls and only marks the cache dirty, so m_allWalls,
                // which this loop enumerates, is not changed by it.
                RemoveDeadWall(wall);
            }
        }

        bool firstAction = m_cuts.Count > 0;

        foreach (WallSegmentCutInfo item in m_cuts)
        {
            // Only corner cuts are applied. Anything else is logged as an error and dropped by the
            // Clear below.
            if (item.cornerCut)
                item.wallSegment.RemoveCorner(item.start, item.end, gate);
            else
                Debug.LogError("item.cornerCut == false!");
        }

        m_cuts.Clear();

        return firstAction;
    }

    /// <summary>
    /// Queues a cut without touching geometry. Nothing changes until ApplyCuts runs.
    /// </summary>
    public void AddWallCut(BaseWallSegment wallSegment, Vector3 start, Vector3 end, bool cornerCut)
    {
        m_cuts.Add(new WallSegmentCutInfo(wallSegment, start, end, cornerCut));
    }

    /// <summary>
    /// Counterpart to ApplyCuts: it drops queued cuts and unflags pending deletions, alive and dead
    /// alike, without modifying any segment geometry.
    /// </summary>
    public void ClearCuts()
    {
        m_cuts.Clear();

        foreach (BaseWallSegment wall in allWalls)
        {
            wall.deleteOnApplyCuts = false;
        }
    }

    /// <summary>
    /// Returns [next corner, previous corner]. A point missing from the cell gives IndexOf -1,
    /// which yields the first and last corners.
    /// </summary>
    public List<MapPoint> GetNeighboursPoints(MapPoint point)
    {
        List<MapPoint> neighboursPoints = new List<MapPoint>();
        int index = m_tempPointObjects.IndexOf(point.gameObject);

        neighboursPoints.Add(m_tempPointObjects[(index + 1) % m_tempPointObjects.Count].GetComponent<MapPoint>());

        int nextIndex = index - 1;
        if (nextIndex < 0)
            nextIndex = m_tempPointObjects.Count - 1;
        neighboursPoints.Add(m_tempPointObjects[nextIndex].GetComponent<MapPoint>());

        return neighboursPoints;
    }

    /// <summary>
    /// Direction-sensitive and exact: it matches only when _A is corner i and _B is corner i+1 at
    /// identical positions. Dead walls also count.
    /// </summary>
    public bool HaveWallOnEdge(Vector3 _A, Vector3 _B)
    {
        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            Vector3 A = m_tempPointObjects[i % m_tempPointObjects.Count].transform.position;
            Vector3 B = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count].transform.position;

            if (_A.Equals(A) && _B.Equals(B))
            {
                foreach (BaseWallSegment wall in allWalls)
                {
                    if (wall.edgeId == i)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Accepts either point order. With onlyCreated, ghost segments are ignored and only a
    /// non-ghost wall on the edge returns true.
    /// </summary>
    public bool HaveWallOnEdge(GameObject _A, GameObject _B, bool onlyCreated = false)
    {
        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            GameObject A = m_tempPointObjects[i % m_tempPointObjects.Count];
            GameObject B = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];

            if ((_A == A && _B == B) || (_A == B && _B == A))
            {
                foreach (BaseWallSegment wall in allWalls)
                {
                    if (wall.edgeId == i)
                    {
                        if (onlyCreated)
                        {
                            if (!wall.isGhost)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Filters on the segment's own alive flag rather than on membership of m_aliveWalls.
    /// </summary>
    public List<BaseWallSegment> GetAliveWallsOnEdge(GameObject _A, GameObject _B)
    {
        List<BaseWallSegment> walls = new List<BaseWallSegment>();

        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            GameObject A = m_tempPointObjects[i % m_tempPointObjects.Count];
            GameObject B = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];

            if ((_A == A && _B == B) || (_A == B && _B == A))
            {
                foreach (BaseWallSegment wall in allWalls)
                {
                    if (wall.edgeId == i && wall.alive)
                    {
                        walls.Add(wall);
                    }
                }
            }
        }

        return walls;
    }

    /// <summary>
    /// True whenever both points belong to this cell, whether or not they are adjacent corners.
    /// </summary>
    public bool HaveEdge(GameObject A, GameObject B)
    {
        if (m_tempPointObjects.Contains(A) && m_tempPointObjects.Contains(B))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Includes dead walls. With no walls on the edge the list is empty, and indexing [0] throws.
    /// </summary>
    public BuildingType WallTypeOnEdge(int edgeId)
    {
        return GetWallsOnEdge(edgeId, true)[0].type;
    }

    public bool HaveWallsOnEdge(int edgeId)
    {
        foreach (BaseWallSegment wall in m_aliveWalls)
        {
            if (wall.edgeId == edgeId)
                return true;
        }

        foreach (BaseWallSegment wall in m_deadWalls)
        {
            if (wall.edgeId == edgeId)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns alive matches first, then dead ones when requested.
    /// </summary>
    public List<BaseWallSegment> GetWallsOnEdge(int edgeId, bool includeDeadWalls = false)
    {
        List<BaseWallSegment> foundWalls = new List<BaseWallSegment>();
        foreach (BaseWallSegment wall in m_aliveWalls)
        {
            if (wall.edgeId == edgeId)
                foundWalls.Add(wall);
        }

        if (includeDeadWalls)
        {
            foreach (BaseWallSegment wall in m_deadWalls)
            {
                if (wall.edgeId == edgeId)
                    foundWalls.Add(wall);
            }
        }

        return foundWalls;
    }

    public bool HavePoint(GameObject point)
    {
        return m_tempPointObjects.Contains(point);
    }
    /// <summary>
    /// Used by neighbour cells in CreateWallSegmentsCollider to avoid a second collider on a shared
    /// edge.
    /// </summary>
    public bool HaveSegmentCollider(GameObject _A, GameObject _B)
    {
        foreach (WallSegmentCollider collider in m_wallSegmentColliders)
        {
            if (collider.IsOnEdge(_A.transform, _B.transform))
                return true;
        }

        return false;
    }

    public WallSegmentCollider GetSegmentCollider(GameObject _A, GameObject _B)
    {
        foreach (WallSegmentCollider collider in m_wallSegmentColliders)
        {
            if (collider.IsOnEdge(_A.transform, _B.transform))
                return collider;
        }

        return null;
    }

    /// <summary>
    /// Both outputs stay null when edgeId is negative or not below the point count.
    /// </summary>
    public void GetEdgePoints(int edgeId, out GameObject _A, out GameObject _B)
    {
        _A = null;
        _B = null;

        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            GameObject A = m_tempPointObjects[i];
            GameObject B = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];

            if (i == edgeId)
            {
                _A = A;
                _B = B;

                return;
            }
        }
    }

    /// <summary>
    /// Returns the first edge of this cell whose two points both belong to cell, in this cell's
    /// point order. Both outputs are null when there is none.
    /// </summary>
    public void GetSharedEdge(WallCreator cell, out GameObject _A, out GameObject _B)
    {
        _A = null;
        _B = null;

        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            GameObject A = m_tempPointObjects[i];
            GameObject B = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];

            if (cell.HaveEdge(A, B))
            {
                _A = A;
                _B = B;

                return;
            }
        }
    }

    /// <summary>
    /// Returns the first neighbour that contains both points (via HaveEdge), or null.
    /// </summary>
    public WallCreator GetShaderCell(GameObject _A, GameObject _B)
    {
        foreach (WallCreator cell in neighbors)
        {
            if (cell.HaveEdge(_A, _B))
                return cell;
        }

        return null;
    }

    /// <summary>
    /// Picks the edge whose nearest point in HandyFunctions.XYZtoXY space is closest to point. Ties
    /// keep the earlier edge, and an empty cell leaves both outputs null.
    /// </summary>
    public void GetClosestEdge(Vector3 point, out GameObject _A, out GameObject _B)
    {
        _A = null;
        _B = null;

        Vector2 closestEdgePoint = Vector2.positiveInfinity;

        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            GameObject A = m_tempPointObjects[i];
            GameObject B = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];
            Vector2 nearestPoint = HandyFunctions.NearestPointOnLine(HandyFunctions.XYZtoXY(A.transform.position), HandyFunctions.XYZtoXY(B.transform.position), HandyFunctions.XYZtoXY(point), true, false);

            // The initial best distance is infinite, so the first edge is always accepted.
            if (Vector2.Distance(HandyFunctions.XYZtoXY(point), nearestPoint) < Vector2.Distance(HandyFunctions.XYZtoXY(point), closestEdgePoint))
            {
                _A = A;
                _B = B;
                closestEdgePoint = nearestPoint;
            }
        }
    }

    /// <summary>
    /// Returns the first neighbour containing both points, or null.
    /// </summary>
    public WallCreator GetNeighbor(GameObject _A, GameObject _B)
    {
        foreach (WallCreator neighbor in neighbors)
        {
            if (neighbor.HaveEdge(_A, _B))
                return neighbor;
        }

        return null;
    }

    /// <summary>
    /// Alive and dead segments both qualify when they lie on edgeId and have mapPoint as an
    /// original corner.
    /// </summary>
    public List<BaseWallSegment> RestoreOriginalSizeOfWalls(GameObject mapPoint, int edgeId)
    {
        List<BaseWallSegment> updated = new List<BaseWallSegment>();

        foreach (BaseWallSegment wallSegment in allWalls)
        {
            if (wallSegment.edgeId == edgeId && wallSegment.HavePointAsOriginalCornerPoint(mapPoint))
            {
                wallSegment.RestoreOriginalSize();
                updated.Add(wallSegment);
            }
        }

        return updated;
    }

    /// <summary>
    /// Splices newWalls between the two corner segments. For [w0, w1, w2]: before.next = w0,
    /// w0.prev = before, w2.next = after, after.prev = w2, with inner links in list order. A single
    /// wall gets both before and after.
    /// </summary>
    private void UpdateWallsNeighbours(BaseWallSegment beforeRemove, BaseWallSegment afterRemove, List<BaseWallSegment> newWalls)
    {
        beforeRemove.SetNeighbourWallSegment(newWalls[0], beforeRemove.prevWallSegment, false);
        afterRemove.SetNeighbourWallSegment(afterRemove.nextWallSegment, newWalls[newWalls.Count - 1], false);

        for (int i = 0; i < newWalls.Count; i++)
        {
            if (i == 0)
            {
                if (newWalls.Count > 1)
                {
                    newWalls[i].SetNeighbourWallSegment(newWalls[i + 1], beforeRemove, false);
                }
                else
                {
                    newWalls[i].SetNeighbourWallSegment(afterRemove, beforeRemove, false);
                }
            }
            else if (i == newWalls.Count - 1)
            {
                newWalls[i].SetNeighbourWallSegment(afterRemove, newWalls[i - 1], false);
            }
            else
            {
                newWalls[i].SetNeighbourWallSegment(newWalls[i + 1], newWalls[i - 1], false);
            }
        }
    }

    public void ClearRebuildedEdgesIdList()
    {
        m_rebuildedEdgesIds.Clear();
    }

    /// <summary>
    /// Collects alive then dead segments on the edge, reversed when the caller passes the points
    /// against the cell's point order.
    /// </summary>
    public List<BaseWallSegment> GetEdgeWalls(GameObject _A, GameObject _B)
    {
        List<BaseWallSegment> walls = new List<BaseWallSegment>();
        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            GameObject A = m_tempPointObjects[i % m_tempPointObjects.Count];
            GameObject B = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];

            if ((_A == A && _B == B) || (_A == B && _B == A))
            {
                for (int j = 0; j < allWalls.Count; j++)
                {
                    if (allWalls[j].edgeId == i)
                    {
                        walls.Add(allWalls[j]);
                    }
                }

                if (_A == B && _B == A)
                {
                    walls.Reverse();
                }
            }
        }


        return walls;
    }

    /// <summary>
    /// With onlyBuilt, a segment must be both built and alive.
    /// </summary>
    public List<BaseWallSegment> GetWallsWithPoint(GameObject P, bool onlyBuilt)
    {
        List<BaseWallSegment> walls = new List<BaseWallSegment>();
        foreach (BaseWallSegment wall in allWalls)
        {
            if (wall.HavePointAsOriginalCornerPoint(P))
            {
                if (onlyBuilt)
                {
                    if (wall.builded && wall.alive)
                    {
                        walls.Add(wall);
                    }
                }
                else
                {
                    walls.Add(wall);
                }
            }
        }

        return walls;
    }

    /// <summary>
    /// Measures the angle at a corner between the directions to its next and previous corners. The
    /// position must match a corner exactly.
    /// </summary>
    public float GetPointAngle(Vector3 position)
    {
        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            GameObject point = m_tempPointObjects[i];
            if (point.transform.position.Equals(position))
            {
                GameObject forward = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];

                int i2 = i - 1;
                if (i2 < 0)
                    i2 += m_tempPointObjects.Count;
                GameObject back = m_tempPointObjects[i2];

                Vector3 to1 = (forward.transform.position - point.transform.position);
                Vector3 to2 = (back.transform.position - point.transform.position);

                float angle = Mathf.Abs(HandyFunctions.AngleBetweenVector3(to1, to2));

                return angle;
            }
        }

        // Not-found returns 1 after logging, so callers cannot tell it apart from a real angle of
        // 1.
        Debug.LogError("GetPointAngle: point not found in cell border!");
        return 1;
    }

    /// <summary>
    /// Collects built segments from this cell and its neighbours that have point as an original
    /// corner. Returns empty immediately when doTowerCheck is set and the point carries a tower,
    /// and then point must have a MapPoint component.
    /// </summary>
    public List<BaseWallSegment> GetWallsWithEdgePointAsOriginalCornerPoint(GameObject point, BaseWallSegment ignoreWall, bool doTowerCheck)
    {
        List<BaseWallSegment> walls = new List<BaseWallSegment>();

        if (doTowerCheck && point.GetComponent<MapPoint>().haveTower)
            return walls;

        foreach (BaseWallSegment wall in allWalls)
        {
            // The ignore filter skips the whole edge of ignoreWall, but only among this cell's own
            // walls. Neighbour walls are not filtered.
            if (ignoreWall != null)
            {
                if (wall == ignoreWall)
                    continue;
                if (wall.edgeId == ignoreWall.edgeId)
                    continue;
            }

            if (wall.HavePointAsOriginalCornerPointAndIsBuilt(point))
            {
                walls.Add(wall);
            }
        }

        foreach (WallCreator neighbour in m_neighbors)
        {
            foreach (BaseWallSegment wall in neighbour.allWalls)
            {
                if (wall.HavePointAsOriginalCornerPointAndIsBuilt(point))
                {
                    walls.Add(wall);
                }
            }
        }

        return walls;
    }

    /// <summary>
    /// Same search as the out-parameter overload, returned as a CellsEdge or null.
    /// </summary>
    public CellsEdge GetSharedEdge(WallCreator neighbour)
    {
        for (int i = 0; i < m_tempPointObjects.Count; i++)
        {
            GameObject A = m_tempPointObjects[i];
            GameObject B = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];

            if (neighbour.HaveEdge(A, B))
            {
                CellsEdge edge = new CellsEdge();
                edge.A = A;
                edge.B = B;
                return edge;
            }
        }

        return null;
    }

    public void RemoveWall(BaseWallSegment wall)
    {
        m_aliveWalls.Remove(wall);
        m_allWallsDirty = true;
    }

    public void AddWall(BaseWallSegment wall)
    {
        m_aliveWalls.Add(wall);
        m_allWallsDirty = true;
    }

    public void AddDeadWall(BaseWallSegment wall)
    {
        m_deadWalls.Add(wall);
        m_allWallsDirty = true;
    }

    public void RemoveDeadWall(BaseWallSegment wall)
    {
        m_deadWalls.Remove(wall);
        m_allWallsDirty = true;
    }

    /// <summary>
    /// All-or-nothing: if any alive segment on the edge, or its next gate, is not yet built, none
    /// of them flip.
    /// </summary>
    public void ChangeEdgeSide(int edgeId)
    {
        List<BaseWallSegment> walls = GetWallsOnEdge(edgeId);
        foreach (BaseWallSegment wall in walls)
        {
            if (!wall.builded)
            {
                return;
            }

            if (wall.m_nextGate != null)
            {
                if (!wall.m_nextGate.builded)
                {
                    return;
                }
            }
        }

        foreach (BaseWallSegment wall in walls)
        {
            wall.ChangeSide();

            if (wall.m_nextGate != null)
            {
                wall.m_nextGate.ChangeSide();
            }


        }
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a gate point that was never added.
    /// </summary>
    public int GetGatePointEdgeId(GatePoint gatePoint)
    {
        return m_gatePoints[gatePoint];
    }

    public List<BaseWallSegment> aliveWalls
    {
        get
        {
            return m_aliveWalls;
        }
    }

    /// <summary>
    /// Includes gates as well as towers, so every such building must actually be a Tower or the
    /// cast throws.
    /// </summary>
    public List<Tower> GetTowersList()
    {
        List<Tower> resultList = new List<Tower>();
        foreach (BaseBuilding building in m_aliveBuildings)
        {
            if(building.isTower || building.isGate)
            {
                resultList.Add((Tower)building);
            }
        }

        return resultList;
    }

    /// <summary>
    /// Gate points on edges without any wall, alive or dead, are skipped and keep whatever
    /// visibility they had.
    /// </summary>
    public void ShowGatePoints(bool flag)
    {
        foreach (KeyValuePair<GatePoint, int> pair in m_gatePoints)
        {
            GatePoint gatePoint = pair.Key;

            if (HaveWallOnEdge(gatePoint.mapPointA, gatePoint.mapPointB))
            {
                gatePoint.Show(flag);

                int edge = pair.Value;
                // Takes the type from FirstOnEdge, which prefers an alive wall because allWalls
                // lists alive walls first.
                gatePoint.wallType = FirstOnEdge(edge).type;
            }
        }
    }

    public BaseWallSegment FirstOnEdge(int edge)
    {
        foreach (BaseWallSegment wall in allWalls)
        {
            if (wall.edgeId == edge)
                return wall;
        }

        return null;
    }

    /// <summary>
    /// Activates the holder, then shows each collider when showAll is set or its edge has any wall.
    /// </summary>
    public void ShowWallSegmentColliders(bool showAll)
    {
        m_wallSegmentCollidersHolder.gameObject.SetActive(true);
        foreach (WallSegmentCollider wallSegmentCollider in m_wallSegmentColliders)
        {
            bool show = (showAll || HaveWallsOnEdge(wallSegmentCollider.edgeId));
            wallSegmentCollider.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Only the holder is deactivated. Each collider keeps its own active state for the next show.
    /// </summary>
    public void HideWallSegmentColliders()
    {
        m_wallSegmentCollidersHolder.gameObject.SetActive(false);
    }

    public void AddGatePoint(GatePoint gatePoint, int edgeId)
    {
        m_gatePoints.Add(gatePoint, edgeId);
    }

    /// <summary>
    /// Alive walls first, then dead walls, rebuilt on the first read after a wall is added or
    /// removed. The list instance is reused on every rebuild, so a caller holding it sees it change.
    /// </summary>
    public List<BaseWallSegment> allWalls
    {
        get
        {
            if (m_allWallsDirty)
            {
                UpdateAllWalls();
            }

            return m_allWalls;
        }
    }

    private void UpdateAllWalls()
    {
        m_allWalls.Clear();
        m_allWalls.AddRange(m_aliveWalls);
        m_allWalls.AddRange(m_deadWalls);
        m_allWallsDirty = false;
    }

    /// <summary>
    /// GetNeighbor must find a neighbour containing both points, otherwise this dereferences null.
    /// </summary>
    public bool HaveNeighborsOccupiedNeutrals(Transform A, Transform B)
    {
        return GetNeighbor(A.gameObject, B.gameObject).occupiedNeutrals || occupiedNeutrals;
    }

    public List<WallCreator> neighbors
    {
        get
        {
            return m_neighbors;
        }
    }

    public List<WallCreator> edgeNeighbors
    {
        get
        {
            return m_edgeNeighbors;
        }
    }

    public Vector3 massCenter
    {
        get
        {
            return m_massCenter;
        }
    }

    /// <summary>
    /// Exposes the live point list, so changes through it renumber edges just like edits to
    /// m_tempPointObjects.
    /// </summary>
    public List<GameObject> cellPoints
    {
        get
        {
            return m_tempPointObjects;
        }
    }

    public Dictionary<GatePoint, int> gatePoints
    {
        get
        {
            return m_gatePoints;
        }
    }

    public List<BaseWallSegment> deadWalls
    {
        get
        {
            return m_deadWalls;
        }
    }

    public bool occupiedNeutrals
    {
        get
        {
            return m_occupiedNeutrals;
        }
        set
        {
            m_occupiedNeutrals = value;
        }
    }
}
