/*
 * Represents one cell of a Voronoi-based map. The outline comes from vertex objects, either handed
 * over by Init or gathered by FindPoints. Create turns that outline into several polygons: the raw
 * polygon, one inset by m_borderOffset, and rounded versions of both. From these it builds a fan
 * mesh and a ring-shaped selection mesh. The cell then answers point, circle and collider
 * containment queries against a chosen polygon. It keeps its alive and dead buildings mirrored
 * into Map.instance, holds resources and an optional forest, and tracks exploration and capture.
 * Create's steps must run in order, because bounds, meshes and the mass centre all read lists
 * written by the smoothing steps before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The cell derives from WallCreator, which supplies the fields used here but not declared: the
/// vertex object list, neighbour lists, building lists and mass centre. ExecuteInEditMode makes
/// Start run in the editor too, which is why Start checks Application.isPlaying before building
/// anything.
/// </summary>
[ExecuteInEditMode]
public class MapCell : WallCreator
{
  /// <summary>
  /// Handler types for the three events raised by AddAliveBuilding, RemoveAliveBuilding and
  /// BlockAttackers.
  /// </summary>
  public delegate void OnAliveBuildingAdded(BaseBuilding building);

  public delegate void OnAliveBuildingRemoved(BaseBuilding building);

  public delegate void OnUnderAttack(bool isUnderAttack);

  /// <summary>
  /// Selects which outline GetAreaPoints returns. OUTSIDE is the raw vertex positions, INSIDE is
  /// the polygon inset by m_borderOffset, and the ROUNDED values are the same two outlines with
  /// arcs in place of corners.
  /// </summary>
  public enum CellAreaType
  {
    OUTSIDE,
    INSIDE,
    OUTSIDE_ROUNDED,
    INSIDE_ROUNDED
  }

  /// <summary>
  /// Editor display switches. The only one this class writes is m_drawWallZoneColor, which
  /// SetWallZoneColor turns on.
  /// </summary>
  [Space(20)]
  [SerializeField]
  private bool m_drawGizmos = true;
  [SerializeField]
  private bool m_drawFindPointsRaidus = true;
  [SerializeField]
  private bool m_drawPolygon = true;
  [SerializeField]
  private bool m_drawSmoothPolygon = true;
  [SerializeField]
  private bool m_drawCirclesAndLines = true;
  [SerializeField]
  private bool m_drawRoundedPoints = true;
  [SerializeField]
  private bool m_drawWallZoneColor;

  [Space(10)]
  [Space(10)]
  [SerializeField]
  private float m_findPointsRadius = 1f;
  [SerializeField]
  private float m_roundedRadius = 1;
  [SerializeField]
  private float m_borderOffset = 0.3f; //насколько спрямлять улицу между вершинами. 0.5 - значит по половине
  [SerializeField]
  private int m_roundSegments = 3; //количество сегментов на сглаживание
  [Space(20)]
  [SerializeField]
  bool m_testWithWater = false;

  [Space(10)]
  [SerializeField]
  private Material m_grassFilter_mat;
  [SerializeField]
  private Material m_resourceHighlight_mat;
  [SerializeField]
  private Material m_terrainEditorSetHeightEmpty_mat;

  [Space(10)]
  [SerializeField]
  private MeshRenderer m_outsideMeshRenderer;
  [SerializeField]
  private MeshRenderer m_insideMeshRenderer;
  [SerializeField]
  private MeshRenderer m_selectionMeshRenderer;

  [Space(10)]
  [SerializeField]
  private GameObject m_towerPoint_prefab;

  /// <summary>
  /// Spawned at the mass centre by NeutralsCleared.
  /// </summary>
  [SerializeField]
  private GameObject m_neutralsBonus_prefab;

  /// <summary>
  /// точки вершин без округления
  /// </summary>
  [Space(10)]
  [SerializeField][HideInInspector] private List<Vector3> m_outsidePoints = new List<Vector3>();

  /// <summary>
  /// точки вершин, смещенные внутрь клетки
  /// </summary>
  [SerializeField][HideInInspector] private List<Vector3> m_insidePoints = new List<Vector3>();
  /// <summary>
  /// Все точки на вершинах после округления. Если округления нет, то будут равны текущим
  /// </summary>
  [SerializeField][HideInInspector] private List<Vector3> m_roundedInsidePoints = new List<Vector3>();
  /// <summary>
  /// Все точки на вершинах после округления. Если округления нет, то будут равны текущим
  /// </summary>
  [SerializeField][HideInInspector] private List<Vector3> m_roundedOutsidePoints = new List<Vector3>();

  /// <summary>
  /// Все точки на вершинах после округления. Если округления нет, то будут равны текущим
  /// </summary>
  [SerializeField][HideInInspector] private List<Vector3> m_roundedSelectionPoints = new List<Vector3>();

  /// <summary>
  /// Looked up by Create. It is null until then, so outsideMesh can only be read after Create.
  /// </summary>
  private MeshFilter m_outsideMeshFilter;

  /// <summary>
  /// Refilled by FindRoundedPoints with the shifted edge lines and arc centres of both rounded
  /// outlines. They are cleared only once per FindRounedPoints call, so they hold the data of both
  /// outlines together.
  /// </summary>
  private List<KeyValuePair<Vector3, Vector3>> m_debugLines = new List<KeyValuePair<Vector3, Vector3>>();
  private List<Vector3> m_debugCirclePoints = new List<Vector3>();

  /// <summary>
  /// Random half-transparent colour chosen by ChangeColor.
  /// </summary>
  [SerializeField]
  [HideInInspector]
  private Color m_color = Color.clear;
  private Color m_wallZoneColor = Color.white;
  /// <summary>
  /// -1 means the cell has no wall zone yet. The id is set through wallZoneId.
  /// </summary>
  private int m_wallZoneId = -1;

  /// <summary>
  /// Вершины, которые обрабатывает алгоритм Вороного, создают игровые объекты, содержащих скрипт MapPoint
  /// </summary>
  private List<MapPoint> m_mapPoints = new List<MapPoint>();
  private List<MapPoint> m_mapPointsWithAddPoint = new List<MapPoint>();

  /// <summary>
  /// список всех ресурсов в клетке (камни, железо, гербы и тд.)
  /// </summary>
  private List<BaseResource> m_resources = new List<BaseResource>();

  /// <summary>
  /// Set by Create or SetMap. AddExploreTime reads it without a null check, so one of those must
  /// run first.
  /// </summary>
  private Map m_map;

  /// <summary>
  /// Polygon area of the raw outline, computed in TempVertObjectsToVertex. It stays -1 until then.
  /// </summary>
  [SerializeField]
  private float m_space = -1;

  private bool m_selected = false;
  /// <summary>
  /// Capture only sets this flag once the cell is explored.
  /// </summary>
  private bool m_captured = false;
  private bool m_explored = false;
  //может быть исследована если все соседние клетки исследованы
  //при старте игры все клетки не исследуемы, кроме центральной
  private bool m_canBeExplored = false;

  /// <summary>
  /// блокируются при сильном нападении и захвате
  /// </summary>
  private bool m_blocked = false;

  /// <summary>
  /// блокируются при сильном нападении и захвате
  /// </summary>
  private bool m_blockedAttackers = false;

  /// <summary>
  /// Accumulated by AddExploreTime and compared against the map's threshold there.
  /// </summary>
  private float m_currentExploreTime = 0;

  /// <summary>
  /// Holds the horizontal extents only: world x is kept in the x components and world z in the y
  /// components, with z left at zero. A size.x of 0 is treated as "not computed yet" by GetBounds,
  /// GetRandomPoint and GetPositionForResource.
  /// </summary>
  Bounds m_bounds;

  /// <summary>
  /// Assigned once by SetForest. Most forest helpers below do nothing while it is null.
  /// </summary>
  private Forest m_forest;

  /// <summary>
  /// Raised after the building lists change, and raised by BlockAttackers with the new flag value.
  /// </summary>
  public event OnAliveBuildingAdded onAliveBuildingAdded;
  public event OnAliveBuildingRemoved onAliveBuildingRemoved;
  public event OnUnderAttack onUnderAttack;

  /// <summary>
  /// One entry per vertex, filled by CreateTowerPoints.
  /// </summary>
  private List<TowerPoint> m_towerPoints = new List<TowerPoint>();
  [SerializeField]
  private Transform m_towerPointsHolder;

  /// <summary>
  /// Distance from the mass centre to the farthest raw vertex, found by FindCenter.
  /// </summary>
  private float m_maxDistanceToPoint = 1;

  /// <summary>
  /// Default level that UpdateMapPointsY pushes to vertices. The height setter changes it.
  /// </summary>
  private float m_height = 6f;

  private WildAnimalSpawner m_animalSpawner;

  protected override void OnDrawGizmos()
  {
  }

  public void GizmosDrawInsidePolygon(Color color)
  {
  }

  protected override void OnDrawGizmosSelected()
  {
  }

  /// <summary>
  /// Cells prepared through Init skip Create here, so whoever called Init must run Create itself.
  /// In the editor nothing is built at Start.
  /// </summary>
  public override void Start()
  {
    base.Start();
    if (Application.isPlaying && !m_inited)
    {
      Create();
    }
  }

  /// <summary>
  /// Marks a cell whose vertices came from a VoronoiSite. While it is set, FindPoints keeps the
  /// current vertex list instead of searching by radius.
  /// </summary>
  bool m_inited = false;
  /// <summary>
  /// Moves the cell to the site position and adopts the site's vertex objects, registering this
  /// cell with each MapPoint. It loads the site id through the base class. A site that is not
  /// closed leaves the cell blocked. Init must come before Create, since Create reads the vertex
  /// list this fills.
  /// </summary>
  public void Init(VoronoiSite site)
  {
    m_inited = true;

    transform.position = site.position;
    foreach (VoronoiPoint point in site.points)
    {
      m_tempPointObjects.Add(point.gameObject);
      MapPoint mapPoint = point.GetComponent<MapPoint>();
      mapPoint.AddCell(this);
    }

    LoadID(site.id);

    m_blocked = !site.isClosed;
  }

  /// <summary>
  /// The order matters. DoAllTransformation fills the inset, rounded and centre data.
  /// TempVertObjectsToVertex appends the raw points without clearing them first. FindBounds reads
  /// the rounded inset points in play mode. Both meshes use the mass centre. The OUTSIDE mesh is
  /// written to both the inside and outside filters, then INSIDE_ROUNDED overwrites the inside one.
  /// The result is a raw-outline outside mesh and a rounded inset inside mesh.
  /// </summary>
  public void Create()
  {
    DoAllTransformation();
    TempVertObjectsToVertex();
    FindBounds();
    FindNeighbors();

    CreateRoundedMesh(CellAreaType.OUTSIDE);
    CreateRoundedMesh(CellAreaType.INSIDE_ROUNDED);

    CreateSelectionMesh();
    ShowSelection(false);
    m_outsideMeshRenderer.enabled = false;
    m_outsideMeshFilter = transform.Find("outsideMesh").GetComponent<MeshFilter>();

    m_map = Map.instance;

    // Appends one MapPoint per vertex in sorted order. firstPoint and mapPoints read this list.
    m_tempPointObjects.ForEach(x => m_mapPoints.Add(x.GetComponent<MapPoint>()));
  }

  /// <summary>
  /// Every other cell touching any of this cell's vertices becomes a neighbour, each added once.
  /// Only those that also share two consecutive vertices go into m_edgeNeighbors. A cell meeting
  /// this one at a single corner counts as a neighbour but not as an edge neighbour.
  /// </summary>
  private void FindNeighbors()
  {
    foreach (GameObject site in m_tempPointObjects)
    {
      List<MapCell> cells = site.GetComponent<MapPoint>().GetNeighbors(this);
      foreach (MapCell cell in cells)
      {
        if (!m_neighbors.Contains(cell))
        {
          m_neighbors.Add(cell);
          if (HaveEdgeWithCell(cell))
          {
            m_edgeNeighbors.Add(cell);
          }
        }
      }
    }
  }

  /// <summary>
  /// Appends every child of the "tempVertices" child object as a vertex, without clearing the list
  /// first.
  /// </summary>
  private void FindTempVertObjects()
  {
    foreach (Transform tempVertex in transform.Find("tempVertices"))
    {
      m_tempPointObjects.Add(tempVertex.gameObject);
    }
  }

  private void TempVertObjectsToVertex()
  {
    for (int i = 0; i < m_tempPointObjects.Count; i++)
    {
      m_outsidePoints.Add(m_tempPointObjects[i].transform.position);
    }
    // Uses the just-appended raw points, so it must follow the vertex sort.
    m_space = HandyFunctions.AreaOfAPolygon(m_outsidePoints);
  }

  /// <summary>
  /// NaN acts as "no value yet", so the first point always sets all four extents. With no points,
  /// the bounds stay NaN. In play mode only the rounded inset outline is measured; in the editor
  /// the raw vertices are.
  /// </summary>
  private void FindBounds()
  {
    Vector2 min = new Vector2(Single.NaN, Single.NaN);
    Vector2 max = new Vector2(Single.NaN, Single.NaN);

    if (Application.isPlaying)
    {
      for (int i = 0; i < m_roundedInsidePoints.Count; i++)
      {
        if (Single.IsNaN(min.x) || m_roundedInsidePoints[i].x < min.x)
        {
          min.x = m_roundedInsidePoints[i].x;
        }
        if (Single.IsNaN(min.y) || m_roundedInsidePoints[i].z < min.y)
        {
          min.y = m_roundedInsidePoints[i].z;
        }

        if (Single.IsNaN(max.x) || m_roundedInsidePoints[i].x > max.x)
        {
          max.x = m_roundedInsidePoints[i].x;
        }
        if (Single.IsNaN(max.y) || m_roundedInsidePoints[i].z > max.y)
        {
          max.y = m_roundedInsidePoints[i].z;
        }
      }
    }
    else
    {
      for (int i = 0; i < m_tempPointObjects.Count; i++)
      {
        if (Single.IsNaN(min.x) || m_tempPointObjects[i].transform.position.x < min.x)
        {
          min.x = m_tempPointObjects[i].transform.position.x;
        }
        if (Single.IsNaN(min.y) || m_tempPointObjects[i].transform.position.z < min.y)
        {
          min.y = m_tempPointObjects[i].transform.position.z;
        }

        if (Single.IsNaN(max.x) || m_tempPointObjects[i].transform.position.x > max.x)
        {
          max.x = m_tempPointObjects[i].transform.position.x;
        }
        if (Single.IsNaN(max.y) || m_tempPointObjects[i].transform.position.z > max.y)
        {
          max.y = m_tempPointObjects[i].transform.position.z;
        }
      }
    }

    // Assigning a Vector2 to a Vector3 puts world z into the y component. Every later reader of
    // m_bounds treats min.y and max.y as z.
    m_bounds.min = min;
    m_bounds.max = max;
  }

  /// <summary>
  /// Same extent search as the editor branch of FindBounds, run over the raw vertices every call.
  /// The result is returned without being cached, so it covers the full outline even in play mode,
  /// where m_bounds only covers the rounded inset.
  /// </summary>
  public Bounds GetFullBounds()
  {
    Bounds bounds = new Bounds();
    Vector2 min = new Vector2(Single.NaN, Single.NaN);
    Vector2 max = new Vector2(Single.NaN, Single.NaN);

    for (int i = 0; i < m_tempPointObjects.Count; i++)
    {
      if (Single.IsNaN(min.x) || m_tempPointObjects[i].transform.position.x < min.x)
      {
        min.x = m_tempPointObjects[i].transform.position.x;
      }
      if (Single.IsNaN(min.y) || m_tempPointObjects[i].transform.position.z < min.y)
      {
        min.y = m_tempPointObjects[i].transform.position.z;
      }

      if (Single.IsNaN(max.x) || m_tempPointObjects[i].transform.position.x > max.x)
      {
        max.x = m_tempPointObjects[i].transform.position.x;
      }
      if (Single.IsNaN(max.y) || m_tempPointObjects[i].transform.position.z > max.y)
      {
        max.y = m_tempPointObjects[i].transform.position.z;
      }
    }
    bounds.min = min;
    bounds.max = max;
    return bounds;
  }

  /// <summary>
  /// The inset must come first, because rounding reads m_insidePoints.
  /// </summary>
  public void Smooth()
  {
    FindOffsetPoints();
    FindRounedPoints();
  }

  /// <summary>
  /// A building already in the list is ignored, so the map registration and the event happen once
  /// per building. Wall segments keep their current parent. Every other building is moved under the
  /// cell.
  /// </summary>
  public void AddAliveBuilding(BaseBuilding building)
  {
    if (m_aliveBuildings.Contains(building))
    {
      return;
    }
    
    m_aliveBuildings.Add(building);
    Map.instance.AddAliveBuilding(building);

    if (!(building is BaseWallSegment))
    {
      building.transform.SetParent(transform);
    }
    
    if (onAliveBuildingAdded != null)
    {
      onAliveBuildingAdded(building);
    }
  }
  /// <summary>
  /// No membership check: Map.instance is told to remove the building and the event fires even if
  /// the building was never added here.
  /// </summary>
  public void RemoveAliveBuilding(BaseBuilding building)
  {
    m_aliveBuildings.Remove(building);
    Map.instance.RemoveAliveBuilding(building);

    if (onAliveBuildingRemoved != null)
    {
      onAliveBuildingRemoved(building);
    }
  }

  public void AddDeadBuilding(BaseBuilding building)
  {
    m_deadBuildings.Add(building);
    Map.instance.AddDeadBuilding(building);
  }
  public void RemoveDeadBuilding(BaseBuilding building)
  {
    m_deadBuildings.Remove(building);
    Map.instance.RemoveDeadBuilding(building);
  }

  public List<BaseBuilding> buildings { get { return m_aliveBuildings; } }

  /// <summary>
  /// Defaults to the rounded raw outline, which is slightly smaller than the raw Voronoi polygon at
  /// the corners.
  /// </summary>
  public bool IsPointInCell(Vector3 point, CellAreaType areaType = CellAreaType.OUTSIDE_ROUNDED)
  {
    return IsPointInArea(point, areaType);
  }

  /// <summary>
  /// Tests the raw outline with its sharp corners.
  /// </summary>
  public bool IsPointInVoronoiCell(Vector3 point)
  {
    return IsPointInArea(point, CellAreaType.OUTSIDE);
  }

  /// <summary>
  /// For each edge of the rounded inset outline, including the closing edge from last to first, it
  /// finds the point nearest the circle centre. It returns false as soon as one is closer than
  /// radius. Only clearance from edges is measured. Whether the centre lies inside is left to the
  /// caller, as CheckPosition does with IsPointInArea beforehand.
  /// </summary>
  public bool IsCircleInBuildingArea(Vector3 position, float radius)
  {
    for (int i = 0; i < m_roundedInsidePoints.Count; i++)
    {
      Vector3 pointA = m_roundedInsidePoints[i % m_roundedInsidePoints.Count];
      Vector3 pointB = m_roundedInsidePoints[(i + 1) % m_roundedInsidePoints.Count];

      Vector2 pointOfintersect = HandyFunctions.NearestPointOnLine(HandyFunctions.XYZtoXY(pointA), HandyFunctions.XYZtoXY(pointB), HandyFunctions.XYZtoXY(position), true, false);
      float dist = Vector2.Distance(pointOfintersect, HandyFunctions.XYZtoXY(position));
      if (Vector2.Distance(pointOfintersect, HandyFunctions.XYZtoXY(position)) < radius)
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// A box passes when all four corners of its footprint, taken at local height 0, are inside the
  /// rounded inset. Spheres and capsules pass when a circle of their radius around the transform
  /// position keeps clear of every edge. Any other collider type passes without a test.
  /// </summary>
  public bool IsColliderInBuildingArea(Collider collider)
  {
    if (collider is BoxCollider)
    {
      BoxCollider box = collider as BoxCollider;

      Vector3 scale = collider.transform.localScale;
      Vector3 size = new Vector3(box.size.x * scale.x, box.size.y * scale.y, box.size.z * scale.z);
      List<Vector3> corners = new List<Vector3>();
      corners.Add(collider.transform.TransformPoint(new Vector3(size.x / 2, 0, size.z / 2)));
      corners.Add(collider.transform.TransformPoint(new Vector3(size.x / 2, 0, -size.z / 2)));
      corners.Add(collider.transform.TransformPoint(new Vector3(-size.x / 2, 0, size.z / 2)));
      corners.Add(collider.transform.TransformPoint(new Vector3(-size.x / 2, 0, -size.z / 2)));
      foreach (Vector3 item in corners)
      {
        if (!IsPointInArea(item, CellAreaType.INSIDE_ROUNDED))
        {
          return false;
        }
      }

    }
    else if (collider is SphereCollider)
    {
      SphereCollider sphere = collider as SphereCollider;
      if (!IsCircleInBuildingArea(collider.transform.position, sphere.radius))
      {
        return false;
      }
    }
    else if (collider is CapsuleCollider)
    {
      CapsuleCollider capsule = collider as CapsuleCollider;
      if (!IsCircleInBuildingArea(collider.transform.position, capsule.radius))
      {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// True when any registered resource reports a collision with the given one. An empty list
  /// returns false straight away.
  /// </summary>
  public bool IsCollideWithResources(BaseResource resource)
  {
    if (m_resources.Count == 0)
    {
      return false;
    }

    foreach (BaseResource res in m_resources)
    {
      if (res.IsCollideWithResource(resource))
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// For each vertex, the incoming edge and the outgoing edge are each shifted by m_borderOffset
  /// along Cross(direction, up), and the shifted lines' intersection becomes the inset vertex. Both
  /// cross products use the backward direction (previous minus current, current minus next), so
  /// both edges move to the same side. Example: an edge whose backward direction is (2,0,0) gives
  /// the cross product (0,0,2). With offset 0.3 that edge shifts by (0,0,0.3).
  /// </summary>
  public void FindOffsetPoints()
  {
    m_insidePoints.Clear();
    for (int i = 0; i < m_tempPointObjects.Count; i++)
    {
      Vector3 point1 = m_tempPointObjects[i].transform.position; //start of line
      Vector3 point2 = (i > 0 ? m_tempPointObjects[i - 1].transform.position : m_tempPointObjects[m_tempPointObjects.Count - 1].transform.position); //end of line

      Vector3 rotateOn90Deg = Vector3.Cross(point2 - point1, Vector3.up);
      KeyValuePair<Vector3, Vector3> offsetedLine1 = new KeyValuePair<Vector3, Vector3>(point1 + rotateOn90Deg.normalized * m_borderOffset, point2 + rotateOn90Deg.normalized * m_borderOffset);

      Vector3 point11 = m_tempPointObjects[i].transform.position; //start of line
      Vector3 point12 = (i < (m_tempPointObjects.Count - 1) ? m_tempPointObjects[i + 1].transform.position : m_tempPointObjects[0].transform.position); //end of line

      rotateOn90Deg = Vector3.Cross(point11 - point12, Vector3.up);
      KeyValuePair<Vector3, Vector3> offsetedLine2 = new KeyValuePair<Vector3, Vector3>(point11 + rotateOn90Deg.normalized * m_borderOffset, point12 + rotateOn90Deg.normalized * m_borderOffset);

      Vector2 pointOfIntersection = HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(offsetedLine1.Key),
                                                       HandyFunctions.XYZtoXY(offsetedLine1.Value),
                                                       HandyFunctions.XYZtoXY(offsetedLine2.Key),
                                                       HandyFunctions.XYZtoXY(offsetedLine2.Value));

      // The intersection is computed in 2D, and its y is written back as world z with height 0.
      m_insidePoints.Add(new Vector3(pointOfIntersection.x, 0, pointOfIntersection.y));
    }
  }

  /// <summary>
  /// Rounds both the inset outline and the current raw vertex positions, replacing the previous
  /// results.
  /// </summary>
  private void FindRounedPoints()
  {
    m_debugLines.Clear();
    m_debugCirclePoints.Clear();

    m_roundedInsidePoints.Clear();
    m_roundedOutsidePoints.Clear();

    FindRoundedPoints(m_insidePoints, m_roundedInsidePoints); 

    List<Vector3> outsidePoints = new List<Vector3>();
    m_tempPointObjects.ForEach(x => outsidePoints.Add(x.transform.position));
    FindRoundedPoints(outsidePoints, m_roundedOutsidePoints);
  }

  /// <summary>
  /// For each corner, both adjacent edges are shifted by m_roundedRadius, and their intersection is
  /// the arc centre. The two tangent points are the centre moved back along each edge normal. Their
  /// angles are then taken around the centre. The output is the first tangent point,
  /// m_roundSegments - 1 interior points, and the second tangent point, all appended to
  /// targetArray.
  /// </summary>
  private void FindRoundedPoints(List<Vector3> basePoints, List<Vector3> targetArray)
  {
    for (int i = 0; i < basePoints.Count; i++)
    {
      Vector3 point = basePoints[i];
      Vector3 point1 = (i > 0 ? basePoints[i - 1] : basePoints[basePoints.Count - 1]); //нам нужно оффсетить прямую относительно точки обработки на m_borderOffset. Нам нужно две точки, одна от конца сегмента, другая от начала сегмента
      Vector3 point2 = (i < basePoints.Count - 1 ? basePoints[i + 1] : basePoints[0]);

      //смотрим с какой линией будет пересекаться линия, которая входит в текущую точку и текущая точка оффсечина на m_borderOffset от точки входящей
      Vector3 rotateFirstOn90Deg = Vector3.Cross(point1 - point, Vector3.up); //центрируем точки относительно координатных осей
      KeyValuePair<Vector3, Vector3> offsetedLine1 = new KeyValuePair<Vector3, Vector3>(point + rotateFirstOn90Deg.normalized * m_roundedRadius, point1 + rotateFirstOn90Deg.normalized * m_roundedRadius);
      m_debugLines.Add(offsetedLine1);

      //смотрим с какой линией будет пересекаться линия исходящая из обрабатываемой точки и обрабатываемая точка оффсечина на m_borderOffset от точки входящей
      Vector3 rotateSecondOn90Deg = Vector3.Cross(point - point2, Vector3.up);
      KeyValuePair<Vector3, Vector3> offsetedLine2 = new KeyValuePair<Vector3, Vector3>(point + rotateSecondOn90Deg.normalized * m_roundedRadius, point2 + rotateSecondOn90Deg.normalized * m_roundedRadius);
      m_debugLines.Add(offsetedLine2);

      Vector2 pointOfIntersection = HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(offsetedLine1.Key),
                                                 HandyFunctions.XYZtoXY(offsetedLine1.Value),
                                                 HandyFunctions.XYZtoXY(offsetedLine2.Key),
                                                 HandyFunctions.XYZtoXY(offsetedLine2.Value));

      Vector3 pointOfIntersection3D = new Vector3(pointOfIntersection.x, 0, pointOfIntersection.y);
      m_debugCirclePoints.Add(pointOfIntersection3D);


      //the postion of circle center is pointOfIntersection3D, then we need to find point on the circle to move from (in plus or minus) in order to create segments of circle
      Vector3 movePoint1 = pointOfIntersection3D - rotateFirstOn90Deg.normalized * m_roundedRadius;
      Vector3 movePoint2 = pointOfIntersection3D - rotateSecondOn90Deg.normalized * m_roundedRadius;
      //from center of circle get angles of these points

      Vector3 dir1 = (movePoint1 - pointOfIntersection3D).normalized;
      Vector3 dir2 = (movePoint2 - pointOfIntersection3D).normalized;

      // Acos of x gives 0..π, and flipping the sign when z is negative extends this to the full
      // −π..π angle of each tangent direction.
      float ang1 = Mathf.Acos(dir1.x);
      float ang2 = Mathf.Acos(dir2.x);
      if (dir1.z < 0)
      {
        ang1 *= -1;
      }
      if (dir2.z < 0)
      {
        ang2 *= -1;
      }

      // The gap is folded to π or less. Example: angles 3 and −3 give 6, which becomes 2π − 6 ≈
      // 0.28.
      float angleBetween = Mathf.Abs(ang2 - ang1); //round trip calculation
      if (angleBetween >= Mathf.PI) // need to take inverse angle
      {
        angleBetween = Mathf.PI * 2 - angleBetween;
      }

      float deltaAngle = angleBetween / m_roundSegments;

      targetArray.Add(movePoint1);

      for (int roundPoint = 1; roundPoint < m_roundSegments; roundPoint++)
      {
        // Interior points step from ang1 toward smaller angles. Example: a 90° corner with 3
        // segments gives steps of π/6, so the interior points sit at ang1 − π/6 and ang1 − π/3.
        float currentAngle = ang1 - deltaAngle * roundPoint;

        targetArray.Add(pointOfIntersection3D + new Vector3(m_roundedRadius * Mathf.Cos(currentAngle), 0, m_roundedRadius * Mathf.Sin(currentAngle)));
      }
      targetArray.Add(movePoint2);
    }
  }

  private void CreateAddPoints()
  {
  }

  /// <summary>
  /// FindPoints gathers and sorts the vertices first. Smooth then builds the inset and rounded
  /// outlines from them. FindCenter reads the rounded raw outline, so it must come last.
  /// </summary>
  public void DoAllTransformation()
  {
    ChangeColor();
    FindPoints();
    ChangeColor();
    Smooth();
    FindCenter();
  }

  public void SetMap(Map map)
  {
    m_map = map;
  }

  /// <summary>
  /// Picks a random colour with alpha 0.5.
  /// </summary>
  public void ChangeColor()
  {
    m_color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 0.5f);

  }

  /// <summary>
  /// Also turns on m_drawWallZoneColor, so the zone colour is drawn from now on.
  /// </summary>
  public void SetWallZoneColor(Color val)
  {
    m_wallZoneColor = val;
    m_drawWallZoneColor = true;
  }

  /// <summary>
  /// For cells not set up through Init, it unregisters from the old vertices and collects new ones
  /// within m_findPointsRadius from the AllVerticesDrawer under the grandparent, then registers
  /// with them. That needs the cell to sit two levels below that drawer's hierarchy. Sorting runs
  /// in both cases.
  /// </summary>
  public void FindPoints()
  {
    if (!m_inited)
    {
      m_tempPointObjects.ForEach(x => x.GetComponent<MapPoint>().RemoveCell(this));
      m_tempPointObjects = transform.parent.parent.GetComponentInChildren<AllVerticesDrawer>().GetPointsInRadius(transform.position, m_findPointsRadius);
      m_tempPointObjects.ForEach(x => x.GetComponent<MapPoint>().AddCell(this));
    }
    SortVertices();
  }

  /// <summary>
  /// Each vertex is keyed by its angle, relative to Vector2.left, around the cell's own position,
  /// which makes consecutive list entries the polygon's edges. The list is rewritten in place, so
  /// every method that walks vertex pairs depends on this order.
  /// </summary>
  public void SortVertices()
  {
    //отсортируем по углу относительно центра
    List<KeyValuePair<GameObject, float>> outsidePoints = new List<KeyValuePair<GameObject, float>>();

    for (int i = 0; i < m_tempPointObjects.Count; i++)
    {
      Vector3 point = m_tempPointObjects[i].transform.position;
      float angle = HandyFunctions.AngleBetweenVector(new Vector2(point.x, point.z) - new Vector2(transform.position.x, transform.position.z), Vector2.left);

      KeyValuePair<GameObject, float> angleBetweenPoints = new KeyValuePair<GameObject, float>(m_tempPointObjects[i], angle);
      outsidePoints.Add(angleBetweenPoints);
    }

    //сортируем в направлении против часовой стрелки
    outsidePoints.Sort((x, y) =>
    {
      // Equal angles return 0. List.Sort is not stable, so two vertices in exactly the same
      // direction may end up in either order.
      if (x.Value < y.Value)
      {
        return -1;
      }
      else if (x.Value > y.Value)
      {
        return 1;
      }
      else
      {
        return 0;
      }
    });
    //записываем точки
    for (int i = 0; i < outsidePoints.Count; i++)
    {
      m_tempPointObjects[i] = outsidePoints[i].Key;
    }
  }

  /// <summary>
  /// fromSelected picks the camera: SelectedCellCam for a chosen cell, CellSelectionCam otherwise.
  /// val decides whether that camera shows or hides this cell's projection.
  /// </summary>
  public void ShowSelection(bool val, bool fromSelected = false)
  {
    m_selectionMeshRenderer.enabled = val;
    if (val) //show projection
    {
      if (fromSelected)
      {
        SelectedCellCam.instance.ShowProjection(this);
      }
      else
      {
        CellSelectionCam.instance.ShowProjection(this);
      }
    }
    else //hide projection
    {
      if (fromSelected)
      {
        SelectedCellCam.instance.HideProjection();
      }
      else
      {
        CellSelectionCam.instance.HideProjection();
      }
    }
    m_selectionMeshRenderer.enabled = false;
  }

  /// <summary>
  /// CELL_HEIGHT also stretches the inside mesh by GET_POSITION_FORE_RES_STEP (1.25) on x and z.
  /// HideInsideArea undoes that. Any other value keeps the current material but still moves the
  /// mesh to the given layer and shows it.
  /// </summary>
  public void ShowInsideArea(MapCellInsideMeshMaterial materialType, int layer)
  {
    switch (materialType)
    {
      case MapCellInsideMeshMaterial.GRASS_FILTER:
        m_insideMeshRenderer.sharedMaterial = m_grassFilter_mat;
        break;
      case MapCellInsideMeshMaterial.RESOURCE_HIGHLIGHT:
        m_insideMeshRenderer.sharedMaterial = m_resourceHighlight_mat;
        break;
      case MapCellInsideMeshMaterial.CELL_HEIGHT:
        m_insideMeshRenderer.sharedMaterial = m_terrainEditorSetHeightEmpty_mat;
        m_insideMeshRenderer.transform.localScale = new Vector3(GET_POSITION_FORE_RES_STEP, 1 , GET_POSITION_FORE_RES_STEP);
        break;
    }
    m_insideMeshRenderer.gameObject.layer = layer;
    m_insideMeshRenderer.enabled = true;
  }
  public void HideInsideArea()
  {
    m_insideMeshRenderer.transform.localScale = Vector3.one;
    m_insideMeshRenderer.enabled = false;
  }

  /// <summary>
  /// клетка была выбрана
  /// </summary>
  public void SetSelected(bool val)
  {
    ShowSelection(val, true);

    m_selected = val;
    if (val)
    {
      MainGUI.instance.ShowMapCellInfo(this);
    }
  }

  /// <summary>
  /// Клетка была исследованна столько же времени, сколько ее требуется для исследованя
  /// </summary>
  public void Explore()
  {
    m_explored = true;
    CanBeExploredAllNeighbors();
  }

  /// <summary>
  /// Клетка была захвачена
  /// </summary>
  public void Capture()
  {
    if (!m_explored)
    {
      return;
    }

    ShowSelection(false);
    m_captured = true;

    CreateAddPoints();
    Map.instance.capturedArea.AddCapturedCell(this);

    CreateWallSegmentsCollider();
    HideWallSegmentColliders();

    Map.instance.UpdateTorches();
  
  }

  /// <summary>
  /// делает все соседние клетки, на границе с которыми есть общее ребро, доступными для исследования (то есть вокруг соседней клетки) 
  /// </summary>
  private void CanBeExploredAllNeighbors()
  {
    foreach (WallCreator neighbor in m_neighbors)
    {
      MapCell neighborCell = neighbor as MapCell;
      if (HaveEdgeWithCell(neighborCell))
      {
        neighborCell.m_canBeExplored = true;
      }
    }
  }

  /// <summary>
  /// проверка на наличие ребра между клетками. Использовать для проверки, можно ли строить стену на границе. 
  /// </summary>
  private bool HaveEdgeWithCell(MapCell cell)
  {
    for (int i = 0; i < m_tempPointObjects.Count; i++)
    {
      GameObject siteA = m_tempPointObjects[i % m_tempPointObjects.Count];
      GameObject siteB = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];
      if (cell.HaveEdge(siteA, siteB))
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// The centre is the plain average of the rounded raw points, not the area centroid. Each corner
  /// contributes m_roundSegments + 1 points equally. An empty list divides by zero and gives NaN.
  /// </summary>
  private void FindCenter()
  {
    Vector3 center = Vector3.zero;
    foreach (Vector3 site in m_roundedOutsidePoints)
    {
      center += site;
    }

    m_massCenter = center / m_roundedOutsidePoints.Count;

    m_maxDistanceToPoint = 0;
    foreach (GameObject site in m_tempPointObjects)
    {
      float distance = Vector3.Distance(massCenter, site.transform.position);
      if (distance > m_maxDistanceToPoint)
      {
        m_maxDistanceToPoint = distance;
      }
    }
  }

  //создает меш на основе округленных точек
  private void CreateRoundedMesh(CellAreaType area)
  {
    List<Vector3> points = GetAreaPoints(area);

    Mesh mesh = new Mesh();
    mesh.name = "cellMesh";

    var vertices = new Vector3[points.Count + 1];
    var uv = new Vector2[points.Count + 1];

    vertices[0] = m_massCenter - transform.position;
    vertices[0].y = 0.01f;

    uv[0] = Vector2.zero;
    for (int i = 0; i < points.Count; i++)
    {
      vertices[i + 1] = points[i] - transform.position;
      vertices[i + 1].y = 0.01f; //устанавливаем высоту вершину над высотой земли, что бы избежать z - fight

      uv[i + 1] = Vector2.one;
    }
    var indices = new int[points.Count * 3];

    for (int i = 0; i < points.Count; i++)
    {
      int i1 = i;
      int i2 = (i == points.Count - 1 ? 0 : i + 1);

      indices[i * 3] = i1 + 1;
      indices[i * 3 + 1] = i2 + 1;
      indices[i * 3 + 2] = 0;
    }

    mesh.vertices = vertices;
    mesh.triangles = indices;
    mesh.uv = uv;

    // OUTSIDE goes to both filters and INSIDE_ROUNDED only to the inside one. INSIDE is assigned
    // to neither.
    if (area == CellAreaType.INSIDE_ROUNDED || area == CellAreaType.OUTSIDE)
    {
      transform.Find("insideMesh").GetComponent<MeshFilter>().mesh = mesh;
    }
    if (area == CellAreaType.OUTSIDE_ROUNDED || area == CellAreaType.OUTSIDE)
    {
      transform.Find("outsideMesh").GetComponent<MeshFilter>().mesh = mesh;
    }
  }

  #region building funcs

  /// <summary>
  /// Alive buildings only. Dead ones are kept in a separate list.
  /// </summary>
  public bool HaveBuilding(BuildingType type)
  {
    return m_aliveBuildings.FindIndex(x => x.type == type) >= 0;
  }

  public List<BaseBuilding> GetBuildings(BuildingType type)
  {
    return m_aliveBuildings.FindAll(x => x.type == type);
  }
  #endregion

  #region resources functions

  /// <summary>
  /// ResourceType is treated as bit flags, so any overlapping bit counts as a match. The first
  /// match in insertion order is returned. With checkUsed, resources marked used are skipped.
  /// </summary>
  public BaseResource HaveResource(ResourceType resource, bool checkUsed = false)
  {
    foreach (BaseResource res in m_resources)
    {
      if ((res.type & resource) > 0)
      {
        if (!checkUsed || (checkUsed && !res.used))
        {
          return res;
        }
      }
    }
    return null;
  }

  public List<BaseResource> GetResources(ResourceType resource)
  {
    List<BaseResource> results = new List<BaseResource>();
    foreach (BaseResource res in m_resources)
    {
      if ((res.type & resource) > 0)
      {
        results.Add(res);
      }
    }
    return results;
  }

  /// <summary>
  /// A building that needs no resource (0) always fits. Otherwise there must be a matching resource
  /// that is not yet used.
  /// </summary>
  public bool HavePlaceForResourceBuilding(ResourceType resource)
  {
    if (resource == 0)
    {
      return true;
    }
    return HaveResource(resource, true) != null;
  }

  #endregion resources functions

  #region forest functions

  /// <summary>
  /// срубает деревья для возможности постройки в клетке
  /// </summary>
  public void ChopTreesUnderBuilding(Vector3 buildingPos)
  {
    // All forest helpers here are no-ops without a forest, and SelectTreesUnderBuildings then
    // reports 0.
    if (m_forest != null)
    {
      m_forest.ChopTreesUnderBuilding(buildingPos);
    }
  }

  public void RemoveTreesInBounds(GameObject obj, Bounds bounds)
  {
    if (m_forest != null)
    {
      m_forest.RemoveTrees(obj, bounds);
    }
  }

    public void RemoveTreesInRadius(Vector3 pos, float radius)
  {
    if (m_forest != null)
    {
      m_forest.RemoveTrees(pos, radius);
    }
  }

    
    public int SelectTreesUnderBuildings(params BaseBuilding[] buildings)
  {
    if (m_forest != null)
    {
      return m_forest.SelectTreesUnderBuildings(buildings);
    }
    return 0;
  }

  public void ResetForestSelection()
  {
    if (m_forest != null)
    {
      m_forest.ResetSelection();
    }
  }

  /// <summary>
  /// Unlike the helpers above, this one does not check m_forest, so callers should check haveForest
  /// first.
  /// </summary>
  public Tree2 GetClosestTree(Vector3 point)
  {
    return m_forest.GetClosestTree(point);
  }
  #endregion forest functions
  
  /// <summary>
  /// Builds a ring mesh between the rounded inset outline and the rounded raw outline. Both
  /// outlines have the same point count n, since both come from the same vertices with the same
  /// segment count. Vertex 0 is the centre, 1..n is the inner ring, and n+1 repeats vertex 1.
  /// n+2..2n+1 is the outer ring, and the last vertex repeats the first outer point. The repeats
  /// give the seam its own uv. Example: a hexagon with 3 segments gives n = 24, 51 vertices and 216
  /// indices.
  /// </summary>
  public void CreateSelectionMesh()
  {
    Mesh mesh = new Mesh();
    mesh.name = "selectionMesh";

    List<Vector3> indsidePoints = GetAreaPoints(CellAreaType.INSIDE_ROUNDED);
    List<Vector3> outsidePoints = GetAreaPoints(CellAreaType.OUTSIDE_ROUNDED);

    var vertices = new Vector3[outsidePoints.Count * 2 + 1 + 2];
    var uv = new Vector2[outsidePoints.Count * 2 + 1 + 2];
    vertices[0] = m_massCenter - transform.position;
    vertices[0].y = 0.01f;

    uv[0] = Vector2.zero;

    // The outer perimeter is used to turn the running edge length into a 0..1 uv coordinate, and
    // it is also passed to the material.
    float cellSummOuterLen = 0;
    for (int i = 0; i < outsidePoints.Count; i++)
    {
      int i2 = (i == outsidePoints.Count - 1 ? 0 : i + 1);
      cellSummOuterLen += Vector3.Distance(outsidePoints[i], outsidePoints[i2]);
    }

    float currentPos = 0;
    currentPos = 0;

    for (int i = outsidePoints.Count + 1; i < (outsidePoints.Count) * 2 + 1; i++)
    {
      vertices[i + 1] = outsidePoints[i - (outsidePoints.Count + 1)] - transform.position;
      vertices[i + 1].y = 0.01f;
      currentPos += (i == outsidePoints.Count + 1 ? 0 : Vector3.Distance(vertices[i + 1], vertices[i]));

      // Outer-ring u is 1 and v is the fraction of perimeter walked so far. The closing repeat
      // vertex gets v = 1.
      uv[i + 1] = new Vector2(1, currentPos / cellSummOuterLen);
    }

    vertices[vertices.Length - 1] = vertices[outsidePoints.Count + 2];
    uv[vertices.Length - 1] = new Vector2(1, 1);

    for (int i = 0; i < indsidePoints.Count; i++)
    {
      vertices[i + 1] = indsidePoints[i] - transform.position;
      vertices[i + 1].y = 0.01f; //устанавливаем высоту вершину над высотой земли, что бы избежать z - fight
      // Each inner vertex copies the v of its matching outer vertex and uses u 0.7, so the texture
      // runs across the ring at the same perimeter position.
      uv[i + 1] = new Vector2(0.7f, uv[i + outsidePoints.Count + 2].y);
    }

    vertices[indsidePoints.Count + 1] = vertices[1];
    uv[indsidePoints.Count + 1] = new Vector2(0.7f, 1);

    var indices = new int[indsidePoints.Count * 3 * 3];

 // A fan from the centre over the inner ring. The last triangle ends at the repeat vertex n+1, so
 // no wrap is needed.
 for (int i = 0; i < indsidePoints.Count; i++)
      {
        int i1 = i;
        int i2 = i + 1;

        indices[i * 3] = i1 + 1;
        indices[i * 3 + 1] = i2 + 1;
        indices[i * 3 + 2] = 0; 
      }


    int indicper = 0;
    // Each step adds two triangles joining outer vertices i+2 and i+3 to inner vertices i−n+1 and
    // i−n+2. indicper adds 3 more per step, so each quad takes 6 indices, filling positions
    // 3n..9n.
    for (int i = outsidePoints.Count; i < (outsidePoints.Count) * 2; i++)
    {
      int i1 = i;
      int i2 = i + 1;

      int start = i * 3 + indicper;
      indicper += 3;
      indices[start] = 1 + i1 + 1;
      indices[start + 1] = 1 + i2 + 1;
      indices[start + 2] = 1 + i1 - indsidePoints.Count;

      indices[start + 3] = 1 + i2 + 1;
      indices[start + 4] = 1 + i2 - indsidePoints.Count;
      indices[start + 5] = 1 + i1 - indsidePoints.Count;
    }


    mesh.vertices = vertices;
    mesh.triangles = indices;
    mesh.uv = uv;

    m_selectionMeshRenderer.material.SetFloat("_Lenght", cellSummOuterLen);
    transform.Find("selectionMesh").GetComponent<MeshFilter>().mesh = mesh;
  }

  /// <summary>
  /// Проверка, является 2 клетхи соседними
  /// </summary>
  public bool HasNeighbour(MapCell cell)
  {
    foreach (WallCreator neighbour in m_neighbors)
    {
      if (neighbour == cell)
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Matches only the horizontal position, by exact float equality. It returns null when no vertex
  /// sits exactly there.
  /// </summary>
  public MapPoint GetMapPoint(Vector3 point)
  {
    point.y = 0;
    for (int i = 0; i < m_tempPointObjects.Count; i++)
    {
      Vector3 position = m_tempPointObjects[i].transform.position;
      position.y = 0;
      if (position.Equals(point))
      {
        return m_tempPointObjects[i].GetComponent<MapPoint>();
      }
    }
    return null;
  }

  public void UpdateMapPointsY()
  {
    foreach (GameObject point in m_tempPointObjects)
    {
      point.GetComponent<MapPoint>().UpdateY(m_height);
    }
  }

  /// <summary>
  /// Returns the vertex after the given one in sorted order, wrapping from last to first. An
  /// unknown point gives index −1, so the first vertex is returned.
  /// </summary>
  public MapPoint GetNextPoint(MapPoint mapPoint)
  {
    int index = m_tempPointObjects.FindIndex(x => x.GetComponent<MapPoint>() == mapPoint);
    int nextIndex = index == m_tempPointObjects.Count - 1 ? 0 : index + 1;

    return m_tempPointObjects[nextIndex].GetComponent<MapPoint>();
  }

  public void AddTree(Tree2 tree)
  {
  }

  /// <summary>
  /// Only the first forest is kept, and it is moved under the cell. Later calls are ignored.
  /// </summary>
  public void SetForest(Forest forest)
  {
    if (m_forest == null)
    {
      m_forest = forest;
      m_forest.transform.parent = transform;
    }
  }

  public void AddResource(BaseResource res)
  {
    m_resources.Add(res);
    // A new resource changes where others fit, so the record of rejected spots is dropped.
    failedPosions.Clear();
  }

  public void RemoveResource(BaseResource res)
  {
    m_resources.Remove(res);
  }

  /// <summary>
  /// Samples up to 20 random points inside m_bounds and stops at the first one inside the chosen
  /// outline and clear of buildings. After 20 misses the last sample is returned anyway. The result
  /// is relative to the cell's position.
  /// </summary>
  public Vector3 GetRandomPoint(bool includeBuildings = false, CellAreaType areaType = CellAreaType.INSIDE_ROUNDED)
  {
    int limit = 20;
    Vector3 point = Vector3.zero;

    if (m_bounds.size.x == 0)
    {
      FindBounds();
    }

    for (int i = 0; i < limit; i++)
    {
      point = new Vector3(UnityEngine.Random.Range(m_bounds.min.x, m_bounds.max.x), 0, UnityEngine.Random.Range(m_bounds.min.y, m_bounds.max.y));
      if (IsPointInArea(point, areaType) && !IsPointIntersectWithBuilding(point - transform.position))
      {
        break;
      }
    }
    return point - transform.position;
  }

  public bool GetPositionForResource(BaseResource res, out Vector3 position, CellAreaType areaType = CellAreaType.INSIDE_ROUNDED)
  {
    position = Vector3.zero;

    if (m_bounds.size.x == 0)
    {
      FindBounds();
    }
    //get all posiiton

    const float STEP = 1.25f;
    // Lays a grid over the bounds. Example: bounds 10 wide and 6 deep give ceil(8) × ceil(4.8) = 8
    // × 5 = 40 cells.
    int xRange = (int)Mathf.Ceil(m_bounds.size.x / STEP);

    int zRange = (int)Mathf.Ceil(m_bounds.size.y / STEP);

    possiblePositions.Clear();
    for (int i = 0; i < xRange; i++)
    {
      for (int j = 0; j < zRange; j++)
      {
        possiblePositions.Add(new Vector3(i * STEP + m_bounds.min.x, 0, j * STEP + m_bounds.min.y));
      }
    }

    // Cells are tried in shuffled order, so repeated calls spread resources around instead of
    // filling from one corner.
    possiblePositions.Shuffle();

    failedPosions.Clear();
    for (int i = 0; i < possiblePositions.Count; i++) {
      if (CheckPosition(res, out position,  possiblePositions[i], areaType))
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Equals the STEP used by GetPositionForResource, so the jitter in CheckPosition stays within
  /// one grid cell.
  /// </summary>
  private const float GET_POSITION_FORE_RES_STEP = 1.25f;

  /// <summary>
  /// Rejected candidate points. They are cleared for each search and on AddResource; this class
  /// does not read them.
  /// </summary>
  private List<Vector3> failedPosions = new List<Vector3>();
  private List<Vector3> possiblePositions = new List<Vector3>();
  /// <summary>
  /// Moves the grid corner by a random offset of up to one cell on x and z. The point must lie
  /// inside the outline and clear of buildings, all colliders must then fit the rounded inset, and
  /// the resource must not collide with others. res.position is assigned before the collider checks
  /// and is left there even when a later check fails.
  /// </summary>
  public bool CheckPosition(BaseResource res, out Vector3 position, Vector3 possiblePosition, CellAreaType areaType = CellAreaType.INSIDE_ROUNDED)
  {   
    position = Vector3.zero;
    Vector3 point = possiblePosition + new Vector3(UnityEngine.Random.value * GET_POSITION_FORE_RES_STEP, 0, UnityEngine.Random.value * GET_POSITION_FORE_RES_STEP);
    // Height is sampled at the grid corner, not at the jittered point.
    point.y = TerrainEditor.instance.terrain.SampleHeight(possiblePosition);
    if (IsPointInArea(point, areaType) && !IsPointIntersectWithBuilding(point - transform.position))
    {
      res.position = point;
      if (res.colliders.Count == 0)
      {
        return true;
      }
      foreach (Collider collider in res.colliders)
      {
        if (!IsColliderInBuildingArea(collider))
        {
          failedPosions.Add(point);
          return false;
        }
      }
      if (IsCollideWithResources(res))
      {
        failedPosions.Add(point);
        return false;
      }
      position = point;
      return true;
    }
    return false;
  }

  /// <summary>
  /// Takes a point relative to the cell, which is how GetRandomPoint and CheckPosition pass it.
  /// </summary>
  public bool IsPointIntersectWithBuilding(Vector3 point)
  {
    foreach (BaseBuilding building in m_aliveBuildings)
    {
      if (building.IsPointCollideWithBuilding(point))
      {
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// Casts a horizontal segment from x−50 to x+50 through the point and keeps the first two edge
  /// crossings, where NaN means no crossing. The point is inside when those two crossings lie on
  /// either side of it. This is right only where the outline crosses the line at most twice, as
  /// with a convex cell, and within 50 units. Example: square (0,0)–(4,4), point (1,2): the
  /// crossings at x = 0 and x = 4 bracket 1, so it is inside.
  /// </summary>
  private bool IsPointInArea(Vector3 point, CellAreaType areaType)
  {
    List<Vector3> points = GetAreaPoints(areaType);

    Vector3 farLeft = point + new Vector3(-50, 0, 0);
    Vector3 farRigth = point + new Vector3(50, 0, 0);
    List<Vector3> intersectPoints = new List<Vector3>();
    for (int i = 0; i < points.Count; i++)
    {
      Vector3 pointB = (i > 0 ? points[i - 1] : points[points.Count - 1]);
      Vector3 pointA = points[i];

      Vector3 pointOfIntersection = HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(farLeft),
                                                         HandyFunctions.XYZtoXY(farRigth),
                                                         HandyFunctions.XYZtoXY(pointB),
                                                         HandyFunctions.XYZtoXY(pointA));
      if (!Single.IsNaN(pointOfIntersection.x) && !Single.IsNaN(pointOfIntersection.y))
      {
        intersectPoints.Add(new Vector3(pointOfIntersection.x, point.y, pointOfIntersection.y));
      }
      if (intersectPoints.Count == 2)
      {
        break;
      }
    }

    if (intersectPoints.Count == 2)
    {
      if ((intersectPoints[0].x < point.x && intersectPoints[1].x > point.x) || (intersectPoints[1].x < point.x && intersectPoints[0].x > point.x))
      {
        return true;
      }
    }
    return false;
  }



  /// <summary>
  /// INSIDE and both ROUNDED types return the cell's own lists, so changes by a caller change the
  /// cell. OUTSIDE builds a new list from the current vertex positions on every call. Unknown
  /// values return null.
  /// </summary>
  public List<Vector3> GetAreaPoints(CellAreaType areaType)
  {
    switch (areaType)
    {
      case CellAreaType.INSIDE:
        return m_insidePoints;
      case CellAreaType.OUTSIDE:
        List<Vector3> outside = new List<Vector3>();
        m_tempPointObjects.ForEach(x => outside.Add(x.transform.position));
        return outside;
      case CellAreaType.INSIDE_ROUNDED:
        return m_roundedInsidePoints;
      case CellAreaType.OUTSIDE_ROUNDED:
        return m_roundedOutsidePoints;
      default:
        return null;
    }
  }

  /// <summary>
  /// One tower point per vertex, all hidden at first. Calling this again adds a second set.
  /// </summary>
  public void CreateTowerPoints()
  {
    foreach (GameObject point in m_tempPointObjects)
    {
      GameObject point2 = GameObject.Instantiate(m_towerPoint_prefab, point.transform.position, new Quaternion());
      point2.transform.parent = m_towerPointsHolder;
      m_towerPoints.Add(point2.GetComponent<TowerPoint>());
    }

    HideTowerPoints();
  }

  /// <summary>
  /// Activates every point. With showAll, each one also shows its marker.
  /// </summary>
  public void ShowTowerPoints(bool showAll)
  {
    foreach (TowerPoint point in m_towerPoints)
    {
      point.gameObject.SetActive(true);
      if (showAll)
      {
        point.ShowPoint(true);
      }
    }
  }

  public void HideTowerPoints()
  {
    foreach (TowerPoint point in m_towerPoints)
    {
      point.gameObject.SetActive(false);
      point.ShowPoint(false);
    }
  }

  /// <summary>
  /// Computes the bounds lazily when size.x is still 0.
  /// </summary>
  public Bounds GetBounds()
  {
    if (m_bounds.size.x == 0)
    {
      FindBounds();
    }
    return m_bounds;
  }

  public void CreateHillStones()
  {
    for (int i = 0; i < m_edgeNeighbors.Count; i++)
    {
      int edgeId = i;
      int neighborEdgeId = m_smoothedEdgeId;
    }


  }

  /// <summary>
  /// The edge id comes from the segment or tower. If the building is neither a wall nor a gate,
  /// edge 0 is used. The result lists each wall on that edge, followed by the gate after it when
  /// there is one.
  /// </summary>
  public List<BaseBuilding> GetBuildingsOnEdge(BaseBuilding wallOrGate, bool includeDeadWalls = false)
  {
    int edgeId = 0;
    if (wallOrGate.isWall)
    {
      edgeId = (wallOrGate as BaseWallSegment).edgeId;
    }
    if (wallOrGate.isGate)
    {
      edgeId = (wallOrGate as Tower).edgeId;
    }

    List<BaseWallSegment> walls = GetWallsOnEdge(edgeId, includeDeadWalls);

    List<BaseBuilding> buildings = new List<BaseBuilding>();
    foreach (BaseWallSegment wall in walls)
    {
      buildings.Add(wall);
      if (wall.m_nextGate != null)
      {
        buildings.Add(wall.m_nextGate);
      }
    }
    return buildings;
  }

  public bool HaveDeadWallsOnEdge(int edgeId)
  {
    foreach (BaseWallSegment deadWallSegment in m_deadWalls)
    {
      if (deadWallSegment.edgeId == edgeId)
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Clears the neutral occupation flag, plays the camp-kill effect on the inside mesh and spawns
  /// the bonus object at the mass centre.
  /// </summary>
  public void NeutralsCleared()
  {
    occupiedNeutrals = false;
    FXManager.instance.CreateNeutralCampKillFX(insideMeshRenderer);

    Instantiate(m_neutralsBonus_prefab, massCenter, new Quaternion());
  }

  public int buildingCount { get { return m_aliveBuildings.Count; } }

  public bool selected { get { return m_selected; } }

  public bool explored { get { return m_explored; } }

  /// <summary>
  /// может быть исследована, если все соседние клетки исследованы. В начале игры только центральная клетка может быть исследвоана
  /// </summary>
  public bool canBeExplored { get { return m_canBeExplored; } }

  /// <summary>
  /// Заблокирована - между двумя клетками нет общего ребра. В эту клетку нельзя прейте
  /// </summary>
  public bool blocked { get { return m_blocked; } set { m_blocked = value; } }

  public bool blockedAttackers { get { return m_blockedAttackers; } }

  public bool captured { get { return m_captured; } }

  public float currentExploreTime { get { return m_currentExploreTime; } }

  /// <summary>
  /// Valid only after Create has found the filter.
  /// </summary>
  public Mesh outsideMesh { get { return m_outsideMeshFilter.mesh; } }

  public Forest forest { get { return m_forest; } }

  public int mapPointCount { get { return m_tempPointObjects.Count; } }

  public List<MapPoint> mapPoints { get { return m_mapPoints; } }

  public List<MapPoint> mapPointsWithAddPoint { get { return m_mapPointsWithAddPoint; } }

  /// <summary>
  /// Throws if Create has not filled mapPoints.
  /// </summary>
  public MapPoint firstPoint { get { return mapPoints[0]; } }

  /// <summary>
  /// Lifts both fan renderers and the mass centre to the new height. The mesh vertices sit 0.01
  /// above their origin, so they end up just above this level.
  /// </summary>
  public float height { get { return m_height; } set {
      m_height = value;
      
      Vector3 heightPos = new Vector3(0, m_height, 0);
      m_insideMeshRenderer.transform.localPosition = heightPos;
      m_outsideMeshRenderer.transform.localPosition = heightPos;

      m_massCenter.y = m_height;
    } }

  public float space { get { return m_space; } }

  public float borderOffset { get { return m_borderOffset; } }

  public List<BaseBuilding> deadBuildings { get { return m_deadBuildings; } }

  public List<BaseResource> resources { get { return m_resources; } }

  public bool haveForest { get { return m_forest != null; } }

  public MeshRenderer insideMeshRenderer { get { return m_insideMeshRenderer; } }

  public int wallZoneId { get { return m_wallZoneId; } set { m_wallZoneId = value; } }

  public WildAnimalSpawner animalSpawner { get { return m_animalSpawner; } set { m_animalSpawner = value; } }

  private int m_smoothedEdgeId = -1;

  public void SetSmoothedEdgeId(int id)
  {
    m_smoothedEdgeId = id;
  }

  /// <summary>
  /// Adds time and calls Explore once the total reaches the map's threshold. Example: threshold 10
  /// with three additions of 4 explores at 12. Explore runs again on every later call, because
  /// nothing checks m_explored. The GUI is refreshed each time.
  /// </summary>
  public void AddExploreTime(float time)
  {
    m_currentExploreTime += time;
    if (m_currentExploreTime >= m_map.GetNextCellExploreTime())
    {
      Explore();
    }

    MainGUI.instance.UpdateCurrentInfoGUI();
  }

  /// <summary>
  /// Checks every consecutive vertex pair, including the closing one. The −1 sentinel makes the
  /// first edge the initial best, and ties keep the earlier edge. With no vertices, an empty
  /// CellsEdge is returned.
  /// </summary>
  public CellsEdge GetClosestEdge(Vector3 point)
  {
    CellsEdge edge = new CellsEdge();
    float distance = -1;
    for (int i = 0; i < m_tempPointObjects.Count; i++)
    {
      GameObject siteA = m_tempPointObjects[i];
      GameObject siteB = m_tempPointObjects[(i + 1) % m_tempPointObjects.Count];

      float curDistance = HandyFunctions.DistanceFromPointToSegment(HandyFunctions.XYZtoXY(siteA.transform.position), HandyFunctions.XYZtoXY(siteB.transform.position), HandyFunctions.XYZtoXY(point));
      if (distance == -1 || curDistance < distance)
      {
        edge.A = siteA;
        edge.B = siteB;
        distance = curDistance;
      }
    }
    return edge;
  }

  private Color defaultInsidePolygonColor = new Color(1, 1, 1, 0.25f);
  /// <summary>
  /// Unregisters from the map only if Create or SetMap gave it one, then stops coroutines run on
  /// this cell.
  /// </summary>
  private void OnDestroy()
  {
    if (m_map != null)
    {
      m_map.RemoveCell(this);
    }
    StopAllCoroutines();
  }

  /// <summary>
  /// Stores the flag and notifies subscribers with the same value.
  /// </summary>
  public void BlockAttackers(bool val)
  {
    m_blockedAttackers = val;
    if (onUnderAttack != null)
    {
      onUnderAttack(m_blockedAttackers);
    }
  }
}
