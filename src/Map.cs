/*
 * Runs the game world as a scene singleton. On start it either generates a fresh Voronoi map
 * (cells, hills, rings around a centre cell, resources) or rebuilds one from a save, then keeps
 * the cell list and the alive and dead building lists that other systems query. Each frame it
 * raycasts the mouse onto the ground and drives at most one placement mode: a free building ghost,
 * a tower or gate ghost snapped to map points, or edge-by-edge wall building. Save writes a JSON
 * body plus Voronoi, terrain and settings files under one name. LoadMap reads them back in
 * dependency order over two frames, so that created agents have run Start before their state is
 * applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The world: builds the Voronoi cells of a new map or restores a saved one, keeps the cell and
/// building registries, follows the mouse on the ground, places buildings, towers, gates and walls,
/// and writes and reads saves. The main menu backdrop is the save "mm" kept in Resources.
/// </summary>
public class Map : MonoBehaviour
{
    public delegate void MapEvent();
    public delegate void BuildingEvent(BaseBuilding building);

    /// <summary>
    /// Raised once a fresh map is fully built; onMapLoaded is its counterpart, raised at the very
    /// end of LoadMap after the load flags are cleared.
    /// </summary>
    public event MapEvent onNewMapGenerated;
    public event MapEvent onMapLoaded;
    public event MapEvent onCastlePlaced;
    /// <summary>
    /// Raised only when a ghost is thrown away through DestroyNotPlacedBuilding or
    /// DestroyTowerOrGateGhost, not when a placed building dies; onNewBuildingCreated is raised for
    /// every new ghost.
    /// </summary>
    public event MapEvent onNewBuildingDestroyed;
    public event BuildingEvent onNewBuildingCreated;
    /// <summary>
    /// Raised for placed buildings, towers and gates, and once for each wall segment built from the
    /// wall preview.
    /// </summary>
    public event BuildingEvent onNewBuildingPlaced;

    [SerializeField] private Voronoi m_voronoi;
    [SerializeField] private Terrain m_terrain;
    [SerializeField] private CapturedArea m_capturedArea;
    [SerializeField] private GameObject m_cellPrefab;
    [SerializeField] private MapHillsCreator m_hillsCreator;
    [SerializeField] private MapHillsCreatorSettingsLibrary m_hillsSettings;
    [SerializeField] private ResourcesSpawner m_resourcesSpawner;
    [SerializeField] private ResourcesSpawnerSettingsLibrary m_resourcesSettings;

    [Space(10)]
    [SerializeField] private GameObject m_cylinderPrefab;
    [SerializeField] private GameObject m_torchPrefab;
    [SerializeField] private GameObject m_forestPrefab;
    /// <summary>
    /// Player units and neutrals, looked up by agent type when a save is loaded.
    /// </summary>
    [SerializeField] private List<GameObject> m_agentPrefabs = new List<GameObject>();

    [Space(10)]
    [SerializeField] private WallPriceGUI m_wallPriceGUI;
    [SerializeField] private BuildingRotationIndicator m_rotationIndicator;
    /// <summary>
    /// Snap radius in world units on the ground plane. FindClosest compares squared distances, so 3
    /// becomes 9: a point 2 units off in x and 2 in z (8) snaps, while one exactly 3 units off on
    /// one axis (9) does not.
    /// </summary>
    [SerializeField] private float m_snapDistance = 3f;
    /// <summary>
    /// Degrees turned per press of a rotate key; 45 gives eight headings.
    /// </summary>
    [SerializeField] private float m_rotationStep = 45f;
    [SerializeField] private float m_cellExploreTime = 30f;

    public bool m_drawPathGizmos;

    private const string JSON_SAVE_ENDING = ".json";
    private const string SETTINGS_SAVE_ENDING = "_settings.bytes";
    private const string MAIN_MENU_SAVE_FOLDER = "Main menu save/";
    private const string MAIN_MENU_TERRAIN_ENDING = "_terrain";
    private const string AUTOSAVE_NAME = "autosave_";

    /// <summary>
    /// Set in Awake, so the Map that woke last is the one the static instance property returns.
    /// </summary>
    private static Map m_instance;

    private List<MapCell> m_cells = new List<MapCell>();
    private List<BaseBuilding> m_buildings = new List<BaseBuilding>();
    /// <summary>
    /// Kept apart from m_buildings so GetBuildingWithID can still find a destroyed building when
    /// includeDead is set.
    /// </summary>
    private List<BaseBuilding> m_deadBuildings = new List<BaseBuilding>();
    /// <summary>
    /// Filled by FindRings during generation; cells with no entry are never offered by
    /// GetRandomCellInRadius.
    /// </summary>
    private Dictionary<MapCell, int> m_ringOfCell = new Dictionary<MapCell, int>();
    /// <summary>
    /// Null until the castle is placed or a save restores it; CanPlace accepts a castle only while
    /// this is null, which allows one castle per map.
    /// </summary>
    private MapCell m_startCell;
    /// <summary>
    /// Set in GenerateMap to the cell nearest the Voronoi object's position; CanPlace puts the
    /// castle only here.
    /// </summary>
    private MapCell m_centerCell;
    /// <summary>
    /// Starting cell for GetCellFirstCheckNeighboursAndSelf, so the ghost's cell is usually found
    /// without scanning every cell. SetCurrentCell updates it.
    /// </summary>
    private MapCell m_currentCell;
    private MapCell m_selectedCell;
    /// <summary>
    /// The castle most recently registered through AddAliveBuilding; AutoSave refuses to run while
    /// it is null or dead.
    /// </summary>
    private BaseBuilding m_mainTarget;
    private bool m_gatesOpened = true;

    private Vector3 m_mousePosition;
    private Vector3 m_mousePositionForAgents;
    private Vector3 m_prevMouseScreenPosition;
    /// <summary>
    /// Starts true so the first Update raycasts even though the mouse has not moved.
    /// </summary>
    private bool m_mousePositionDirty = true;

    /// <summary>
    /// Ghost of an ordinary building. At most one of this ghost, m_newTowerOrGate and wall mode is
    /// active, because CreateBuilding clears the other two first.
    /// </summary>
    private BaseBuilding m_notPlacedBuilding;
    private Tower m_newTowerOrGate;
    /// <summary>
    /// Cell the ghost was over on the last frame; when the ghost moves to another cell, the tree
    /// selection is reset.
    /// </summary>
    private MapCell m_ghostCell;
    /// <summary>
    /// True from a left press on a placeable spot until the release; while it is set the ghost
    /// stays put and only turns.
    /// </summary>
    private bool m_rotatingGhost;

    private bool m_wallMode;
    private BuildingType m_wallType;
    /// <summary>
    /// Edge whose wall preview is shown now, or null; HideWallPreview clears it.
    /// </summary>
    private WallSegmentCollider m_wallPreviewCollider;

    /// <summary>
    /// Save file body: the map and the agents share the one .json the save list looks for.
    /// </summary>
    [Serializable]
    private class SaveFile
    {
        /// <summary>
        /// JsonUtility writes only public fields of a [Serializable] class, which is why both parts
        /// are public fields here.
        /// </summary>
        public MapSave map;
        public JsonSave agents;
    }

    private void Awake()
    {
        m_instance = this;
        // Consts.Init runs here, before any Start, so constants are ready when other components
        // start.
        Consts.Init();

        // EnemyManager reads the settings in Game.Start, so a loaded game restores them first.
        if (Game.IN_SAVE_LOAD_GAME && !Game.IN_MAIN_MENU_LOAD)
        {
            NewGameSettings.s_currentGameSettings = NewGameSettings.LoadSettings(Game.loadingSaveName);
        }
    }

    private void Start()
    {
        StartCoroutine(StartMap());
    }

    /// <summary>
    /// Waits one frame so every manager has run its Start before the world is built.
    /// </summary>
    private IEnumerator StartMap()
    {
        yield return null;

        if (Game.IN_SAVE_LOAD_GAME)
        {
            // Yielding the LoadMap enumerator makes this coroutine wait until LoadMap has
            // finished, including its one-frame pause, so grass, music and menus come after the
            // whole load.
            yield return LoadMap(Game.loadingSaveName);
        }
        else
        {
            GenerateMap();
        }

        GrassSpawner.instance.GenerateGrass();
        MusicManager.instance.StartMusic();
        MainGUI.instance.ShowMainMenuGUI(Game.IN_MAIN_MENU);
        // The loading screen is hidden only after every step above has run.
        LoadingGUI.instance.Show(false);
    }

    private void Update()
    {
        // The ground point is refreshed before any placement mode reads it this frame.
        UpdateMousePosition();

        // The branches follow a fixed priority; as CreateBuilding keeps only one mode active, at
        // most one of them is ever live.
        if (m_notPlacedBuilding != null)
        {
            UpdateNotPlacedBuilding();
        }
        else if (m_newTowerOrGate != null)
        {
            UpdateTowerOrGateGhost();
        }
        else if (m_wallMode)
        {
            UpdateWallPreview();
        }
    }

    #region map build

    private void GenerateMap()
    {
        // Day and night stop advancing on their own on a freshly generated map.
        Game.instance.autoChangeDayNight = false;

        m_voronoi.GenerateCells();
        // Cells are created before the hills, so CreateHills can work on them; UpdateMapPointsY
        // then moves each cell's points onto the new ground height.
        CreateCells();

        m_hillsSettings.LoadSettings(NewGameSettings.s_currentGameSettings.mapType);
        m_hillsCreator.CreateHills();
        m_cells.ForEach(x => x.UpdateMapPointsY());

        // Non-exact lookup, so the nearest cell is taken even if its polygon does not hold the
        // point and the centre cell is never null while cells exist.
        m_centerCell = GetCell(m_voronoi.transform.position, false);
        FindRings();

        m_resourcesSettings.LoadSettings();
        // Spawning comes after FindRings, so ring lookups through GetRandomCellInRadius have data.
        m_resourcesSpawner.Spawn(m_centerCell);

        UpdateAllGraphs();

        // Only x and z are moved onto the centre cell's mass centre; the camera keeps its height
        // and its target rotation.
        Vector3 cameraPosition = CameraHolder.instance.transform.position;
        cameraPosition.x = m_centerCell.massCenter.x;
        cameraPosition.z = m_centerCell.massCenter.z;
        CameraHolder.instance.Load(cameraPosition, CameraHolder.instance.targetRotation);

        onNewMapGenerated?.Invoke();

        if (Game.TUTORIAL_ENABLED)
        {
            TutorialGUI.instance.SetStage(new TutorialBuildCastle());
        }
    }

    /// <summary>
    /// Every cell is set up on its site before any is created, because Create finds neighbours
    /// through the map points that all cells share.
    /// </summary>
    private void CreateCells()
    {
        foreach (VoronoiPoint point in m_voronoi.points)
        {
            // Every Voronoi point gets a MapPoint before any cell exists, since cells work with
            // these shared points.
            point.gameObject.AddComponent<MapPoint>().SetCylinderPref(m_cylinderPrefab);
        }

        foreach (VoronoiSite site in m_voronoi.sites)
        {
            // A site with fewer than three points has no polygon, so no cell is made for it.
            if (site.points.Count < 3)
            {
                continue;
            }
            MapCell cell = Instantiate(m_cellPrefab, transform).GetComponent<MapCell>();
            cell.Init(site);
            cell.SetMap(this);
            cell.name = "cell " + cell.id;
            m_cells.Add(cell);
        }

        foreach (MapCell cell in m_cells)
        {
            // Run in a second pass, once every cell is in m_cells and set up on its site.
            cell.Create();
            cell.CreateTowerPoints();
        }
    }

    /// <summary>
    /// Ring number of each cell, in edge steps from the centre cell the resources are spread around.
    /// </summary>
    private void FindRings()
    {
        m_ringOfCell.Clear();
        Queue<MapCell> queue = new Queue<MapCell>();
        // Breadth-first walk over edgeNeighbors starting at the centre with ring 0.
        m_ringOfCell.Add(m_centerCell, 0);
        queue.Enqueue(m_centerCell);
        while (queue.Count > 0)
        {
            MapCell cell = queue.Dequeue();
            foreach (WallCreator neighbor in cell.edgeNeighbors)
            {
                MapCell next = (MapCell)neighbor;
                if (!m_ringOfCell.ContainsKey(next))
                {
                    // The first visit to a cell in breadth-first order is along a shortest path,
                    // so its ring is its parent's plus one. Example: centre 0, its edge neighbours
                    // 1, their unvisited neighbours 2. A cell that cannot be reached gets no ring.
                    m_ringOfCell.Add(next, m_ringOfCell[cell] + 1);
                    queue.Enqueue(next);
                }
            }
        }
    }

    /// <summary>
    /// Buildings skip their own graph updates while a save loads, and a new terrain changes every
    /// node, so the whole map is updated at once.
    /// </summary>
    private void UpdateAllGraphs()
    {
        Vector3 center = m_voronoi.transform.position;
        // The bounds are a box size by size on the ground and 200 high around the Voronoi centre;
        // with a side of 256 that is 256 x 200 x 256.
        AstarPath.active.UpdateGraphs(new Pathfinding.GraphUpdateObject(new Bounds(center, new Vector3(size, 200f, size))));
    }

    #endregion

    #region cells

    public MapCell GetCell(int id)
    {
        // Linear search over m_cells; gives null when no cell has the id.
        return m_cells.Find(x => x.id == id);
    }

    public MapCell GetCellWithId(int id)
    {
        // Same lookup as GetCell(int).
        return GetCell(id);
    }

    /// <summary>
    /// The cell of the nearest site holds the point. With exact, a point outside every cell (off
    /// the map) gives null.
    /// </summary>
    public MapCell GetCell(Vector3 pos, bool exact = true)
    {
        MapCell closest = null;
        float closestDistance = float.MaxValue;
        foreach (MapCell cell in m_cells)
        {
            // Squared ground distance is enough to compare, and skips the square root.
            float distance = DistanceXZ2(cell.position, pos);
            if (distance < closestDistance)
            {
                closest = cell;
                closestDistance = distance;
            }
        }

        // Returned at once when not exact, when there are no cells, or when the nearest cell's
        // polygon really holds the point.
        if (!exact || closest == null || closest.IsPointInVoronoiCell(pos))
        {
            return closest;
        }
        // When the nearest cell's polygon misses the point, only its neighbours are tried before
        // giving up with null.
        foreach (WallCreator neighbor in closest.neighbors)
        {
            MapCell cell = (MapCell)neighbor;
            if (cell.IsPointInVoronoiCell(pos))
            {
                return cell;
            }
        }
        return null;
    }

    public MapCell GetCellFirstCheckNeighboursAndSelf(MapCell cell, Vector3 pos)
    {
        if (cell != null)
        {
            // Tries the given cell and its neighbours first, which is cheap while the point moves
            // little from frame to frame.
            if (cell.IsPointInVoronoiCell(pos))
            {
                return cell;
            }
            foreach (WallCreator neighbor in cell.neighbors)
            {
                MapCell neighborCell = (MapCell)neighbor;
                if (neighborCell.IsPointInVoronoiCell(pos))
                {
                    return neighborCell;
                }
            }
        }
        // Fallback is non-exact, so unlike GetCell(pos) this returns the nearest cell even off the
        // map; it is null only when there are no cells.
        return GetCell(pos, false);
    }

    /// <summary>
    /// Nearest cell by edge steps from cell that holds a resource of haveResources and none of
    /// excludeResources.
    /// </summary>
    public MapCell GetCellsWithResourcesAsClosestByNeighbour(MapCell cell, ResourceType haveResources, ResourceType excludeResources)
    {
        // The start cell is marked visited at once and is never itself returned.
        List<MapCell> visited = new List<MapCell> { cell };
        Queue<MapCell> queue = new Queue<MapCell>();
        queue.Enqueue(cell);
        while (queue.Count > 0)
        {
            foreach (WallCreator neighbor in queue.Dequeue().edgeNeighbors)
            {
                MapCell next = (MapCell)neighbor;
                if (visited.Contains(next))
                {
                    continue;
                }
                visited.Add(next);
                // A blocked or non-matching cell is not returned but is still enqueued, so the
                // search goes on through it. The first match in breadth-first order has the fewest
                // edge steps; ties go by neighbour order.
                if (!next.blocked && next.HaveResource(haveResources) != null && next.HaveResource(excludeResources) == null)
                {
                    return next;
                }
                queue.Enqueue(next);
            }
        }
        return null;
    }

    /// <summary>
    /// A random open cell whose ring around the centre cell lies between minRadius and maxRadius,
    /// holding a resource of filter (NONE: any) and none of exclude.
    /// </summary>
    public MapCell GetRandomCellInRadius(int minRadius, int maxRadius, ResourceType filter, ResourceType exclude, List<MapCell> filterCells = null)
    {
        List<MapCell> result = new List<MapCell>();
        foreach (KeyValuePair<MapCell, int> pair in m_ringOfCell)
        {
            MapCell cell = pair.Key;
            // Both bounds are inclusive: minRadius 2 and maxRadius 3 accept rings 2 and 3 only.
            // Blocked cells are dropped.
            if (pair.Value < minRadius || pair.Value > maxRadius || cell.blocked)
            {
                continue;
            }
            // Cells listed in filterCells are left out of the draw.
            if (filterCells != null && filterCells.Contains(cell))
            {
                continue;
            }
            if (filter != ResourceType.NONE && cell.HaveResource(filter) == null)
            {
                continue;
            }
            if (exclude != ResourceType.NONE && cell.HaveResource(exclude) != null)
            {
                continue;
            }
            result.Add(cell);
        }
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to Count
        // - 1 can come out; no candidate gives null.
        return result.Count > 0 ? result[UnityEngine.Random.Range(0, result.Count)] : null;
    }

    public List<MapCell> GetBlockedCells()
    {
        return m_cells.FindAll(x => x.blocked);
    }

    public VoronoiPoint GetVoronoiPoint(int id)
    {
        return m_voronoi.points.Find(x => x.id == id);
    }

    public void RemoveCell(MapCell cell)
    {
        m_cells.Remove(cell);
    }

    public void SetCurrentCell(MapCell cell)
    {
        m_currentCell = cell;
    }

    public void SetSelectedCell(MapCell cell)
    {
        m_selectedCell = cell;
    }

    public float GetNextCellExploreTime()
    {
        return m_cellExploreTime;
    }

    public bool IsPointInCapturedArea(Vector3 pos)
    {
        // Exact lookup, so a point off the map counts as outside the captured area.
        MapCell cell = GetCell(pos);
        return cell != null && cell.captured;
    }

    public void ShowCaptureArea(bool flag)
    {
        m_capturedArea.gameObject.SetActive(flag);
    }

    /// <summary>
    /// Border points of the captured area carry a torch; points that are now inside lose theirs.
    /// </summary>
    public void UpdateTorches()
    {
        foreach (MapCell cell in m_capturedArea.cells)
        {
            foreach (MapPoint point in cell.mapPoints)
            {
                // A point is on the border when any cell sharing it is not captured.
                bool onBorder = point.cells.Exists(x => !x.captured);
                if (onBorder && !point.haveTorch && !point.haveTower)
                {
                    // The torch faces outward, from the cell's mass centre toward the point,
                    // flattened to the ground.
                    Vector3 aim = point.transform.position - cell.massCenter;
                    aim.y = 0;
                    point.AddTorch(Instantiate(m_torchPrefab), aim);
                }
                else if (!onBorder)
                {
                    point.RemoveTorch();
                }
            }
        }
    }

    public void ChopTreesUnderBuilding(Vector3 position)
    {
        // Every cell checks the position, since a footprint can reach over cell edges.
        m_cells.ForEach(x => x.ChopTreesUnderBuilding(position));
    }

    public void RemoveTrees(GameObject obj, Bounds bounds)
    {
        m_cells.ForEach(x => x.RemoveTreesInBounds(obj, bounds));
    }

    public void ResetForestSelection()
    {
        m_cells.ForEach(x => x.ResetForestSelection());
    }

    #endregion

    #region buildings

    public void AddAliveBuilding(BaseBuilding building)
    {
        // Adding the same building twice leaves one entry; any castle added becomes the main
        // target.
        if (!m_buildings.Contains(building))
        {
            m_buildings.Add(building);
        }
        if (building.type == BuildingType.CASTLE)
        {
            m_mainTarget = building;
        }
    }

    public void RemoveAliveBuilding(BaseBuilding building)
    {
        m_buildings.Remove(building);
    }

    public void AddDeadBuilding(BaseBuilding building)
    {
        if (!m_deadBuildings.Contains(building))
        {
            m_deadBuildings.Add(building);
        }
    }

    public void RemoveDeadBuilding(BaseBuilding building)
    {
        m_deadBuildings.Remove(building);
    }

    public BaseBuilding GetMainTarget()
    {
        return m_mainTarget;
    }

    public BaseBuilding GetBuildingWithID(int id, bool includeDead = false)
    {
        // Alive buildings are searched first; dead ones only when includeDead is set and nothing
        // alive matched.
        BaseBuilding building = m_buildings.Find(x => x.id == id);
        if (building == null && includeDead)
        {
            building = m_deadBuildings.Find(x => x.id == id);
        }
        return building;
    }

    public List<BaseBuilding> GetBuildingsByType(BuildingType type)
    {
        return m_buildings.FindAll(x => x.type == type);
    }

    /// <summary>
    /// A type counts as listed when its value is true. A null filter takes every type, a null
    /// exclude drops none.
    /// </summary>
    public List<BaseBuilding> GetBuildingsInRadius(Vector3 position, float radius, Dictionary<BuildingType, bool> filter, Dictionary<BuildingType, bool> exclude)
    {
        List<BaseBuilding> result = new List<BaseBuilding>();
        bool listed;
        foreach (BaseBuilding building in m_buildings)
        {
            // Example: filter {TOWER: true} keeps only towers; with {TOWER: false} even towers
            // fail, because a type needs a true value to pass.
            if (filter != null && !(filter.TryGetValue(building.type, out listed) && listed))
            {
                continue;
            }
            if (exclude != null && exclude.TryGetValue(building.type, out listed) && listed)
            {
                continue;
            }
            // Full 3D distance with a strict test, so a building exactly radius away is left out.
            if (Vector3.Distance(position, building.position) < radius)
            {
                result.Add(building);
            }
        }
        return result;
    }

    public List<BaseBuilding> GetBuildingsInScreenRect(Rect rect)
    {
        // Keeps the player's non-wall buildings whose centre projects into the screen rectangle;
        // Rect.Contains tests only x and y of the projected point.
        return m_buildings.FindAll(x => !x.isWall && x.faction == Factions.PLAYER && rect.Contains(MyCamera.instance.camera.WorldToScreenPoint(x.position)));
    }

    public List<BaseBuilding> GetBuildingsWaitBuilder()
    {
        // Player buildings that are not built, not dead, not in the middle of building and have no
        // builder on the way.
        return m_buildings.FindAll(x => x.faction == Factions.PLAYER && !x.isBuild && !x.dead && !x.inBuildingProcess && !x.haveBuilderInWay);
    }

    /// <summary>
    /// A built building with room for one more resident, or null.
    /// </summary>
    public BaseBuilding GetBuildingsWithFreePlace()
    {
        // First match in m_buildings order, not the nearest.
        return m_buildings.Find(x => x.isBuild && !x.dead && x.HaveFreePlace());
    }

    public List<Tower> GetTowers()
    {
        List<Tower> towers = new List<Tower>();
        foreach (BaseBuilding building in m_buildings)
        {
            // The cast needs every building flagged as tower or gate to be a Tower, as in
            // CreateBuilding.
            if (building.isTower || building.isGate)
            {
                towers.Add((Tower)building);
            }
        }
        return towers;
    }

    public void ShowMarketBonusRadius()
    {
        GetBuildingsByType(BuildingType.MARKET).ForEach(x => ((Market)x).ShowBonusRadius());
    }

    public void HideMarketBonusRadius()
    {
        GetBuildingsByType(BuildingType.MARKET).ForEach(x => ((Market)x).HideBonusRadius());
    }

    /// <summary>
    /// Queues a corner cut for each wall that ends inside the tower's footprint and marks walls
    /// lying wholly inside it for removal; the cells apply them in ApplyCuts.
    /// </summary>
    public void CutWallsWithTower(Tower tower, List<BaseWallSegment> walls)
    {
        // The footprint is taken in the tower's local space, centred on its origin, so it stays
        // axis-aligned however the tower is turned.
        Vector3 footprint = new Vector3(tower.m_combatSizeX, 0f, tower.m_combatSizeZ);
        foreach (BaseWallSegment wall in walls)
        {
            Vector3 start = tower.transform.InverseTransformPoint(wall.start);
            Vector3 end = tower.transform.InverseTransformPoint(wall.end);
            // Strict tests, so an end lying exactly on the footprint edge counts as outside.
            bool startInside = Mathf.Abs(start.x) < footprint.x / 2f && Mathf.Abs(start.z) < footprint.z / 2f;
            bool endInside = Mathf.Abs(end.x) < footprint.x / 2f && Mathf.Abs(end.z) < footprint.z / 2f;

            // A wall wholly under the tower is only flagged here; ApplyCuts does the removal.
            if (startInside && endInside)
            {
                wall.deleteOnApplyCuts = true;
                continue;
            }

            List<Vector3> cuts = HandyFunctions.IntersectionOfLineSegmentWithAxisAlignedBox(start, end, Vector3.zero, footprint, true);
            // Only a wall with one end inside and a single crossing is cut. A wall that passes
            // through with both ends outside is left as it is.
            if (cuts.Count == 1 && (startInside || endInside))
            {
                Vector3 cut = tower.transform.TransformPoint(cuts[0]);
                // The part kept runs from the outside end to the crossing. Example: with a 4 by 4
                // footprint, a wall from the local centre to x = 6 is cut at x = 2 and kept from
                // there to its end.
                wall.cell.AddWallCut(wall, startInside ? cut : wall.start, startInside ? wall.end : cut, true);
            }
        }
    }

    public void OnDayBegin()
    {
        // Buildings are told by index, so the list is read as it is at each step.
        m_gatesOpened = true;
        for (int i = 0; i < m_buildings.Count; i++)
        {
            m_buildings[i].OnDayBegin();
        }
    }

    public void OnNightBegin()
    {
        m_gatesOpened = false;
        for (int i = 0; i < m_buildings.Count; i++)
        {
            m_buildings[i].OnNightBegin();
        }
    }

    #endregion

    #region mouse and placement

    public void ResetPrevMousePosition()
    {
        // The position cache keys only on the screen position, so anything that moves the camera
        // under a still mouse must set this flag.
        m_mousePositionDirty = true;
    }

    /// <summary>
    /// The ground point is taken on the floor; agents may also stand on walkable walls and towers.
    /// </summary>
    private void UpdateMousePosition()
    {
        // No raycast while the mouse has not moved and nothing marked the position dirty.
        if (!m_mousePositionDirty && Input.mousePosition == m_prevMouseScreenPosition)
        {
            return;
        }
        m_mousePositionDirty = false;
        m_prevMouseScreenPosition = Input.mousePosition;

        Ray ray = MyCamera.instance.camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // When the ray misses the floor, the previous ground point stays.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask(Consts.LAYER_FLOOR)))
        {
            m_mousePosition = hit.point;
        }
        // The second ray also takes walkable walls and towers, so its hit can be higher than
        // m_mousePosition.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask(Consts.LAYER_FLOOR, Consts.LAYER_GRAPH_WALKABLE, Consts.LAYER_AGENT_WALKABLE)))
        {
            m_mousePositionForAgents = hit.point;
        }
    }

    /// <summary>
    /// Walls are placed edge by edge from a preview; towers and gates snap to points; any other
    /// building becomes a ghost under the mouse.
    /// </summary>
    public void CreateBuilding(BuildingType type)
    {
        // Clearing both ghosts first, and with them wall mode, keeps only one placement mode
        // alive.
        DestroyNotPlacedBuilding();
        DestroyTowerOrGateGhost();

        if (type == BuildingType.WOOD_FENCE || type == BuildingType.WOOD_WALL || type == BuildingType.STONE_WALL)
        {
            m_wallMode = true;
            m_wallType = type;
            // Wall mode makes no ghost; it shows the edge colliders of captured cells for
            // UpdateWallPreview to hover.
            m_capturedArea.cells.ForEach(x => x.ShowWallSegmentColliders(true));
            return;
        }

        BaseBuilding building = CreateGhost(type);
        if (building.isTower || building.isGate)
        {
            m_newTowerOrGate = (Tower)building;
            if (building.isGate)
            {
                m_capturedArea.ShowGatePoints(true);
            }
            else
            {
                m_capturedArea.ShowTowerPoints(true);
            }
        }
        else
        {
            m_notPlacedBuilding = building;
        }
    }

    private BaseBuilding CreateGhost(BuildingType type)
    {
        // GetBuilding returns the GameObject of a new building of the type.
        BaseBuilding building = BuildingManager.instance.GetBuilding(type).GetComponent<BaseBuilding>();
        building.position = m_mousePosition;
        // The ghost is taken out of the selection pick before anyone is told it exists.
        SetGhostLayer(building, true);
        onNewBuildingCreated?.Invoke(building);
        return building;
    }

    /// <summary>
    /// A ghost's collision box lies off the selection's ray mask (it still finds the buildings it
    /// overlaps), so the pick under the mouse never takes a ghost; placing puts it back.
    /// </summary>
    private static void SetGhostLayer(BaseBuilding building, bool ghost)
    {
        building.GetColliderForCollision().gameObject.layer = ghost ? Consts.LAYER_ONLY_BUILDINGS_COLLISIONS_INT : Consts.LAYER_BUILDINGS_COLLISIONS_INT;
    }

    public void DestroyNotPlacedBuilding()
    {
        if (m_notPlacedBuilding != null)
        {
            ResetForestSelection();
            Destroy(m_notPlacedBuilding.gameObject);
            m_notPlacedBuilding = null;
            onNewBuildingDestroyed?.Invoke();
        }
        // The rotation state and indicator are reset even when no ghost existed.
        m_rotatingGhost = false;
        m_rotationIndicator.Hide();

        // Cancelling a building also leaves wall mode, so CreateBuilding and a right click both
        // end the wall preview.
        if (m_wallMode)
        {
            HideWallPreview();
            m_capturedArea.cells.ForEach(x => x.HideWallSegmentColliders());
            m_wallMode = false;
        }
    }

    public void DestroyTowerOrGateGhost()
    {
        if (m_newTowerOrGate != null)
        {
            Destroy(m_newTowerOrGate.gameObject);
            m_newTowerOrGate = null;
            // Both tower points and gate points are hidden, whichever of the two was shown.
            m_capturedArea.HideTowerPoints();
            m_capturedArea.ShowGatePoints(false);
            onNewBuildingDestroyed?.Invoke();
        }
    }

    /// <summary>
    /// The castle goes into the centre cell the resources were spread around; other buildings need
    /// a captured cell. A press fixes the spot, dragging turns the building, the release places it.
    /// </summary>
    private void UpdateNotPlacedBuilding()
    {
        BaseBuilding building = m_notPlacedBuilding;
        // A right click drops the ghost and ends this frame's handling.
        if (Input.GetMouseButtonDown(1))
        {
            DestroyNotPlacedBuilding();
            return;
        }

        if (Input.GetKeyDown(KeyBindings.GetKeyCode(InputAction.ROTATE_BUILDING_R)))
        {
            building.transform.Rotate(Vector3.up, m_rotationStep);
        }
        if (Input.GetKeyDown(KeyBindings.GetKeyCode(InputAction.ROTATE_BUILDING_L)))
        {
            building.transform.Rotate(Vector3.up, -m_rotationStep);
        }

        // While turning, the position stays where the press fixed it; only the facing follows the
        // mouse.
        if (!m_rotatingGhost)
        {
            Vector3 position = m_mousePosition;
            if (building.isFixedPlace)
            {
                ResourcePlace place = ResourceManager.instance.GetFreeResourcePlaceNearPosition(m_mousePosition);
                // A fixed-place building jumps to a free resource place near the mouse only when
                // that place is meant for its type; otherwise it follows the mouse.
                if (place != null && place.buildingType == building.type)
                {
                    position = place.position;
                }
            }
            building.position = building.GetPositionForBuilding(position);
        }

        MapCell cell = GetCellFirstCheckNeighboursAndSelf(m_currentCell, building.position);
        // Moving into another cell clears the trees selected under the ghost in the old cell
        // before the new cell marks its own.
        if (cell != m_ghostCell)
        {
            ResetForestSelection();
            m_ghostCell = cell;
        }
        if (cell != null)
        {
            cell.SelectTreesUnderBuildings(building);
        }

        bool canPlace = CanPlace(building, cell);
        if (canPlace)
        {
            building.GhostMaterial();
        }
        else
        {
            building.GhostCantPlaceMaterial();
        }

        // A press only starts turning when the spot is valid and the pointer is not over the GUI.
        if (Input.GetMouseButtonDown(0) && canPlace && !MainGUI.instance.IsOverGUI())
        {
            m_rotatingGhost = true;
            m_rotationIndicator.Show(building);
        }

        if (m_rotatingGhost)
        {
            Vector3 aim = m_mousePosition - building.position;
            aim.y = 0;
            // The mouse must be more than one unit from the centre to set a facing, so a press
            // without a drag keeps the current rotation.
            if (aim.magnitude > 1f)
            {
                building.forward = aim;
                m_rotationIndicator.ShowDirrection(aim);
            }
            if (Input.GetMouseButtonUp(0))
            {
                m_rotatingGhost = false;
                m_rotationIndicator.Hide();
                // The check runs again on release, since money or the spot may have changed during
                // the drag.
                if (CanPlace(building, cell))
                {
                    PlaceNotPlacedBuilding(cell);
                }
            }
        }
    }

    private bool CanPlace(BaseBuilding building, MapCell cell)
    {
        if (cell == null || cell.blocked)
        {
            return false;
        }
        // For a castle: refused once a start cell exists or away from the centre cell. For
        // anything else: refused in a cell that is not captured.
        if (building.type == BuildingType.CASTLE ? (m_startCell != null || cell != m_centerCell) : !cell.captured)
        {
            return false;
        }
        // The building is shown the resource colliders it overlaps (a fishing house finds its lake).
        foreach (BaseResource res in cell.GetResources(ResourceType.ALL_RES))
        {
            // This runs before the area check below, so the building has been shown the resource
            // colliders it overlaps before it is tested.
            res.colliders.FindAll(c => c.bounds.Intersects(building.GetColliderForCollision().bounds)).ForEach(c => building.CanCollideWithThisCollider(c));
        }
        if (!cell.IsColliderInBuildingArea(building.GetColliderForCollision()) || !building.CanBeBuildOnThisSurface(cell) || !building.SpecialBuildCheck())
        {
            return false;
        }
        // A producer needs a free resource of its kind in the cell (a farm its herd, a mine its rock).
        ResourceBuilding producer = building.GetComponent<ResourceBuilding>();
        if (producer != null && !cell.HavePlaceForResourceBuilding(producer.type))
        {
            return false;
        }
        if (!ResourceManager.instance.CanBuyBuilding(building.type))
        {
            return false;
        }
        // Walls are ignored here. Both directions are tested, because a small building lying
        // wholly inside a big one has none of its corners in the small one; only its centre in the
        // big one gives it away.
        foreach (BaseBuilding other in cell.buildings)
        {
            if (!other.isWall && (Overlaps(building, other) || Overlaps(other, building)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when the centre or a corner of a's footprint lies in b's footprint.
    /// </summary>
    private static bool Overlaps(BaseBuilding a, BaseBuilding b)
    {
        // The centre is tested first, then the four corners.
        if (b.IsPointInCombatSize(a.position))
        {
            return true;
        }
        // x and z step over -1 and 1 only, giving the corners at (±sizeX/2, 0, ±sizeZ/2) in a's
        // local space.
        for (int x = -1; x <= 1; x += 2)
        {
            for (int z = -1; z <= 1; z += 2)
            {
                if (b.IsPointInCombatSize(a.transform.TransformPoint(new Vector3(x * a.m_combatSizeX / 2f, 0f, z * a.m_combatSizeZ / 2f))))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Placing the castle makes its cell the start cell and captures it before Castle.Place, which
    /// creates the start workers there.
    /// </summary>
    private void PlaceNotPlacedBuilding(MapCell cell)
    {
        BaseBuilding building = m_notPlacedBuilding;
        // Cleared before Place, so Update stops treating the building as a ghost.
        m_notPlacedBuilding = null;
        bool isCastle = building.type == BuildingType.CASTLE;

        if (isCastle)
        {
            // The start cell is set, explored and captured before Place runs.
            m_startCell = cell;
            cell.Explore();
            cell.Capture();
        }

        // Placing puts the collision box back on the layer the selection ray sees.
        SetGhostLayer(building, false);
        building.Place(cell);
        onNewBuildingPlaced?.Invoke(building);

        if (isCastle)
        {
            onCastlePlaced?.Invoke();
        }
    }

    /// <summary>
    /// A tower snaps to the nearest corner of the captured area and turns along its walls; a gate
    /// snaps to a gate point on a walled edge and takes the gate type of that wall.
    /// </summary>
    private void UpdateTowerOrGateGhost()
    {
        if (Input.GetMouseButtonDown(1))
        {
            DestroyTowerOrGateGhost();
            return;
        }

        Tower tower = m_newTowerOrGate;
        MapCell cell = null;
        List<WallSegmentCollider> segments = null;

        if (tower.isGate)
        {
            // Only active gate points within the snap radius of the mouse count.
            GatePoint gatePoint = FindClosest(GatePointsManger.instance.gatePoints.FindAll(x => x.active), x => x.position);
            if (gatePoint != null)
            {
                // When the gate point needs another gate type, the ghost is swapped for one of
                // that type. No destroyed event is raised for the old ghost; CreateGhost raises
                // created for the new one.
                if (gatePoint.GetGateType() != tower.type)
                {
                    Destroy(tower.gameObject);
                    tower = (Tower)CreateGhost(gatePoint.GetGateType());
                    m_newTowerOrGate = tower;
                }
                WallSegmentCollider segment = WallSegmentCollider.GetWallSegmentCollider(gatePoint.mapPointA.transform, gatePoint.mapPointB.transform);
                tower.gatePoint = gatePoint;
                tower.wallSegmentCollider = segment;
                tower.edgeId = segment.edgeId;
                // The edge from A to B turned 90 degrees about the vertical, so the gate faces
                // across the wall line.
                Vector3 aim = Quaternion.Euler(0, 90, 0) * (segment.B.position - segment.A.position);
                aim.y = 0;
                tower.position = gatePoint.position;
                tower.forward = aim;
                cell = segment.mapCell;
            }
        }
        else
        {
            List<MapPoint> points = new List<MapPoint>();
            // A point shared by several captured cells appears more than once; FindClosest still
            // gives the same nearest point.
            m_capturedArea.cells.ForEach(x => points.AddRange(x.mapPoints));
            MapPoint point = FindClosest(points.FindAll(x => !x.haveTower), x => x.transform.position);
            if (point != null)
            {
                // The tower belongs to the first captured cell holding its point.
                cell = point.cells.Find(x => x.captured);
                segments = WallSegmentCollider.GetWallSegmentColliders(point.transform).FindAll(x => x.HaveWall());
                // The walls' aims run from this corner, as the tower's Rotate button sets them.
                segments.ForEach(x => x.SetCenter(point.transform));
                Vector3 aimToCell = cell.massCenter - point.transform.position;
                aimToCell.y = 0;
                Vector3 position;
                Vector3 forward;
                HandyFunctions.GetNewTowerRotationAccordingToWalls(segments, aimToCell.normalized, point.transform.position, aimToCell.normalized, out position, out forward);
                tower.mapPoint = point.gameObject;
                tower.position = position;
                tower.forward = forward;
            }
        }

        // With nothing to snap to, the ghost follows the mouse and cell stays null, so it cannot
        // be placed.
        if (cell == null)
        {
            tower.position = m_mousePosition;
        }

        bool canPlace = cell != null && tower.canBePlaced && ResourceManager.instance.CanBuyBuilding(tower.type);
        if (canPlace)
        {
            tower.GhostMaterial();
        }
        else
        {
            tower.GhostCantPlaceMaterial();
        }

        // Towers and gates are placed on the press, with no drag to turn them, unlike ordinary
        // buildings.
        if (canPlace && Input.GetMouseButtonDown(0) && !MainGUI.instance.IsOverGUI())
        {
            PlaceTowerOrGate(tower, cell, segments);
        }
    }

    private T FindClosest<T>(List<T> items, Func<T, Vector3> position) where T : class
    {
        T closest = null;
        // Starts at the squared snap radius, so only items nearer than that can win; none gives
        // null.
        float closestDistance = m_snapDistance * m_snapDistance;
        foreach (T item in items)
        {
            float distance = DistanceXZ2(position(item), m_mousePosition);
            if (distance < closestDistance)
            {
                closest = item;
                closestDistance = distance;
            }
        }
        return closest;
    }

    private void PlaceTowerOrGate(Tower tower, MapCell cell, List<WallSegmentCollider> segments)
    {
        // The ghost reference and the point markers are cleared first, so Update stops handling
        // this tower.
        m_newTowerOrGate = null;
        m_capturedArea.HideTowerPoints();
        m_capturedArea.ShowGatePoints(false);

        SetGhostLayer(tower, false);
        tower.Place(cell);

        List<BaseWallSegment> walls;
        // A gate cuts the walls on its own edge; a tower cuts the walls that meet at its map point
        // and opens doors toward them.
        if (tower.isGate)
        {
            walls = cell.GetWallsOnEdge(tower.edgeId);
        }
        else
        {
            walls = WallsAnalyzer.instance.GetWalls(tower.mapPoint.GetComponent<MapPoint>(), false);
            tower.UpdateShownDoors(segments);
        }
        CutWallsWithTower(tower, walls);
        // Every cell applies its queued cuts, since a wall from CutWallsWithTower may belong to
        // any cell.
        m_cells.ForEach(x => x.ApplyCuts(tower));
        // On-wall positions lying under the tower's footprint are removed.
        OnWallPositionsManager.instance.DestroyOverlapingWithQuadOnWallPositions(tower.transform, tower.m_combatSizeX, tower.m_combatSizeZ);
        tower.SavePositionAndDirection();

        onNewBuildingPlaced?.Invoke(tower);
    }

    /// <summary>
    /// Hovering a free edge of a captured cell shows the wall ghost with its price; a click builds
    /// it, and the next edge can be chosen at once.
    /// </summary>
    private void UpdateWallPreview()
    {
        if (Input.GetMouseButtonDown(1))
        {
            DestroyNotPlacedBuilding();
            return;
        }

        WallSegmentCollider hovered = null;
        // The sphere cast starts 5 units above the ground point, so edges near the mouse are
        // found.
        foreach (WallSegmentCollider segment in WallSegmentCollider.GetWallSegmentCollidersFromSphereCast(m_mousePosition + Vector3.up * 5f))
        {
            // The edge already previewed counts even though the preview stands on it; other edges
            // count only while they have no wall.
            if (segment != null && (segment == m_wallPreviewCollider || !segment.HaveWall()))
            {
                hovered = segment;
                break;
            }
        }

        // The preview is rebuilt only when the hovered edge changes, not every frame.
        if (hovered != m_wallPreviewCollider)
        {
            HideWallPreview();
            if (hovered != null)
            {
                m_wallPreviewCollider = hovered;
                List<BaseWallSegment> preview = hovered.mapCell.ShowEdgeWallPreview(hovered.A, hovered.B, m_wallType, true);
                // The preview walls are ghosts too, so the selection pick never takes them.
                preview.ForEach(x => SetGhostLayer(x, true));
                m_wallPriceGUI.Show(preview);
            }
        }

        // The price GUI decides whether the wall can be afforded.
        if (m_wallPreviewCollider != null && m_wallPriceGUI.canBePlaced && Input.GetMouseButtonDown(0) && !MainGUI.instance.IsOverGUI())
        {
            MapCell cell = m_wallPreviewCollider.mapCell;
            List<BaseWallSegment> walls = cell.BuildEdgeWall(m_wallPreviewCollider);
            walls.ForEach(x => SetGhostLayer(x, false));
            // Clearing the preview edge lets the next hovered free edge show a new preview at
            // once.
            m_wallPreviewCollider = null;
            m_wallPriceGUI.Hide();

            // Towers standing on this cell's points have their walls cut again around them.
            List<Tower> towers = GetTowers().FindAll(x => x.mapPoint != null && cell.HavePoint(x.mapPoint));
            cell.RecutWallSegementsIfHaveTowersOnThem(towers, -1);
            // A tower's doors open toward the walls now beside it, as for a tower placed onto walls, and its graph takes them in.
            towers.FindAll(x => x.isTower).ForEach(x =>
            {
                x.UpdateShownDoors(WallSegmentCollider.GetWallSegmentColliders(x.mapPoint.transform).FindAll(s => s.HaveWall()));
                x.UpdateGraph();
            });
            walls.ForEach(x => onNewBuildingPlaced?.Invoke(x));
        }
    }

    private void HideWallPreview()
    {
        if (m_wallPreviewCollider != null)
        {
            // The cell hides the preview walls of that edge.
            m_wallPreviewCollider.mapCell.HideEdgeWallPreview(m_wallPreviewCollider.A, m_wallPreviewCollider.B);
            m_wallPreviewCollider = null;
        }
        // The price GUI is hidden even when no preview edge was set.
        m_wallPriceGUI.Hide();
    }

    #endregion

    #region save

    /// <summary>
    /// Writes saves/name.json (map and agents), name_voronoi.bytes, name.terrain and
    /// name_settings.bytes. The save indicator is shown for saves the player did not start.
    /// </summary>
    public void Save(string saveName, bool showIndicator)
    {
        if (showIndicator)
        {
            MainGUI.instance.ShowSaveIndicator(true);
        }

        string jsonPath = HandyFunctions.SavePath(saveName, JSON_SAVE_ENDING);
        // The save folder is made if it does not exist.
        Directory.CreateDirectory(Path.GetDirectoryName(jsonPath));

        SaveFile saveFile = new SaveFile();
        saveFile.map = new MapSave();
        saveFile.map.Init(m_capturedArea.cells, m_cells);
        saveFile.map.m_showCaptureArea = Game.instance.showCaptureArea;
        saveFile.agents = new JsonSave();
        saveFile.agents.Init();
        // Map and agents go into one JSON body; any existing file of the name is written over.
        File.WriteAllText(jsonPath, JsonUtility.ToJson(saveFile));

        m_voronoi.Save(saveName);
        TerrainSaver.instance.Save(saveName);
        NewGameSettings.SaveSettings(saveName);

        if (showIndicator)
        {
            // WaitForSecondsRealtime ignores the time scale, so the indicator goes away after one
            // real second even while the game is paused.
            StartCoroutine(HideSaveIndicator());
        }
    }

    private IEnumerator HideSaveIndicator()
    {
        yield return new WaitForSecondsRealtime(1f);
        MainGUI.instance.ShowSaveIndicator(false);
    }

    /// <summary>
    /// Keeps GameSettings.AUTOSAVES_COUNT saves, writing over a missing slot first, else the oldest.
    /// </summary>
    public void AutoSave()
    {
        // No autosave in the main menu or while there is no living castle.
        if (Game.IN_MAIN_MENU || m_mainTarget == null || m_mainTarget.dead)
        {
            return;
        }

        // Example with three slots: autosave_1 and autosave_2 exist and autosave_3 does not, so
        // autosave_3 is written. When all exist, the slot with the oldest write time is taken;
        // with no slots at all, the name stays autosave_1.
        string saveName = AUTOSAVE_NAME + 1;
        DateTime oldest = DateTime.MaxValue;
        for (int i = 1; i <= GameSettings.AUTOSAVES_COUNT; i++)
        {
            string path = HandyFunctions.SavePath(AUTOSAVE_NAME + i, JSON_SAVE_ENDING);
            if (!File.Exists(path))
            {
                saveName = AUTOSAVE_NAME + i;
                break;
            }
            DateTime time = File.GetLastWriteTime(path);
            if (time < oldest)
            {
                oldest = time;
                saveName = AUTOSAVE_NAME + i;
            }
        }

        Save(saveName, true);
    }

    public static void DeleteSave(string saveName)
    {
        // The same four endings Save writes; files that do not exist are skipped.
        string[] endings = { JSON_SAVE_ENDING, Voronoi.VORONOI_SAVE_ENDING, TerrainSaver.TERRAIN_SAVE_ENDING, SETTINGS_SAVE_ENDING };
        foreach (string ending in endings)
        {
            string path = HandyFunctions.SavePath(saveName, ending);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }

    #endregion

    #region load

    /// <summary>
    /// Restores the world in dependency order: cells and terrain, resources, captured cells, gate
    /// points, the tax (before workers change the mood), buildings, walls, then agents one frame
    /// after they are created so their Start has run. Placing buildings buys them again, so the
    /// resources are restored last.
    /// </summary>
    private IEnumerator LoadMap(string saveName)
    {
        bool fromResources = Game.IN_MAIN_MENU_LOAD;
        // A main menu load reads a TextAsset from Resources; any other load reads the JSON file
        // from the save folder.
        string json = fromResources ? (Resources.Load(MAIN_MENU_SAVE_FOLDER + saveName) as TextAsset).text : File.ReadAllText(HandyFunctions.SavePath(saveName, JSON_SAVE_ENDING));
        SaveFile saveFile = JsonUtility.FromJson<SaveFile>(json);
        MapSave mapSave = saveFile.map;

        m_voronoi.Load(saveName);
        // The cells are rebuilt from the loaded Voronoi just as for a new map, before terrain and
        // heights are applied.
        CreateCells();
        if (fromResources)
        {
            // The main menu terrain is a raw height table kept beside the save in Resources.
            TerrainSaver.instance.Load(ReadHeights((Resources.Load(MAIN_MENU_SAVE_FOLDER + saveName + MAIN_MENU_TERRAIN_ENDING) as TextAsset).bytes));
        }
        else
        {
            TerrainSaver.instance.Load(saveName);
        }
        // The hill map that ground checks read is drawn from the restored heights, as after a terrain edit.
        TerrainHillMapCam.instance.EnableCam();

        // Heights are paired with cells by index, so cells must be created in the order they were
        // saved; only the shorter of the two counts is used.
        for (int i = 0; i < m_cells.Count && i < mapSave.cellsHeights.Count; i++)
        {
            m_cells[i].height = mapSave.cellsHeights[i];
            m_cells[i].UpdateMapPointsY();
        }

        LoadResources(mapSave);

        // Each saved captured cell is explored and captured as the castle's cell is when placed.
        foreach (int id in mapSave.capturedCellsID)
        {
            MapCell cell = GetCell(id);
            cell.Explore();
            cell.Capture();
        }
        m_startCell = GetCell(mapSave.startCellID);

        foreach (GatePointSave2 gatePointSave in mapSave.gatePoints)
        {
            LoadGatePoint(gatePointSave);
        }

        TaxManager.instance.Load(mapSave.taxManagerSave);

        List<BuildingSave> buildingSaves = new List<BuildingSave>();
        buildingSaves.AddRange(mapSave.buildings);
        buildingSaves.AddRange(mapSave.churches);
        buildingSaves.AddRange(mapSave.militaryBuildings);
        buildingSaves.AddRange(mapSave.neutralSpawns);
        buildingSaves.AddRange(mapSave.markets);
        buildingSaves.AddRange(mapSave.siegeWorkshops);
        buildingSaves.AddRange(mapSave.towers);
        // The building lists are loaded in a fixed order, with towers last.
        buildingSaves.ForEach(x => LoadBuilding(x));
        // Castle.Place leaves the build menu to the loader.
        if (GetBuildingsByType(BuildingType.CASTLE).Count > 0)
        {
            if (!Game.TUTORIAL_ENABLED)
                BuildingsGUI.instance.OnCastlePlaced();
            else
                BuildingsGUI.instance.HideCastleButton();
        }

        LoadWalls(mapSave.walls);
        // Graphs are updated once, after every building and wall is in.
        UpdateAllGraphs();

        JsonSave agentsSave = saveFile.agents;
        List<Agent> agents = new List<Agent>();
        List<AgentSave> agentSaves = new List<AgentSave>();
        // Workers are created first through WorkerManager, so the first entries of agents and
        // agentSaves line up.
        foreach (WorkerSave workerSave in agentsSave.workers)
        {
            agents.Add(WorkerManager.instance.CreateWorker(workerSave.position.V));
            agentSaves.Add(workerSave);
        }
        agentSaves.AddRange(agentsSave.combatAgents);
        agentSaves.AddRange(agentsSave.neutrals);
        // The loop starts after the workers. Example: 2 workers, 3 combat agents and 1 neutral
        // give 6 saves; indices 2 to 5 are made from the prefab whose agent type matches.
        for (int i = agents.Count; i < agentSaves.Count; i++)
        {
            GameObject prefab = m_agentPrefabs.Find(x => x.GetComponent<Agent>().agentType == agentSaves[i].type);
            agents.Add(Instantiate(prefab, agentSaves[i].position.V, Quaternion.Euler(0, agentSaves[i].rotation, 0)).GetComponent<Agent>());
        }
        List<TowerSiege> sieges = new List<TowerSiege>();
        foreach (TowerSiegeSave siegeSave in agentsSave.towerSieges)
        {
            sieges.Add(TowerSiegeManager.instance.GetTowerSiege(siegeSave.type).GetComponent<TowerSiege>());
        }

        // One frame passes so the new agents and sieges run Start before Load.
        yield return null;

        OnWallPositionsManager.instance.UpdateAllPositionsGraphNode();
        // agents and agentSaves share indices, as do sieges and towerSieges.
        for (int i = 0; i < agents.Count; i++)
        {
            agents[i].Load(agentSaves[i]);
        }
        for (int i = 0; i < sieges.Count; i++)
        {
            sieges[i].Load(agentsSave.towerSieges[i]);
        }
        mapSave.formations.ForEach(x => FormationManager.instance.CreateFormation().Load(x));
        // Church agents are restored after all agents exist.
        mapSave.churches.ForEach(x => ((Church)x.loadedBuilding).LoadRessurectedAgents(x));

        // Every modifier finds its parent id before saved modifier data is matched to it.
        LevelModifier.allModifiers.ForEach(x => x.FindParentId());
        foreach (LevelModifierSave modifierSave in mapSave.levelModifiers)
        {
            LevelModifier modifier = LevelModifier.GetModifierWithParentId(modifierSave.parentId);
            if (modifier != null)
            {
                modifier.Load(modifierSave);
            }
        }

        // Saves are made by day, whose length the live game set at the last dusk, before dawn raised the wave.
        EnemyManager enemyManager = EnemyManager.instance;
        // Example: a save at wave 5 sets wave 4 for UpdateCurrDayTime, then wave 5 again; Max
        // keeps wave 1 from dropping to 0.
        enemyManager.wave = Mathf.Max(1, mapSave.m_wave - 1);
        Game game = Game.instance;
        game.UpdateCurrDayTime();
        enemyManager.wave = mapSave.m_wave;
        enemyManager.baseWaveDanger = mapSave.m_baseWaveDanger;
        enemyManager.waveDanger = mapSave.m_waveDanger;
        enemyManager.nextAttackAngle = mapSave.m_attackAngle;
        enemyManager.radius = mapSave.m_attackRadius;
        enemyManager.Load(mapSave.enemyManagerSave);

        game.currentDayTime = mapSave.m_currentDayTime;
        game.useCustomSunMoonAngle = mapSave.m_useCustomSunMoodAngle;
        if (mapSave.m_useCustomSunMoodAngle)
        {
            game.customSunMoonAngle = mapSave.m_customSunMoonAngle;
        }
        game.showCaptureArea = mapSave.m_showCaptureArea;
        game.disableInputAndGUI = mapSave.m_disableInputAndGUI;
        CameraHolder.instance.Load(mapSave.m_cameraPosition.V, mapSave.m_cameraRotation);

        // The resources are set last, after placing buildings has spent them again.
        ResourceManager.instance.Load(mapSave.resourceManagerSave);
        game.UpdateStats();

        // The load flags are cleared so later map work runs as in a normal game.
        Game.IN_SAVE_LOAD_GAME = false;
        Game.IN_SCENE_LOAD = false;
        Game.IN_MAIN_MENU_LOAD = false;

        onMapLoaded?.Invoke();
    }

    private static float[,] ReadHeights(byte[] bytes)
    {
        using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
        {
            // The table is two Int32 values, rows then columns, followed by rows times columns
            // Single values, row by row, read little-endian by BinaryReader. A 2 by 3 table takes
            // 8 + 24 = 32 bytes.
            int rows = reader.ReadInt32();
            int columns = reader.ReadInt32();
            float[,] heights = new float[rows, columns];
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    heights[y, x] = reader.ReadSingle();
                }
            }
            return heights;
        }
    }

    private void LoadResources(MapSave mapSave)
    {
        foreach (ForestSave forestSave in mapSave.forests)
        {
            Forest forest = Instantiate(m_forestPrefab).GetComponent<Forest>();
            TreesGenerator.instance.LoadTreesData(forest, forestSave.trees);
            forest.Init(GetCell(forestSave.cellID));
        }
        // The instance count is updated once, after all forests are loaded.
        TreesGenerator.instance.UpdateInstanceCount();

        List<ResourceSave> resourceSaves = new List<ResourceSave>();
        resourceSaves.AddRange(mapSave.resources);
        resourceSaves.AddRange(mapSave.lakes);
        resourceSaves.AddRange(mapSave.terrainSlopes);
        foreach (ResourceSave resourceSave in resourceSaves)
        {
            // A resource that CreateResource does not make (null) is skipped without loading its
            // save.
            GameObject resource = m_resourcesSpawner.CreateResource(resourceSave.type, GetCell(resourceSave.cellID), resourceSave.position.V, true);
            if (resource != null)
            {
                resource.GetComponent<BaseResource>().Load(resourceSave);
            }
        }
    }

    private void LoadGatePoint(GatePointSave2 save)
    {
        GameObject A = GetVoronoiPoint(save.pointAID).gameObject;
        GameObject B = GetVoronoiPoint(save.pointBID).gameObject;
        GatePoint gatePoint = GatePointsManger.instance.AddGatePoint(A, B, false);
        gatePoint.LoadID(save.id);
        gatePoint.hiden = save.hiden;
        // The gate point is added to every cell that has the edge A–B, each with that cell's own
        // edge id.
        foreach (MapCell cell in m_cells)
        {
            if (cell.HaveEdge(A, B))
            {
                cell.AddGatePoint(gatePoint, cell.GetEdgeId(A.transform, B.transform));
            }
        }
    }

    /// <summary>
    /// Neutral dens are spawned as resources, every other building comes from the building prefabs.
    /// The level goes first, since a level change resets the health that Load then restores.
    /// </summary>
    private void LoadBuilding(BuildingSave save)
    {
        // Neutral spawns are made through the resource spawner in their cell; other saves come
        // from BuildingManager by type.
        GameObject obj = save is NeutralsSpawnSave
            ? m_resourcesSpawner.CreateResource(ResourceType.NEUTRALS_EASY, GetCell(save.cellId), save.position.V, true)
            : BuildingManager.instance.GetBuilding(save.type);
        BaseBuilding building = obj.GetComponent<BaseBuilding>();
        // The position is set before the level and state are loaded.
        building.transform.position = save.position.V;
        building.LoadLvl(save.levelType);
        building.Load(save);
    }

    /// <summary>
    /// Neighbour pointers need every wall (and gate) of the save, and the on-wall positions must
    /// exist before a wall is built, so the walls are restored in passes.
    /// </summary>
    private void LoadWalls(List<WallSave> saves)
    {
        // First pass: every wall is created in its cell, so walls lines up index by index with
        // saves.
        List<BaseWallSegment> walls = saves.ConvertAll(x => GetCell(x.cellId).AddWallSegment(x));
        for (int i = 0; i < walls.Count; i++)
        {
            // Second pass: next and previous pointers are resolved against the complete list.
            walls[i].LoadNextPrevPointers(saves[i], walls);
        }
        for (int i = 0; i < walls.Count; i++)
        {
            BaseWallSegment wall = walls[i];
            // Third pass: each wall is built at once, placed and sized before its on-wall
            // positions are loaded.
            wall.StartBuilding(true);
            wall.Place(wall.cell);
            wall.UpdateSize();
            wall.LoadOnWallPositions(saves[i]);
            // A wall saved with zero health takes damage and is hidden; any other wall gets its
            // saved building progress.
            if (saves[i].health == 0f)
            {
                wall.TakeDamage(new DamageData(1f));
                wall.HideEnded();
            }
            else
            {
                wall.SetBuildingPercent(saves[i].buildingProgress);
            }
        }

        // The positions are sorted before neighbour links are loaded, then links and zones are
        // rebuilt over the whole set.
        OnWallPositionsManager.instance.SortAfterLoad();
        for (int i = 0; i < walls.Count; i++)
        {
            walls[i].LoadOnWallPositionsNeighbour(saves[i]);
        }
        OnWallPositionsManager.instance.RebuildCharacterWallPositionLinks();
        OnWallPositionsManager.instance.UpdateZones();
    }

    #endregion

    /// <summary>
    /// Squared distance on the ground plane, ignoring y; used only for comparisons.
    /// </summary>
    private static float DistanceXZ2(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dz = a.z - b.z;
        return dx * dx + dz * dz;
    }

    public static Map instance { get { return m_instance; } }

    public List<MapCell> cells { get { return m_cells; } }

    public List<BaseBuilding> buildings { get { return m_buildings; } }

    public CapturedArea capturedArea { get { return m_capturedArea; } }

    public Terrain terrain { get { return m_terrain; } }

    /// <summary>
    /// Side length of the Voronoi area, used for the bounds of UpdateAllGraphs.
    /// </summary>
    public int size { get { return m_voronoi.sideSize; } }

    public MapCell startCell { get { return m_startCell; } }

    public bool gatesOpened { get { return m_gatesOpened; } }

    public Vector3 mousePosition { get { return m_mousePosition; } }

    public Vector3 mousePositionForAgents { get { return m_mousePositionForAgents; } }

    public BaseBuilding notPlacedBuilding { get { return m_notPlacedBuilding; } }

    public Tower newTowerOrGate { get { return m_newTowerOrGate; } }
}
