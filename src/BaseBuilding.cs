/*
 * Runs one placeable, buildable and destructible building on the map: its ghost preview,
 * placement, construction progress, level changes, fire, collapse, ruins and repair. OnEnable
 * collects child objects and the current level view and shows the ghost material. Place registers
 * the building in a map cell, restores the real materials, charges the price and queues
 * construction. SetBuildingPercent then drives progress until Built opens the pathfinding graph,
 * worker places and wall positions. TakeDamage, Die, RemoveBuilding and HideEnded sink the
 * building, then destroy it or leave ruins that StartRepair can revive. Most getters read
 * m_buildingLevel and m_currentBuildingPercent, so the level must be initialised before they are
 * used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GPUInstancer;

/// <summary>
/// Building component that adds construction, levels, doors, residents and on-wall positions on top
/// of AliveObject health and conditions. It also answers selection through ISelectable. The current
/// level view (m_currentLvl) and its BuildingLevel supply stats, height, prices and the graph
/// objects that the rest of the class toggles.
/// </summary>
public class BaseBuilding : AliveObject, ISelectable
{
    /// <summary>
    /// Changed only by ISelectable.Highlight, which ignores calls while the building is unplaced,
    /// sinking or showing ruins.
    /// </summary>
    protected bool m_isHighlighted = false;
    /// <summary>
    /// Set by Place. Before that, highlighting and the sawmill distance refresh do nothing.
    /// </summary>
    protected bool m_placed = false;
    /// <summary>
    /// Lifecycle events. onPlaced fires at the end of Place, and onBuilt fires inside Built after
    /// the graph and wall positions are updated. onPreLevelChange and onPostLevelChange bracket
    /// ChangeLvl. OnDestroy clears onPlaced and onBuilt.
    /// </summary>
    public event WorkerChangedHandler onWorkerChanged;
    public event DataForGUIChangedHandler onDataForGUIChanged;
    public event BuiltHandler onBuilt;
    public event StartRepairHandler onStartRepair;
    public event PlacedHandler onPlaced;
    public event OnWorkerInPlace onWorkerInPlace;
    public event OnDisassemble onDisassemble;
    public event OnStatsUpdated onStatsUpdated;
    public event OnPreLevelChange onPreLevelChange;
    public event OnPostLevelChange onPostLevelChange;
    public event OnRemoved onRemoved;
    public event OnDestroyed onDestroyed;
    public event OnHided onHided;

    [SerializeField]
    private IconRendererObject m_icon;
    /// <summary>
    /// Taken from the same GameObject in OnEnable. CanBeBuildOnThisSurface returns false when it is
    /// missing.
    /// </summary>
    private GroundChecker m_groundChecker;
    /// <summary>
    /// Looked up by child name in OnEnable. It is shown from Place until Built or HideEnded, and
    /// UpdateHideBuilding moves it down while the building sinks.
    /// </summary>
    protected GameObject m_buildingProcessLadders;
    [SerializeField]
    protected GameObject m_currentLvlContaner;
    [SerializeField]
    protected GameObject m_currentLvl;
    [SerializeField]
    protected string m_notPlacedBuildingHelp = "";
    [SerializeField]
    protected BoxCollider m_forCollision;
    [SerializeField]
    protected Collider m_grassRemover;
    [SerializeField]
    protected List<Collider> m_additionalGrassRemovers = new List<Collider>();

    [SerializeField]
    protected bool m_isStairs = false;
    [SerializeField]
    protected bool m_isGate = false;
    [SerializeField]
    protected bool m_isTower = false;
    [SerializeField]
    protected bool m_isDecoration = false;
    protected bool m_isWall = false;

    [SerializeField]
    protected Vector3 m_meshRebuildSize = new Vector3(1f, 1f, 1f);

    [SerializeField]
    protected Vector3 m_exitBuildingPosition = Vector3.zero;

    [SerializeField]
    protected Vector3 m_workerLoadPosition = Vector3.zero;

    public BuildingFunctionType m_functionType;

    [SerializeField]
    [Space(10)]
    protected bool m_removeOnDie = true;

    [SerializeField]
    protected bool m_shouldCareAboutSquadsWhenDie;

    /// <summary>
    /// Starts at 1 and is incremented by LvlUp only. ChangeLvl and LoadLvl do not touch it.
    /// </summary>
    protected int m_lvl = 1;

    protected string m_name = "";

    private BaseBuildingMaterials m_baseBuildingMaterials;

    /// <summary>
    /// BuildingLevel of m_currentLvl. It supplies stats, height, graph objects, the building
    /// process and the next level or type.
    /// </summary>
    protected BuildingLevel m_buildingLevel;

    protected AliveObject m_aliveObject;

    private bool m_selected;

    private bool m_forceHighlight = false;

    /// <summary>
    /// Ruins object. An inspector-assigned one is hidden in OnEnable, and CreateDestroyed replaces
    /// it with one from DestroyedBuildingManger.
    /// </summary>
    [SerializeField]
    protected GameObject m_destroyedObject;

    /// <summary>
    /// Collapse particles. CreateDestroyedFX creates them only while this is null, so each collapse
    /// spawns one set until StopDestroyFX clears the reference.
    /// </summary>
    protected GameObject m_destroyedParticles;

    /// <summary>
    /// While true, UpdateHideBuilding sinks the level view every frame. HideEnded clears it.
    /// </summary>
    private bool m_needHide;

    /// <summary>
    /// While true, UpdateShowDestoryedObject raises the ruins every frame until they reach local
    /// height 0.
    /// </summary>
    protected bool m_needShowDestroyedObj;

    /// <summary>
    /// Sinking speed in units per second. The ruins rise at twice this rate.
    /// </summary>
    private float m_hideSpeed = 2f;

    private SimpleFX m_fireFX;

    /// <summary>
    /// Fire state. m_stopBurnTime counts down from MAX_BURN_TIME and is refilled by TakeDamage,
    /// while m_burnDamageTime accumulates toward one-second damage ticks.
    /// </summary>
    private bool m_burning;

    private float m_stopBurnTime;

    private const float MAX_BURN_TIME = 4f;

    private float m_burnDamageTime;

    /// <summary>
    /// Filled through AddDoor. ChangeLvl clears it because the doors belong to the destroyed level
    /// view.
    /// </summary>
    private List<BuildingDoor> m_doors = new List<BuildingDoor>();

    protected bool m_cantPlaceMaterial = false;

    /// <summary>
    /// Chooses which ghost material GhostMaterial applies.
    /// </summary>
    protected bool m_inBonusArea = false;

    protected Transform m_nearBuildingPositionsHolder;

    protected int m_updateNavMeshAndTagInFrames = -1;

    /// <summary>
    /// Frame countdown for grass removal: -1 means idle, a positive value counts down, and 0
    /// triggers removal. For example, RemoveGrass(3) makes the removal happen on the third
    /// following Update (3, 2, 1, then 0).
    /// </summary>
    private int m_needRemoveGrass = -1;

    protected BuildingCollisionChecker m_buildingCollisionChecker;

    protected List<WorkerAgent> m_workersInPlace = new List<WorkerAgent>();

    /// <summary>
    /// Map cell that keeps this building in its alive or dead list. It is set by Place and Load,
    /// and the add and remove helpers dereference it.
    /// </summary>
    protected MapCell m_cell;

    /// <summary>
    /// Construction fraction. isBuild tests &gt;= 1, builded tests == 1 exactly, and Built pins it
    /// to 1.
    /// </summary>
    protected float m_currentBuildingPercent = 0f;

    /// <summary>
    /// Gate for UpdateBuildingProcess. The public inBuildingProcess property reads m_builderAgent,
    /// not this field.
    /// </summary>
    private bool m_inBuildingProcess = false;

    [Space(10)]
    [SerializeField]
    private GroundChecker.SurfaceUnderBuilding m_surface;

    protected WorkerAgent m_builderInWay = null;

    private WorkerAgent m_builderAgent = null;

    private StoneMask[] m_stoneMasks = new StoneMask[0];

    /// <summary>
    /// Workers housed here. HaveFreePlace compares the count with stats.people, and Die and
    /// RemoveBuilding act on a snapshot or step the index back.
    /// </summary>
    private List<WorkerAgent> m_residents = new List<WorkerAgent>();

    protected GameObject m_stoneMask;

    /// <summary>
    /// Outline and selection helper. OnEnable configures it once and leaves it disabled, and Place
    /// enables it, so an unplaced ghost cannot be selected.
    /// </summary>
    protected SelectableObject m_selectableObj;

    public Agent m_siegeMoveToSegment = null;

    /// <summary>
    /// Self-destruct countdown in seconds. A negative value disables it, and when it crosses zero
    /// Update deals full damage once.
    /// </summary>
    public float m_destroyInSeconds = -1f;

    /// <summary>
    /// Toggled by ChangeSide, mirrored to the wall segment collider and written to the save.
    /// </summary>
    protected bool m_sideChanged = false;

    [SerializeField]
    private List<GameObject> m_objectsActiveAfterBuild = new List<GameObject>();

    /// <summary>
    /// Gates the placement FX, the placement sound and the completion blink with its sound.
    /// </summary>
    protected bool m_createFX = true;

    /// <summary>
    /// Real shared materials per renderer, captured before the ghost material is applied. Place
    /// restores them with LoadMaterialsAfterPlace.
    /// </summary>
    private Dictionary<MeshRenderer, Material[]> m_materialsAfterPlace = new Dictionary<MeshRenderer, Material[]>();

    protected AudioSource m_audioSource;

    /// <summary>
    /// Added as a component in OnEnable. Its OnGraphUpdated callback refreshes wall-position and
    /// door nodes.
    /// </summary>
    protected GraphUpdater m_graphUpdater;

    protected NearBuildingPositionsManager m_nearBuildingPositionsManager;

    /// <summary>
    /// Adds 50% to each value returned by GetPrice and GetNextTypePrice.
    /// </summary>
    protected bool m_twoSideDeffence = false;

    protected WallSegmentCollider m_wallSegmentCollider;

    /// <summary>
    /// Set of pending work kinds. AddWorkType skips duplicates.
    /// </summary>
    private List<WorkType> m_workTypes = new List<WorkType>();

    private ResourceBuilding m_resourceBuilding;

    /// <summary>
    /// True while this building contributes its special resource to ResourceManager.
    /// AddSpecialResource keeps the flag and the manager in step.
    /// </summary>
    private bool m_haveSpecRes = false;

    public Vector3 closestIntersectionPointOnTrajectory2DRay { get; set; } = Vector3.zero;

    [Space(10)]
    [SerializeField]
    protected bool m_spendResourcesForBuilding = true;

    /// <summary>
    /// PriceHolder on the current level view. It is refreshed in ChangeLvl, and buildingTime and
    /// the price getters read it.
    /// </summary>
    private PriceHolder m_priceHolder;

    /// <summary>
    /// Lets ChangeMaterial skip reapplying the same material unless forceChange is set.
    /// </summary>
    private Material m_lastMaterial = null;

    protected List<BaseBuilding> m_highlightedSimilarBuildings = null;

    /// <summary>
    /// m_onWallPositionsList is rebuilt from the child CharacterWallPosition objects. The neighbour
    /// and no-neighbour lists are assigned through the setters, and ConnectMyCharacterWallPositions
    /// chains them together.
    /// </summary>
    public List<CharacterWallPosition> m_onWallPositionsList = new List<CharacterWallPosition>();

    public List<CharacterWallPosition> m_onWallPositionsListNoNeighbours = new List<CharacterWallPosition>();

    public List<CharacterWallPosition> m_onWallPositionsListNeighbours = new List<CharacterWallPosition>();

    /// <summary>
    /// Work kinds tracked in m_workTypes. AddToBuildingQueue adds BUILD and AddToRepairQueue adds
    /// REPAIR; Built removes BUILD and Die removes REPAIR.
    /// </summary>
    public enum WorkType
    {
        BUILD,
        REPAIR,
        REPAIR_ALL_WORKERS,
        RECRUT
    }

    public delegate void OnRemoved(BaseBuilding building);

    public delegate void OnDestroyed();

    public delegate void BuiltHandler(BaseBuilding building);

    public delegate void WorkerChangedHandler(BaseBuilding aliveObject);

    public delegate void DataForGUIChangedHandler();

    public delegate void ModifyMaterial(Material material);

    public delegate void StartRepairHandler();

    public delegate void PlacedHandler(BaseBuilding building);

    public delegate void OnWorkerInPlace();

    public delegate void OnDisassemble(BaseBuilding building);

    public delegate void OnStatsUpdated(BaseBuilding building);

    public delegate void OnPreLevelChange(BaseBuilding building);

    public delegate void OnPostLevelChange(BaseBuilding building);

    public delegate void OnHided(BaseBuilding building);

    /// <summary>
    /// Initialises the ghost state. InitLvl must run before InitMaterials and InitHealth, because
    /// ChangeMaterial reads m_buildingLevel.levelView and the health comes from its stats.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        m_baseBuildingMaterials = GetComponentInParent<BaseBuildingMaterials>();
        m_aliveObject = GetComponent<AliveObject>();
        if (m_forCollision != null)
        {
            m_buildingCollisionChecker = m_forCollision.GetComponent<BuildingCollisionChecker>();
        }

        // Runs before InitLvl. type then falls back to reading BuildingLevel from m_currentLvl
        // directly, since m_buildingLevel may not be set yet.
        m_name = type.ToString();
 
        // Expects a child with this exact name. The same applies to stone_mask and audio_source
        // below.
        m_buildingProcessLadders = transform.Find("building_process_ladders").gameObject;
        if (m_buildingProcessLadders)
            m_buildingProcessLadders.SetActive(false);

        m_stoneMask = transform.Find("stone_mask").gameObject;
        m_stoneMasks = transform.GetComponentsInChildren<StoneMask>();
        EnableStoneMasks(false);

        m_groundChecker = GetComponent<GroundChecker>();

        m_audioSource = transform.Find("audio_source").GetComponent<AudioSource>();
        // A Doppler level of 0 keeps the building's sounds from shifting pitch with camera motion.
        m_audioSource.dopplerLevel = 0;

        m_groundChecker.Init();

        m_graphUpdater = gameObject.AddComponent<GraphUpdater>();
        m_graphUpdater.OnGraphUpdated += OnGraphUpdated;
        m_graphUpdater.useNodeUnderTransform = true;
        // The node area under the transform matches the combat footprint (X and Z, with Y 0).
        m_graphUpdater.nodesUnderTransformAreaSize = combatSize;

        m_nearBuildingPositionsManager = GetComponentInChildren<NearBuildingPositionsManager>();

        HouseRandomizer m_h = m_currentLvl.GetComponent<HouseRandomizer>();
        if (m_h)
            m_h.Init();

        // Done only the first time. The selectable stays disabled until Place turns it on.
        if (m_selectableObj == null)
        {
            m_selectableObj = GetComponent<SelectableObject>();
            m_selectableObj.FindObjectsWithOutlines(true);
            m_selectableObj.SetMainColor(false);
            m_selectableObj.ShowOutline(true);
            m_selectableObj.enabled = false;
        }

        if (m_destroyedObject != null) m_destroyedObject.SetActive(false);

        InitLvl();

        InitMaterials();

        InitHealth(m_buildingLevel.stats.health);

        // Pathfinding graph objects stay off for a ghost. Place enables the obstacle, and Built
        // enables the walkable parts.
        graphWalkable.SetActive(false);
        agentWalkable.SetActive(false);
        graphObstacle.SetActive(false);

        // Health bar floats 1 unit above the level height.
        m_hpBarYOffset = height + 1f;

        m_resourceBuilding = GetComponent<ResourceBuilding>();

        if (GetComponent<WorkingPlace>() != null)
        {
            // The worker slot count is maxWorker truncated to an int.
            GetComponent<WorkingPlace>().SetPlacesCount((int)buildingStats.maxWorker);
        }

        m_priceHolder = m_currentLvl.GetComponent<PriceHolder>();
    }

    /// <summary>
    /// The real materials must be saved before GhostMaterial runs. Otherwise the ghost material
    /// would be what Place later restores.
    /// </summary>
    public void InitMaterials()
    {
        m_baseBuildingMaterials = GetComponentInParent<BaseBuildingMaterials>();
        SaveMaterialsAfterPlace(m_currentLvl.transform);
        GhostMaterial();
    }

    public void SaveMaterialsAfterPlace()
    {
        SaveMaterialsAfterPlace(m_currentLvl.transform);
    }

    /// <summary>
    /// Refunds GetPrice once, because the condition guards against repeats. An already dead
    /// building is removed at once with its particles detached. A living one takes full damage and
    /// goes through Die and RemoveBuilding, and forcing m_removeOnDie makes it sink and be
    /// destroyed instead of leaving ruins.
    /// </summary>
    public virtual void Disassemble()
    {
        if (needDisassemble)
        {
            return;
        }
        m_removeOnDie = true;
        AddCondition(Conditions.BUIDLING_NEED_DISASSEMBLE);
        ResourceManager.instance.GiveResourcesForDisassembledBuilding(GetPrice(buildingStats));
        if (dead)
        {
            StopDestroyFX(true);
            UpdateGraph(false, true);
            RemoveBuilding(true);
        }
        else
        {
            TakeDamage(new DamageData(maxHealth));
        }

        if (!isBuild)
        {
            WorkerManager.instance.RemoveBuildingFromQueue(this, BuildingsQueueType.ALL);
        }
        m_currentBuildingPercent = 0f;

        if (onDisassemble != null) onDisassemble(this);
    }

    /// <summary>
    /// Per-frame driver for the countdown, sinking, rising ruins, fire, delayed grass removal and
    /// instant build. Each step does nothing unless its own flag is set.
    /// </summary>
    protected virtual void Update()
    {
        if (m_destroyInSeconds > 0f)
        {
            m_destroyInSeconds -= Time.deltaTime;
            if (m_destroyInSeconds <= 0f)
            {
                TakeDamage(new DamageData(maxHealth));
            }
        }

        TestTakeDamage();

        UpdateHideBuilding();

        UpdateShowDestoryedObject();

        UpdateFire();

        UpdateRemoveGrass();

        // Place sets NEED_INSTABUILD when instant build is on. Removing the condition first makes
        // this run once. Passing deltaTime = buildingTime gives dp = 1, so progress jumps from 0
        // to 1 and Built runs in the same frame.
        if (HaveCondition(Conditions.NEED_INSTABUILD))
        {
            RemoveCondition(Conditions.NEED_INSTABUILD);
            StartBuildingProcess();
            UpdateBuildingProcess(buildingTime, true);
        }
    }

    private void UpdateRemoveGrass()
    {
        if (m_needRemoveGrass > 0)
        {
            --m_needRemoveGrass;
        }
        if (m_needRemoveGrass == 0)
        {
            RemoveGrassNow();
        }
    }

    /// <summary>
    /// Each whole second of burning deals 5% of max health through TakeDamage; for example, with
    /// maxHealth 200 each tick takes 10. Leftover time above 1 second carries into the next tick.
    /// </summary>
    private void UpdateFire()
    {
        if (m_burning)
        {
            m_burnDamageTime += Time.deltaTime;
            m_stopBurnTime -= Time.deltaTime;

            if (m_burnDamageTime > 1f)
            {
                m_burnDamageTime -= 1f;
                TakeDamage(new DamageData(maxHealth * 0.05f));
            }

            if (m_stopBurnTime < 0f)
            {
                StopBurning();
            }
        }
    }

    /// <summary>
    /// The fire effect is placed 1.5 units below the building top. A second call while already
    /// burning does nothing.
    /// </summary>
    public void StartBurning()
    {
        if (!m_burning)
        {
            Debug.Log("new m_fireFX!");
            m_burning = true;
            m_stopBurnTime = MAX_BURN_TIME;
            m_fireFX = FXManager.instance.CreateFX(FX_TYPE.BUILDING_FIRE, position + new Vector3(0f, height - 1.5f, 0f))
                .GetComponent<SimpleFX>();
        }
    }

    public void StopBurning()
    {
        if (m_burning)
        {
            m_burning = false;
            m_fireFX.StopAllParticles();
            m_fireFX = null;
        }
    }

    /// <summary>
    /// Clears the cannot-place flag and applies the bonus-area or plain ghost material. Nothing
    /// happens when no BaseBuildingMaterials is found among the parents.
    /// </summary>
    public void GhostMaterial(bool forceChange = false)
    {
        m_cantPlaceMaterial = false;
        m_baseBuildingMaterials = GetComponentInParent<BaseBuildingMaterials>();
        if (m_baseBuildingMaterials != null)
        {
            Material resultMaterial = null;
            if (m_inBonusArea)
            {
                resultMaterial = m_baseBuildingMaterials.GetMaterial(BuildingMaterial.GHOST_IN_BUILDING_RADIUS);
            }
            else
            {
                resultMaterial = m_baseBuildingMaterials.GetMaterial(BuildingMaterial.GHOST);
            }
            ChangeMaterial(resultMaterial, forceChange);
        }
    }

    public void GhostCantPlaceMaterial(bool forceChange = false)
    {
        m_cantPlaceMaterial = true;
        Material resultMaterial = m_baseBuildingMaterials.GetMaterial(BuildingMaterial.GHOST_CANT_PLACE);
        ChangeMaterial(resultMaterial, forceChange);
    }

    /// <summary>
    /// Gives every slot of every active renderer under the level view one new copy of the material.
    /// Objects under IgnoreChangeMaterial or tagged ignore_change_material are skipped. Assigning
    /// .materials replaces the whole slot array, and the originals survive only in
    /// m_materialsAfterPlace.
    /// </summary>
    public void ChangeMaterial(Material material, bool forceChange = false)
    {
        if (m_lastMaterial == material && !forceChange) return;
        m_lastMaterial = material;
        Material _material = new Material(material);
        if (GetComponentInParent<BaseBuildingMaterials>() == null) return;
        Transform holder = m_buildingLevel.levelView.transform;
        if (m_baseBuildingMaterials == null) 
            m_baseBuildingMaterials = GetComponentInParent<BaseBuildingMaterials>();
        List<Transform> m_l = new List<Transform>(holder.GetComponentsInChildren<Transform>(false));
        for (int j = 0; j < m_l.Count; j++)
        {
            if (m_l[j].GetComponentInParent<IgnoreChangeMaterial>() != null) continue;
            if (m_l[j].tag == "ignore_change_material") continue;
            MeshRenderer m_r = m_l[j].GetComponent<MeshRenderer>();
            if (m_r)
            {
                Material[] mats = new Material[m_r.sharedMaterials.Length];
                for (int i = 0; i < m_r.sharedMaterials.Length; i++)
                {
                    mats[i] = _material;
                }
                m_r.materials = mats;
            }
        }
    }

    /// <summary>
    /// Commits the ghost to a cell. It restores the real materials, turns on the graph obstacle and
    /// ladders, starts construction at 0%, buys the price, schedules grass removal and plays the
    /// FX. During a save load, tree chopping, the graph update, the progress reset and the FX are
    /// skipped, because Load sets those up itself.
    /// </summary>
    public virtual void Place(MapCell cell)
    {
        m_cell = cell;
        // MODIFIYNG_TERRAIN makes UpdateGraph enlarge its box by 3 on X and Z.
        if (isWall || IsOnSlopeOrClif())
            AddCondition(Conditions.MODIFIYNG_TERRAIN);
        if (!Game.IN_SAVE_LOAD_GAME)
        {
            Map.instance.ChopTreesUnderBuilding(position);
            Map.instance.ResetForestSelection();
        }

        foreach (GameObject go in m_objectsActiveAfterBuild)
        {
            if (go != null)
                go.SetActive(false);
        }

        if (m_resourceBuilding != null)
        {
            m_resourceBuilding.Place();
        }
        if (m_cell != null)
        {
            m_cell.AddAliveBuilding(this);
        }
        m_placed = true;
        // Replaces the ghost materials with the materials captured in InitMaterials.
        LoadMaterialsAfterPlace();
        graphWalkable.SetActive(false);
        agentWalkable.SetActive(false);

        graphObstacle.SetActive(true);
        m_buildingProcessLadders.SetActive(true);
        // Only player buildings mark their nodes under the building at placement, and Built clears
        // that mark again.
        if (m_faction == Factions.PLAYER)
            m_graphUpdater.MarkNodesUnderBuilding();

        // Graph updates are skipped while loading a save.
        if (!Game.IN_SAVE_LOAD_GAME)
            UpdateGraph();

        if (m_selectableObj == null)
        {
            m_selectableObj = GetComponent<SelectableObject>();
        }
        m_selectableObj.SetMainColor(true);
        m_selectableObj.enabled = true;

        if (m_buildingLevel.buildingProcess)
            m_buildingLevel.buildingProcess.Init(buildingTime);

        if (!Game.IN_SAVE_LOAD_GAME)
            SetBuildingPercent(0f);

        if (!Game.IN_SAVE_LOAD_GAME && Game.instance.isInstaBuild)
        {
            AddCondition(Conditions.NEED_INSTABUILD);
        }

        EnableStoneMasks(true);

        CachedRagedCombatManager.instance.ClearCalculations();
        
        // Only unbuilt player buildings wait in the worker build queue. With instant build they go
        // through NEED_INSTABUILD instead.
        if (!isBuild && m_faction == Factions.PLAYER && !Game.instance.isInstaBuild)
        {
            AddToBuildingQueue();
        }
        if (m_spendResourcesForBuilding)
        {
            // Buys the level price as stored in m_priceHolder. This price does not include the
            // two-side surcharge that GetPrice adds.
            ResourceManager.instance.Buy(m_priceHolder.price);
        }

        // Grass removal waits 6 frames during a load and 3 otherwise.
        RemoveGrass(Game.IN_SAVE_LOAD_GAME ? 6 : 3);

        if (!Game.IN_SAVE_LOAD_GAME && m_createFX)
        {
            AudioEventsManager.instance.placeBuilding.Play(m_audioSource);
            ParticleSystem.ShapeModule shape = FXManager.instance.CreateFX(FX_TYPE.PLACE_BUILDING, position + new Vector3(0f, 0.1f, 0f)).GetComponent<ParticleSystem>().shape;
            // The dust ring radius is 0.6 times the larger footprint side; for example, a 4 by 6
            // footprint gives 3.6.
            shape.radius = Mathf.Max(m_combatSizeX, m_combatSizeZ) * 0.6f;
        }

        if (Game.TUTORIAL_ENABLED)
        {
            if (type == BuildingType.SAWMILL)
            {
                Game.instance.freeBuilding = false;
            }
        }

        if (onPlaced != null)
        {
            onPlaced(this);
        }
    }

    public virtual void AfterWallLinksRebuilded()
    {
        // On-wall positions are enabled only on a fully built, living building.
        if (builded && !dead)
            EnableOnWallPositios();

        m_buildingLevel.AfterWallLinksRebuilded();
    }

    /// <summary>
    /// Inclusive test against the combat rectangle centred on the transform after the border offset
    /// is applied. For example, with a 4 by 6 size, local (1.5, z -2.9) is inside because |x| &lt;=
    /// 2 and |z| &lt;= 3.
    /// </summary>
    public bool IsPointInCombatSize(Vector3 point)
    {
        Vector3 local = transform.InverseTransformPoint(point);
        local += HandyFunctions.XYtoXYZ(combatBordersOffset, 0f);
        float border_x = m_combatSizeX / 2f;
        float border_z = m_combatSizeZ / 2f;
        bool result = local.x >= -border_x && local.x <= border_x &&
            local.z >= -border_z && local.z <= border_z;
        return result;
    }

    protected void InitLvl()
    {
        m_buildingLevel = m_currentLvl.GetComponent<BuildingLevel>();
    }

    /// <summary>
    /// Walks the nextLvl chain from the current level until it finds the requested type or the
    /// chain ends, calling UpdateStats with each visited level's stats. It then switches to the
    /// level it stopped on without spending resources. For example, going from L1 to L3 applies L2
    /// stats, then L3 stats, then calls ChangeLvl(L3).
    /// </summary>
    public void LoadLvl(BuildingLevelType _buildingLevelType)
    {
        BuildingLevel m_loadedLevel = m_buildingLevel;
        while (m_loadedLevel.nextLvl != null && m_loadedLevel.lvlType != _buildingLevelType)
        {
            m_loadedLevel = m_loadedLevel.nextLvl.GetComponent<BuildingLevel>();
            UpdateStats(m_loadedLevel.stats);
        }

        if (m_buildingLevel.lvlType != _buildingLevelType)
        {
            ChangeLvl(m_loadedLevel.gameObject, false);
        }
    }
    
    /// <summary>
    /// Swaps the level view for a new instance of nextLvl, keeping its rotation. It then rebuilds
    /// the derived state: price holder, meshes, outlines, graph objects, wall positions, worker
    /// slots and stats. Callers of onPreLevelChange see the old view and callers of
    /// onPostLevelChange see the new one.
    /// </summary>
    public virtual void ChangeLvl(GameObject nextLvl, bool spendResources = true)
    {
        if (onPreLevelChange != null)
            onPreLevelChange(this);

        BuildingStats prevStats = buildingStats;
        
        Quaternion currentLevelRotation = m_currentLvl.transform.rotation;
        // Destroy takes effect at the end of the frame. Deactivating and unparenting the view
        // first keeps it out of child searches made during the rest of this call.
        m_currentLvl.SetActive(false);
        m_currentLvl.transform.parent = null;
        Destroy(m_currentLvl);
        // The saved materials and the doors referred to the old view, so both caches start empty.
        m_materialsAfterPlace.Clear();
        m_doors.Clear();
        m_currentLvl = Instantiate(nextLvl, m_currentLvlContaner.transform);
        m_currentLvl.transform.localPosition = Vector3.zero;
        m_currentLvl.transform.rotation = currentLevelRotation;

        m_priceHolder = m_currentLvl.GetComponent<PriceHolder>();

        m_buildingLevel = m_currentLvl.GetComponent<BuildingLevel>();
        m_buildingLevel.OnBuilded();
        
        AfterBuildingLevelChanged();

        if (builded && m_buildingLevel.buildingProcess)
        {
            m_buildingLevel.buildingProcess.UpdateSteps();
            m_buildingLevel.buildingProcess.InitOriginalMaterials();
        }

        HouseRandomizer m_h = m_currentLvl.GetComponent<HouseRandomizer>();
        if (m_h)
            m_h.Init();

        m_buildingLevel.levelView.CreateCombinedMesh();

        // Buildings that are not repairable drop their construction steps once the level exists.
        if (m_buildingLevel.buildingProcess && !isRepairable)
        {
            m_buildingLevel.buildingProcess.UpdateSteps();
            m_buildingLevel.buildingProcess.DestroyStepsAndSelf();
        }

        m_selectableObj.FindObjectsWithOutlines(true);

        if (spendResources)
        {
            ResourceManager.instance.Buy(m_priceHolder.price);
        }

        // An unbuilt level keeps all graph objects off. A built one exposes its walkable parts and
        // leaves graphObstacle as it was.
        if (!builded)
        {
            graphWalkable.SetActive(false);
            agentWalkable.SetActive(false);
            graphObstacle.SetActive(false);
        }
        else
        {
            graphWalkable.SetActive(true);
            agentWalkable.SetActive(true);
        }

        OnChangeLevelBeforGraphUpdate();

        UpdateOnWallPositionsList();
        if (m_onWallPositionsList.Count > 0)
        {
            ConnectMyCharacterWallPositions();
            if (!Game.IN_SAVE_LOAD_GAME)
            {
                OnWallPositionsManager.instance.RebuildCharacterWallPositionLinks();
                OnWallPositionsManager.instance.UpdateZones();
            }
        }

        if (!Game.IN_SAVE_LOAD_GAME)
        {
            if (isGate || isTower || isWall)
            {
                UpdateGraph(true);
            }
        }

        if (GetComponent<WorkingPlace>() != null)
        {
            GetComponent<WorkingPlace>().SetPlacesCount((int)buildingStats.maxWorker);
        }

        if (!Game.IN_SAVE_LOAD_GAME)
        {
            // Passes the stats captured before the swap. Outside a load, UpdateStats sets max
            // health from the new level and adds worker places for any increase.
            UpdateStats(prevStats);
            ModifiedTerrainCam.instance.UpdateTerrainAfterRender();
            ModifiedTerrainCam.instance.EnableCam();
        }
        
        if(!isWall)
            CreateBlink();

        if (onPostLevelChange != null)
            onPostLevelChange(this);
    }

    protected virtual void AfterBuildingLevelChanged()
    {
        
    }

    protected virtual void OnChangeLevelBeforGraphUpdate()
    {

    }
    
    /// <summary>
    /// Outside a load, nothing happens unless canBeLvlUp holds. The level change spends resources
    /// because ChangeLvl is called with its default.
    /// </summary>
    public virtual void LvlUp()
    {
        if (!Game.IN_SAVE_LOAD_GAME && !canBeLvlUp) return;
        m_lvl++;
        ChangeLvl(m_buildingLevel.nextLvl);
        if (BuildingManager.instance.IsBuildingWithWorkers(type))
        {
            WorkersGUI.instance.UpdateInfo();
        }
    }

    public virtual void Upgrade()
    {
        // Switches to nextType without spending resources. Outside a load it requires
        // canBeUpgraded.
        if (!Game.IN_SAVE_LOAD_GAME && !canBeUpgraded) return;
        ChangeLvl(m_buildingLevel.nextType, false);
    }

    /// <summary>
    /// Sets max health from the current stats, or from prevStats during a load (LoadLvl passes each
    /// visited level's stats), then heals to full. Mathf.Sign returns 1 for zero, so worker places
    /// are added for any delta &gt;= 0; for example, people 4 to 6 adds 2, 4 to 4 adds 0, and 6 to
    /// 4 adds nothing.
    /// </summary>
    private void UpdateStats(BuildingStats prevStats)
    {
        SetMaxHealth(Game.IN_SAVE_LOAD_GAME ? prevStats.health : buildingStats.health);
        HealToMaxHP();

        int delta = (int)buildingStats.people - (int)prevStats.people;

        if (Mathf.Sign(delta) > 0f)
        {
            ResourceManager.instance.AddWorkerPlace(delta);
        }

        if (onStatsUpdated != null)
            onStatsUpdated(this);
        DataChanged();
    }

    /// <summary>
    /// Removes null entries (destroyed objects compare equal to null), then links each list's
    /// consecutive positions both ways, plus each position's neighbour and the next position's
    /// neighbour. For example, [A, B, C] with B.neighbour = N links A-B, A-N, B-C, then B-N.
    /// </summary>
    public void ConnectMyCharacterWallPositions()
    {
        for (int i = 0; i < m_onWallPositionsListNoNeighbours.Count; ++i)
        {
            if (m_onWallPositionsListNoNeighbours[i] == null)
            {
                m_onWallPositionsListNoNeighbours.RemoveAt(i);
                --i;
            }
        }

        for (int i = 0; i < m_onWallPositionsListNeighbours.Count; ++i)
        {
            if (m_onWallPositionsListNeighbours[i] == null)
            {
                m_onWallPositionsListNeighbours.RemoveAt(i);
                --i;
            }
        }

        for (int i = 0; i < m_onWallPositionsListNoNeighbours.Count - 1; ++i)
        {
            m_onWallPositionsListNoNeighbours[i].AddConnection(m_onWallPositionsListNoNeighbours[i + 1]);
            m_onWallPositionsListNoNeighbours[i + 1].AddConnection(m_onWallPositionsListNoNeighbours[i]);
            if (m_onWallPositionsListNoNeighbours[i + 1].neighbour)
            {
                m_onWallPositionsListNoNeighbours[i].AddConnection(m_onWallPositionsListNoNeighbours[i + 1].neighbour);
                m_onWallPositionsListNoNeighbours[i + 1].neighbour.AddConnection(m_onWallPositionsListNoNeighbours[i]);
            }
        }

        for (int i = 0; i < m_onWallPositionsListNoNeighbours.Count; ++i)
        {
            if (m_onWallPositionsListNoNeighbours[i].neighbour)
            {
                m_onWallPositionsListNoNeighbours[i].AddConnection(m_onWallPositionsListNoNeighbours[i].neighbour);
                m_onWallPositionsListNoNeighbours[i].neighbour.AddConnection(m_onWallPositionsListNoNeighbours[i]);
            }
        }

        for (int i = 0; i < m_onWallPositionsListNeighbours.Count - 1; ++i)
        {
            m_onWallPositionsListNeighbours[i].AddConnection(m_onWallPositionsListNeighbours[i + 1]);
            m_onWallPositionsListNeighbours[i + 1].AddConnection(m_onWallPositionsListNeighbours[i]);
            if (m_onWallPositionsListNeighbours[i + 1].neighbour)
            {
                m_onWallPositionsListNeighbours[i].AddConnection(m_onWallPositionsListNeighbours[i + 1].neighbour);
                m_onWallPositionsListNeighbours[i + 1].neighbour.AddConnection(m_onWallPositionsListNeighbours[i]);
            }
        }

        for (int i = 0; i < m_onWallPositionsListNeighbours.Count; ++i)
        {
            if (m_onWallPositionsListNeighbours[i].neighbour)
            {
                m_onWallPositionsListNeighbours[i].AddConnection(m_onWallPositionsListNeighbours[i].neighbour);
                m_onWallPositionsListNeighbours[i].neighbour.AddConnection(m_onWallPositionsListNeighbours[i]);
            }
        }
    }

    protected void UpdateOnWallPositionsList()
    {
        m_onWallPositionsList.Clear();
        // Includes inactive children and leaves out positions marked destoyed.
        CharacterWallPosition[] pointsOnWall = transform.GetComponentsInChildren<CharacterWallPosition>(true);
        foreach (CharacterWallPosition point in pointsOnWall)
        {
            if (!point.destoyed)
                m_onWallPositionsList.Add(point);
        }
    }

    public virtual void HideAllOnWallPositions()
    {
        
    }

    public void ShowAllOnWallPositions()
    {
        foreach (CharacterWallPosition point in m_onWallPositionsList)
        {
            point.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Dead buildings ignore damage. A surviving player building is queued for repair. Dropping
    /// below 20% of max health sets it on fire unless god mode is on; for example, with maxHealth
    /// 500 the threshold is 100. While it burns, every hit refills the burn timer to MAX_BURN_TIME.
    /// </summary>
    public override void TakeDamage(DamageData damageData)
    {
        if (dead) return;
        base.TakeDamage(damageData);

        if (!dead && m_faction == Factions.PLAYER)
        {
            AddToRepairQueue();
        }

        if (!m_godMode && !dead && m_health < maxHealth * 0.2f && !m_burning)
        {
            StartBurning();
        }
        if (m_burning)
        {
            m_stopBurnTime = MAX_BURN_TIME;
        }
    }

    /// <summary>
    /// Tags the building for repair and enqueues it with WorkerManager. The tag itself is not
    /// duplicated.
    /// </summary>
    public void AddToRepairQueue()
    {
        AddWorkType(WorkType.REPAIR);
        WorkerManager.instance.AddBuildingToQueue(this, BuildingsQueueType.REPAIR);
    }

    public void AddToBuildingQueue()
    {
        AddWorkType(WorkType.BUILD);
        WorkerManager.instance.AddBuildingToQueue(this, BuildingsQueueType.BUILDING);
    }

    private void TestTakeDamage()
    {
    }

    /// <summary>
    /// Residents inside their home die with the building. The loop runs over a copy, so it is
    /// unaffected if m_residents changes during those damage calls. RemoveBuilding then starts
    /// sinking, unless instant removal is chosen elsewhere.
    /// </summary>
    protected override void Die()
    {
        if (!dead && !Game.IN_SAVE_LOAD_GAME && m_shouldCareAboutSquadsWhenDie)
        {
            Game.instance.AddInFallingBuildingCondition(this);
        }

        RemoveWorkType(WorkType.REPAIR);
        base.Die();

        List<WorkerAgent> m_residentsCopy = new List<WorkerAgent>(m_residents);
        foreach (WorkerAgent m_aliveAgent in m_residentsCopy)
        {
            if (m_aliveAgent.HaveCondition(Conditions.WORKER_IN_HOME))
            {
                m_aliveAgent.TakeDamage(new DamageData(m_aliveAgent.maxHealth));
            }
        }

        if (!Game.IN_SAVE_LOAD_GAME)
        {
            CreateDestroyedFX();
        }

        RemoveBuilding();

        // A building that dies at night gives up its special resource. SetWorkerInPlace handles
        // the daytime case.
        if (m_haveSpecRes && !SunAndMoon.instance.isDay)
        {
            AddSpecialResource(false);
        }
    }

    /// <summary>
    /// Unregisters the building from queues, cells, the graph marks and worker places (the latter
    /// only if built, matching Built). It then either destroys the GameObject now (instant) or
    /// starts the sinking animation. When not instant, m_removeOnDie decides between dropping the
    /// health bar and staying in the cell as a dead building.
    /// </summary>
    public virtual void RemoveBuilding(bool instant = false)
    {
        if (onRemoved != null)
            onRemoved(this);

        m_graphUpdater.ResetNodesUnderBuilding();

        StopBurning();
        WorkerManager.instance.RemoveBuildingFromQueue(this, BuildingsQueueType.ALL);
        if (isBuild)
        {
            ResourceManager.instance.RemoveWorkerPlace((int)m_buildingLevel.stats.people);
        }
        RemoveAsDeadBuilding();
        RemoveAsAliveBuilding();
        graphWalkable.SetActive(false);
        graphObstacle.SetActive(false);

        HideAllOnWallPositions();

        if (OnWallPositionsManager.instance.anySelectedPositionsWereDeleted)
        {
            OnWallPositionsManager.instance.WaitForGraphUpdate();
            SelectionManager.instance.UpdateShowOnWallPositions();
        }

        // Steps the index back when ResetHome returns true, since an entry removed at i moves the
        // next resident into slot i.
        for (int i = 0; i < m_residents.Count; ++i)
        {
            if (m_residents[i].ResetHome())
            {
                --i;
            }
        }

        if (instant)
        {
            if (onDestroyed != null)
            {
                onDestroyed();
            }
            Destroy(gameObject);
        }
        else
        {
            m_needHide = true;
            UpdateGraph();

            if (m_removeOnDie)
            {
                HpBarsGUI.instance.RemoveBar(this);
            }
            else
            {
                AddAsDeadBuilding();
            }
        }

        UpdateSawmillsDistancesIfNeeded();
    }

    public void CreateDestroyedFX()
    {
        if (m_destroyedParticles == null)
        {
            m_destroyedParticles = DestroyedBuildingManger.instance.GetParticles(m_combatSizeX, m_combatSizeZ);
            m_destroyedParticles.transform.SetParent(transform);
            m_destroyedParticles.transform.localPosition = Vector3.zero;
            m_destroyedParticles.transform.forward = transform.forward;

            AudioEventsManager.instance.PlaySFXInWorld(transform.position, AudioEventsManager.instance.buildingCollapse);
        }
    }

    /// <summary>
    /// With inWorld the particles are detached first, so they keep playing after this GameObject is
    /// destroyed.
    /// </summary>
    protected void StopDestroyFX(bool inWorld = false)
    {
        if (m_destroyedParticles != null)
        {
            m_destroyedParticles.GetComponent<ParticleSystem>().Stop();
            if (inWorld)
                m_destroyedParticles.transform.parent = null;
            m_destroyedParticles = null;
        }
    }

    /// <summary>
    /// The ruins start 1 unit below the ground and rise at twice m_hideSpeed, reaching 0 in 0.25
    /// seconds; UpdateShowDestoryedObject then refreshes the graph.
    /// </summary>
    protected virtual void CreateDestroyed()
    {
        m_destroyedObject = DestroyedBuildingManger.instance.GetDestroyedBuilding();
        m_destroyedObject.transform.SetParent(transform);
        m_destroyedObject.transform.localPosition = Vector3.down;
        m_destroyedObject.transform.forward = transform.forward;
        m_needShowDestroyedObj = true;

        StopDestroyFX();

        m_selectableObj.FindObjectsWithOutlines(true);
        m_selectableObj.HideHighlight();
    }

    /// <summary>
    /// Scatters int(length / 0.3 * 2) copies of the prefab inside the length by width rectangle,
    /// each with a random yaw; for example, length 3 gives 20 pieces.
    /// </summary>
    protected void CreateDestroyedDebris(GameObject debrisPrefab, float length, float width)
    {
        int partsCount = (int)(length / 0.3f * 2);
        for (int i = 0; i < partsCount; ++i)
        {
            float zOffset = UnityEngine.Random.Range(-length / 2, length / 2);
            float xOffset = UnityEngine.Random.Range(-width / 2, width / 2);
            GameObject go = Instantiate(debrisPrefab, m_destroyedObject.transform);
            go.transform.localPosition = new Vector3(xOffset, 0, zOffset);
            go.transform.eulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
        }

        StopDestroyFX();

        m_selectableObj.FindObjectsWithOutlines(true);
        m_selectableObj.ShowOutline(false);

        AddCondition(Conditions.BUILDING_DEBRIS_CREATED);
    }

    /// <summary>
    /// Acts once per CreateDestroyedDebris, because the debris condition is removed before the
    /// children are detached and destroyed.
    /// </summary>
    protected void DestroyDebris()
    {
        if (HaveCondition(Conditions.BUILDING_DEBRIS_CREATED))
        {
            RemoveCondition(Conditions.BUILDING_DEBRIS_CREATED);
            for (int i = 0; i < m_destroyedObject.transform.childCount; --i, ++i)
            {
                Transform child = m_destroyedObject.transform.GetChild(i);
                child.parent = null;
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Sinks the level view by m_hideSpeed per second with a random X and Z tremble of up to 6
    /// times the frame time, capped at 1/60 s, so at most 0.1. The ladders follow in Y, and the
    /// stone masks scale by the sunk fraction. For example, height 8 at 2 units per second ends
    /// after 4 seconds.
    /// </summary>
    private void UpdateHideBuilding()
    {
        if (m_needHide)
        {
            float initHeight = m_buildingLevel.height;
            Vector3 lvlPosition = m_currentLvl.transform.localPosition;
            float trembleSpeed = 6f;
            float deltaTime = Mathf.Min(1f / 60f, Time.deltaTime);
            lvlPosition.x = UnityEngine.Random.Range(0f, trembleSpeed) * deltaTime;
            lvlPosition.z = UnityEngine.Random.Range(0f, trembleSpeed) * deltaTime;
            lvlPosition += new Vector3(0f, -m_hideSpeed * Time.deltaTime);
            m_currentLvl.transform.localPosition = lvlPosition;

            Vector3 ladderPosition = new Vector3(0f, lvlPosition.y, 0f);
            m_buildingProcessLadders.transform.localPosition = ladderPosition;

            if (m_removeOnDie)
                UpdateStoneMasksScale(-lvlPosition.y / initHeight);

            if (lvlPosition.y <= -initHeight)
            {
                HideEnded();
            }
        }
    }

    /// <summary>
    /// Finishes the collapse: the view is reset and hidden, then the building is destroyed
    /// (m_removeOnDie) or turned into ruins. Load also calls this directly for buildings saved at
    /// zero health, which skips the animation.
    /// </summary>
    public void HideEnded()
    {
        m_needHide = false;
        m_currentLvl.transform.localPosition = Vector3.zero;
        m_currentLvl.SetActive(false);
        m_buildingProcessLadders.SetActive(false);
        m_currentBuildingPercent = 0f;

        if (m_removeOnDie)
        {
            RestoreGrass();
            StopDestroyFX(true);
            RemoveBuilding(true);
        }
        else
        {
            CreateDestroyed();
            graphObstacle.SetActive(false);
            HpBarsGUI.instance.RemoveBar(this);
        }

        agentWalkable.SetActive(false);

        Hided();

        // When the building is being removed, the graph update runs on a separate temporary
        // object, because this one's GraphUpdater goes away with the destroyed GameObject.
        UpdateGraph(false, m_removeOnDie);
        
    }

    protected virtual void Hided()
    {
        if (onHided != null) onHided(this);
    }

    /// <summary>
    /// The four cell helpers are virtual so subclasses can register elsewhere. The base versions
    /// need m_cell to be set.
    /// </summary>
    protected virtual void AddAsAliveBuilding()
    {
        m_cell.AddAliveBuilding(this);
    }

    protected virtual void AddAsDeadBuilding()
    {
        m_cell.AddDeadBuilding(this);
    }

    protected virtual void RemoveAsDeadBuilding()
    {
        m_cell.RemoveDeadBuilding(this);
    }

    protected virtual void RemoveAsAliveBuilding()
    {
        m_cell.RemoveAliveBuilding(this);
    }

    private void UpdateShowDestoryedObject()
    {
        if (m_needShowDestroyedObj)
        {
            Vector3 destoryedObjectPosition = m_destroyedObject.transform.localPosition;
            destoryedObjectPosition.y += m_hideSpeed * Time.deltaTime * 2;
            if (destoryedObjectPosition.y >= 0)
            {
                destoryedObjectPosition.y = 0;
                m_needShowDestroyedObj = false;
                UpdateGraph();
            }
            m_destroyedObject.transform.localPosition = destoryedObjectPosition;
        }
    }

    void ISelectable.Highlight(bool val)
    {
        // Ignored for an unplaced ghost and while sinking or showing ruins. Turning the highlight
        // off on a wall or tower hides the on-wall positions.
        if (!m_placed || m_needHide || m_needShowDestroyedObj)
            return;
        if (!val && m_isHighlighted)
        {
            if (isWall || isTower)
                OnWallPositionsManager.instance.HideOnWallPositions();
        }

        m_isHighlighted = val;
    }

    void ISelectable.Select()
    {
        // Selection is refused during the sinking and ruin animations.
        if (m_needHide || m_needShowDestroyedObj) return;
        MainGUI.instance.ShowBuildingInfoGUI(this);
        m_selected = true;
        if (m_onSelectedSFX != null)
            m_onSelectedSFX.Play(m_audioSource);

        OnSelected();
    }

    void ISelectable.Deselect()
    {
        MainGUI.instance.HideCurrentInfoGUI();
        m_selected = false;
        OnDeselected();
    }

    bool ISelectable.DoAction()
    {
        return false;
    }

    bool ISelectable.IsCanBeSelected()
    {
        return true;
    }

    public int lvl { get { return m_lvl; } set { m_lvl = value; } }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(transform.position + new Vector3(0, m_meshRebuildSize.y / 2f - 1f, 0), new Vector3(m_meshRebuildSize.x, m_meshRebuildSize.y, m_meshRebuildSize.z));

        if (m_exitBuildingPosition.sqrMagnitude > 0)
        {
            Gizmos.DrawWireSphere(transform.TransformPoint(m_exitBuildingPosition), 1f);
        }
        
        if (m_workerLoadPosition.sqrMagnitude > 0)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.TransformPoint(m_workerLoadPosition), 0.5f);
        }
    }

    public GameObject currentView { get { return m_currentLvl; } }

    public override Vector3 GetArrowTarget()
    {
        // Random point inside the combat footprint at half the building height. For example, with
        // width 4 the X offset lies in [-2, 2].
        Vector3 randomPos = new Vector3(UnityEngine.Random.Range(0f, m_combatSizeX) - m_combatSizeX / 2f, height / 2f, UnityEngine.Random.Range(0, m_combatSizeZ) - m_combatSizeZ / 2f);
        return transform.position + randomPos;
    }

    public BuildingFunctionType functionType { get { return m_functionType; } }

    /// <summary>
    /// Returns a point 1.5 times the larger footprint side from the centre, horizontally toward the
    /// agent; for example, a 4 by 6 building with the agent due east gives a point 9 units east. An
    /// agent exactly at the centre normalises to zero and gets the centre itself.
    /// </summary>
    public override Vector3 GetNavPosition(Vector3 agentPosition)
    {
        Vector3 agentPosToItself = agentPosition - transform.position;
        agentPosToItself.y = 0f;
        float distance = Mathf.Max(m_combatSizeX, m_combatSizeZ);
        agentPosToItself = agentPosToItself.normalized * distance * 1.5f;
        return transform.position + agentPosToItself;
    }

    public void AddDoor(BuildingDoor door)
    {
        if (!m_doors.Contains(door))
        {
            m_doors.Add(door);
        }
    }

    /// <summary>
    /// First registered door whose position has y below 0.2, or null.
    /// </summary>
    public BuildingDoor GetGroundDoor()
    {
        foreach (BuildingDoor door in m_doors)
        {
            if (door.position.y < 0.2f)
            {
                return door;
            }
        }
        return null;
    }

    /// <summary>
    /// Nearest door among those closer than 2.5 units; null when none qualifies. A first door at 3
    /// units is rejected, and a later one at 2 units is taken.
    /// </summary>
    public BuildingDoor GetClosestDoor(Vector3 _position)
    {
        BuildingDoor result = null;
        float distance = -1;
        foreach (BuildingDoor door in m_doors)
        {
            float _distance = Vector3.Distance(door.position, _position);
            if (_distance < distance || result == null)
            {
                if (_distance < 2.5f)
                {
                    result = door;
                    distance = _distance;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Opens each door within 0.4 units in height of the given point.
    /// </summary>
    public void OpenDoorsOnHeight(Vector3 _position)
    {
        foreach (BuildingDoor door in m_doors)
        {
            if (Mathf.Abs(door.position.y - _position.y) < 0.4f)
            {
                door.Open(_position, Factions.ORCS);
            }
        }
    }

    /// <summary>
    /// First door within 0.5 units in height whose forward points against aim (negative dot
    /// product).
    /// </summary>
    public BuildingDoor GetDoorOnHeight(Vector3 _position, Vector3 aim)
    {
        foreach (BuildingDoor door in m_doors)
        {
            if (Mathf.Abs(door.position.y - _position.y) < 0.5f && Vector3.Dot(aim, door.forward) < 0f)
            {
                return door;
            }
        }
        return null;
    }

    private void UpdateDoorsGraphNode()
    {
        m_doors.ForEach(x => x.UpdateGraphNode());
    }

    public void RepairAllDoors()
    {
        m_doors.ForEach(x => x.Repair(true));
    }

    public BoxCollider GetColliderForCollision()
    {
        return m_forCollision;
    }

    /// <summary>
    /// Falls back to reading the level component directly, and to FIELD when no level view exists,
    /// so the getter also works before InitLvl.
    /// </summary>
    public BuildingType type { get { return m_buildingLevel != null ? m_buildingLevel.type : 
            m_currentLvl == null ? BuildingType.FIELD : m_currentLvl.GetComponent<BuildingLevel>().type; } }

    public BuildingLevelType levelType
    {
        get
        {
            return m_buildingLevel.lvlType;
        }
    }

    /// <summary>
    /// Returns 0 before a level is initialised.
    /// </summary>
    public float height { get { if(m_buildingLevel) { return m_buildingLevel.height; }
            return 0; } }

    public int maxLvl { get { return 1; } }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_graphUpdater.OnGraphUpdated -= OnGraphUpdated;

        onPlaced = null;
        onBuilt = null;
        StopAllCoroutines();
    }

    public List<CharacterWallPosition> onWallPositionsList
    {
        get
        {
            return m_onWallPositionsList;
        }
    }

    public void RemoveCharacterWallPosition(CharacterWallPosition pos)
    {
        m_onWallPositionsList.Remove(pos);
        m_onWallPositionsListNeighbours.Remove(pos);
        m_onWallPositionsListNoNeighbours.Remove(pos);
    }

    /// <summary>
    /// For each position flagged destroyIfOverlap within 0.7 units of wallPos, it either marks the
    /// position ignorable or removes and destroys it. The index is stepped back after a removal.
    /// Returns whether anything matched.
    /// </summary>
    public bool RemoveOverlapedOnWallPositions(CharacterWallPosition wallPos)
    {
        bool result = false;
        for (int i = 0; i < m_onWallPositionsList.Count; ++i)
        {
            CharacterWallPosition point = m_onWallPositionsList[i];
            if (point.destroyIfOverlap && Vector3.Distance(wallPos.position, point.position) < 0.7f)
            {
                if (point.becomeIgnorableOnDelete)
                {
                    point.ignorable = true;
                }
                else
                {
                    RemoveCharacterWallPosition(point);
                    point.MyDestroy();
                    --i;
                }
                result = true;
            }
        }
        return result;
    }

    public void StartBuildingProcess()
    {
        m_inBuildingProcess = true;
    }

    public void StopBuildingProcess()
    {
        m_inBuildingProcess = false;
    }

    /// <summary>
    /// Progress advances by deltaTime / buildingTime while a build is running and unfinished; for
    /// example, buildingTime 20 and deltaTime 0.5 add 0.025. Reaching 1 triggers Built through
    /// SetBuildingPercent.
    /// </summary>
    public void UpdateBuildingProcess(float deltaTime, bool instaBuild = false)
    {
        if (m_inBuildingProcess && !isBuild)
        {
            float dp = deltaTime / buildingTime;
            SetBuildingPercent(m_currentBuildingPercent + dp, false, instaBuild);
        }
    }

    /// <summary>
    /// Heals a full max health per buildingTime seconds; for example, buildingTime 20 and maxHealth
    /// 400 heal 20 per second.
    /// </summary>
    public void Repair(float deltaTime)
    {
        float healValue = deltaTime / buildingTime * maxHealth;
        HealHp(healValue, false);
    }

    /// <summary>
    /// Stores the percent and notifies the GUI. Loading at exactly 1 shows every construction step
    /// at once; otherwise the building process reveals steps by percent. Reaching 1 or more calls
    /// Built unless ignoreBuilt is set.
    /// </summary>
    public virtual void SetBuildingPercent(float percent, bool ignoreBuilt = false, bool instaBuild = false)
    {
        m_currentBuildingPercent = percent;
        DataChanged();
        if (percent == 1 && Game.IN_SAVE_LOAD_GAME)
        {
            if (m_buildingLevel.buildingProcess)
                m_buildingLevel.buildingProcess.ShowAllStepsGameObjects();
        }
        else if (m_buildingLevel.buildingProcess)
        {
            m_buildingLevel.buildingProcess.SetBuildingPercent(percent, instaBuild);
            
        }

        if (percent >= 1f && !ignoreBuilt)
        {
            Built();
        }
    }

    public void DataChanged()
    {
        if (onDataForGUIChanged != null)
            onDataForGUIChanged();
    }

    /// <summary>
    /// Completes construction. It leaves the build queue, shows post-build objects, builds the
    /// combined mesh, opens the walkable graph, undoes the node mark made in Place, adds worker
    /// places and links the wall positions. Non-repairable buildings discard their construction
    /// steps here.
    /// </summary>
    protected virtual void Built()
    {
        m_currentBuildingPercent = 1f;
        RemoveWorkType(WorkType.BUILD);
        WorkerManager.instance.RemoveBuildingFromQueue(this, BuildingsQueueType.BUILDING);
        foreach (GameObject go in m_objectsActiveAfterBuild)
        {
            if (go != null)
                go.SetActive(true);
        }
        m_buildingLevel.OnBuilded();
        m_buildingLevel.levelView.CreateCombinedMesh();
        if (!isRepairable && m_buildingLevel.buildingProcess)
        {
            m_buildingLevel.buildingProcess.DestroyStepsAndSelf();
        }

        m_selectableObj.FindObjectsWithOutlines(true);
        if (SelectionManager.instance.HaveObjInSelection(m_selectableObj))
            m_selectableObj.ShowHighlight();

        CreateBlink();

        m_buildingProcessLadders.SetActive(false);
        
        graphWalkable.SetActive(true);
        agentWalkable.SetActive(true);
        m_inBuildingProcess = false;

        m_graphUpdater.ResetNodesUnderBuilding();

        if (!Game.IN_SAVE_LOAD_GAME)
            UpdateGraph(true);
        
        // Balanced by RemoveWorkerPlace in RemoveBuilding, which runs only for built buildings.
        ResourceManager.instance.AddWorkerPlace((int)m_buildingLevel.stats.people);

        UpdateOnWallPositionsList();
        if (m_onWallPositionsList.Count > 0)
        {
            ConnectMyCharacterWallPositions();
            if (!Game.IN_SAVE_LOAD_GAME)
            {
                OnWallPositionsManager.instance.RebuildCharacterWallPositionLinks();
                OnWallPositionsManager.instance.UpdateZones();
            }
        }

        if (onBuilt != null)
        {
            onBuilt(this);
        }

        UpdateSawmillsDistancesIfNeeded();

        // The level view needs a child named buildings_collision.
        m_currentLvl.transform.Find("buildings_collision").gameObject.SetActive(true);

        if (Game.TUTORIAL_ENABLED && !Game.IN_SAVE_LOAD_GAME)
        {
            if (!TutorialAssignWorkers.COMPLETED && type == BuildingType.SAWMILL)
            {
                TutorialGUI.instance.SetStage(new TutorialAssignWorkers());
            }
        }
    }

    /// <summary>
    /// Refreshes the sawmill distances, except for built wall segments or towers whose collider
    /// lies on the capture area edge.
    /// </summary>
    private void UpdateSawmillsDistancesIfNeeded()
    {
        if (!m_placed)
            return;
        bool haveToUpdate = true;
        if (this is BaseWallSegment || this is Tower)
        {
            if (isBuild && m_wallSegmentCollider && m_wallSegmentCollider.isOnCaptureAreaEdge)
            {
                haveToUpdate = false;
            }
        }
        if (haveToUpdate)
        {
            SawmillTreesDistanceUpdater.instance.UpdateWhenGraphUpdated();
        }
    }

    protected void CreateBlink()
    {
        if (!Game.IN_SAVE_LOAD_GAME && m_createFX)
        {
            gameObject.AddComponent<BuildingCompleteBlink>().Init(m_buildingLevel.levelView.transform);
            AudioEventsManager.instance.buildingComplete.Play(m_audioSource);
        }
    }

    /// <summary>
    /// The first worker arriving at a resource building grants its special resource. The last one
    /// leaving takes it away, but only during the day; at night it stays until Die removes it.
    /// </summary>
    public virtual void SetWorkerInPlace(WorkerAgent worker, bool inPlace)
    {
        if (inPlace)
        {
            if (!m_workersInPlace.Contains(worker))
            {
                m_workersInPlace.Add(worker);
                if (m_resourceBuilding != null && (m_workersInPlace.Count == 1) && !m_haveSpecRes)
                {
                    AddSpecialResource(true);
                }
            }
        }
        else
        {
            if (m_workersInPlace.Contains(worker))
            {
                m_workersInPlace.Remove(worker);
                if (SunAndMoon.instance.isDay && (m_resourceBuilding != null) && m_workersInPlace.Count == 0 && m_haveSpecRes)
                {
                    AddSpecialResource(false);
                }
            }
        }

        OnWorkerInPlaceGovnoObhod();
    }

    public void OnWorkerInPlaceGovnoObhod()
    {
        if (onWorkerInPlace != null)
            onWorkerInPlace();
    }

    public void AddBuilderInWay(WorkerAgent builder)
    {
        m_builderInWay = builder;
    }

    public void ResetBuilderInWay()
    {
        m_builderInWay = null;
    }

    public void SetBuilder(WorkerAgent worker)
    {
        m_builderAgent = worker;
    }

    public void RemoveBuilder()
    {
        m_builderAgent = null;
    }

    /// <summary>
    /// Schedules grass removal after delay Update calls instead of removing it now.
    /// </summary>
    public void RemoveGrass(int delay = 1)
    {
        m_needRemoveGrass = delay;
    }

    /// <summary>
    /// Resets the countdown and clears grass inside the main and additional remover colliders, then
    /// deactivates each collider.
    /// </summary>
    private void RemoveGrassNow()
    {
        m_needRemoveGrass = -1;
        if (m_grassRemover != null)
        {
            GPUInstancerAPI.RemoveInstancesInsideCollider(Game.instance.detailManager, m_grassRemover, Consts.GRASS_REMOVE_OFFSET);
            m_grassRemover.gameObject.SetActive(false);
        }

        foreach (Collider additionalRemover in m_additionalGrassRemovers)
        {
            GPUInstancerAPI.RemoveInstancesInsideCollider(Game.instance.detailManager, additionalRemover, Consts.GRASS_REMOVE_OFFSET);
            additionalRemover.gameObject.SetActive(false);
        }
    }

    public void RestoreGrass()
    {
        
    }

    /// <summary>
    /// Tests a 40-unit horizontal segment through the point against each of the four edges of the
    /// m_meshRebuildSize rectangle, placed in world space. A non-NaN X from the intersection helper
    /// counts as a hit.
    /// </summary>
    public bool IsPointCollideWithBuilding(Vector3 point)
    {
        Vector3 pointLeft = point + new Vector3(-20f, 0f, 0f);
        Vector3 pointRight = point + new Vector3(20f, 0f, 0f);

        Vector3 pointBLCornerLocal = new Vector3(-m_meshRebuildSize.x / 2f, 0f, m_meshRebuildSize.z / 2f);
        Vector3 pointTLCornerLocal = new Vector3(m_meshRebuildSize.x / 2f, 0f, m_meshRebuildSize.z / 2f);
        Vector3 pointTRCornerLocal = new Vector3(m_meshRebuildSize.x / 2f, 0f, -m_meshRebuildSize.z / 2f);
        Vector3 pointBRCornerLocal = new Vector3(-m_meshRebuildSize.x / 2f, 0f, -m_meshRebuildSize.z / 2f);

        Vector3 pointBLCornerWorld = transform.TransformPoint(pointBLCornerLocal);
        Vector3 pointTLCornerWorld = transform.TransformPoint(pointTLCornerLocal);
        Vector3 pointTRCornerWorld = transform.TransformPoint(pointTRCornerLocal);
        Vector3 pointBRCornerWorld = transform.TransformPoint(pointBRCornerLocal);

        if (!float.IsNaN(HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(pointLeft), HandyFunctions.XYZtoXY(pointRight), HandyFunctions.XYZtoXY(pointBLCornerWorld), HandyFunctions.XYZtoXY(pointTLCornerWorld)).x))
        {
            return true;
        }

        if (!float.IsNaN(HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(pointLeft), HandyFunctions.XYZtoXY(pointRight), HandyFunctions.XYZtoXY(pointTLCornerWorld), HandyFunctions.XYZtoXY(pointTRCornerWorld)).x))
        {
            return true;
        }

        if (!float.IsNaN(HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(pointLeft), HandyFunctions.XYZtoXY(pointRight), HandyFunctions.XYZtoXY(pointBRCornerWorld), HandyFunctions.XYZtoXY(pointTRCornerWorld)).x))
        {
            return true;
        }

        if (!float.IsNaN(HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(pointLeft), HandyFunctions.XYZtoXY(pointRight), HandyFunctions.XYZtoXY(pointBLCornerWorld), HandyFunctions.XYZtoXY(pointBRCornerWorld)).x))
        {
            return true;
        }

        return false;
    }

    public CloseShotPositionManager GetCloseShotPositionManager()
    {
        if (m_currentLvl != null)
            return m_currentLvl.GetComponentInChildren<CloseShotPositionManager>();
        return null;
    }

    public virtual bool CanBeBuildOnThisSurface(MapCell cell)
    {
        if (m_groundChecker == null) return false;

        return m_groundChecker.CanBuild(cell);
    }

    public virtual bool SpecialBuildCheck()
    {
        return true;
    }

    public void AddResident(WorkerAgent resident)
    {
        if (!m_residents.Contains(resident))
            m_residents.Add(resident);
            
    }

    public bool RemoveResident(WorkerAgent resident)
    {
        return m_residents.Remove(resident);
    }

    /// <summary>
    /// False without a level view. Otherwise true while the residents are fewer than stats.people.
    /// </summary>
    public bool HaveFreePlace()
    {
        if (m_currentLvl == null)
            return false;
        return m_residents.Count < (int)m_buildingLevel.stats.people;
    }

    /// <summary>
    /// Turns ruins back into a construction site. Debris is removed, the building is alive at full
    /// health, the view and ladders show, and the building process restarts. Player buildings
    /// rejoin the build queue, and the cell lists it as alive again. The building process must
    /// exist, which holds for repairable types.
    /// </summary>
    public virtual void StartRepair()
    {
        if (onStartRepair != null)
            onStartRepair();

        DestroyDebris();
        SetDead(false);
        HealHp(maxHealth);
        HpBarsGUI.instance.AddBar(this, Color.green);
        m_buildingProcessLadders.transform.localPosition = Vector3.zero;
        m_buildingProcessLadders.SetActive(true);
        m_currentLvl.gameObject.SetActive(true);
        m_buildingLevel.buildingProcess.Init(buildingTime);
        m_buildingLevel.buildingProcess.EnableMeshColliders(true);
        if (m_faction == Factions.PLAYER)
        {
            AddToBuildingQueue();
        }

        AddAsAliveBuilding();
        RemoveAsDeadBuilding();

        graphObstacle.SetActive(true);
        UpdateGraph();
        GetComponent<SelectableObject>().FindObjectsWithOutlines(true);
    }

    protected void EnableStoneMasks(bool flag)
    {
        foreach (StoneMask stoneMask in m_stoneMasks)
        {
            stoneMask.gameObject.SetActive(flag);
        }
    }

    private void UpdateStoneMasksScale(float l)
    {
        foreach (StoneMask stoneMask in m_stoneMasks)
        {
            stoneMask.LerpScale(l);
        }
    }

    protected virtual void OnGraphUpdated()
    {
        foreach (CharacterWallPosition pos in m_onWallPositionsList)
        {
            pos.UpdateNode();
        }
        UpdateDoorsGraphNode();
    }

    /// <summary>
    /// Updates the graph over m_meshRebuildSize, enlarged by 3 on X and Z while terrain is
    /// modified. With separeteGameObject a throwaway GraphUpdater is created that destroys itself
    /// after the update.
    /// </summary>
    public void UpdateGraph(bool twoTimes = false, bool separeteGameObject = false)
    {
        GraphUpdater u = null;
        if (separeteGameObject)
        {
            GameObject go = new GameObject();
            GraphUpdater _u = go.AddComponent<GraphUpdater>();
            _u.destroyOnUpdate = true;
            u = _u;
        }
        else
        {
            u = m_graphUpdater;
        }
        Vector3 terrainUpdateOffset = Vector3.zero;
        if (HaveCondition(Conditions.MODIFIYNG_TERRAIN))
        {
            terrainUpdateOffset.Set(3f, 0f, 3f);
        }
        u.UpdateGraph(position, m_meshRebuildSize + terrainUpdateOffset, twoTimes);
    }

    public virtual void OnDayBegin()
    {
        RepairAllDoors();
    }

    public virtual void OnNightBegin()
    {
        
    }

    /// <summary>
    /// Any value of at least 1 counts. Compare builded, which requires exactly 1.
    /// </summary>
    public bool isBuild { get { return m_currentBuildingPercent >= 1f; } }

    public float buildingProgress { get { return m_currentBuildingPercent; } set { m_currentBuildingPercent = value; } }

    public GameObject graphWalkable { get { return m_buildingLevel.graphWalkable; } }

    public GameObject graphObstacle { get { return m_buildingLevel.graphObstacle; } }

    public GameObject agentWalkable { get { return m_buildingLevel.agentWalkable; } }

    public virtual void ChangeSide()
    {
        m_sideChanged = !m_sideChanged;
        if (m_wallSegmentCollider)
        {
            m_wallSegmentCollider.sideChanged = m_sideChanged;
        }
    }

    /// <summary>
    /// Captures the shared material arrays of all renderers under the given root. A renderer
    /// already in the map is not captured again.
    /// </summary>
    protected virtual void SaveMaterialsAfterPlace(Transform transform)
    {
        m_materialsAfterPlace.Clear();
        MeshRenderer[] mrs = transform.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < mrs.Length; i++)
        {
            MeshRenderer mr = mrs[i];
            if (!m_materialsAfterPlace.ContainsKey(mr))
            {
                
                m_materialsAfterPlace.Add(mrs[i], mrs[i].sharedMaterials);
            }
        }
    }

    public void LoadMaterialsAfterPlace()
    {
        foreach (var pair in m_materialsAfterPlace)
        {
            pair.Key.sharedMaterials = pair.Value;
        }
    }

    public virtual void BuildTwoSideWall()
    {
        
    }

    /// <summary>
    /// Writes this building's state into save. Wall positions are stored in list order, and Load
    /// matches them back by index.
    /// </summary>
    public virtual void ApplySaveData(BuildingSave save)
    {
        save.id = id;
        save.type = type;
        save.levelType = levelType;
        save.position.V = position;
        save.rotation = transform.eulerAngles.y;
        save.buildingProgress = m_currentBuildingPercent;
        save.cellId = m_cell.id;
        save.health = health;
        save.haveSpecRes = m_haveSpecRes;
        save.sideChanged = m_sideChanged;
        save.isTwoSideDeffence = m_twoSideDeffence;

        save.m_onWallPositionsList = new List<CharacterWallPositionSave>();
        foreach (CharacterWallPosition pos in m_onWallPositionsList)
        {
            save.m_onWallPositionsList.Add(pos.GetSave());
        }
    }

    /// <summary>
    /// Restores the transform and cell, replays Place in load mode, then restores health and
    /// progress. A saved health of 0 applies a point of damage and jumps straight to HideEnded.
    /// Wall-position ids and the disabled flags are applied only when the counts match.
    /// </summary>
    public virtual void Load(BuildingSave save)
    {
        LoadID(save.id);
        transform.position = save.position.V;
        transform.eulerAngles = new Vector3(0f, save.rotation, 0f);
        m_cell = Map.instance.GetCell(save.cellId);
        Place(m_cell);
        health = save.health;
        if (health != maxHealth)
        {
            AddToRepairQueue();
        }
        if (health == 0f)
        {
            TakeDamage(new DamageData(1f));
            HideEnded();
        }
        else
        {
            SetBuildingPercent(save.buildingProgress);
            if (!builded)
            {
                AddToBuildingQueue();
            }
        }
        if (save.buildingProgress < 1f)
        {
            m_selectableObj.FindObjectsWithOutlines(true);
            m_selectableObj.ShowOutline(false);
        }

        if (m_onWallPositionsList.Count == save.m_onWallPositionsList.Count)
        {
            for (int i = 0; i < m_onWallPositionsList.Count; ++i)
            {
                m_onWallPositionsList[i].SetPosID(save.m_onWallPositionsList[i].id);
                m_onWallPositionsList[i].disabled = save.m_onWallPositionsList[i].disabled;
            }
        }
        else
        {
            Debug.LogError("m_onWallPositionsList.Count != save.m_onWallPositionsList.Count");
        }

        if (save.haveSpecRes)
        {
            AddSpecialResource(true);
        }

        save.loadedBuilding = this;
    }

    /// <summary>
    /// Stores the flag and adds or removes this building's special resource type with
    /// ResourceManager. A resource building must be present.
    /// </summary>
    private void AddSpecialResource(bool val)
    {
        m_haveSpecRes = val;
        if (m_haveSpecRes)
        {
            ResourceManager.instance.AddSpecialResource(m_resourceBuilding.specialResourcesType);
        }
        else
        {
            ResourceManager.instance.RemoveSpecialResource(m_resourceBuilding.specialResourcesType);
        }
    }

    public void ShowOutline(bool val)
    {
        m_selectableObj.ShowOutline(val);
    }

    public void SetWallPosToNeighbourList(List<CharacterWallPosition> pos)
    {
        m_onWallPositionsListNeighbours = pos;
    }

    public void SetWallPosToNoNeighbourList(List<CharacterWallPosition> pos)
    {
        m_onWallPositionsListNoNeighbours = pos;
    }

    /// <summary>
    /// Adds 50% when two-side defence is on; for example, gold 100 becomes 150.
    /// </summary>
    public BuildingPrice GetPrice(BuildingStats stats)
    {
        return new BuildingPrice()
        {
            price = m_priceHolder.price.gold + (m_twoSideDeffence ? 1f : 0f) * m_priceHolder.price.gold * 0.5f,
            wood = m_priceHolder.price.wood + (m_twoSideDeffence ? 1f : 0f) * m_priceHolder.price.wood * 0.5f,
            stone = m_priceHolder.price.stone + (m_twoSideDeffence ? 1f : 0f) * m_priceHolder.price.stone * 0.5f
        };
    }

    public BuildingPrice GetNextTypePrice()
    {
        return new BuildingPrice()
        {
            price = nextTypePrice.gold + (m_twoSideDeffence ? 1f : 0f) * nextTypePrice.gold * 0.5f,
            wood = nextTypePrice.wood + (m_twoSideDeffence ? 1f : 0f) * nextTypePrice.wood * 0.5f,
            stone = nextTypePrice.stone + (m_twoSideDeffence ? 1f : 0f) * nextTypePrice.stone * 0.5f
        };
    }

    public void AddWorkType(WorkType type)
    {
        if (!m_workTypes.Contains(type))
        {
            m_workTypes.Add(type);
        }
    }

    public void RemoveWorkType(WorkType type)
    {
        m_workTypes.Remove(type);
    }

    public bool HaveWorkType(WorkType type)
    {
        return m_workTypes.Contains(type);
    }

    public virtual void OnActionClick(Vector3 position)
    {
        
    }

    public virtual void ChangeEdgeSide()
    {
        
    }

    /// <summary>
    /// Workers flagged as moving while working are not counted.
    /// </summary>
    public virtual int CountWorkersInPlace()
    {
        int result = 0;
        foreach (WorkerAgent worker in m_workersInPlace)
        {
            if (worker.HaveCondition(Conditions.WORKER_MOVE_WHILE_WORKING))
                continue;
            ++result;
        }
        return result;
    }

    private bool HaveBuildType()
    {
        return HaveWorkType(WorkType.BUILD) || HaveWorkType(WorkType.REPAIR) || HaveWorkType(WorkType.REPAIR_ALL_WORKERS);
    }

    /// <summary>
    /// Construction time in seconds is wood / 10 + stone; for example, wood 50 and stone 5 give 10
    /// seconds.
    /// </summary>
    public virtual float buildingTime { get { return m_priceHolder.price.wood / 10f + m_priceHolder.price.stone; } }

    public void DisableOnWallPositios()
    {
        foreach (CharacterWallPosition pos in m_onWallPositionsList)
        {
            pos.disabled = true;
        }
    }

    public void EnableOnWallPositios()
    {
        foreach (CharacterWallPosition pos in m_onWallPositionsList)
        {
            pos.disabled = false;
        }
    }

    /// <summary>
    /// Moves the footprint corners to the candidate centre and returns that centre raised to the
    /// highest terrain sample among them, starting from -100.
    /// </summary>
    public Vector3 GetPositionForBuilding(Vector3 buildingCenter)
    {
        List<Vector3> corners = GetCornerPointsWorldPositions();
        Terrain terrain = TerrainEditor.instance.terrain;
        float maxHeight = -100f;
        for (int i = 0; i < corners.Count; i++)
        {
            Vector3 corner = corners[i] + buildingCenter - position;
            float cornerHeight = terrain.SampleHeight(corner);
            if (cornerHeight > maxHeight)
            {
                maxHeight = cornerHeight;
            }
        }
        return new Vector3(buildingCenter.x, maxHeight, buildingCenter.z);
    }

    /// <summary>
    /// True when the corner heights differ by more than 0.2, or when any corner lies more than 0.2
    /// from a multiple of 2. For example, 4.1 is 0.1 off, 3.9 gives 1.9 and then 0.1, both
    /// acceptable, while 5.0 is 1.0 off and counts as a slope.
    /// </summary>
    public bool IsOnSlopeOrClif()
    {
        List<Vector3> corners = GetCornerPointsWorldPositions();
        Terrain terrain = TerrainEditor.instance.terrain;
        float minHeight = 100f;
        float maxHeight = -100f;
        foreach (Vector3 corner in corners)
        {
            float cornerHeight = terrain.SampleHeight(corner);
            if (cornerHeight < minHeight)
            {
                minHeight = cornerHeight;
            }
            if (cornerHeight > maxHeight)
            {
                maxHeight = cornerHeight;
            }
            float levelOffset = cornerHeight % 2f;
            if (levelOffset > 1f)
            {
                levelOffset = 2f - levelOffset;
            }
            if (levelOffset > 0.2f)
            {
                return true;
            }
        }
        if (maxHeight - minHeight > 0.2f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Footprint corners in order: back-left, back-right, front-right, front-left (local -Z, +X),
    /// including the border offset.
    /// </summary>
    private List<Vector3> GetCornerPointsWorldPositions()
    {
        List<Vector3> result = new List<Vector3>();
        result.Add(transform.TransformPoint(new Vector3(-m_combatSizeX / 2f, 0f, -m_combatSizeZ / 2f) + HandyFunctions.XYtoXYZ(combatBordersOffset, 0f)));
        result.Add(transform.TransformPoint(new Vector3(m_combatSizeX / 2f, 0f, -m_combatSizeZ / 2f) + HandyFunctions.XYtoXYZ(combatBordersOffset, 0f)));
        result.Add(transform.TransformPoint(new Vector3(m_combatSizeX / 2f, 0f, m_combatSizeZ / 2f) + HandyFunctions.XYtoXYZ(combatBordersOffset, 0f)));
        result.Add(transform.TransformPoint(new Vector3(-m_combatSizeX / 2f, 0f, m_combatSizeZ / 2f) + HandyFunctions.XYtoXYZ(combatBordersOffset, 0f)));
        return result;
    }

    public virtual bool CanCollideWithThisCollider(Collider collider)
    {
        return false;
    }

    public BuildingLevel buildingLevel { get { return m_buildingLevel; } }

    public bool isHighlighted { get { return m_isHighlighted; } }

    public bool isFixedPlace { get { return this is FixedPlaceBuilding; } }

    public GroundChecker.SurfaceUnderBuilding surface { get { return m_surface; } }

    public int doorsCount { get { return m_doors.Count; } }

    public List<BuildingDoor> doors { get { return m_doors; } }

    public List<WorkerAgent> workersInPlace { get { return m_workersInPlace; } }

    public bool haveWorkersInPlace { get { return m_workersInPlace.Count > 0; } }

    public virtual int workersProducingResource { get { return m_workersInPlace.Count; } }

    public bool isGate { get { return m_isGate; } }

    public bool isTower { get { return m_isTower; } }

    public bool isStairs { get { return m_isStairs; } }

    public bool isWall { get { return m_isWall; } }

    public virtual bool isWorking { get { return isBuild && workersInPlace.Count > 0; } }

    public bool needHide { get { return m_needHide; } }

    /// <summary>
    /// Requires a finished, living building whose level has a next level.
    /// </summary>
    public virtual bool canBeLvlUp { get { return isBuild && m_buildingLevel.nextLvl != null && !dead; } }

    public virtual bool canBeUpgraded { get { return isBuild && m_buildingLevel.nextType != null && !dead; } }

    public MapCell cell { get { return m_cell; } }

    public float terrainHeight  { get;  set; }

    /// <summary>
    /// Tracks whether a builder is assigned, not the m_inBuildingProcess flag.
    /// </summary>
    public bool inBuildingProcess { get { return m_builderAgent != null; } }

    public Agent siegeMoveToSegment { get { return m_siegeMoveToSegment; } set { m_siegeMoveToSegment = value; } }

    /// <summary>
    /// Exact equality, so a percent above 1 reads false here until Built pins it to 1.
    /// </summary>
    public bool builded { get { return m_currentBuildingPercent == 1f; } }

    public bool haveBuilderInWay { get { return m_builderInWay != null; } }

    public WorkerAgent builderInWay { get { return m_builderInWay; } }

    public bool needDisassemble { get { return HaveCondition(Conditions.BUIDLING_NEED_DISASSEMBLE); } }

    public AudioSource audioSource { get { return m_audioSource; } }

    public GraphUpdater graphUpdater { get { return m_graphUpdater; } }

    public Vector3 meshRebuildSize { get { return m_meshRebuildSize; } }
    public Vector3 terrainUpdateZone { get { return m_meshRebuildSize + new Vector3(6f, 0, 6f); } }

    public Vector3 combatSize { get { return new Vector3(m_combatSizeX, 0f, m_combatSizeZ); } }

    /// <summary>
    /// Includes a fresh random offset on every read, so two reads differ.
    /// </summary>
    public Vector3 exitBuildingPosition { get { return transform.TransformPoint(m_exitBuildingPosition) + HandyFunctions.RandomPosInCircleXZ(1f); } }

    public Vector3 workerLoadPosition { get { return m_workerLoadPosition; } }

    public Vector3 workerLoadPositionInWorld { get { return transform.TransformPoint(m_workerLoadPosition); } }

    /// <summary>
    /// Walls, towers and gates keep their construction steps and can be rebuilt through
    /// StartRepair.
    /// </summary>
    public bool isRepairable { get { return isWall || isTower || isGate; } }

    public PriceData nextLvlPrice
    {
        get
        {
            if (!canBeLvlUp) return null;
            return m_buildingLevel.nextLvl.GetComponent<PriceHolder>().price;
        }
    }

    public PriceData nextTypePrice
    {
        get
        {
            if (!m_buildingLevel.nextType) return null;
            return m_buildingLevel.nextType.GetComponent<PriceHolder>().price;
        }
    }

    public PriceData price { get { return m_priceHolder.price; } }


    public BuildingStats buildingStats
    {
        get
        {
            return m_buildingLevel.stats;
        }
    }

    public BuildingStats nextTypeBuildingStats
    {
        get
        {
            if (!m_buildingLevel.nextType) return null;
            return m_buildingLevel.nextType.GetComponent<BuildingLevel>().stats;
        }
    }

    public bool sideChanged { get { return m_sideChanged; } }

    public bool twoSideDeffence { get { return m_twoSideDeffence; } }

    public SelectableObject selectableObject { get { return m_selectableObj; } }

    public WallSegmentCollider wallSegmentCollider { get { return m_wallSegmentCollider; } set { m_wallSegmentCollider = value; } }

    public bool isDecoration { get { return m_isDecoration; } }

    public virtual int maxWorkers { get { return (int)buildingStats.maxWorker; } }

    public string notPlacedBuildingHelp { get { return m_notPlacedBuildingHelp; } }

    public bool isPlaced { get { return m_placed; } }

    /// <summary>
    /// True for a finished but damaged building with no builder on the way and none assigned.
    /// </summary>
    public bool needRepair { get { return isBuild && !fullHealth && !haveBuilderInWay && !inBuildingProcess; } }

    public bool inBounusArea { get { return m_inBonusArea; } }

    public NearBuildingPositionsManager nearBuildingPositionsManager { get { return m_nearBuildingPositionsManager; } }

    public IconRendererObject icon { get { return m_icon; } }
}
