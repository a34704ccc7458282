/*
 * Represents one straight piece of wall between two map edge points and keeps its geometry,
 * colliders, defence visuals and character standing spots in step with its endpoints. Init
 * flattens both endpoints to one height and records them as originals. RemoveCorner trims an end
 * when a gate or other structure cuts in, and RestoreOriginalSize undoes that; both rerun
 * UpdateSize, which rescales every dependent object from the current length. Once the wall is
 * built, CreateWallPositions lays out standing positions and UpdateCharacterWallPositionLinks
 * joins its end positions to an adjacent gate or to neighbouring walls found through the next/prev
 * links or the wall creator. ApplySaveData writes state into a WallSave, while Load,
 * LoadOnWallPositions, LoadOnWallPositionsNeighbour and LoadNextPrevPointers each restore one part
 * of it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseWallSegment : BaseBuilding
{
    /// <summary>
    /// Signature of the onUpdateSize event, which UpdateSize raises as its last step.
    /// </summary>
    public delegate void OnUpdateSize();

    /// <summary>
    /// Current flags say whether each end is a wall corner; they drive cylinders, torches and gizmo
    /// colour, and RemoveCorner clears one of them. The original flags are a snapshot taken by
    /// SaveOriginalStartEndVals and are what linking between walls and the corner-point queries
    /// read.
    /// </summary>
    [SerializeField]
    protected bool m_startIsWallCorner = true, m_endIsWallCorner = true,
        m_originalStartIsWallCorner = true, m_originalEndIsWallCorner = true;

    /// <summary>
    /// World endpoints; Init and RemoveCorner force both onto m_height, but SetStartAndEnd and Load
    /// assign them as given.
    /// </summary>
    public Vector3 m_start;
    public Vector3 m_end;
    /// <summary>
    /// Captured in Init after height flattening, so they share m_height; RestoreOriginalStartEnd
    /// copies them back and ApplySaveData saves them.
    /// </summary>
    private Vector3 m_originalStart;
    private Vector3 m_originalEnd;

    [SerializeField]
    private GameObject m_characterPositionOnWallPrefab;

    [SerializeField]
    private GameObject m_destroyedDebrisPrefab;

    [SerializeField]
    private GameObject m_graphObstacleCollider;

    [SerializeField, Space(10)]
    private Transform m_onWallPositionsHolder;

    /// <summary>
    /// Edge point objects; the code reads MapPoint and VoronoiPoint components from them.
    /// </summary>
    public GameObject m_edgePointA;
    public GameObject m_edgePointB;

    protected WallCreator m_wallCreator;

    public bool m_debugFlag = false;

    protected float m_woodWallPartsAdditionalSpace = 0;

    /// <summary>
    /// Neighbouring segments and gates at each end; a gate set by RemoveCorner is also written into
    /// the matching neighbour's opposite gate field.
    /// </summary>
    public BaseWallSegment m_nextWallSegment;
    public BaseWallSegment m_prevWallSegment;
    public Tower m_nextGate;
    public Tower m_prevGate;

    public bool m_isMiddleWall = false;
    public bool m_isDeleteOnApplyCuts = false;

    /// <summary>
    /// Set by ShowGhost and cleared by StartBuilding; RemoveCorner uses it to choose between ghost
    /// materials and rebuilding positions.
    /// </summary>
    protected bool m_isGhost = false;

    /// <summary>
    /// Local height of the on-wall positions holder, applied by SetCharWallPosHeightPosition.
    /// </summary>
    protected float m_floorHeight = 3;

    #region Save Variables

    /// <summary>
    /// Stays -1 until Init assigns the edge this segment lies on.
    /// </summary>
    protected int m_edgeId = -1;

    #endregion

    /// <summary>
    /// Assigned by SetCylinder; m_originalCylinderPos is the world position recorded there, which
    /// UpdateSize restores before dropping local y to 0.
    /// </summary>
    private GameObject m_cylinder;
    private Vector3 m_originalCylinderPos;

    private const float MIN_WALL_SIZE = 2.5f;
    /// <summary>
    /// Lower of the two endpoint heights given to Init, e.g. start.y 5 and end.y 3 give 3.
    /// </summary>
    private float m_height;

    private WallView m_wallView;

    public event OnUpdateSize onUpdateSize;
    public bool BUG;

    /// <summary>
    /// Marks the building as a defence wall; a dead wall is not removed. The object name becomes
    /// the type text followed by the id, e.g. STONE_WALL and 12 give STONE_WALL12.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        m_isWall = true;
        m_functionType = BuildingFunctionType.DEFFENCE_STRUCTURE;
        m_shouldCareAboutSquadsWhenDie = true;

        m_removeOnDie = false;

        gameObject.name = type.ToString() + id.ToString();
    }

    /// <summary>
    /// Must run before UpdateSize and the other view-dependent methods, because it fetches
    /// m_wallView from the children. The wall creator is also cast to MapCell, which throws if it
    /// is not one, and registration needs a scene object named OnWallPositionsManager carrying that
    /// component.
    /// </summary>
    public virtual void Init(Vector3 start, Vector3 end,
        int edgeId, GameObject A, GameObject B, WallCreator wallCreator)
    {
        m_wallView = GetComponentInChildren<WallView>();
        m_wallView.SetWall(this);

        m_start = start;
        m_end = end;

        // Both endpoints take the lower height, so the wall stays level.
        m_height = Mathf.Min(m_start.y, m_end.y);
        m_start = new Vector3(m_start.x, m_height, m_start.z);
        m_end = new Vector3(m_end.x, m_height, m_end.z);

        m_originalStart = m_start;
        m_originalEnd = m_end;

        m_edgeId = edgeId;

        m_edgePointA = A;
        m_edgePointB = B;

        m_wallCreator = wallCreator;
        m_cell = (MapCell)wallCreator;
        SetCharWallPosHeightPosition();

        var dist = Vector3.Distance(m_start, m_end);

        // Rebuild box pads the length by 1 on both horizontal axes and the height by 2, e.g.
        // length 10 and wall height 4 give (11, 6, 11).
        m_meshRebuildSize = new Vector3(dist + 1, m_wallView.wallHeight + 2, dist + 1);
        m_combatSizeX = m_wallView.wallWidth;
        m_combatSizeZ = dist;

        // Midpoint at a fixed height of 4 with forward along the wall, e.g. start (0,h,0) and end
        // (10,h,0) give position (5,4,0).
        var movedDir = m_end - m_start;
        var prisePos = m_start + movedDir / 2;
        prisePos.y = 4;

        position = prisePos;
        forward = movedDir;

        var onWallPositionsManagerHolder = GameObject.Find("OnWallPositionsManager");
        onWallPositionsManagerHolder.GetComponent<OnWallPositionsManager>().AddBuilding(this);
    }

    /// <summary>
    /// Unregistering is skipped when no manager instance exists.
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();

        if (OnWallPositionsManager.instance != null)
        {
            OnWallPositionsManager.instance.RemoveBuilding(this);
        }
    }

    /// <summary>
    /// Only stores the endpoints; no height flattening and no rescale, so the caller runs
    /// UpdateSize afterwards.
    /// </summary>
    public void SetStartAndEnd(Vector3 start, Vector3 end)
    {
        m_start = start;
        m_end = end;
    }

    /// <summary>
    /// Recomputes every length-dependent piece from the current endpoints. With length 6, width 1
    /// and height 4: physics scale (1,4,6) at local y 2, grass remover box (1.2,4.8,7.2), stone
    /// mask (0.5,1,1.98). The collision box gets the same scale as physics.
    /// </summary>
    public virtual void UpdateSize()
    {
        var allWallsLen = m_end - m_start;
        var len = allWallsLen.magnitude;
        m_combatSizeZ = len;

        // The pathfinding update area follows the new combat size, whose z was just set to the
        // length.
        m_graphUpdater.nodesUnderTransformAreaSize = combatSize;

        var wallLocalScale = new Vector3(m_wallView.wallWidth, m_wallView.wallHeight, len);
        m_wallView.physics.localScale = wallLocalScale;
        m_wallView.physics.localPosition = new Vector3(0, m_wallView.wallHeight / 2, 0);

        graphWalkable.transform.localScale = new Vector3(m_wallView.wallWidth, 1, len);
        graphObstacle.transform.localScale = new Vector3(m_wallView.wallWidth, 1, len);
        agentWalkable.transform.localScale = new Vector3(m_wallView.wallWidth, 1, len);

        // The first arrow row is shown for every type except wood fence; the second also needs
        // two-sided defence.
        m_wallView.arrowsDeffence1.SetActive(m_buildingLevel.type != BuildingType.WOOD_FENCE);
        m_wallView.arrowsDeffence2.SetActive(m_buildingLevel.type != BuildingType.WOOD_FENCE && m_twoSideDeffence);
        m_wallView.arrowsDeffence1.transform.localScale = new Vector3(1.0f, 1.0f, len);
        m_wallView.arrowsDeffence2.transform.localScale = new Vector3(1.0f, 1.0f, len);
        m_stoneMask.transform.localScale = new Vector3(m_wallView.wallWidth * 0.5f, 1f, len * 0.33f);

        // An unbuilt wall keeps its physics hidden; Built turns it back on.
        if (!builded)
        {
            m_wallView.physics.gameObject.SetActive(false);
        }

        var i = wallLocalScale * 1.2f;
        m_grassRemover.GetComponent<BoxCollider>().size = i;

        m_destroyedObject.GetComponent<BoxCollider>().size = new Vector3(m_wallView.wallWidth, 1f, len);

        m_forCollision.size = wallLocalScale;
        m_forCollision.center = new Vector3(0, m_wallView.wallHeight / 2, 0);

        // Recentred on the midpoint; unlike Init, y comes from the endpoints and is not fixed at
        // 4.
        position = m_start + allWallsLen / 2;
        forward = allWallsLen;

        // Cylinder goes back to the world position recorded in SetCylinder, then has its local
        // height reset to 0.
        if (m_cylinder)
        {
            m_cylinder.transform.position = m_originalCylinderPos;
            m_cylinder.transform.localPosition = new Vector3(m_cylinder.transform.localPosition.x, 0,
                m_cylinder.transform.localPosition.z);
        }

        m_buildingProcessLadders.transform.Find("base").GetComponent<BuildingProcessLaddersBase>().UpdateSize();

        // Arrows aim at half the wall height.
        m_arrowTargetOffset = new Vector3(0, m_wallView.wallHeight / 2, 0);
        // The view refresh and AfterUpdateSize run before listeners are notified, so handlers see
        // the final size.
        if (m_wallView != null)
        {
            m_wallView.UpdateSize();
            AfterUpdateSize();
        }

        onUpdateSize?.Invoke();
    }

    /// <summary>
    /// Post-resize refresh shared by UpdateSize, UpdateSide and BuildTwoSideWall.
    /// </summary>
    protected void AfterUpdateSize()
    {
        // The first arrow row turns 180 degrees only when the side changed and the wall is
        // one-sided; otherwise it faces 0.
        m_wallView.arrowsDeffence1.transform.localEulerAngles =
            new Vector3(0,
                (m_sideChanged && !m_twoSideDeffence) ? 180 : 0, 0);

        m_wallView.arrowsDeffence2.SetActive(m_buildingLevel.type != BuildingType.WOOD_FENCE && m_twoSideDeffence);

        // Built walls switch off the construction mesh colliders; the physics object handles
        // collisions.
        if (builded)
        {
            m_wallView.wallParts.GetComponent<BuildingProcess>().EnableMeshColliders(false);
        }

        // Outline objects are gathered again because the resized meshes changed, then left hidden.
        GetComponent<SelectableObject>().FindObjectsWithOutlines(true);
        GetComponent<SelectableObject>().ShowOutline(false);

        // Attack torches only when built and both edge points are under attack.
        if (isBuild && edgePointA.GetComponent<MapPoint>().underAttack &&
            edgePointB.GetComponent<MapPoint>().underAttack)
        {
            ShowAttackTorches();
        }

        SaveMaterialsAfterPlace();

        // Existing debris is replaced so it matches the new length.
        if (HaveCondition(Conditions.BUILDING_DEBRIS_CREATED))
        {
            DestroyDebris();
            CreateDestroyed();
        }
    }

    /// <summary>
    /// No effect once built. Otherwise every mesh renderer of the current level gets the shared
    /// ghost material, in its allowed or not-allowed variant.
    /// </summary>
    public void ShowGhost(bool canPlace)
    {
        if (builded) return;

        m_isGhost = true;

        var meshRenderers = m_currentLvl.transform.GetComponentsInChildren<MeshRenderer>();
        Material mat = null;

        if (canPlace)
        {
            mat = GetComponent<BaseBuildingMaterials>().GetMaterial(BuildingMaterial.GHOST);
        }
        else
        {
            mat = GetComponent<BaseBuildingMaterials>().GetMaterial(BuildingMaterial.GHOST_CANT_PLACE);
        }

        foreach (var mesh in meshRenderers)
        {
            mesh.sharedMaterial = mat;
        }
    }

    public void SaveMaterialAndChangeItToGhost(bool canPlace)
    {
    }

    /// <summary>
    /// Leaves ghost mode, enables selection and keeps the outline hidden.
    /// </summary>
    public void StartBuilding(bool restoreMaterials)
    {
        GetComponent<SelectableObject>().SetMainColor(true);
        m_isGhost = false;
        GetComponent<SelectableObject>().enabled = true;
        GetComponent<SelectableObject>().ShowOutline(false);
    }

    public void UpdateOutline()
    {
        GetComponent<SelectableObject>().SetMainColor(false);
        GetComponent<SelectableObject>().ShowOutline(true);
    }

    /// <summary>
    /// Spacing in local z between successive standing positions.
    /// </summary>
    const float onWallPositionIndent = 0.7f;

    /// <summary>
    /// Truncated length divided by 0.7, e.g. length 5 gives 7 and any length under 0.7 gives 0.
    /// </summary>
    public int desiredOnWallPositionsCount
    {
        get { return (int)((m_end - m_start).magnitude / onWallPositionIndent); }
    }

    /// <summary>
    /// Loaded games skip CreateWallPositions because their positions come from LoadOnWallPositions.
    /// </summary>
    protected override void Built()
    {
        m_wallView.graphObstacleCollider.SetActive(true);

        m_wallView.wallParts.GetComponent<BuildingProcess>().EnableMeshColliders(false);
        m_wallView.physics.gameObject.SetActive(true);

        if (!Game.IN_SAVE_LOAD_GAME)
        {
            CreateWallPositions();
        }

        base.Built();

        // Stone mask is looked up by child name after base.Built.
        if (transform.Find("stone_mask") != null)
        {
            m_stoneMask = transform.Find("stone_mask").gameObject;
        }

        ShowCylinders();

        // The wall quest completes only if every building on this edge that is a wall is built;
        // one unbuilt wall sets the flag false.
        var quest = QuestManager.instance.GetQuestTypeOf(QuestType.QUEST_WALL);
        if (quest != null)
        {
            var buildings = m_cell.GetBuildingsOnEdge(this, false);
            var haveNotBuiltWalls = true;
            foreach (var building in buildings)
            {
                if (building.isWall && !building.isBuild)
                {
                    haveNotBuiltWalls = false;
                }
            }

            if (haveNotBuiltWalls)
                quest.Complete();
        }

        ProcessingTorches();
    }

    /// <summary>
    /// A cylinder appears only at an end that is still a corner and only where WallsAnalyzer allows
    /// one.
    /// </summary>
    private void ShowCylinders()
    {
        if (m_startIsWallCorner && WallsAnalyzer.instance.CanShowCylinder(m_edgePointA.GetComponent<MapPoint>()))
        {
            m_edgePointA.GetComponent<MapPoint>().ShowCylinder();
        }

        if (m_endIsWallCorner && WallsAnalyzer.instance.CanShowCylinder(m_edgePointB.GetComponent<MapPoint>()))
        {
            m_edgePointB.GetComponent<MapPoint>().ShowCylinder();
        }
    }

    /// <summary>
    /// Hides the torch at one corner point. When both ends are corners, B wins because it is
    /// assigned last. Attack colour is used when both points are under attack or a corner end's
    /// point is, e.g. a start corner whose point A is under attack.
    /// </summary>
    public void ProcessingTorches()
    {
        GameObject mp = null;
        if (m_startIsWallCorner)
        {
            mp = edgePointA;
        }

        if (m_endIsWallCorner)
        {
            mp = edgePointB;
        }

        if (mp != null)
        {
            mp.GetComponent<MapPoint>().HideTorch();
        }

        if (edgePointA.GetComponent<MapPoint>().underAttack && edgePointB.GetComponent<MapPoint>().underAttack)
        {
            ShowAttackTorches();
        }
        else if (m_startIsWallCorner && edgePointA.GetComponent<MapPoint>().underAttack ||
                 m_endIsWallCorner && edgePointB.GetComponent<MapPoint>().underAttack)
        {
            ShowAttackTorches();
        }
    }

    /// <summary>
    /// Wood fences get no positions. Length L gives floor(L/0.7) positions, or one ignorable
    /// position when that is 0. The first sits 0.35 in from the start, e.g. L 3.5 gives 5 positions
    /// at local z -1.4, -0.7, 0, 0.7 and 1.4. Stone walls add a mirrored second row at -x, paired
    /// as neighbours.
    /// </summary>
    public void CreateWallPositions()
    {
        if (type == BuildingType.WOOD_FENCE) return;

        var movedDir = m_end - m_start;

        var onWallPositionsCount = desiredOnWallPositionsCount;

        var ignorable = false;
        if (onWallPositionsCount == 0)
        {
            onWallPositionsCount = 1;
            ignorable = true;
        }

        var start = new Vector3(0, 0, 0.35f - movedDir.magnitude / 2);
        // Sideways offset of the front row; wood walls use -0.05 instead.
        var positionIndent = new Vector3(0.35f, 0, 0);

        if (type == BuildingType.WOOD_WALL)
        {
            positionIndent.x = -0.05f;
        }

        // Old positions are detached before Destroy, which Unity defers to the end of the frame,
        // so they leave the holder at once.
        foreach (var destroyedSamePosition in m_onWallPositionsList)
        {
            var beSamePos =
                (Component) destroyedSamePosition;

            beSamePos.transform.parent = null;
            Destroy(beSamePos.gameObject);
        }

        m_onWallPositionsList.Clear();
        m_onWallPositionsListNoNeighbours.Clear();
        m_onWallPositionsListNeighbours.Clear();

        for (int i = 0; i < onWallPositionsCount; i++)
        {
            var onWallPositions = Instantiate(m_characterPositionOnWallPrefab, m_onWallPositionsHolder);
            onWallPositions.transform.localPosition = start + positionIndent;

            var cw = onWallPositions.GetComponent<CharacterWallPosition>();
            cw.ignorable = ignorable;
            // Only the first position, or pair, becomes ignorable when deleted.
            cw.becomeIgnorableOnDelete = i == 0;

            cw.UpdateNode();

            // Front-row positions go to the no-neighbour list; second-row ones go to the
            // neighbours list.
            m_onWallPositionsListNoNeighbours.Add(cw);

            if (type == BuildingType.STONE_WALL)
            {
                var onWallPositions2 = Instantiate(m_characterPositionOnWallPrefab, m_onWallPositionsHolder);
                onWallPositions2.transform.localPosition = start - positionIndent;

                var cw2 = onWallPositions2.GetComponent<CharacterWallPosition>();
                cw2.UpdateNode();
                cw2.ignorable = ignorable;
                cw2.isInSecondRow = true;
                cw2.becomeIgnorableOnDelete = i == 0;

                cw2.neighbour = cw;
                cw.neighbour = cw2;

                m_onWallPositionsListNeighbours.Add(cw2);
            }

            start += new Vector3(0, 0, onWallPositionIndent);
        }

        UpdateOnWallPositionsList();

        // For a tower whose centre is closer than the sum of both max combat sizes, the manager
        // removes positions overlapping its quad. With sizes 3 and 2, a tower 4 away is checked
        // and one 6 away is not.
        var buildings = Map.instance.GetTowers();
        for (var i = 0; i < buildings.Count; i++)
        {
            var tower = buildings[i];
            var distance = Vector3.Distance(position, tower.position);
            if (distance < maxCombatSize + tower.maxCombatSize)
            {
                OnWallPositionsManager.instance.DestroyOverlapingWithQuadOnWallPositions(tower.transform,
                    tower.m_combatSizeX, tower.m_combatSizeZ);
            }
        }
    }

    /// <summary>
    /// Clears the connections of every position in the combined list.
    /// </summary>
    public void ClearCharacterWallPositionLinks()
    {
        foreach (var onWallPositions in m_onWallPositionsList)
        {
            onWallPositions.ClearConnections();
        }
    }

    /// <summary>
    /// Runs only for built, live walls that have positions. Internal links come first. Then each
    /// end links either to a live, built gate or to neighbouring walls: original corner walls from
    /// the wall creator, or otherwise the next or prev segment.
    /// </summary>
    public void UpdateCharacterWallPositionLinks()
    {
        if (!builded || dead)
            return;

        if (m_onWallPositionsList.Count > 0)
        {
            ConnectMyCharacterWallPositions();

            // A gate at the end joins the last front-row position and the gate's first one in both
            // directions. Second rows are joined the same way when both sides have one; otherwise
            // this end's second-row partner joins the gate's front row.
            if (m_nextGate != null && m_nextGate.m_onWallPositionsListNoNeighbours.Count > 0)
            {
                if (m_nextGate.builded && m_nextGate.alive)
                {
                    m_onWallPositionsListNoNeighbours[m_onWallPositionsListNoNeighbours.Count - 1]
                        .AddConnection(m_nextGate.m_onWallPositionsListNoNeighbours[0]);
                    m_nextGate.m_onWallPositionsListNoNeighbours[0]
                        .AddConnection(m_onWallPositionsListNoNeighbours[m_onWallPositionsListNoNeighbours.Count - 1]);

                    if (m_onWallPositionsListNeighbours.Count > 0 && m_nextGate.m_onWallPositionsListNeighbours.Count > 0)
                    {
                        m_onWallPositionsListNeighbours[m_onWallPositionsListNeighbours.Count - 1]
                            .AddConnection(m_nextGate.m_onWallPositionsListNeighbours[0]);
                        m_nextGate.m_onWallPositionsListNeighbours[0]
                            .AddConnection(m_onWallPositionsListNeighbours[m_onWallPositionsListNeighbours.Count - 1]);
                    }
                    else
                    {
                        var endPosition = m_onWallPositionsListNoNeighbours[m_onWallPositionsListNoNeighbours.Count - 1];
                        var endPositionNeighbour = endPosition.neighbour;
                        if (endPositionNeighbour)
                        {
                            endPositionNeighbour.AddConnection(m_nextGate.m_onWallPositionsListNoNeighbours[0]);
                            m_nextGate.m_onWallPositionsListNoNeighbours[0].AddConnection(endPositionNeighbour);
                        }
                    }
                }
            }
            else
            {
                // With no usable gate, an original corner end asks the wall creator for walls
                // whose original corner is point B. Any other end uses the next segment, but only
                // if it is built and alive.
                var wallsToAddConnectionsInEnd = new List<BaseWallSegment>();
                if (m_originalEndIsWallCorner)
                {
                    var walls = m_wallCreator.GetWallsWithEdgePointAsOriginalCornerPoint(m_edgePointB, this, true);
                    foreach (var wall in walls)
                    {
                        BaseWallSegment wallToAddConnections = null;
                        if (wall.m_originalStartIsWallCorner)
                        {
                            wallToAddConnections = wall.GetWallSegmentWithCharacterPositionsOnEdge(0, true);
                        }
                        else if (wall.m_originalEndIsWallCorner)
                        {
                            wallToAddConnections = wall.GetWallSegmentWithCharacterPositionsOnEdge(0, true);
                        }

                        if (wallToAddConnections != null)
                        {
                            wallsToAddConnectionsInEnd.Add(wallToAddConnections);
                        }
                    }
                }
                else
                {
                    var wall = GetWallSegmentWithCharacterPositionsOnEdge(1, false);
                    if (wall.isBuild && wall.alive)
                    {
                        wallsToAddConnectionsInEnd.Add(wall);
                    }
                }

                // This end's last position and its paired neighbour are collected only when some
                // wall needs them.
                var connectionsForWallOnEnd = new List<CharacterWallPosition>();
                if (wallsToAddConnectionsInEnd.Count > 0)
                {
                    connectionsForWallOnEnd.Add(m_onWallPositionsList[m_onWallPositionsList.Count - 1]);
                    if (m_onWallPositionsList[m_onWallPositionsList.Count - 1].neighbour)
                        connectionsForWallOnEnd.Add(m_onWallPositionsList[m_onWallPositionsList.Count - 1].neighbour);
                }

                // Index into the other wall defaults to its first position. It is the last one
                // when that wall's original end is a corner and it belongs to a different wall
                // creator, e.g. 5 positions give index 4.
                foreach (var wall in wallsToAddConnectionsInEnd)
                {
                    var onWallPositionIndex = 0;
                    if (wall.m_originalStartIsWallCorner && wall.wallCreator != m_wallCreator)
                    {
                        onWallPositionIndex = 0;
                    }
                    else if (wall.m_originalEndIsWallCorner && wall.wallCreator != m_wallCreator)
                    {
                        onWallPositionIndex = wall.onWallPositionsList.Count - 1;
                    }

                    // Walls without positions are skipped; otherwise the chosen position and its
                    // neighbour receive this end's positions as connections.
                    if (wall.onWallPositionsList.Count > 0)
                    {
                        var onWallPositions = wall.onWallPositionsList[onWallPositionIndex];
                        onWallPositions.AddConnections(connectionsForWallOnEnd);
                        if (onWallPositions.neighbour)
                        {
                            onWallPositions.neighbour.AddConnections(connectionsForWallOnEnd);
                        }
                    }
                }
            }

            // Start-side mirror of the gate case: this wall's first positions join the previous
            // gate's last ones.
            if ((m_prevGate != null) && m_prevGate.m_onWallPositionsListNoNeighbours.Count > 0)
            {
                if (m_prevGate.builded && m_prevGate.alive)
                {
                    m_onWallPositionsListNoNeighbours[0]
                        .AddConnection(m_prevGate.m_onWallPositionsListNoNeighbours[
                            m_prevGate.m_onWallPositionsListNoNeighbours.Count - 1]);
                    m_prevGate.m_onWallPositionsListNoNeighbours[
                        m_prevGate.m_onWallPositionsListNoNeighbours.Count - 1].AddConnection(
                        m_onWallPositionsListNoNeighbours[0]);

                    if (m_onWallPositionsListNeighbours.Count > 0 && m_prevGate.m_onWallPositionsListNeighbours.Count > 0)
                    {
                        m_onWallPositionsListNeighbours[0]
                            .AddConnection(m_prevGate.m_onWallPositionsListNeighbours[
                                m_prevGate.m_onWallPositionsListNeighbours.Count - 1]);
                        m_prevGate.m_onWallPositionsListNeighbours[
                            m_prevGate.m_onWallPositionsListNeighbours.Count - 1].AddConnection(
                            m_onWallPositionsListNeighbours[0]);
                    }
                    else
                    {
                        var endPosition = m_onWallPositionsListNoNeighbours[0];
                        var endPositionNeighbour = endPosition.neighbour;
                        if (endPositionNeighbour)
                        {
                            endPositionNeighbour.AddConnection(m_prevGate.m_onWallPositionsListNoNeighbours[
                                m_prevGate.m_onWallPositionsListNoNeighbours.Count - 1]);
                            m_prevGate.m_onWallPositionsListNoNeighbours[
                                m_prevGate.m_onWallPositionsListNoNeighbours.Count - 1].AddConnection(
                                endPositionNeighbour);
                        }
                    }
                }
            }
            else
            {
                // Start-side lookup uses point A for corner walls and the prev segment otherwise.
                var wallsToAddConnectionsInStart = new List<BaseWallSegment>();
                if (m_originalStartIsWallCorner)
                {
                    var walls = m_wallCreator.GetWallsWithEdgePointAsOriginalCornerPoint(m_edgePointA, this, true);
                    foreach (var wall in walls)
                    {
                        BaseWallSegment wallToAddConnections = null;
                        if (wall.m_originalStartIsWallCorner)
                        {
                            wallToAddConnections = wall.GetWallSegmentWithCharacterPositionsOnEdge(0, true);
                        }
                        else if (wall.m_originalEndIsWallCorner)
                        {
                            wallToAddConnections = wall.GetWallSegmentWithCharacterPositionsOnEdge(0, true);
                        }

                        if (wallToAddConnections != null)
                        {
                            wallsToAddConnectionsInStart.Add(wallToAddConnections);
                        }
                    }
                }
                else
                {
                    var wall = GetWallSegmentWithCharacterPositionsOnEdge(-1, false);
                    if (wall.isBuild && wall.alive)
                    {
                        wallsToAddConnectionsInStart.Add(wall);
                    }
                }

                var connectionsForWallOnStart = new List<CharacterWallPosition>();
                if (wallsToAddConnectionsInStart.Count > 0)
                {
                    connectionsForWallOnStart.Add(m_onWallPositionsList[0]);
                    if (m_onWallPositionsList[0].neighbour)
                        connectionsForWallOnStart.Add(m_onWallPositionsList[0].neighbour);
                }

                foreach (var wall in wallsToAddConnectionsInStart)
                {
                    // Here the default is the other wall's last position, the counterpart of the
                    // end side's default of 0; the creator and corner checks can still switch it
                    // to first.
                    var onWallPositionIndex = wall.onWallPositionsList.Count - 1;
                    if (wall.m_originalStartIsWallCorner && wall.wallCreator != m_wallCreator)
                    {
                        onWallPositionIndex = 0;
                    }
                    else if (wall.m_originalEndIsWallCorner && wall.wallCreator != m_wallCreator)
                    {
                        onWallPositionIndex = wall.onWallPositionsList.Count - 1;
                    }

                    if (wall.onWallPositionsList.Count > 0)
                    {
                        var onWallPositions = wall.onWallPositionsList[onWallPositionIndex];
                        onWallPositions.AddConnections(connectionsForWallOnStart);
                        if (onWallPositions.neighbour)
                        {
                            onWallPositions.neighbour.AddConnections(connectionsForWallOnStart);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns this when startFromThisOne is set. Otherwise a direction of exactly 1 returns the
    /// next segment, and any other value, e.g. -1 or 0, returns the prev one, which may be null.
    /// </summary>
    public BaseWallSegment GetWallSegmentWithCharacterPositionsOnEdge(float dirrection, bool startFromThisOne)
    {
        if (startFromThisOne)
        {
            return this;
        }

        if (dirrection == 1)
        {
            return m_nextWallSegment;
        }
        else
        {
            return m_prevWallSegment;
        }
    }

    /// <summary>
    /// Placing an unbuilt stone wall beside a built stone wall makes that neighbour regather and
    /// hide its outline objects.
    /// </summary>
    public override void Place(MapCell cell)
    {
        base.Place(cell);

        if ((!builded && type == BuildingType.STONE_WALL && m_nextWallSegment != null &&
             m_nextWallSegment.builded && m_nextWallSegment.type == BuildingType.STONE_WALL))
        {
            m_nextWallSegment.selectableObject.FindObjectsWithOutlines(true);
            m_nextWallSegment.selectableObject.ShowOutline(false);
        }

        if ((!builded && type == BuildingType.STONE_WALL && m_prevWallSegment != null && m_prevWallSegment.builded &&
             m_prevWallSegment.type == BuildingType.STONE_WALL))
        {
            m_prevWallSegment.selectableObject.FindObjectsWithOutlines(true);
            m_prevWallSegment.selectableObject.ShowOutline(false);
        }
    }

    /// <summary>
    /// Instant removal first handles the corner point, B when both ends are corners. Its cylinder
    /// is reset when the analyzer no longer needs one, and its torch reappears when no wall or
    /// tower remains there. An unbuilt stone wall also removes the side top box of a built stone
    /// neighbour: true for next, false for prev.
    /// </summary>
    public override void RemoveBuilding(bool instant = false)
    {
        if (instant)
        {
            MapPoint mapPointToShowCylinder = null;
            if (m_startIsWallCorner)
            {
                mapPointToShowCylinder = edgePointA.GetComponent<MapPoint>();
            }

            if (m_endIsWallCorner)
            {
                mapPointToShowCylinder = edgePointB.GetComponent<MapPoint>();
            }

            if (mapPointToShowCylinder != null)
            {
                if (!WallsAnalyzer.instance.IsNeedCylinderInPoint(cell, edgeId, mapPointToShowCylinder, false))
                {
                    mapPointToShowCylinder.ResetCylinder();
                    m_cylinder = null;
                }

                if (!WallsAnalyzer.instance.HaveWallInThisPoint(cell, edgeId, mapPointToShowCylinder) &&
                    !mapPointToShowCylinder.haveTower)
                {
                    mapPointToShowCylinder.ShowTorch();
                }
            }

            if ((!builded && type == BuildingType.STONE_WALL && m_nextWallSegment != null &&
                 m_nextWallSegment.builded && m_nextWallSegment.type == BuildingType.STONE_WALL))
            {
                ((StoneWallSegment) m_nextWallSegment.wallView).DestroySideTopBox(true);
            }

            if ((!builded && type == BuildingType.STONE_WALL && m_prevWallSegment != null && m_prevWallSegment.builded &&
                 m_prevWallSegment.type == BuildingType.STONE_WALL))
            {
                ((StoneWallSegment) m_prevWallSegment.wallView).DestroySideTopBox(false);
            }
        }

        base.RemoveBuilding(instant);
    }


    /// <summary>
    /// Corner ends draw white spheres and non-corner ends red ones; cyan lines lead to the
    /// neighbour segments.
    /// </summary>
    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();

        if (m_startIsWallCorner)
        {
            Gizmos.color = Color.white;
        }
        else
        {
            Gizmos.color = Color.red;
        }

        if (m_edgePointA)
        {
            Gizmos.DrawSphere(m_edgePointA.transform.position, 0.5f);
        }

        if (m_endIsWallCorner)
        {
            Gizmos.color = Color.white;
        }
        else
        {
            Gizmos.color = Color.red;
        }

        if (m_edgePointB)
        {
            Gizmos.DrawSphere(m_edgePointB.transform.position, 0.5f);
        }

        Gizmos.color = Color.cyan;
        if (m_nextWallSegment)
        {
            Gizmos.DrawLine(transform.position, m_nextWallSegment.position);
        }

        if (m_prevWallSegment)
        {
            Gizmos.DrawLine(transform.position, m_prevWallSegment.position);
        }
    }

    public Vector3 start
    {
        get { return m_start; }
    }

    public Vector3 end
    {
        get { return m_end; }
    }

    /// <summary>
    /// Direction from the nearer endpoint toward the farther one. A point near the start gives end
    /// minus start, and a tie gives start minus end.
    /// </summary>
    public Vector3 WallAimFromPoint(Vector3 pos)
    {
        var dist1 = Vector3.Distance(m_start, pos);
        var dist2 = Vector3.Distance(m_end, pos);
        if (dist1 < dist2)
        {
            return m_end - m_start;
        }

        return m_start - m_end;
    }

    /// <summary>
    /// Ties return the end.
    /// </summary>
    public Vector3 GetClosestPoint(Vector3 pos)
    {
        var dist1 = Vector3.Distance(m_start, pos);
        var dist2 = Vector3.Distance(m_end, pos);
        if (dist1 < dist2)
        {
            return m_start;
        }

        return m_end;
    }

    /// <summary>
    /// Ties return the end.
    /// </summary>
    public Vector3 GetFarestPoint(Vector3 pos)
    {
        var dist1 = Vector3.Distance(m_start, pos);
        var dist2 = Vector3.Distance(m_end, pos);
        if (dist1 > dist2)
        {
            return m_start;
        }

        return m_end;
    }

    /// <summary>
    /// Uses only corner ends and returns -1 when neither end is a corner. With both, the smaller
    /// Distance2BetweenVector3 result wins.
    /// </summary>
    public float ClosestDisanceToCornerPoint(Vector3 pos)
    {
        float dist = -1;
        if (m_startIsWallCorner)
        {
            dist = HandyFunctions.Distance2BetweenVector3(pos, m_start);
        }

        if (m_endIsWallCorner)
        {
            float dist2 = HandyFunctions.Distance2BetweenVector3(pos, m_end);
            if (dist == -1)
            {
                dist = dist2;
            }
            else
            {
                dist = Mathf.Min(dist, dist2);
            }
        }

        return dist;
    }

    /// <summary>
    /// Vector3.Equals compares components exactly, so a point only near an endpoint does not match.
    /// </summary>
    public bool HavePoint(Vector3 position)
    {
        if (m_start.Equals(position) || m_end.Equals(position))
        {
            return true;
        }

        return false;
    }

    public bool HavePoint(GameObject point)
    {
        if (m_edgePointA == point || m_edgePointB == point)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Matches an edge point only at an end that was originally a corner.
    /// </summary>
    public bool HavePointAsOriginalCornerPoint(GameObject point)
    {
        if ((m_edgePointA == point && m_originalStartIsWallCorner) ||
            (m_edgePointB == point && m_originalEndIsWallCorner))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Works out which end was cut by comparing shifts, e.g. old (0,0,0)-(10,0,0) and new
    /// (0,0,0)-(8,0,0) give 0 &lt; 2, so the end was cut. The cut end stops being a corner. A gate
    /// passed in becomes the gate on that side and is shared with the neighbour there.
    /// </summary>
    public void RemoveCorner(Vector3 newStart, Vector3 newEnd, Tower gate)
    {
        var pointToHideCylinder = Vector3.zero;

        var dist = Vector3.Distance(newStart, m_start);
        var dist2 = Vector3.Distance(newEnd, m_end);
        if (dist < dist2)
        {
            // An error is logged when the kept start moved at all.
            if (!newStart.Equals(m_start))
            {
                Debug.LogError("Let Bram know: startDelta == " + dist);
            }

            pointToHideCylinder = m_end;
            m_endIsWallCorner = false;
            if (gate != null && gate.isGate)
            {
                m_nextGate = gate;
                if (m_nextWallSegment)
                    m_nextWallSegment.m_prevGate = gate;
            }
        }
        else
        {
            pointToHideCylinder = m_start;
            m_startIsWallCorner = false;
            if (gate != null && gate.isGate)
            {
                m_prevGate = gate;
                if (m_prevWallSegment)
                    m_prevWallSegment.m_nextGate = gate;
            }
        }

        m_start = newStart;
        m_end = newEnd;

        // Trimmed endpoints are put back on the wall's level height.
        m_start.y = m_height;
        m_end.y = m_height;

        // A cylinder whose Distance2BetweenVector3 to the cut point is below 0.1 is destroyed.
        if (m_cylinder && HandyFunctions.Distance2BetweenVector3(pointToHideCylinder, m_cylinder.transform.position) <
            0.1f)
        {
            m_cylinder.transform.SetParent(null);
            Destroy(m_cylinder);
            m_cylinder = null;
        }


        UpdateSize();
        UpdateBuildingProcess();

        // Ghost walls get ghost materials; built walls rebuild their positions for the new length.
        if (m_isGhost)
        {
            SaveMaterialAndChangeItToGhost(true);
        }
        else if (builded)
        {
            CreateWallPositions();
        }

        // Any completion blink is rebound to the resized view.
        var anim = GetComponent<BuildingCompleteBlink>();

        if (anim != null)
        {
            anim.ResetElements();
            anim.Init(m_wallView.transform);
        }
    }

    /// <summary>
    /// Copies the original endpoints back without refreshing anything; RestoreOriginalSize adds the
    /// refresh.
    /// </summary>
    public void RestoreOriginalStartEnd()
    {
        m_start = m_originalStart;
        m_end = m_originalEnd;
    }

    /// <summary>
    /// Rescales, resyncs build progress and, for built walls, rebuilds positions.
    /// </summary>
    public void RestoreOriginalSize()
    {
        RestoreOriginalStartEnd();
        UpdateSize();
        UpdateBuildingProcess();

        if (builded)
        {
            CreateWallPositions();
        }
    }

    public void SetStartIsWallCorner(bool val)
    {
        m_startIsWallCorner = val;
    }

    public void SetEndIsWallCorner(bool val)
    {
        m_endIsWallCorner = val;
    }

    /// <summary>
    /// Snapshots the current corner flags as the originals.
    /// </summary>
    public void SaveOriginalStartEndVals()
    {
        m_originalEndIsWallCorner = m_endIsWallCorner;
        m_originalStartIsWallCorner = m_startIsWallCorner;
    }

    public void RestoreOriginalStartEndCornerVals()
    {
        m_endIsWallCorner = m_originalEndIsWallCorner;
        m_startIsWallCorner = m_originalStartIsWallCorner;
    }

    public void SEtOriginalStartEndVals(bool start, bool end)
    {
        m_originalEndIsWallCorner = end;
        m_originalStartIsWallCorner = start;
    }

    /// <summary>
    /// Needs an exact endpoint match at an end that is currently a corner.
    /// </summary>
    public bool IsPointWallCorner(Vector3 point)
    {
        if (m_start.Equals(point) && m_startIsWallCorner)
        {
            return true;
        }

        if (m_end.Equals(point) && m_endIsWallCorner)
        {
            return true;
        }

        return false;
    }

    public bool startIsWallCorner
    {
        get { return m_startIsWallCorner; }
    }

    public bool endIsWallCorner
    {
        get { return m_endIsWallCorner; }
    }

    public bool startIsOriginalWallCorner
    {
        get { return m_originalStartIsWallCorner; }
    }

    public bool endIsOriginalWallCorner
    {
        get { return m_originalEndIsWallCorner; }
    }

    /// <summary>
    /// Overwrites both links only; the neighbours' own links are left unchanged.
    /// </summary>
    public void SetNeighbourWallSegment(BaseWallSegment nextWallSegment, BaseWallSegment prevWallSegment,
        bool updateWallsOrder = true)
    {
        m_nextWallSegment = nextWallSegment;
        m_prevWallSegment = prevWallSegment;
    }

    public BaseWallSegment nextWallSegment
    {
        get { return m_nextWallSegment; }
    }

    public BaseWallSegment prevWallSegment
    {
        get { return m_prevWallSegment; }
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Tests only local z, which runs along the wall, with strict bounds; x and y are ignored, and
    /// points exactly at an end are outside.
    /// </summary>
    public bool isInside(Vector3 point)
    {
        var localSpacePoint = transform.InverseTransformPoint(point);
        var localStart = transform.InverseTransformPoint(m_start);
        var localEnd = transform.InverseTransformPoint(m_end);

        if (localSpacePoint.z > localStart.z && localSpacePoint.z < localEnd.z)
        {
            return true;
        }

        return false;
    }

    public float size
    {
        get { return Vector3.Distance(m_start, m_end); }
    }

    public int edgeId
    {
        get { return m_edgeId; }
    }

    public float woodWallPartsAdditionalSpace
    {
        get
        {
            return m_woodWallPartsAdditionalSpace;
        }
        set
        {
            m_woodWallPartsAdditionalSpace = value;
        }
    }

    public float wallWidth
    {
        get { return m_wallView.wallWidth; }
    }

    public float wallHeight
    {
        get { return m_wallView.wallHeight; }
    }

    public WallView wallView
    {
        get { return m_wallView; }
    }

    public WallCreator wallCreator
    {
        get { return m_wallCreator; }
    }

    /// <summary>
    /// Sets the world position, overrides local y with the offset, then records the resulting world
    /// position for UpdateSize to restore.
    /// </summary>
    public void SetCylinder(GameObject cylinder, Vector3 cylinderPos, float cylinderOffset)
    {
        m_cylinder = cylinder;
        m_cylinder.transform.position = cylinderPos;
        m_cylinder.transform.localPosition = new Vector3(m_cylinder.transform.localPosition.x, cylinderOffset,
            m_cylinder.transform.localPosition.z);
        m_originalCylinderPos = m_cylinder.transform.position;
    }

    public bool HaveCylinder()
    {
        return m_cylinder != null;
    }

    public Vector3 OriginalCylinderPosition()
    {
        return m_originalCylinderPos;
    }

    /// <summary>
    /// Like HavePointAsOriginalCornerPoint, but also requires the wall to be alive and built.
    /// </summary>
    public bool HavePointAsOriginalCornerPointAndIsBuilt(GameObject point)
    {
        if (alive && builded && (m_edgePointA == point && m_originalStartIsWallCorner))
        {
            return true;
        }

        if (alive && builded && (m_edgePointB == point && m_originalEndIsWallCorner))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True at once for a built wall whose start was originally a corner. Otherwise walks the prev
    /// links while they stay on this edge: an unbuilt segment returns false, and a null link or
    /// leaving the edge returns true. For A, B, C on one edge with B unbuilt, C returns false.
    /// </summary>
    public bool AllWallSegmentsBuildedToEdgeStart()
    {
        if (m_originalStartIsWallCorner && builded)
            return true;

        var cd = this;
        do
        {
            cd = cd.prevWallSegment;
            if (cd == null)
            {
                return true;
            }
            if (cd.edgeId == m_edgeId && !cd.isBuild)
            {
                return false;
            }
        } while (cd.edgeId == m_edgeId);

        return true;
    }

    /// <summary>
    /// Needs at least one position because it starts from index 0; on equal distances the earlier
    /// entry is kept.
    /// </summary>
    public CharacterWallPosition GetClosestCharacterWallPositoin(Vector3 position)
    {
        var closestCW = m_onWallPositionsList[0];
        foreach (var onWallPositions in m_onWallPositionsList)
        {
            if (Vector3.Distance(position, onWallPositions.position) <
                Vector3.Distance(position, closestCW.position))
            {
                closestCW = onWallPositions;
            }
        }

        return closestCW;
    }

    /// <summary>
    /// Turns off the obstacle collider and spawns debris sized by the wall length and width.
    /// </summary>
    protected override void CreateDestroyed()
    {
        m_wallView.graphObstacleCollider.SetActive(false);
        m_destroyedObject.SetActive(true);
        var scale = m_wallView.wallWidth;
        Vector3 destroyedObjectSize = m_end - m_start;

        CreateDestroyedDebris(m_destroyedDebrisPrefab, destroyedObjectSize.magnitude, scale);
    }

    /// <summary>
    /// Reinitialises the construction process with the build time and reapplies the current
    /// progress; at exactly 1 the mesh colliders are switched off.
    /// </summary>
    public void UpdateBuildingProcess()
    {
        if (m_wallView.wallParts.GetComponent<BuildingProcess>() != null)
        {
            m_wallView.wallParts.GetComponent<BuildingProcess>().Init(buildingTime);
            m_wallView.wallParts.GetComponent<BuildingProcess>().UpdateBuildingPercent(m_currentBuildingPercent);
            if (m_currentBuildingPercent == 1)
            {
                m_wallView.wallParts.GetComponent<BuildingProcess>().EnableMeshColliders(false);
            }
        }
    }

    /// <summary>
    /// Hiding also hides the physics object.
    /// </summary>
    protected override void Hided()
    {
        base.Hided();
        m_wallView.physics.gameObject.SetActive(false);
    }

    public float floorHeight
    {
        get { return m_floorHeight; }
    }

    public bool isMiddleWall
    {
        get { return m_isMiddleWall; }
        set { m_isMiddleWall = value; }
    }

    public bool deleteOnApplyCuts
    {
        get { return m_isDeleteOnApplyCuts; }
        set { m_isDeleteOnApplyCuts = value; }
    }

    /// <summary>
    /// A level change swaps in the new level's WallView and rebuilds size, positions, holder height
    /// and cylinders, then marks construction complete.
    /// </summary>
    protected override void OnChangeLevelBeforGraphUpdate()
    {
        m_wallView = m_currentLvl.GetComponentInChildren<WallView>();
        m_wallView.SetWall(this);
        m_wallView.graphObstacleCollider.SetActive(true);
        UpdateSize();
        CreateWallPositions();
        SetCharWallPosHeightPosition();
        ShowCylinders();
        UpdateCylinder();

        m_buildingLevel.buildingProcess.Init(buildingTime);
        SetBuildingPercent(1, true, true);

        m_buildingLevel.buildingProcess.EnableMeshColliders(false);
    }

    /// <summary>
    /// Refreshes cylinders only at ends that are still corners.
    /// </summary>
    private void UpdateCylinder()
    {
        if (endIsWallCorner)
        {
            edgePointB.GetComponent<MapPoint>().UpdateCylinder();
        }

        if (startIsWallCorner)
        {
            edgePointA.GetComponent<MapPoint>().UpdateCylinder();
        }
    }

    /// <summary>
    /// Links are cleared before the positions are disabled, then the manager recomputes its zones.
    /// </summary>
    public override void HideAllOnWallPositions()
    {
        ClearCharacterWallPositionLinks();
        DisableOnWallPositios();
        OnWallPositionsManager.instance.UpdateZones();
    }

    private void SetCharWallPosHeightPosition()
    {
        m_onWallPositionsHolder.localPosition = new Vector3(0f, m_floorHeight, 0f);
    }

    /// <summary>
    /// Copies this wall's state into the save, which must be a WallSave or the cast throws.
    /// Neighbours and gates are stored as ids, with -1 for none, and positions are stored as id
    /// lists per row.
    /// </summary>
    public override void ApplySaveData(BuildingSave save)
    {
        base.ApplySaveData(save);
        var s = (WallSave) save;

        s.start.V = start;
        s.end.V = end;

        s.originalEnd.V = m_originalEnd;
        s.originalStart.V = m_originalStart;

        s.isMiddleWall = isMiddleWall;

        s.edgeID = edgeId;

        s.pointAID = m_edgePointA.GetComponent<VoronoiPoint>().id;
        s.pointBID = m_edgePointB.GetComponent<VoronoiPoint>().id;

        s.endIsCorner = m_endIsWallCorner;
        s.startIsCorner = m_startIsWallCorner;
        s.originalEndIsCorner = m_originalEndIsWallCorner;
        s.originalStartIsCorner = m_originalStartIsWallCorner;

        s.nextWallID = nextWallSegment != null ? nextWallSegment.id : -1;
        s.prevWallID = prevWallSegment != null ? prevWallSegment.id : -1;
        s.nextGateID = m_nextGate != null ? m_nextGate.id : -1;
        s.prevGateID = m_prevGate != null ? m_prevGate.id : -1;

        s.m_onWallPositionsListNeighbours = new List<int>();
        s.m_onWallPositionsListNoNeighbours = new List<int>();

        foreach (var d in m_onWallPositionsListNeighbours)
        {
            s.m_onWallPositionsListNeighbours.Add(d.id);
        }

        foreach (var d in m_onWallPositionsListNoNeighbours)
        {
            s.m_onWallPositionsListNoNeighbours.Add(d.id);
        }
    }

    /// <summary>
    /// Init runs with the original endpoints, so originals, height and layout come from them; the
    /// current endpoints are then overwritten without calling UpdateSize. Any health other than max
    /// queues a repair, and the saved side and two-sided state are reapplied.
    /// </summary>
    public void Load(WallSave save)
    {
        LoadID(save.id);

        var edgePointA = Map.instance.GetVoronoiPoint(save.pointAID).gameObject;
        var edgePointB = Map.instance.GetVoronoiPoint(save.pointBID).gameObject;
        var cell = Map.instance.GetCell(save.cellId);

        m_wallSegmentCollider = WallSegmentCollider.GetWallSegmentCollider(edgePointA.transform, edgePointB.transform);

        Init(save.originalStart.V, save.originalEnd.V, save.edgeID, edgePointA, edgePointB, cell);
        transform.eulerAngles = new Vector3(0, save.rotation, 0);

        m_start = save.start.V;
        m_end = save.end.V;

        m_isMiddleWall = save.isMiddleWall;

        m_edgeId = save.edgeID;

        m_endIsWallCorner = save.endIsCorner;
        m_startIsWallCorner = save.startIsCorner;
        m_originalEndIsWallCorner = save.originalEndIsCorner;
        m_originalStartIsWallCorner = save.originalStartIsCorner;

        m_sideChanged = save.sideChanged;
        m_twoSideDeffence = save.isTwoSideDeffence;

        health = save.health;

        if (health != m_maxHealth)
        {
            AddToRepairQueue();
        }

        if (sideChanged)
        {
            UpdateSide();
        }

        if (m_twoSideDeffence)
        {
            BuildTwoSideWall();
        }
    }

    /// <summary>
    /// Creates every saved position. Ids in the saved no-neighbour list join the front row and all
    /// others join the second row.
    /// </summary>
    public void LoadOnWallPositions(WallSave save)
    {
        foreach (var o in save.m_onWallPositionsList)
        {
            var onWallPosition = CreateCWPosFromSave(o);
            if (save.m_onWallPositionsListNoNeighbours.Contains(o.id))
            {
                m_onWallPositionsListNoNeighbours.Add(onWallPosition);
            }
            else
            {
                m_onWallPositionsListNeighbours.Add(onWallPosition);
            }
        }
    }

    /// <summary>
    /// Pairs saved neighbours in both directions by id through the manager, so both positions must
    /// already be registered there.
    /// </summary>
    public void LoadOnWallPositionsNeighbour(WallSave save)
    {
        var onWallPositionSaves = new List<CharacterWallPositionSave>(save.m_onWallPositionsList);
        for (var i = 0; i < onWallPositionSaves.Count; i++)
        {
            var onWallPositionSave = onWallPositionSaves[i];
            if (onWallPositionSave.neighbourSaved)
            {
                var onWallPositions = OnWallPositionsManager.instance.GetPosition(onWallPositionSave.id);
                var neighbour = OnWallPositionsManager.instance.GetPosition(onWallPositionSave.neighbourId);
                onWallPositions.neighbour = neighbour;
                neighbour.neighbour = onWallPositions;
            }
        }
    }

    /// <summary>
    /// Sets the world position, not the local one, and restores the id, ignorable and disabled
    /// flags.
    /// </summary>
    private CharacterWallPosition CreateCWPosFromSave(CharacterWallPositionSave cwSave)
    {
        var onWallPositions =
            Instantiate(m_characterPositionOnWallPrefab, m_onWallPositionsHolder);
        onWallPositions.transform.position = cwSave.position.V;
        var cw = onWallPositions.GetComponent<CharacterWallPosition>();
        cw.SetPosID(cwSave.id);
        cw.ignorable = cwSave.ignorable;
        cw.disabled = cwSave.disabled;

        return cw;
    }

    /// <summary>
    /// Needs every wall already loaded; -1 means no link, and an id not found in loadedWalls leaves
    /// null. Gate ids are resolved through the map and cast to Tower.
    /// </summary>
    public void LoadNextPrevPointers(WallSave save, List<BaseWallSegment> loadedWalls)
    {
        if (save.nextWallID != -1)
        {
            m_nextWallSegment = loadedWalls.Find(x => x.id == save.nextWallID);
        }

        if (save.prevWallID != -1)
        {
            m_prevWallSegment = loadedWalls.Find(x => x.id == save.prevWallID);
        }

        if (save.nextGateID != -1)
        {
            m_nextGate = (Tower) Map.instance.GetBuildingWithID(save.nextGateID, true);
        }

        if (save.prevGateID != -1)
        {
            m_prevGate = (Tower) Map.instance.GetBuildingWithID(save.prevGateID, true);
        }
    }

    /// <summary>
    /// Refreshes view and post-resize state without rescaling colliders; build progress is resynced
    /// only for built walls.
    /// </summary>
    private void UpdateSide()
    {
        if (m_wallView != null)
        {
            m_wallView.UpdateSize();
            AfterUpdateSize();
            if (builded)
            {
                UpdateBuildingProcess();
            }
        }
    }

    public override void ChangeSide()
    {
        base.ChangeSide();
        UpdateSide();
    }

    /// <summary>
    /// Side changes apply to the whole edge through the wall creator.
    /// </summary>
    public override void ChangeEdgeSide()
    {
        m_wallCreator.ChangeEdgeSide(m_edgeId);
    }

    /// <summary>
    /// Does nothing when the wall has no view; otherwise enables two-sided defence and refreshes.
    /// </summary>
    public override void BuildTwoSideWall()
    {
        if (m_wallView != null)
        {
            m_twoSideDeffence = true;
            m_wallView.UpdateSize();
            AfterUpdateSize();
            UpdateBuildingProcess();
        }
    }

    /// <summary>
    /// Toggles the outline on every other wall of this edge, excluding this one.
    /// </summary>
    public void ShowEdgeSelection(bool val)
    {
        var walls = wallCreator.GetWallsOnEdge(edgeId, false);
        walls.Remove(this);
        walls.ForEach(x => { x.ShowOutline(val); });
    }

    /// <summary>
    /// Stone walls reload their materials before the base save.
    /// </summary>
    protected override void SaveMaterialsAfterPlace(Transform transform)
    {
        if (type == BuildingType.STONE_WALL)
        {
            LoadMaterialsAfterPlace();
        }

        base.SaveMaterialsAfterPlace(transform);
    }

    /// <summary>
    /// Recolours every torch among the children.
    /// </summary>
    public void ShowAttackTorches()
    {
        var torches = new List<Torch>(GetComponentsInChildren<Torch>());
        torches.ForEach(x => x.SetAttackColor());
    }

    public void ShowNormalTorches()
    {
        var torches = new List<Torch>(GetComponentsInChildren<Torch>());
        torches.ForEach(x => x.SetNormalColor());
    }

    /// <summary>
    /// Registration with the wall creator follows the base; the dead-list overrides below call only
    /// the wall creator.
    /// </summary>
    protected override void AddAsAliveBuilding()
    {
        base.AddAsAliveBuilding();
        m_wallCreator.AddWall(this);
    }

    protected override void AddAsDeadBuilding()
    {
        m_wallCreator.AddDeadWall(this);
    }

    protected override void RemoveAsDeadBuilding()
    {
        m_wallCreator.RemoveDeadWall(this);
    }

    protected override void RemoveAsAliveBuilding()
    {
        base.RemoveAsAliveBuilding();
        m_wallCreator.RemoveWall(this);
    }

    public GameObject edgePointA
    {
        get { return m_edgePointA; }
    }

    public GameObject edgePointB
    {
        get { return m_edgePointB; }
    }

    public bool isGhost
    {
        get { return m_isGhost; }
    }
}
