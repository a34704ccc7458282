/*
 * Drives one combat or worker unit on top of BaseAgent. Each Think refreshes the surface under the
 * agent, its enemy lists, attack radius, siege and building targets, formation flags and lifetime
 * as conditions, and base.Think runs after them. Update does the per-frame on-wall path tracking,
 * freeing of a wall position and dissolve. Finished path searches come into OnPathComplete, which
 * hands the path to NavAI or, when it climbs above the terrain, to OnWallPath. Wall positions,
 * near-building positions, formation slots and siege places are shared with other agents, so each
 * Set or Occupy call has a matching Free or Reset call. Die and ResetEnemyObject release them.
 */
using Drawing;
using FunctionalConditionMachine;
using GPUInstancer;
using Pathfinding;
using Pathfinding.RVO;
using System.Collections.Generic;
using UnityEngine;
public class Agent : BaseAgent
{
    //damage stats
    public event OnDoDamage onDoDamage;
    /// <summary>
    /// Raised by DoMeleeDamage after the hit and by OnArrowDoDamage. With splash damage and no
    /// current enemy, the target passed is null.
    /// </summary>
    public delegate void OnDoDamage(Agent attaker, AliveObject target);
    /// <summary>
    /// Raised by Resurrect after the agent is reactivated and before its first Think.
    /// </summary>
    public event OnResurrect onResurrect;
    public delegate void OnResurrect(Agent agent);
    /// <summary>
    /// Base reach. attackRadius adds m_addAttackRadius, which UpdateAddAttackRadius recomputes on
    /// every non-worker Think.
    /// </summary>
    [SerializeField] protected float m_attackRadius = 1.0f;
    /// <summary>
    /// Forward distance, in local z, from the agent to the centre of the splash sphere used by
    /// DoMeleeSplashDamageAndPush and drawn in the gizmos.
    /// </summary>
    [SerializeField] private float m_damageRadiusOffset = 1.0f;

    /// <summary>
    /// Template asset. OnEnable clones it into m_myDamageDataSO, so changes to the clone stay with
    /// this agent and the shared asset is left as it is.
    /// </summary>
    [SerializeField] private DamageDataSO m_damageDataSO;
    [SerializeField] private DamageDataSO m_myDamageDataSO;
    /// <summary>
    /// Overwritten from the level stats in ApplyLevelStats. attackTime compares the time since
    /// m_lastAttackTime against it.
    /// </summary>
    protected float m_attackDelay = 1.0f;
    protected float m_lastAttackTime = -1.0f;

    /// <summary>
    /// Extra reach that depends on the surface: +3 on walls or +6 on tower or gate tops for ranged
    /// agents, and a wall-position correction for melee agents.
    /// </summary>
    private float m_addAttackRadius = 0.0f;

    /// <summary>
    /// Added to attackRadius to get agroRadius, for melee agents only. AddLastEnemyThatHitMe can
    /// raise it for good on non-player melee agents.
    /// </summary>
    [SerializeField] protected float m_agroRadiusOffset = 3.0f;
    /// <summary>
    /// Search range for the closest incoming enemy arrow in UpdateShield.
    /// </summary>
    [SerializeField] private float m_shieldDefenceRange;

    //states stats
    private int m_level = 1;
    public int m_expirienceBase = 100;
    /// <summary>
    /// Any value above zero switches DoMeleeDamage from a single-target hit to splash damage.
    /// </summary>
    public float m_damageRadius = 0.0f;
    /// <summary>
    /// Replaced in Init by the NavAI radius, so the serialized value is the real base only until
    /// Init runs. DecRVORadius and ResetRVORadius return to it.
    /// </summary>
    [SerializeField] private float m_baseRvoRadius = 0.5f;
    /// <summary>
    /// Radius that IncAgentRVORadius grows toward and CombatRVORadius sets at once.
    /// </summary>
    [SerializeField] private float m_rvoRadiusInCombat = 0.5f;
    [SerializeField] private AgentType m_agentType = AgentType.WORKER;
    [SerializeField] private AgentLvLStats m_levelStats;
    public System.Collections.Generic.List<float> m_lastSecondOccupations = new System.Collections.Generic.List<float>();

    public bool m_debugFlag = false;
    /// <summary>
    /// Each hit lowers m_stunHealth by the hit's stunDamage. Going below zero adds STUNNED.
    /// ApplyLevelStats and ResetStunHealth refill it to the maximum.
    /// </summary>
    public float m_maxStunHealth = 0f;
    public float m_stunHealth = 0;
    public bool m_debugDie = false;
    /// <summary>
    /// Second seeker with the main seeker's graph mask and tags. Die cancels its pending request.
    /// </summary>
    private Seeker m_closestEnemySeeker;
    private Seeker m_buildingHelperGraphSeeker;
    /// <summary>
    /// Added in Init. OnPathComplete reads its vectorPath to find waypoints raised above the
    /// terrain and to mark wall positions along the path.
    /// </summary>
    private StoreOriginalVectorPathModifier m_storeOriginalVectorPathModifier;


    /// <summary>
    /// Non-workers alone run the enemy, attack-radius and RVO updates in Think and
    /// UpdateSurfaceType, and UpdateHaveEnemyCondition returns early for workers.
    /// </summary>
    protected bool m_isWorker = false;

    [SerializeField] private float m_moveSpeed = 3.0f;
    /// <summary>
    /// Added to the base speed by SetCatchupMoveSpeed, unless the agent is linked to a siege, which
    /// adds 0.3 instead.
    /// </summary>
    private float m_additionalCatchUpSpeed = 0.75f;
    [SerializeField] private List<BuildingFunctionType> m_ignoreBuildingTypes = new List<BuildingFunctionType>();

    /// <summary>
    /// Current target, an agent or a building. SetEnemy and ResetEnemyObject keep Game's
    /// enemy-assignment count in step with it.
    /// </summary>
    [SerializeField] private AliveObject m_enemyObject;
    /// <summary>
    /// Aim point used by GetArrowShotForce when the enemy is gone. UpdateLastEnemyPos refreshes it
    /// from the enemy's arrow target.
    /// </summary>
    private Vector3 m_lastEnemyPos;
    [SerializeField] private bool m_atackEnemiesOnDefStructures = true;
    public Transform m_shield;
    public Transform m_arrowPos;
    public Transform m_arrowPosHolder;
    public float m_shieldDamage;
    public float m_shieldPushForce;


    [SerializeField] private bool m_drawOnWallPathGizmo = false;
    /// <summary>
    /// m_isSiege keeps TakeDamage from building up stun. m_ignoreUnits makes UpdateClosestEnemies
    /// return before any search.
    /// </summary>
    [Space(10)]
    [SerializeField] private bool m_isSiege = false;
    [SerializeField] private bool m_ignoreUnits = false;

    /// <summary>
    /// The arrow prefab is instantiated per shot. For ranged agents its Projectile component also
    /// supplies the damage data.
    /// </summary>
    [Space(10)]
    [SerializeField] protected GameObject m_arrowPrefab;
    [SerializeField] protected CombatType m_combatType = CombatType.MELEE;
    private float m_shieldDotValue = 0.6f;
    private Rigidbody m_rigidBody = null;
    protected bool m_isSiegeBase = false;
    /// <summary>
    /// When set, GetArrowShotForce can slow the arrow for targets far below and clamps its vertical
    /// term at -40. FreeCloseShotPosition clears its occupied flag.
    /// </summary>
    private CloseShotPosition m_closestShotPosition = null;
    /// <summary>
    /// Counter exposed through waitForPathToBuildingCounter.
    /// </summary>
    private int m_waitForPathToBuildingCounter = 0;
    private Transform m_rvoStatus = null;

    [Range(0, 1)]
    public float m_debugBlend = 0;

    /// <summary>
    /// Base horizontal arrow speed. CachedRagedCombatManager can replace it for a shot, and shots
    /// at buildings may drop it to 55%.
    /// </summary>
    private float m_arrowSpeed = 16.0f;
    private float m_closeRangedAtackRadius = 4.0f;
    /// <summary>
    /// Set by each GetArrowShotForce call from CachedRagedCombatManager.
    /// </summary>
    private bool m_canContinueRangedAttack = true;

    [SerializeField] protected SimpleAudioEvent m_startMoveSFX;

    /// <summary>
    /// Wall slot the agent stands in. SetOnWallPosition and FreeOnWallPosition always change it
    /// together with m_haveOnWallPosition.
    /// </summary>
    [SerializeField] private CharacterWallPosition m_onWallPosition = null;
    private bool m_haveOnWallPosition = false;

    /// <summary>
    /// Set only by DbgSetTargetOnWallPosition, yet SetTargetPos compares it with m_onWallPosition
    /// to decide whether MOVING_TO_ON_WALL_POSITION survives.
    /// </summary>
    [SerializeField] private CharacterWallPosition m_dbg_targetWallPosition = null;
    /// <summary>
    /// Wall slot the agent is finally heading for. SetFinalTargetPosition records this agent as the
    /// slot's user and clears that link when the target changes.
    /// </summary>
    [SerializeField] private CharacterWallPosition m_finalTargetWallPosition = null;

    /// <summary>
    /// Reserved attack slot next to a building. Always released through FreeNearBuildingPosition
    /// before it is replaced or dropped.
    /// </summary>
    private NearBuildingPosition m_nearBuildingPosition = null;
    private const float MAX_MOVE_BACK_DELAY = 4.0f;


    [SerializeField] private bool moveOnlyOnTerrain = false;
    /// <summary>
    /// Surface from before the latest UpdateSurfaceType call, kept so a change between Think calls
    /// can be seen.
    /// </summary>
    [SerializeField]
    private SurfaceType m_prevSurfaceType;
    /// <summary>
    /// Building under the agent per the last NavAI raycast. Null on terrain or in the air.
    /// </summary>
    private BaseBuilding m_building;


    protected float m_lastBuildingFindTime;
    protected const float MAX_BUILDING_FIND_DELAY = 0.5f;

    private const float MAX_TIME_TO_UPDATE_SURFACE_TYPE = 0.25f;

    /// <summary>
    /// False for WorkerAgent and true otherwise, set in Init. When true, m_onWallPath is the
    /// OnWallPath made there.
    /// </summary>
    protected bool m_useOnWallPath = false;
    [SerializeField]
    private OnWallPath m_onWallPath;

    /// <summary>
    /// Four changers on the units graph and the terrain graph. The under-agent pair marks a radius
    /// of 2, the combat pair a radius of 3. They are applied on terrain while combat-locked and
    /// restored on release.
    /// </summary>
    private TagChangerMono m_unitsGraphTagChangerUnderAgent;
    private TagChangerMono m_unitsGraphTagChangerCombat;

    private TagChangerMono m_terrainGraphTagChangerUnderAgent;
    private TagChangerMono m_terrainGraphTagChangerCombat;

    /// <summary>
    /// Where a formation-less agent returns after combat. Saved on the first enemy agent or when a
    /// user pick finds nothing.
    /// </summary>
    private Vector3 m_positionBeforeCombat = Vector3.zero;

    /// <summary>
    /// Stored by PushBack, read through pushBackForce.
    /// </summary>
    private Vector3 m_pushBackForce;

    private bool m_isHealing = false;

    private Formation m_formation;
    /// <summary>
    /// Slot index in m_formation. -1 means no slot is held, which OccupyNewPositionInFormation and
    /// Think both check.
    /// </summary>
    private int m_formationPosId = -1;


    [SerializeField]
    private bool m_useDebugShieldBlend = false;
    [SerializeField, Range(0,1)]
    private float m_debugShieldBlend = 0;

    /// <summary>
    /// Update advances this once per frame, and lock calls reset it to 0. UpdateReleaseCombatLock
    /// acts once it passes 2, so a delayed release waits at least three frames.
    /// </summary>
    private int m_combatLockFrames = 0;

    /// <summary>
    /// Current enemies sorted nearest first. Rebuilt by UpdateClosestEnemies and cleared by user
    /// picks and Die.
    /// </summary>
    protected List<AliveObject> m_enemies = new List<AliveObject>();
    protected List<ReachableAgentStruct> m_reachEnemies = new List<ReachableAgentStruct>();
    protected List<ReachableAgentStruct> m_enemiesNearSelectedEnemy = new List<ReachableAgentStruct>();

    protected List<BuildingDoor> m_doors = new List<BuildingDoor>();
    private DoorFinder2 m_doorFinder = new DoorFinder2();

    /// <summary>
    /// Siege this agent is linked to. ResetSiege clears it together with NEAR_SIEGE and the
    /// formation.
    /// </summary>
    protected SiegeBase m_siege = null;
    private float m_findSiegeRadius = 10.0f;
    private List<SiegeBase> m_sieges = new List<SiegeBase>();
    public delegate bool SiegeFilterDelegate(SiegeBase siege);

    /// <summary>
    /// Buildings in agro range from the last FindBuildingsInRadius. DisableBuildingsFindForSomeTime
    /// empties it.
    /// </summary>
    protected List<BaseBuilding> m_enemyBuildingsInAgroRadius = new List<BaseBuilding>();
    protected BaseBuilding m_mainTarget = null;

    protected BaseBuilding m_insideBuilding = null;
    private BaseWallSegment m_hidingBuilding = null;
    /// <summary>
    /// TAKE_DAMAGE is cleared once the counter reaches m_timeToResetTakeDamageCondition. The
    /// counter starts at 0.5, so the first clear comes sooner than later ones.
    /// </summary>
    private float m_timeToResetTakeDamageCondition = 1.0f;
    private float m_currentTimeToResetTakeDamageCondition = 0.5f;



    /// <summary>
    /// Agent the player told this unit to attack. Its position is refreshed in UpdateClosestEnemies
    /// and used as the centre of the search around the pick.
    /// </summary>
    private Agent m_userSelectedEnemy;
    private Vector3 m_lastUserSelectedEnemyPosition = Vector3.zero;
    private BaseBuilding m_userSelectedBuilding = null;


    private List<SiegeLadderBase> m_laddersInRadius = new List<SiegeLadderBase>();

    /// <summary>
    /// Filter and exclude maps are passed to Map.GetBuildingsInRadius. OnEnable fills the exclude
    /// map with walls, gates, towers and the ladder for non-siege orcs.
    /// </summary>
    protected Dictionary<BuildingType, bool> m_filterBuildingsInRadius = null;
    protected Dictionary<BuildingType, bool> m_excludeBuildingsInRadius = new Dictionary<BuildingType, bool>();

    /// <summary>
    /// Counted down by MAX_THINK_TIME per Think while LIMITED_LIFETIME is set. Die runs once it
    /// goes below zero.
    /// </summary>
    private float m_lifetime = 0;
    /// <summary>
    /// Cleared with TAKE_DAMAGE. Kept in the enemy list by AddLastEnemyThatHitMe even when it lies
    /// outside the usual search.
    /// </summary>
    private Agent m_lastEnemyThatHitMe = null;
    /// <summary>
    /// Returned by GetEnemyBuildingPosition in place of the enemy's position while moving in an
    /// army toward the main target.
    /// </summary>
    private Vector3 m_targetPositionInArmy = Vector3.zero;
    /// <summary>
    /// Map cell under the agent. Looked up again only after a move of more than 0.1 from
    /// m_lastUpdateCellPosition.
    /// </summary>
    protected MapCell m_cell = null;
    private Vector3 m_lastUpdateCellPosition = Vector3.zero;

    /// <summary>
    /// Search radius around a user-picked enemy when the agent has no formation. A formation uses
    /// 1.25 times its width instead.
    /// </summary>
    private float BASE_LOOK_FOR_ENEMY_FROM_CLICK_RADIUS = 1;


    Vector3 gizmoOffset = new Vector3(0, 0.5f, 0);

    PriceHolder m_priceHolde;
    protected Dictionary<BuildingType, bool> m_pickBuildingsWhenNoPathFilter;

    /// <summary>
    /// Horizontal aim scatter. It is chosen again only when GetArrowShotForce is asked to reset it,
    /// so a shot reuses the offset picked while aiming.
    /// </summary>
    private Vector3 m_arrowRandomOffset = Vector3.zero;
    private Vector3 m_lastArrowEnemyAim = Vector3.zero;
    protected Vector3 m_lastArrowTargetPos = Vector3.zero;
    private Vector3 m_lastShotForce = Vector3.zero;

    private BaseArrow m_closestArrow = null;
    /// <summary>
    /// m_shieldBlend eases toward m_shieldTargetBlend each UpdateShield call. The blend drives the
    /// shield tilt and the animation weights.
    /// </summary>
    private float m_shieldBlend = 0;
    private float m_shieldTargetBlend = 0;

    private bool m_inDeffence = false;

    /// <summary>
    /// Seconds with no arrow and no enemy before the shield target blend drops back to zero.
    /// </summary>
    private float m_maxLoverShieldDelay = 4.0f; 
    private float m_currLoverShieldDelay = 4.0f;


    /// <summary>
    /// Set by collisions with building, defensive, floor or building-collision layers.
    /// CreateRigidBody clears it.
    /// </summary>
    private bool m_onGroundOrBuilding = false;



    /// <summary>
    /// Result of UpdateRVOToSurfaceType. It is applied to the RVO component only in
    /// UpdateRVOEnable.
    /// </summary>
    private bool m_rvoEnabled = false;

    /// <summary>
    /// Melee reach on walls. UpdateAddAttackRadius offsets so attackRadius equals this value before
    /// the spacing correction.
    /// </summary>
    private float m_baseMeleeAttackRadiusOnWalls = 1.2f;

    /// <summary>
    /// Think counter. Once enemies are known, the enemy search runs only every fifth call.
    /// </summary>
    protected int m_updateClosestEnemiesWaitThinks = 0;
    protected const int UPDATE_CLOSEST_ENEMIES_MAX_WAIT_THINKS = 5;

    /// <summary>
    /// Count-down for CheckFreePlaceNearSieges, which searches only when it reaches zero and then
    /// resets it to 5.
    /// </summary>
    private int m_checkSiegeThinkDelay = 0;
    private const int CHECK_SIEGE_MAX_THINK_DELAY = 5;

    private const float BUILDING_FIND_DISABLED_DELAY = 5.0f;
    /// <summary>
    /// Starts one delay in the past, so -5 + 5 = 0 is not greater than the time since startup and
    /// buildings are not ignored at start.
    /// </summary>
    private float m_buildingFindDisabledTime = -BUILDING_FIND_DISABLED_DELAY;



    private GameObject m_stunCircle = null;

    private float m_combatLockedTime = 0;

    /// <summary>
    /// Last final wall target position. TryFindNewTargetOnWallPosition copies it to
    /// m_tryFindNewFinalTargetPositionPos for the retry in Think.
    /// </summary>
    private Vector3 m_lastFinalTargetPositionPos = Vector3.zero;
    private Vector3 m_tryFindNewFinalTargetPositionPos = Vector3.zero;

    /// <summary>
    /// Buffs on the agent. GetDamageData looks up a DAMAGE entry here.
    /// </summary>
    private List<Buff> m_buffs = new List<Buff>();

    /// <summary>
    /// PerformanceTest reads DEAD's index and mask against this array.
    /// </summary>
    int[] conditions_binary = new int[]{ int.MaxValue, 8, int.MaxValue };
    ConditionBinary ALIVE = new ConditionBinary { i = 0, val = 1 };
    ConditionBinary DEAD = new ConditionBinary { i = 1, val = 8 };

    ConditionBinary COMBAT_SOMETHING = new ConditionBinary { i = 3, val = 2048 };


    /// <summary>
    /// Shared by all agents and raised on every OnEnable.
    /// </summary>
    public static int NEXT_ID = 1;

    public override void OnEnable()
    {
        base.OnEnable();

        if (m_damageDataSO != null)
        {
            // A per-instance copy, so the melee DamageData built from it never touches the shared
            // asset.
            m_myDamageDataSO = Instantiate(m_damageDataSO);
        }


        m_stunHealth = m_maxStunHealth;


        NEXT_ID++;

        // An agent that is already near a siege keeps its conditions. Otherwise non-workers get
        // enemy search and agro attack, and orcs get building search and siege linking.
        if (!HaveCondition(Conditions.NEAR_SIEGE))
        {
            if (!m_isWorker)
            {
                AddCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES);
                AddCondition(Conditions.ATTACK_IF_ENEMIES_IN_AGRO_RADIUS);
            }

            if (faction == Factions.ORCS)
            {
                AddCondition(Conditions.CAN_SEARCH_FOR_CLOSEST_BUILDING);
                AddCondition(Conditions.CAN_BE_LINKED_TO_SIEGE);              
            }
        }


        // set ignore
        if ((faction == Factions.ORCS) && (m_isSiegeBase == false) && (m_excludeBuildingsInRadius.Count == 0))
        {
            // Filled only while empty. Re-enabling the agent would otherwise call Dictionary.Add
            // with keys already present, and that throws.
            m_excludeBuildingsInRadius.Add(BuildingType.WOOD_FENCE, true);
            m_excludeBuildingsInRadius.Add(BuildingType.WOOD_WALL, true);
            m_excludeBuildingsInRadius.Add(BuildingType.STONE_WALL, true);
            m_excludeBuildingsInRadius.Add(BuildingType.LADDER_1, true);
            m_excludeBuildingsInRadius.Add(BuildingType.GATE_FENCE, true);
            m_excludeBuildingsInRadius.Add(BuildingType.GATE_WOOD, true);
            m_excludeBuildingsInRadius.Add(BuildingType.GATE_STONE, true);
            m_excludeBuildingsInRadius.Add(BuildingType.TOWER_STONE, true);
            m_excludeBuildingsInRadius.Add(BuildingType.TOWER_WOOD, true);
        }


        // Every agent tracks its map cell and starts able to attack. INSIDE_TOWER starts false
        // until UpdateSurfaceType decides.
        AddCondition(Conditions.UPDATE_CELL_UNDER_AGENT);
        AddCondition(Conditions.CAN_ATTACK);

        SetCondition(Conditions.INSIDE_TOWER, false);


        // Die removes the agent from Game again.
        Game.instance.AddAgent(this);
       
    }

    public override void Init()
    {
        base.Init();
        m_navAI = GetComponent<NavAI>();
        // The main seeker then gets an extra cost of 300 for nodes with tag 4 on its paths.
        m_seeker = GetComponent<Seeker>();

        // add penalties
        m_seeker.tagPenalties[4] = 300;

        m_storeOriginalVectorPathModifier = gameObject.AddComponent<StoreOriginalVectorPathModifier>();

        // Copies the main seeker's graph mask and traversable tags, so its searches see the same
        // walkable area. Gizmos are off to keep the scene clear.
        m_closestEnemySeeker = gameObject.AddComponent<Seeker>();
        m_closestEnemySeeker.graphMask = m_seeker.graphMask;
        m_closestEnemySeeker.traversableTags = m_seeker.traversableTags;
        m_closestEnemySeeker.drawGizmos = false;

        CreateBuildingHelperGraphSeeker();

        // init graph below changers
        m_unitsGraphTagChangerUnderAgent = gameObject.AddComponent<TagChangerMono>();
        // Both under-agent changers call OnWalkableRestored when their tag comes back. That sets
        // constrainInsideGraph again unless the agent is on the point graph.
        m_unitsGraphTagChangerUnderAgent.newTag = 3;
        m_unitsGraphTagChangerUnderAgent.radius = 2;
        m_unitsGraphTagChangerUnderAgent.changer.OnTagRestored += OnWalkableRestored;

        m_unitsGraphTagChangerCombat = gameObject.AddComponent<TagChangerMono>();
        m_unitsGraphTagChangerCombat.newTag = 1;
        // Tag 1 costs 10000 on this agent's main seeker, so its own paths go through combat-tagged
        // nodes only if nothing else works.
        m_seeker.tagPenalties[(int)m_unitsGraphTagChangerCombat.newTag] = 10000;
        m_unitsGraphTagChangerCombat.radius = 3;

        // init terrain grpah changers
        m_terrainGraphTagChangerUnderAgent = gameObject.AddComponent<TagChangerMono>();
        // The terrain-graph pair mirrors the units-graph pair, with radius 2 and 3 and the same
        // tags, but targets graph 3.
        m_terrainGraphTagChangerUnderAgent.newTag = 3;
        m_terrainGraphTagChangerUnderAgent.radius = 2;
        m_terrainGraphTagChangerUnderAgent.changer.OnTagRestored += OnWalkableRestored;
        m_terrainGraphTagChangerUnderAgent.changer.m_graphId = 3;

        m_terrainGraphTagChangerCombat = gameObject.AddComponent<TagChangerMono>();
        m_terrainGraphTagChangerCombat.newTag = 1;
        m_terrainGraphTagChangerCombat.radius = 3;
        m_terrainGraphTagChangerCombat.changer.m_graphId = 3;

        // Workers never use on-wall paths, so m_onWallPath stays null for them and on-wall code
        // behind m_useOnWallPath is skipped.
        if (this is WorkerAgent)
        {
            m_useOnWallPath = false;
        }
        else
        {
            m_useOnWallPath = true;
            m_onWallPath = new OnWallPath(this);
        }

        // From here on the base radius is whatever the NavAI component is configured with.
        m_baseRvoRadius = m_navAI.radius;

        m_rvoStatus = transform.Find("rvo_status");

        // Outside save/load, the agent is placed on the terrain height at its x and z.
        if (Game.IN_SAVE_LOAD_GAME == false)
        {
            float height = TerrainEditor.instance.terrain.SampleHeight(transform.position);
            transform.position = new Vector3(transform.position.x, height, transform.position.z);
        }

        // Level stats come first, so stun health and attack delay are set before the behaviour
        // starts.
        ApplyLevelStats();

        InitAIBehaviour();

        if (m_shield)
        {
            m_shield.gameObject.SetActive(false);
        }

        // An army moving with a siege uses the shared army speed from EnemyManager. Every other
        // agent starts at m_moveSpeed.
        if (HaveCondition(Conditions.ENEMY_MOVING_IN_ARMY_WITH_SIEGE))
        {
            SetMoveSpeed(EnemyManager.instance.armySpeedWithSiege);
        }
        else
        {
            SetBaseMoveSpeed();
        }


    }

    protected void CreateBuildingHelperGraphSeeker()
    {

        // Depends on m_seeker being assigned, because it copies the main seeker's traversable
        // tags. It searches only the graphs in mask value 2.
        m_buildingHelperGraphSeeker = gameObject.AddComponent<Seeker>();
        m_buildingHelperGraphSeeker.graphMask = 2;
        m_buildingHelperGraphSeeker.traversableTags = m_seeker.traversableTags;
        m_buildingHelperGraphSeeker.drawGizmos = false;
    }

    protected virtual void InitAIBehaviour()
    {
        // Virtual so subclasses can install a different behaviour. Init calls it once.
        ChangeAIBehavior(new CombatAgentBehavior());
    }

    protected override void Think()
    {
       
         // The surface is refreshed first because attack radius, RVO and the formation checks
         // below read m_surfaceType.
         UpdateSurfaceType();
        CheckUnderBuidling();
        if (m_isWorker == false)
        {
            UpdateRangedAgentEnemy();
            UpdateClosestEnemies();
            UpdateCanAttack();
            UpdateAddAttackRadius();
        }

        UpdateResetTakeDamageCondition();

        UpdateBuildingFromUserPick();

        UpdateCellUnderAgent();

        if (m_faction == Factions.ORCS)
        {
            if (m_agentType != AgentType.TROLL)
            {
                CheckFreePlaceNearSieges();
                CheckSiegeNeedHelperAgent();
                ThinkNearSiege();
            }

            // True for five seconds after DisableBuildingsFindForSomeTime. For example, a call at
            // t=100 ignores buildings until t=105. It is set before FindBuildingsInRadius and
            // UpdateMainTarget, which read it.
            SetCondition(Conditions.IGNORE_ENEMY_BUILDINGS, m_buildingFindDisabledTime + BUILDING_FIND_DISABLED_DELAY > Time.realtimeSinceStartup);
            FindBuildingsInRadius();
            UpdateMainTarget();
        }
       
        UpdateReleaseCombatLock();

        // The queued wall-target retry waits until every graph update is done. A new target is
        // taken only if the units graph has a path to it, and needUpdate makes the next
        // OnPathComplete rebuild the on-wall path.
        if (HaveCondition(Conditions.TRY_FIND_NEW_TARGET_ON_WALL_POSITION) && GraphUpdater.allUpdatesCompleted)
        {
            RemoveCondition(Conditions.TRY_FIND_NEW_TARGET_ON_WALL_POSITION);
            CharacterWallPosition newFinalTarget = OnWallPositionsManager.instance.GetNewFinalTargetPositionFoAgent(m_tryFindNewFinalTargetPositionPos, 1.05f);
            if (newFinalTarget != null && PathUtilities.IsPathPossible(m_navAI.unitsGraphNode, newFinalTarget.unitsGraphNode))
            {
                m_onWallPath.needUpdate = true;
                SetFinalTargetPosition(newFinalTarget);
            }
        }

        if (HaveCondition(Conditions.COMBAT_LOCKED_IN_POSITION_RVO_MOVE))
        {
            // An RVO-move lock, added when locking on a shared tower top, lasts 0.15 s. After that
            // the agent stands still.
            if (Time.realtimeSinceStartup - m_combatLockedTime > 0.15f)
            {
                RemoveCondition(Conditions.COMBAT_LOCKED_IN_POSITION_RVO_MOVE);
                m_navAI.canMove = false;
            }
        }

        if (HaveCondition(Conditions.HAVE_ENEMY_AGENT) == false && HaveCondition(Conditions.HAVE_ENEMY_BUILDING) == false && HaveCondition(Conditions.COMBAT_ALLARMED) == false)
        {
            // With no enemy agent, enemy building or alarm, the RVO radius snaps back to base.
            if (m_navAI.radius != m_baseRvoRadius)
            {
               m_navAI.radius = m_baseRvoRadius;
            }
        }

        if (HaveCondition(Conditions.HAVE_FORMATION))
        {
            // Formation movement is allowed only when no on-wall path is active, or one is set but
            // not yet approached, and the agent is on terrain.
            bool canMoveInFormation = false == m_onWallPath.pathSet || (m_onWallPath.pathSet == true && false == HaveCondition(Conditions.ON_WALL_PATH_APPROACHED));
            canMoveInFormation = canMoveInFormation && m_surfaceType == SurfaceType.TERRAIN;

            SetCondition(Conditions.CAN_MOVE_IN_FORMATION, canMoveInFormation);


            bool haveNotReachDelay = true;
            if (m_formationPosId != -1)
            {
                // MAX_THINK_TIME is used as a distance threshold here. Within it and with the
                // formation stopped, the slot counts as reached.
                float dist = Vector3.Distance(position, m_formation.GetPosition(m_formationPosId));
                float delay = MAX_THINK_TIME;
                if (dist < delay && m_formation.stopped == true)
                {
                    RemoveCondition(Conditions.NEED_REACH_FORMATION);
                }
                haveNotReachDelay = dist > delay;


            }

            // The faction rules in AddNeedMoveInFormationCheck can veto following the formation.
            bool additionalNeedMoveInFormationCheck = AddNeedMoveInFormationCheck(haveNotReachDelay);


            SetCondition(Conditions.NEED_MOVE_IN_FORMATION, m_formation.canBeFollowedByAgents && additionalNeedMoveInFormationCheck);


        }
        else
        {
            SetCondition(Conditions.CAN_MOVE_IN_FORMATION, false);
            SetCondition(Conditions.NEED_MOVE_IN_FORMATION, false);
        }

        if (HaveCondition(Conditions.IN_FALLING_BUILDING) && m_building == null)
        {
            // The falling-building flag cannot outlive the building under the agent.
            SetCondition(Conditions.IN_FALLING_BUILDING, false);
        }

        SetCondition(Conditions.CAN_AND_NEED_MOVE_IN_FORMATION, HaveConditions(new Condition[] { Conditions.CAN_MOVE_IN_FORMATION, Conditions.NEED_MOVE_IN_FORMATION }));

        if (dead == false)
        {
            // Lifetime is counted in think steps. With a lifetime of 1.0 and a step of 0.25, the
            // fifth Think brings it to -0.25 and Die runs.
            if (HaveCondition(Conditions.LIMITED_LIFETIME))
            {
                m_lifetime -= MAX_THINK_TIME;
                if (m_lifetime < 0)
                {
                    Die();
                }
            }
        }

        UpdateHungry();

        // Runs after all conditions above are refreshed.
        base.Think();
    }

    private void UpdateRangedAgentEnemy()
    {
        // A ranged agent on a user pick drops its enemy once that enemy is missing from m_enemies,
        // which the search around the pick rebuilds.
        if (m_combatType == CombatType.RANGED)
        {
            if (HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK))
            {
                if (enemy != null)
                {
                    if (m_enemies.Contains(enemy) == false)
                    {
                        ResetEnemyObject();
                    }
                }
            }
        }
    }

    public bool AddNeedMoveInFormationCheck(bool outOfFormationPosition)
    {
        // Player units stop following when already in a stopped formation's slot, or when picked
        // or auto enemies or an enemy building are in range. Auto-agro enemies still allow
        // movement while the formation moves, or when the slot is not yet reached.
        if (m_faction == Factions.PLAYER)
        {
            if (outOfFormationPosition == false)
            {
                if (m_formation.stopped)
                {
                    return false;
                }
            }

            if (HaveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_OR_ATTACK_RADIUS_FROM_USER_PICK_LIST))
            {
                return false;
            }

            if  (HaveCondition(Conditions.HAVE_ENEMY_BUILDING_IN_AGRO_RADIUS))
            {
                return false;
            }

            if (HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK) == false && HaveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS))
            {
                if (m_formation.stopped == false)
                {
                    return true;
                }

                if (outOfFormationPosition && HaveCondition(Conditions.NEED_REACH_FORMATION))
                {
                    return true;
                }
                return false;
            }
        }
        else if (m_faction == Factions.ORCS)
        {
            // Orcs stop following for any nearby enemy, free siege or building place, siege link,
            // or when standing in the main target's cell.
            if (HaveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS))
            {
                return false;
            }
            if (HaveCondition(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_SIEGE))
            {
                return false;
            }
            if (HaveCondition(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS))
            {
                return false;
            }
            if (HaveCondition(Conditions.NEAR_SIEGE))
            {
                return false;
            }
            if (HaveCondition(Conditions.ENEMY_IN_MAIN_TARGET_CELL))
            {
                return false;
            }
        }

        // Factions outside both branches, and player cases that match no rule, keep following.
        return true;
    }

    private void CheckUnderBuidling()
    {
        // need to move from place
        if (m_navAI.unitsGraphNode == null)
        {
            // No node yet, so nothing to test.
            return;
        }

        // A tag 5 node or an unwalkable node flags that the agent must leave the spot. This method
        // only adds the condition and never clears it.
        if (m_navAI.unitsGraphNode.Tag == 5 || m_navAI.unitsGraphNode.Walkable == false)
        {
            AddCondition(Conditions.NEED_MOVE_FROME_PLACED_BUILDING);
        }
    }

    protected void UpdateCellUnderAgent()
    {
        if (HaveCondition(Conditions.UPDATE_CELL_UNDER_AGENT) == false)
        {
            return;
        }
        // Lookup starts from the previous cell and its neighbours, and only after the agent has
        // moved more than 0.1.
        if (Vector3.Distance(position, m_lastUpdateCellPosition) > 0.1f)
        {
            m_lastUpdateCellPosition = position;
            m_cell = Map.instance.GetCellFirstCheckNeighboursAndSelf(m_cell, position);
        }
    }

    protected void UpdateResetTakeDamageCondition()
    {
        if (HaveCondition(Conditions.TAKE_DAMAGE))
        {
            // Advances by the frame's Time.deltaTime once per Think call, then clears TAKE_DAMAGE
            // and the last attacker when the limit is reached.
            m_currentTimeToResetTakeDamageCondition = m_currentTimeToResetTakeDamageCondition + Time.deltaTime;
            if (m_currentTimeToResetTakeDamageCondition >= m_timeToResetTakeDamageCondition)
            {
                m_currentTimeToResetTakeDamageCondition = 0;

                RemoveCondition(Conditions.TAKE_DAMAGE);
                m_lastEnemyThatHitMe = null;
            }
        }
    }

    private void UpdateBuildingFromUserPick()
    {
        // While a building is picked, automatic enemy and building searches are off, and the agro
        // flag follows the picked building's distance. Clearing the pick turns the searches back
        // on.
        if (m_userSelectedBuilding)
        {
            if (Vector3.Distance(m_userSelectedBuilding.position, position) < agroRadius)
            {
                AddCondition(Conditions.HAVE_ENEMY_BUILDING_IN_AGRO_RADIUS);
            }
            else
            {
                RemoveCondition(Conditions.HAVE_ENEMY_BUILDING_IN_AGRO_RADIUS);
            }

            AddCondition(Conditions.ATTACK_BUILDING_FROM_USER_PICK);
            RemoveCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES);
        }
        else
        {
            RemoveCondition(Conditions.ATTACK_BUILDING_FROM_USER_PICK);
            AddCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES);
            RemoveCondition(Conditions.HAVE_ENEMY_BUILDING_IN_AGRO_RADIUS);
        }


    }

    public void ResetEnemyObject()
    {
        // Runs before m_enemyObject is nulled, because enemy reads that field.
        if (enemy is Agent)
        {
            RemoveEnemy((Agent)enemy);            
        }

        RemoveCondition(Conditions.HAVE_ENEMY_AGENT);
        RemoveCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);
        RemoveCondition(Conditions.HAVE_ENEMY_BUILDING);
        RemoveCondition(Conditions.ENEMY_MOVE_TO_MAIN_TARGET);
        RemoveCondition(Conditions.ENEMY_MOVE_TO_ATTACK_MAIN_TARGET);

        // Also releases the reserved building slot and the picked building, then drops the Game
        // enemy assignment so its count stays balanced with SetEnemy.
        FreeNearBuildingPosition();

        ResetUserSelectedBuidling();

        if (m_enemyObject != null)
        {
            Game.instance.RemoveAssignAsEnemy(m_enemyObject);
        }
        m_enemyObject = null;
    }

    public void ChangePrototypeType(PrototypeType newType)
    {
        m_prototypeType = newType;
    }

    protected override void Update()
    {
        base.Update();

        if (dead)
        {
            return;
        }


        if (m_useOnWallPath)
        {

            // Once the path is found and the agent is not formation-moving, the on-wall path
            // re-targets and updates slot occupation every frame.
            if (m_onWallPath.pathSet)
            {
                if (HaveCondition(Conditions.PATH_FOUND))
                {
                    if (false == HaveCondition(Conditions.MOVE_IN_FORMATION))
                    {
                        m_onWallPath.UpdateTargetOnWallPosition(false);
                        m_onWallPath.UpdatePositionsOccupation(false);
                    }
                }
            }
            else if (m_haveOnWallPosition)
            {
                // The trailing || binds last. The slot is freed either when the agent is more than
                // 0.7 away and on no raised surface, or whenever it stands on terrain.
                if (Vector3.Distance(position, m_onWallPosition.position) > 0.7f &&
                    m_surfaceType != SurfaceType.WALLS &&
                    m_surfaceType != SurfaceType.TOP_OF_TOWER_OR_GATE &&
                    m_surfaceType != SurfaceType.INSIDE_TOWER &&
                    m_surfaceType != SurfaceType.AIR || m_surfaceType == SurfaceType.TERRAIN)
                {   
                    FreeOnWallPosition();
                }
            }
        }


        // debug animator
        if (m_useDebugShieldBlend && haveShield)
        {
            if (!m_inDeffence)
            {
                m_inDeffence = true;
                m_shield.gameObject.SetActive(true);
                m_animator.PlayShildArrowDeffenceAnim(m_debugShieldBlend);
            }

            Vector3 rot = m_shield.transform.eulerAngles;
            rot.x = -Mathf.Lerp(0, 70, m_debugShieldBlend);
            m_shield.transform.eulerAngles = rot;
            m_animator.UpdateXYZBlendValue(m_debugShieldBlend);
            m_animator.SetAnimationWeights();
        }
        else
        {
            UpdateDisolve();
            m_combatLockFrames++;
        }
    }

    // on path completed with new naw ai handler
    protected override void OnPathComplete(Path newPath)
    {
        // Failed searches skip the wall check and go straight to NavAI.
        if (newPath.error)
        {
            PathComplete(newPath);
            return;
        }

        if (TerrainEditor.instance.terrain == null)
        {
            return;
        }
        ABPath path = (ABPath)newPath;
        

        bool moveOnWallPath = false;
        // A path that starts on stairs, walls or inside a tower always goes through OnWallPath.
        if (m_surfaceType == SurfaceType.STAIRS || m_surfaceType == SurfaceType.WALLS ||
            m_surfaceType == SurfaceType.TOP_OF_TOWER_OR_GATE || m_surfaceType == SurfaceType.INSIDE_TOWER)
        {
            moveOnWallPath = true;
        }
        else if (m_surfaceType == SurfaceType.TERRAIN)
        {
            // From terrain, a path counts as a wall path when any waypoint is more than 1 above
            // the terrain, e.g. y=12 over terrain at 10.5. Formation agents with no final wall
            // target skip the check.
            if (!(m_formation != null && m_finalTargetWallPosition == null))
            { 
                foreach (Vector3 pos in m_storeOriginalVectorPathModifier.vectorPath)
                {
                    float ground_h = TerrainEditor.instance.terrain.SampleHeight(pos);
                    float poss_h = pos.y - ground_h;
                    if (poss_h > 1)
                    {
                        moveOnWallPath = true;
                        break;
                    }
                }
            }
            
        }

        bool pathSet = false;
        if (m_useOnWallPath)
        {
            // Read as (no path set and a wall path is needed) or needUpdate.
            if (m_onWallPath.pathSet == false && moveOnWallPath == true || m_onWallPath.needUpdate == true)
            {
                pathSet = true;

                // If we are already on wall position for target wall position and we also move onto top of gate, do not make path
                if (haveOnWallPosition && m_finalTargetWallPosition != null)
                {
                    // An agent already on its final target slot atop a tower or gate, and standing
                    // on that top, takes the slot directly instead of building a path.
                    if (m_onWallPosition.building.isTower || m_onWallPosition.building.isGate)
                    {
                        if (m_onWallPosition.building == m_finalTargetWallPosition.building && m_surfaceType == SurfaceType.TOP_OF_TOWER_OR_GATE)
                        {
                            pathSet = false;
                            m_onWallPath.Reset();
                            SetOnWallPosition(m_finalTargetWallPosition);
                        }
                    }
                }

                if (pathSet)
                {
                    // Marks the wall slots the path crosses and hands them to OnWallPath. If
                    // SetPath refuses, the plain path goes to NavAI.
                    List<CharacterWallPosition> wallPositions = OnWallPositionsManager.instance.MarkOnWallPositionsAlongThePath(m_storeOriginalVectorPathModifier.vectorPath);
                    pathSet = m_onWallPath.SetPath(wallPositions, path.originalEndPoint);
                }
                
            }

        }

        if (!pathSet)
        {
            PathComplete(newPath);
        }
        

    }

    private void PathComplete(Path newPath)
    {
        // Feeds NavAI and sets PATH_FOUND, which Update waits for before driving the on-wall path.
        m_navAI._OnPathComplete(newPath);
        AddCondition(Conditions.PATH_FOUND);
    }

    protected void UpdateReleaseCombatLock()
    {
        // Release combat lock
        if (m_combatLockFrames > 2)
        {
            if (HaveCondition(Conditions.NEED_RELEASE_COMBAT_LOCK))
            {
                RemoveCondition(Conditions.NEED_RELEASE_COMBAT_LOCK);
                ReleaseCombatLock();
            }

            m_combatLockFrames = 0;
        }
    }

    public void SetEnemy(AliveObject enemyObject)
    {
        if (enemyObject is BaseBuilding)
        {
            // Siege bases mark the wall segment or gate they go for. Switching between buildings
            // raises ENEMY_BUILDING_CHANGED and gives up the old building slot.
            bool isGate = enemyObject is Tower && ((Tower)enemyObject).isGate;

            if (m_isSiegeBase && (enemyObject is BaseWallSegment || isGate))
            {
                ((BaseBuilding)enemyObject).siegeMoveToSegment = this;
            }

            if (m_enemyObject is BaseBuilding && m_enemyObject != enemyObject)
            {
                AddCondition(Conditions.ENEMY_BUILDING_CHANGED);
                FreeNearBuildingPosition();
            }

            AddCondition(Conditions.HAVE_ENEMY_BUILDING);         
        }
        else
        {
            // The return point is saved only when the agent takes its first enemy agent, so
            // switching targets mid-fight keeps the original spot.
            if (HaveCondition(Conditions.HAVE_ENEMY_AGENT) == false)
            {
                SavePositionBeforeCombat();
            }

            AddCondition(Conditions.HAVE_ENEMY_AGENT);
        }



        // Assignment counts change only when the target changes, so calling again with the same
        // target does not count twice.
        if (m_enemyObject != enemyObject)
        {
            if (m_enemyObject)
            {
                Game.instance.RemoveAssignAsEnemy(m_enemyObject);
            }
        }

        if (m_enemyObject != enemyObject)
        {
            Game.instance.AddAssignAsEnemy(enemyObject);
            m_enemyObject = enemyObject;
        }
        
    }



    public void FreeCloseShotPosition()
    {

        // Marks the shot slot free for others before dropping the reference.
        if (m_closestShotPosition)
        {
            m_closestShotPosition.occupied = false;
            m_closestShotPosition = null;
        }
    }

    public void SetUserSelectedEnemy(Agent enemy)
    {
        // Needs a non-null enemy, which is read at once. Melee units and ranged units not on a
        // wall drop their final wall target and path to the enemy right away.
        m_userSelectedEnemy = enemy;
        m_lastUserSelectedEnemyPosition = m_userSelectedEnemy.position;
        AddCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK);


        if (combatType == CombatType.MELEE || (combatType == CombatType.RANGED && m_onWallPosition == null))
        {
            SetFinalTargetPosition(null);
            SetTargetPos(m_lastUserSelectedEnemyPosition, true);
        }
    }

    public void ResetUserSelectedEnemy()
    {
        if (m_userSelectedEnemy != null)
        {
            m_userSelectedEnemy = null;
        }

        // Clearing the list makes the next UpdateClosestEnemies fall back to an agro search, and
        // the flags are refreshed for the empty list.
        if (HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK))
        {
            RemoveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK);
            
            m_enemies.Clear();
            UpdateHaveEnemyCondition();
        }
    }

    public void SetUserSelectedBuilding(BaseBuilding building)
    {
        // Clearing enemies hands the unit over to the building. UpdateBuildingFromUserPick then
        // turns off enemy searches.
        m_userSelectedBuilding = building;
        m_enemies.Clear();
    }

    public void ResetUserSelectedBuidling()
    {
        m_userSelectedBuilding = null;
    }



    public bool EnemyDeadOrNull()
    {
        // Unity's overloaded bool also treats a destroyed enemy as null.
        return (!enemy || enemy.dead);
    }

    public bool EnemyInHome()
    {
        // Assumes enemy is not null.
        return enemy.HaveCondition(Conditions.WORKER_IN_HOME);
    }

    protected override void Die()
    {
        base.Die();

        // Releases everything shared: target, on-wall path, shot, wall and siege slots, formation,
        // selection, and Game registrations. Pending closest-enemy searches are cancelled so none
        // finishes after death.
        ResetEnemyObject();

        m_enemies.Clear();

        m_onWallPath?.Reset();

        FreeCloseShotPosition();

        SetFinalTargetPosition(null);

        SelectionManager.instance.RemoveAgentFromSelection(m_selectableObject, this);

        FreeOnWallPosition();
        DBGResetTargetOnWallPosition();

        Game.instance.RemoveAgent(this);
        
        Game.instance.RemoveFromAssigns(this);

        ResetFormation();

        if (HaveCondition(Conditions.NEAR_SIEGE))
        {
            m_siege.FreeAgentPlace(this);
        }


        m_closestEnemySeeker.CancelCurrentPathRequest();

        if (m_faction == Factions.ORCS)
        {
            AudioEventsManager.instance.deathScream.Play(m_audioSource);
        }

        if (m_agentType == AgentType.NEUTRAL_WOLF || m_agentType == AgentType.NEUTRAL_WOLF_BOSS)
        {
            AudioEventsManager.instance.wolfDeath.Play(m_audioSource);
        }

        SquadsBindManager.instance.RemoveAgentFromBind(this);

    }

    protected virtual void OnDestroy()
    {
        base.OnDestroy();
    }

    public AliveObject enemy
    {
        get
        {
            return m_enemyObject;
        }
    }

    void OnDrawGizmos()
    {
        if (m_aiBehavior != null)
        {
            m_aiBehavior.OnDrawGizmos();
        }
    }


    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();

        Vector3 pos = transform.position;

        Gizmos.color = Color.red;
        // Red sphere is attack reach, white is agro reach, both raised 0.5. The splash sphere sits
        // at the forward offset.
        Gizmos.DrawWireSphere(transform.position + Vector3.up * 0.5f, attackRadius);

        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(pos + Vector3.up * 0.5f, agroRadius);

        if (m_drawOnWallPathGizmo && m_onWallPath != null)
        {
            m_onWallPath.OnDrawGizmosSelected();
        }

        if (m_damageRadius > 0)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.TransformPoint(0, 0, m_damageRadiusOffset), m_damageRadius);
        }

        if (m_aiBehavior != null)
        {
            m_aiBehavior.OnDrawGizmosSelected();
        }

        if (Application.isPlaying)
        {
            // In play mode, lines lead to the debug target (green), final target (magenta) and
            // held slot (red).
            if (m_dbg_targetWallPosition != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(transform.position + gizmoOffset, m_dbg_targetWallPosition.position + gizmoOffset);
                Gizmos.DrawWireSphere(m_dbg_targetWallPosition.position + gizmoOffset, 0.35f);
            }

            if (HaveCondition(Conditions.HAVE_FINAL_TARGET_ON_WALL_POSITION))
            {
                Gizmos.color = Color.magenta;
                Gizmos.DrawLine(transform.position + gizmoOffset, m_finalTargetWallPosition.position + gizmoOffset);
                Gizmos.DrawWireSphere(m_finalTargetWallPosition.position + gizmoOffset, 0.4f);
            }

            if (m_haveOnWallPosition)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(transform.position + gizmoOffset, m_onWallPosition.position + gizmoOffset);
                Gizmos.DrawWireSphere(m_onWallPosition.position + gizmoOffset, 0.3f);
            }
        }
    }
   

    // melee attack stuff
    public void DoMeleeDamage()
    {
        // Splash also hits the main enemy at full strength. A single hit lands 0.75 above the
        // enemy's position.
        if (m_damageRadius > 0)
        {
            DoMeleeSplashDamageAndPush();
        }
        else if (enemy != null)
        {
            DoMeleeSingleTargetDamage(enemy, enemy.position + new Vector3(0, 0.75f, 0), true);
        }

        if (onDoDamage != null)
        {
            onDoDamage(this, enemy);
        }
    }

    public void DoMeleeSingleTargetDamage(AliveObject target, Vector3 damagePosition, bool playSound, float damageMult = 1.0f)
    {
        if (target)
        {
            // The horizontal direction is normalised before y is set to 1, so an enemy straight
            // along +x gives (1,1,0). The push direction is always tilted upward.
            DamageData damageData = GetDamageData();
            damageData.SetDamageModifier(damageMult);
            Vector3 dir = target.position - position;
            dir.y = 0;
            dir.Normalize();
            dir.y = 1;
            damageData.SetDamageDirrection(dir);

            damageData.SetPosition(damagePosition);

            // Only the primary hit plays a sound. Wolves use their own hit sound.
            if (playSound)
            {
                if (m_agentType == AgentType.NEUTRAL_WOLF || m_agentType == AgentType.NEUTRAL_WOLF_BOSS)
                {
                    AudioEventsManager.instance.wolfHit.Play(m_audioSource);
                }
                else
                {
                    AudioEventsManager.instance.PlayMeleeHitFX(target, m_audioSource);
                }

                
            }

            target.TakeDamage(damageData);
            
        }
    }

    public void DoMeleeSplashDamageAndPush()
    {
        // Every hit, main or splash, reports the same point 0.5 above the attacker.
        Vector3 damagePos = position + Vector3.up * 0.5f;
        DoMeleeSingleTargetDamage(enemy, damagePos, true);

        Vector3 target = transform.TransformPoint(new Vector3(0, 0, m_damageRadiusOffset));


        // Splash is centred ahead of the agent by m_damageRadiusOffset. Other agents found there
        // take half damage, and the main enemy is skipped so it is not hit twice.
        List<Agent> agents = Game.instance.GetAgentsInRadius2(target, m_damageRadius, m_faction, true, true);

        float radiusMult = 0.5f;
        foreach (Agent agent in agents)
        {
            if (agent != enemy)
            {
                DoMeleeSingleTargetDamage(agent, damagePos, false, radiusMult);
            }
        }

    }

    public override void TakeDamage(DamageData damageData)
    {
        // Dead or god-mode agents ignore hits.
        if (dead)
        {
            return;
        }

        if (m_godMode)
        {
            return;
        }

        if (m_takesMinimalDamage)
        {
            // Scales by the reciprocal of the incoming damage, e.g. 40 becomes a modifier of
            // 0.025.
            damageData.SetDamageModifier(1.0f / damageData.damage);
        }

        
        // Workers take plain damage: no stun, push, TAKE_DAMAGE or attacker tracking.
        if (this is WorkerAgent)
        {
            base.TakeDamage(damageData);
            return;
        }

        base.TakeDamage(damageData);

        // Stun builds up only on living non-siege agents. Push is applied only when the force is
        // non-zero.
        if (dead == false && m_isSiege == false)
        {
            m_stunHealth -= damageData.stunDamage;
            if (m_stunHealth < 0)
            {
                AddCondition(Conditions.STUNNED);
            }
        }

        if (damageData.pushForce.sqrMagnitude > 0)
        {
            PushBack(damageData.pushForce);
        }

        // Timestamps the hit for UpdateResetTakeDamageCondition and lets AddLastEnemyThatHitMe
        // keep the attacker as a target.
        AddCondition(Conditions.TAKE_DAMAGE);

        m_lastEnemyThatHitMe = damageData.attacker;

        if (faction == Factions.PLAYER)
        {
            if (NotificationsGUI.instance != null)
            {
                NotificationsGUI.instance.AddTargetsToNotification(NotificationType.UNIT_ATTACKED, new List<GameObject>() { gameObject });
            }
        }

    }

    public void RunAnim()
    {
    }

    public virtual void MeleeAttackAnim()
    {
        // GPU-instanced agents animate through the custom animator, others through Unity's
        // trigger.
        if (m_useGPUI)
        {
            animator.PlayMeleeAttackAnim();
        }
        else
        {
            m_unityAnimator.SetTrigger("attack");
        }

    }

    public virtual void StopAttack()
    {
        m_unityAnimator.SetBool("in_combat", false);
        AddCondition(Conditions.ATTACK_ENDED);
    }

    public override void EndMeleeAttack()
    {
        // Ends only a melee attack that is both scheduled and playing.
        if (m_aiBehavior.currentSchedule.id == ScheduleId.MELEE_ATTACK && m_animator.m_inAttack)
        {
            m_animator.StopAttack();
            AddCondition(Conditions.ATTACK_ENDED);
        }
    }

    public AliveObject GetEnemyICanAttackRightNow()
    {
        // Returns the first entry, nearest first, within 0.65 vertically and within attackRadius
        // by XYZtoXY's magnitude. It returns null if none fits.
        foreach (AliveObject enemy in m_enemies)
        {
            Vector3 tmp = enemy.position - position;
            if (Mathf.Abs(tmp.y) < 0.65f)
            {
                if (HandyFunctions.XYZtoXY(tmp).magnitude < attackRadius)
                {
                    return enemy;
                }
            }
        }
        return null;
    }



    public virtual void DoRangeAttack()
    {
    }

    public override void EndRangedAttack()
    {
        // Same guard as EndMeleeAttack, for ranged schedules.
        if (m_aiBehavior.currentSchedule.id == ScheduleId.RANGED_ATTACK && m_animator.m_inAttack)
        {
            m_animator.StopAttack();
            AddCondition(Conditions.ATTACK_ENDED);
        }
    }

    public float shieldDotValue
    {
        get
        {
            return m_shieldDotValue;
        }
    }

    public void SetArrowShotPosHolderAngle(float angle)
    {
        // Negative x rotation tilts the arrow holder up for a positive angle.
        m_arrowPosHolder.transform.localEulerAngles = new Vector3(-angle, 0, 0);
    }

    public void PlayRangedAttackAnim(Vector3 shotForce)
    {
        // The aim angle is clamped to ±60 and mapped to a 0..1 blend: -60 gives 0, 0 gives 0.5, 60
        // gives 1. The holder gets the clamped angle back.
        float angle = HandyFunctions.GetYAngle(shotForce);
        if (angle < -60)
        {
            angle = -60f;
        }
        if (angle > 60)
        {
            angle = 60;
        }

        float angleBlend = (angle + 60) / (120);
        angleBlend = angleBlend > 1 ? 1 : angleBlend;
        m_animator.PlayRangedAttackAim(angleBlend);
        SetArrowShotPosHolderAngle(angleBlend * 120 - 60);
    }

    

    public Vector3 GetArrowShotForce(bool resetRandomOffset, float randomAccuracy = 0.0f)
    {
        Vector3 arrowPos = m_arrowPos.position;
        float height = 0;
        float gravityTime = 0;


        Vector3 enemyTargetPos;
        Vector3 speed = new Vector3(0, 0, 0);

        // Without an enemy, the shot goes at the last remembered aim point with zero lead speed.
        if (enemy)
        {
            enemyTargetPos = enemy.GetArrowTarget();
            speed = enemy.speed;
            height = position.y - enemy.position.y;
        }
        else
        {
            enemyTargetPos = m_lastEnemyPos;
            height = position.y - m_lastEnemyPos.y;
        }

        Vector3 target = enemyTargetPos;




        float deltaH = target.y - arrowPos.y;

        float arrowSpeed = m_arrowSpeed;
        m_lastArrowEnemyAim = enemyTargetPos - arrowPos;


        // little hack to force tower shoot at wall defenders
        if (m_closestShotPosition != null && height + MAX_THINK_TIME > 5.8f)
        {
            // With a shot slot and a target more than about 5.8 below, the arrow is slowed to 30%.
            arrowSpeed = m_arrowSpeed * 0.3f;
        }


        float tmp;
        float additionalOffset = 0;

        // The manager checks whether the shot is possible and may pick another speed. If the speed
        // changes, up to 1 unit of extra scatter is added.
        m_canContinueRangedAttack = CachedRagedCombatManager.instance.CanStartRangedCombatBetweenPositions(arrowPos, target, enemyTargetPos, arrowSpeed, out tmp);
        if (m_canContinueRangedAttack)
        {
            if (arrowSpeed != tmp)
            {
                additionalOffset = UnityEngine.Random.Range(0f, 1);
            }
            arrowSpeed = tmp;
        }

        if (resetRandomOffset)
        {
            float dist = Vector3.Distance(position, enemyTargetPos);
            float distOffsetClamp = 15.0f;

            // Scatter grows with distance, clamped at 15. At 7.5 the factor is 0.55, so accuracy 2
            // gives a horizontal offset of 1.1. Without reset the previous offset is reused.
            float offsetPrc = Mathf.Lerp(0.1f, 1, dist / distOffsetClamp);
            // if close then no offset, if far on offset

            m_arrowRandomOffset = UnityEngine.Random.onUnitSphere;
            m_arrowRandomOffset.y = 0;
            m_arrowRandomOffset.Normalize();
            m_arrowRandomOffset *= randomAccuracy * offsetPrc + additionalOffset;

        }

        target += m_arrowRandomOffset;
        // Leads the target by its speed, then limits the aim point to attack range. If that yields
        // NaN, it aims straight at the target with a travel time of 2.
        m_lastArrowTargetPos = HandyFunctions.GetAimSpot(target, speed, arrowPos, arrowSpeed, out gravityTime);
        m_lastArrowTargetPos = LimitShotPosToRange(m_lastArrowTargetPos);
        

        if (float.IsNaN(m_lastArrowTargetPos.x))
        {
            m_lastArrowTargetPos = target;
            gravityTime = 2.0f;
        }

        if (enemy is BaseBuilding)
        {
            // Shots at buildings left at base speed fly at 55% of it, and the travel time grows by
            // the same factor.
            if (tmp == m_arrowSpeed)
            {
                arrowSpeed = m_arrowSpeed * 0.55f;
                gravityTime *= m_arrowSpeed / arrowSpeed;
            }     
        }

        // Solves y(t)=Δh for the launch speed: vy = Δh/t + g·t/2. With t=1, Δh=-2 and g=9.81 that
        // is 2.905. Shot-slot shooters clamp the Δh/t term at -40.
        float angleY = deltaH / gravityTime;
        
        if (m_closestShotPosition != null)
        {
            if (angleY < -40)
            {
                angleY = -40f;
            }            
        }
        
        float calcGravityTime = gravityTime * -Physics.gravity.y / 2;


        // Horizontal speed stays fixed along the flattened direction to the aim point, and the
        // travel time only sets the vertical part.
        Vector3 shotDirrection = m_lastArrowTargetPos - arrowPos;
        shotDirrection.y = 0;
        shotDirrection.Normalize();
        shotDirrection *= arrowSpeed;

        shotDirrection.y = calcGravityTime + angleY;

        m_lastShotForce = shotDirrection;

        return shotDirrection;
    }

    // limit pos horizontaly and vertical range
    private Vector3 LimitShotPosToRange(Vector3 pos)
    {
        // Pulls the point onto attack range from the arrow origin, keeping its height. The
        // direction is scaled before y is zeroed, so a sloped aim reaches slightly less far
        // horizontally.
        if (HandyFunctions.Distance2BetweenVector3(m_arrowPos.position, pos) > attackRadius)
        {
            Vector3 dir = (pos - m_arrowPos.position).normalized * attackRadius;
            dir.y = 0;
            Vector3 newPos = m_arrowPos.position + dir;
            newPos.y = pos.y;
            return newPos;
        }
        return pos;
    }

    public void SaveAttackTime()
    {
        m_lastAttackTime = Time.realtimeSinceStartup;
    }

    public void RandomAttackTime()
    {
        // Moves the last attack up to one delay into the future. With delay 1 and a random draw of
        // 0.4, the next attack comes after 1.4 s.
        m_lastAttackTime = Time.realtimeSinceStartup + UnityEngine.Random.value * m_attackDelay;
    }

    public virtual void ShotArrow()
    {
        float arrowNoPhysicsTime = 0;
        // A shooter on walls or a tower top aiming at a terrain agent gives its arrow 0.15
        // no-physics time.
        if (surfaceType == SurfaceType.WALLS || surfaceType == SurfaceType.TOP_OF_TOWER_OR_GATE)
        {
            arrowNoPhysicsTime = 0;
            if (m_enemyObject is Agent)
            {
                Agent enemyAgent = (Agent)m_enemyObject;
                if (enemyAgent != null)
                {
                    if (enemyAgent.surfaceType == SurfaceType.TERRAIN)
                    {
                        arrowNoPhysicsTime = 0.15f;
                    }
                }
            }

        }

        ShotArrow(arrowNoPhysicsTime, faction);

    }

    protected void ShotArrow(float arrowNoPhysicsTime, Factions arrowFaction)
    {
        m_animator.ArrowShot();

        
        GameObject arrow = Instantiate(m_arrowPrefab, m_arrowPos.position, new Quaternion());

        // Computed before Init, so m_lastArrowTargetPos is fresh. Passing false keeps the scatter
        // chosen while aiming.
        Vector3 forwargVector = GetArrowShotForce(false);

        arrow.GetComponent<BaseArrow>().Init(this, m_lastArrowTargetPos, faction, arrowNoPhysicsTime, forwargVector);
        

        // Building targets get FireArrow, which needs an Arrow component on the prefab.
        if (enemy is BaseBuilding)
        {
            arrow.GetComponent<Arrow>().FireArrow();
        }

        AudioEventsManager.instance.arrowShot.Play(m_audioSource);

    }

    public void TeleportToTarget()
    {
        if (m_navAI)
        {
            m_navAI.Teleport(m_navAI.destination);
        }
    }


    public override Vector3 speed
    {
        get
        {
            // Reports zero while NavAI may not move. Other shooters read this value for their
            // lead.
            if (m_navAI.canMove)
            {
                return m_navAI.velocity;
            }
            else
            {
                return Vector3.zero;
            }
        }
    }

    public void UpdateShield(AliveObject enemy)
    {
        // Looks for the nearest enemy arrow ahead within shield range.
        m_closestArrow = Game.instance.GetClosestEnemyArrow(faction, transform.position, transform.TransformVector(Vector3.forward), m_shieldDefenceRange);

        if (m_closestArrow)
        {
            Vector3 toArrowDir = m_closestArrow.position - m_shield.transform.position;
            toArrowDir.Normalize();

            // Converts the arrow's elevation to degrees and divides by 50. An arrow 30° above
            // gives 0.6, and only positive values raise the shield.
            float deg = Mathf.Asin(toArrowDir.y) * 180 / Mathf.PI / 50;
            if (deg > 0)
            {
                m_shieldTargetBlend = deg;
                m_currLoverShieldDelay = m_maxLoverShieldDelay;
            }
        }
        else if (enemy != null)
        { 
            // An enemy but no arrow hides the shield without touching the blend. With neither, the
            // blend target drops after the delay runs out.
            m_shield.gameObject.SetActive(false);
        }
        else
        {
            m_currLoverShieldDelay -= Time.deltaTime;
            if (m_currLoverShieldDelay < 0)
            {
                m_shieldTargetBlend = 0;
            }

            m_inDeffence = false;
            m_shield.gameObject.SetActive(false);
        }


        // Eases toward the target, rising at 4 and falling at 0.5 times deltaTime.
        float dif = m_shieldTargetBlend - m_shieldBlend;
        float shieldSpeed = 0.25f * 2;
        if (dif > 0)
        {
            shieldSpeed = 2 * 2;
        }

        m_shieldBlend += dif * Time.deltaTime * shieldSpeed;
        Debug.Log(m_shieldBlend);

        if (m_closestArrow != null && m_inDeffence == false)
        {
            m_shield.gameObject.SetActive(true);
            m_inDeffence = true;
            m_animator.PlayShildArrowDeffenceAnim(m_shieldBlend);
        }

        if (m_inDeffence)
        {
            // A full blend tilts the shield 70° back.
            Vector3 rot = m_shield.transform.eulerAngles;
            rot.x = -Mathf.Lerp(0, 70, m_shieldBlend);         
            m_shield.transform.eulerAngles = rot;
            m_animator.UpdateXYZBlendValue(m_shieldBlend);
            m_animator.SetAnimationWeights();
        }


    }


    public void SetMoveSpeed(float speed)
    {
        // Acceleration is always 20 times the speed.
        m_navAI.maxSpeed = speed;
        m_navAI.maxAcceleration = m_navAI.maxSpeed * 20;
    }

    public void SetMoveSpeedMultiplier(float multiplier)
    {
        m_navAI.maxSpeed = m_moveSpeed * multiplier;
        m_navAI.maxAcceleration = m_navAI.maxSpeed * 20;
    }

    /// <summary>
    /// Siege speed is used only when linked to a siege and sigeCheck is true.
    /// </summary>
    public void SetBaseMoveSpeed(bool sigeCheck = false)
    {
        // if have condition siege then use siege speed
        m_navAI.maxSpeed = HaveCondition(Conditions.AGENT_LINKED_TO_SIEGE) && sigeCheck == true ? m_siege.navAI.maxSpeed : m_moveSpeed;
        m_navAI.maxAcceleration = m_navAI.maxSpeed * 20;
    }

    public void SetCatchupMoveSpeed()
    {
        // E.g. a base of 3 becomes 3.75. A siege-linked agent gets its siege's speed plus 0.3.
        SetBaseMoveSpeed(true);
        m_navAI.maxSpeed += HaveCondition(Conditions.AGENT_LINKED_TO_SIEGE) ? 0.3f : m_additionalCatchUpSpeed;
        m_navAI.maxAcceleration = m_navAI.maxSpeed * 20;
    }

    public void SetMoveBackSpeed()
    {
        // Scales the current values, so calls compound. Speed 3 becomes 1.98, and acceleration is
        // multiplied by 1.32.
        float mult = 0.66f;
        m_navAI.maxSpeed *= mult;
        m_navAI.maxAcceleration *= 2 * mult;
    }

    public void CreateRigidBody()
    {
        if (m_rigidBody == null)
        {
            // Created once. Rotation is frozen, and the ground flag waits for a collision.
            m_rigidBody = gameObject.AddComponent<Rigidbody>();

            // setup rigd body
            m_rigidBody.constraints = RigidbodyConstraints.FreezeRotation;

            m_onGroundOrBuilding = false;
        }
    }

    public Rigidbody rigidBody
    {
        get
        {
            return m_rigidBody;
        }
    }

    public bool OnTheGround()
    {
        return m_onGroundOrBuilding;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // This handler only ever sets the flag to true.
        if (collision.collider.gameObject.layer == Consts.LAYER_BUILDINGS_INT || collision.collider.gameObject.layer == Consts.LAYER_DEFFENSIVE_STRUCTURES_INT || 
            collision.collider.gameObject.layer == Consts.LAYER_FLOOR_INT || collision.collider.gameObject.layer == Consts.LAYER_BUILDINGS_COLLISIONS_INT)
        {
            m_onGroundOrBuilding = true;
        }
        
    }

    public void EnableDensityBehaviour(bool flag)
    {
    }

    public void EnableNavAIRotation(bool flag)
    {
        m_navAI.enableRotation = flag;
    }

    public float closeRangedAtackRadius
    {
        get
        {
            return m_closeRangedAtackRadius;
        }
        set
        {
            m_closeRangedAtackRadius = value;
        }
    }

    public delegate void ModifyMaterial(Material material);

    public void ChangeMaterial(Material mat, ModifyMaterial modifyMaterial = null)
    {
        Material materialToSet = mat;
        // A modifier gets one copy of the material, shared by every renderer. Without one, the
        // given material itself is assigned.
        if (modifyMaterial != null)
        {
            materialToSet = new Material(materialToSet);
            modifyMaterial(materialToSet);
        }


        // Every mesh and skinned-mesh renderer in the hierarchy, inactive ones included, has each
        // material slot replaced.
        List<Transform> trs = new List<Transform>(transform.GetComponentsInChildren<Transform>(true));
        for (int i = 0; i < trs.Count; i++)
        {
            MeshRenderer r = trs[i].GetComponent<MeshRenderer>();
            if (r)
            {
                Material[] mats = new Material[r.sharedMaterials.Length];
                for (int j = 0; j < r.sharedMaterials.Length; j++)
                {
                    mats[j] = materialToSet;
                }
                r.sharedMaterials = mats;
            }

            SkinnedMeshRenderer skinR = trs[i].GetComponent<SkinnedMeshRenderer>();
            if (skinR)
            {
                Material[] mats = new Material[skinR.sharedMaterials.Length];
                for (int j = 0; j < skinR.sharedMaterials.Length; j++)
                {
                    mats[j] = materialToSet;
                }
                skinR.sharedMaterials = mats;
            }
        }
    }

    public void PushBack(Vector3 dir)
    {
        float pushMult = 1.0f;

        // A rigidbody cuts the push to a third. PUSHED_BACK makes the AddCondition override think
        // on the next frame.
        if (m_rigidBody)
        {
            pushMult /= 3;
        }

        m_pushBackForce = dir * pushMult;

        AddCondition(Conditions.PUSHED_BACK);

    }

    public void DestroyRigidBody()
    {
        Destroy(m_rigidBody);
    }

    public NavAI navAI
    {
        get
        {
            return m_navAI;
        }
    }

    public void SetCombatTagAndWalkable()
    {
        // Combat tags are applied only on terrain.
        if (m_surfaceType == SurfaceType.TERRAIN)
        {
            m_unitsGraphTagChangerUnderAgent.ChangeTag();
            m_unitsGraphTagChangerCombat.ChangeTag();

            m_terrainGraphTagChangerUnderAgent.ChangeTag();
            m_terrainGraphTagChangerCombat.ChangeTag();


        }
    }

    public void RestoreTagAndWalkable()
    {
        // All four changers are restored regardless of surface. Off terrain, the graph constraint
        // is re-applied.
        m_unitsGraphTagChangerUnderAgent.RestoreTag();
        m_unitsGraphTagChangerCombat.RestoreTag();

        m_terrainGraphTagChangerUnderAgent.RestoreTag();
        m_terrainGraphTagChangerCombat.RestoreTag();

        if (m_surfaceType != SurfaceType.TERRAIN)
        {
            ConstrainInsideGraph();
        }
    }

    public int waitForPathToBuildingCounter
    {
        get
        {
            return m_waitForPathToBuildingCounter;
        }
        set
        {
            m_waitForPathToBuildingCounter = value;
        }
    }

    public float attackDelay
    {
        get
        {
            return m_attackDelay;
        }
    }

    public AgentType agentType
    {
        get
        {
            return m_agentType;
        }
    }

    public void UpdateLastEnemyPos()
    {
        if (enemy)
        {
            m_lastEnemyPos = enemy.GetArrowTarget();
        }
    }

    public CloseShotPosition closeShotPosition
    {
        get
        {
            return m_closestShotPosition;
        }
        set
        {
            m_closestShotPosition = value;
        }
    }

    public void MoveBack(Vector3 enemyCenter, float distance)
    {
    }

    public void UpdateSurfaceType()
    {
        // The surface comes from NavAI's last raycast: floor is terrain, a building parent gives a
        // type by height, defensive or agent-walkable layers count as stairs, anything else is not
        // terrain.
        m_prevSurfaceType = m_surfaceType;

        if (m_navAI.lastRaycastHit.collider)
        {

            if (m_navAI.lastRaycastHit.collider.gameObject.layer == Consts.LAYER_FLOOR_INT)
            {
                m_surfaceType = SurfaceType.TERRAIN;
                m_building = null;
            }
            else
            {
                m_building = m_navAI.lastRaycastHit.collider.GetComponentInParent<BaseBuilding>();
                if (m_building != null)
                {
                    m_surfaceType = HandyFunctions.GetSurfaceTypeFromBuilding(m_building, position.y);
                }
                else if (m_navAI.lastRaycastHit.collider.gameObject.layer == Consts.LAYER_DEFFENSIVE_STRUCTURES_INT)
                {
                    m_surfaceType = SurfaceType.STAIRS;
                }
                else if (m_navAI.lastRaycastHit.collider.gameObject.layer == Consts.LAYER_AGENT_WALKABLE_INT)
                {
                    m_surfaceType = SurfaceType.STAIRS;
                }
                else
                {
                    m_surfaceType = SurfaceType.NOT_A_TERRAIN;
                }
            }

            // A vertical move while NavAI can move overrides the surface with INSIDE_TOWER.
            if (m_navAI.inVerticalMove && m_navAI.canMove == true)
            {
                m_surfaceType = SurfaceType.INSIDE_TOWER;
            }

             SetConditionFast(Conditions.INSIDE_TOWER, m_surfaceType == SurfaceType.INSIDE_TOWER);

            // The funnel raycast modifier is on only on terrain, and not after an on-wall path has
            // been approached.
            if (m_surfaceType == SurfaceType.TERRAIN && (!(useOnWallPath && HaveCondition(Conditions.ON_WALL_PATH_APPROACHED))))
            {
                m_raycastModifier.enabled = true;
            }
            else
            {
                m_raycastModifier.enabled = false;
            }

            if (m_surfaceType != SurfaceType.TERRAIN && m_faction == Factions.PLAYER)
            {
                AddCondition(Conditions.PLAYER_UNIT_ON_WALLS);
            }
            else
            {
                RemoveCondition(Conditions.PLAYER_UNIT_ON_WALLS);
            }
            
        }
        else
        {
            // With no hit, the surface becomes AIR only after NavAI has raycast at least once.
            // Before that it keeps its previous value.
            if (m_navAI.raycastedOnce)
            {
                m_surfaceType = SurfaceType.AIR;
                m_building = null;
            }
        }

        if (this.isWorker == false)
        {
            UpdateRVOToSurfaceType();
        }
    }

    public void DisableFunnelModifier()
    {
        m_raycastModifier.enabled = false;
    }

    public void UpdateRVOToSurfaceType()
    {
        // Collision layers reset to both groups each call. Player units on a tower top collide
        // with enemies only.
        RVOCollisionEnemyAndPlayer();


        if (dead)
        {
            m_rvoEnabled = false;
        }
        else
        {
            // On terrain, RVO follows ENABLE_RVO_ON_TERRAIN. On tower tops the previous value
            // stays unless an RVO-move lock turns it on. Other surfaces turn it off.
            if (m_surfaceType == SurfaceType.TERRAIN)
            {
                m_rvoEnabled = false;
                if (HaveCondition(Conditions.ENABLE_RVO_ON_TERRAIN))
                {
                    m_rvoEnabled = true;
                }
            }              
            else if (m_surfaceType == SurfaceType.TOP_OF_TOWER_OR_GATE)
            {
                if (m_faction == Factions.PLAYER)
                {
                    RVOCollisionEnemy();
                }

                if (HaveCondition(Conditions.COMBAT_LOCKED_IN_POSITION_RVO_MOVE))
                {
                    m_rvoEnabled = true;
                }
            }
            else
            {
                m_rvoEnabled = false;
            }
            
            // Later rules override earlier ones in order: waiting at the path end turns RVO on, an
            // active on-wall path on terrain or stairs turns it off, and moving near a siege turns
            // it off.
            if (HaveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION) && HaveCondition(Conditions.ON_WALL_PATH_APPROACHED))
            {
                m_rvoEnabled = true;
            }

            if (m_surfaceType == SurfaceType.TERRAIN || m_surfaceType == SurfaceType.STAIRS)
            {
                if (m_onWallPath.pathSet && false == HaveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION))
                {
                    m_rvoEnabled = false;
                }
            }

            if (HaveCondition(Conditions.MOVE_NEAR_SIEGE))
            {
                m_rvoEnabled = false;
            }
            

        }


        UpdateRVOEnable();
        UpdateRVODensityBehavior();
    }

    private void UpdateRVOEnable()
    {
        m_rvo.enabled = m_rvoEnabled;
    }

    private void UpdateRVODensityBehavior()
    {
        // Density behaviour is on only while waiting near the last path position after
        // approaching, on terrain or not-terrain, and off whenever not waiting.
        if (m_surfaceType == SurfaceType.TERRAIN || m_surfaceType == SurfaceType.NOT_A_TERRAIN)
        {
            if (HaveConditions(new Condition[] { Conditions.WAIT_NEAR_LAST_PATH_POSITION, Conditions.ON_WALL_PATH_APPROACHED }))
            {
                EnableRVODensityBehavior(true, MAX_THINK_TIME);
            }
        }
        
        
        if (HaveCondition(Conditions.WAIT_NEAR_LAST_PATH_POSITION) == false)
        {
            EnableRVODensityBehavior(false);
        }
    }



    public void UpdateClosestEnemies()
    {
        // With enemies known, the search runs every fifth call. With none, it runs every call.
        m_updateClosestEnemiesWaitThinks = m_updateClosestEnemiesWaitThinks + 1;

        if (m_updateClosestEnemiesWaitThinks < UPDATE_CLOSEST_ENEMIES_MAX_WAIT_THINKS && m_enemies.Count > 0)
        {
            return;
        }

        m_updateClosestEnemiesWaitThinks = 0;


        if (m_ignoreUnits)
        {
            return;
        }

        if (HaveCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES))
        {
            m_reachEnemies.Clear();
            if (m_userSelectedEnemy != null)
            {
                m_lastUserSelectedEnemyPosition = m_userSelectedEnemy.position;
            }

            // A user pick searches around the picked enemy's last position. For neutral targets
            // the search is limited to the enemy's cell.
            if (HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK))
            {
                MapCell clickedUnitCell = null;

                if (m_userSelectedEnemy != null && m_userSelectedEnemy.faction == Factions.NEUTRALS)
                {
                    clickedUnitCell = Map.instance.GetCellFirstCheckNeighboursAndSelf(m_userSelectedEnemy.cell, m_lastUserSelectedEnemyPosition);
                }

                float radius = BASE_LOOK_FOR_ENEMY_FROM_CLICK_RADIUS;
                if (m_formation != null)
                {
                    radius = m_formation.shape.width * 1.25f;
                }

                    
                Game.instance.GetEnemiesInRadius(this, m_lastUserSelectedEnemyPosition, m_reachEnemies, radius, clickedUnitCell);

                // An empty pick search ends the pick. Formation-less units also take their spot as
                // the new return point.
                if (m_reachEnemies.Count == 0)
                {
                    ResetUserSelectedEnemy();


                    // if no formation and no enemies near, save position
                    if (false == HaveCondition(Conditions.HAVE_FORMATION))
                    {
                        SavePositionBeforeCombat();
                        RemoveCondition(Conditions.OUT_OF_STAND_POSITION);
                    }
                }
            }

            // Also runs right after a pick is dropped above, so the agent switches to an agro
            // search in the same call.
            if (false == HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK))
            {
                Game.instance.GetEnemiesInRadius(this, position, m_reachEnemies, agroRadius);    
                AddLastEnemyThatHitMe(m_reachEnemies);
            }

            // Nearest first. A remembered attacker has distance 0, so it lands at the front.
            m_reachEnemies.Sort((a, b) => a.distance.CompareTo(b.distance));

            m_enemies.Clear();

            foreach (ReachableAgentStruct agent in m_reachEnemies)
            {
                m_enemies.Add(agent.agent);
            }

            UpdateHaveEnemyCondition();
        }
    }

    public void UpdateCanAttack()
    {
        // On a wall slot, ranged agents inside a building cannot attack, and neither can anyone
        // sharing a slot with combat-locked or standing agents.
        if (haveOnWallPosition && m_onWallPosition != null)
        {
            bool enabled = true;
            if (m_onWallPosition.isInsideBuilding && m_combatType == CombatType.RANGED)
            {
                enabled = false;
            }
            else if (m_onWallPosition.HaveAgentsInCombatLockedStateOrInCombatStand(this))
            {
                enabled = false;
            }
            SetCondition(Conditions.CAN_ATTACK, enabled);
        }
        else
        {
            SetCondition(Conditions.CAN_ATTACK, true);
        }
    }

    private void UpdateAddAttackRadius()
    {
        
        m_addAttackRadius = 0.0f;
        if (m_combatType == CombatType.RANGED)
        {
            if (m_surfaceType == SurfaceType.WALLS)
            {
                m_addAttackRadius = 3;
            }
            if (m_surfaceType == SurfaceType.TOP_OF_TOWER_OR_GATE)
            {
                m_addAttackRadius = 6;
            }
        }
        else if (m_combatType == CombatType.MELEE)
        {
            if (haveOnWallPosition)
            {
                // Sets attackRadius to 1.2. If connected slots are more than 0.7 away, reach
                // becomes maxDist + 0.5, e.g. 1.5 for maxDist 1.0.
                m_addAttackRadius = m_baseMeleeAttackRadiusOnWalls - attackRadius;
                float maxDist = m_onWallPosition.GetMaxDistanceToConnectedPos();
                if (maxDist > 0.7f)
                {
                    float xz = maxDist - attackRadius + 0.5f;
                    m_addAttackRadius += Mathf.Max(0, xz);
                }
            }
        }
    }

    private void AddLastEnemyThatHitMe(List<ReachableAgentStruct> m_reachEnemies)
    {
        // Skips a missing, dead or already listed attacker.
        if (m_lastEnemyThatHitMe == null || m_lastEnemyThatHitMe.dead)
        {
            return;
        }

        foreach (ReachableAgentStruct rea in m_reachEnemies)
        {
            if (rea.agent == m_lastEnemyThatHitMe)
            {
                return;
            }
        }

        Vector3 toLastEnemy = position - m_lastEnemyThatHitMe.position;
        float dist = toLastEnemy.magnitude;
        if (m_combatType == CombatType.RANGED)
        {
            // Ranged agents keep the attacker only within the base radius, without wall bonuses.
            if (dist > m_attackRadius)
            {
                return;
            }
        }
        else if (m_combatType == CombatType.MELEE)
        {
            // Player melee units keep the attacker only within agro range, and for neutrals only
            // in the same cell.
            if (m_faction == Factions.PLAYER)
            {
                if (dist > agroRadius)
                {
                    return;
                }

                if (m_lastEnemyThatHitMe.faction == Factions.NEUTRALS && m_cell != m_lastEnemyThatHitMe.cell)
                {
                    return;
                }
            }
            else
            {
                // Non-player melee agents widen agro for good to reach the attacker. At distance 8
                // with agro 5 the offset grows by 3.1.
                float delta = dist - agroRadius;
                if (delta > 0)
                {
                    m_agroRadiusOffset += delta + 0.1f;
                }
            }

            // Melee agents keep the attacker only when the graph check between the two passes.
            if (HandyFunctions.MeleeAgentGraphCheck(this, m_lastEnemyThatHitMe) == false)
            {
                return;
            }
        }
        

        ReachableAgentStruct tmp = new ReachableAgentStruct();
        tmp.agent = m_lastEnemyThatHitMe;
        tmp.distance = 0.0f;

        m_reachEnemies.Add(tmp);
    }

    private void UpdateClosestDoors()
    {
        m_doorFinder.Update(m_doors);
    }

    private void CheckFreePlaceNearSieges()
    {
        // Counts down even when skipped below, so a search happens every fifth call at most.
        m_checkSiegeThinkDelay--;

        if (m_checkSiegeThinkDelay > 0)
        {
            return;
        }
        m_checkSiegeThinkDelay = CHECK_SIEGE_MAX_THINK_DELAY;



        if (isSiegeBase == true)
        {
            return;
        }

        if (HaveCondition(Conditions.CAN_BE_LINKED_TO_SIEGE) == false)
        {
            return;
        }

        if (m_siege)
        {
            return;
        }
        // Cleared before the search, then set again if the search returns any siege.
        RemoveCondition(Conditions.ENEMY_HAVE_FREE_PLACE_IN_SIEGE_FORMATION);

        m_sieges = Game.instance.GetSiegeInRadius(position, m_findSiegeRadius, SiegeFilter);
        if (m_sieges.Count > 0)
        {
            AddCondition(Conditions.ENEMY_HAVE_FREE_PLACE_IN_SIEGE_FORMATION);
        }
    }

    public bool SiegeFilter(SiegeBase siege)
    {
        // True for sieges near a wall or inactive, without a linked formation, or unable to take
        // agents. GetSiegeInRadius decides what true means.
        if (siege.HaveCondition(Conditions.SIEGE_STAND_NEAR_WALL) || siege.HaveCondition(Conditions.SIEGE_INACTIVE)
            || siege.haveLinkedAgentFormation == false || siege.canAddLinkedAgent == false)
        {
            return true;
        }
        return false;
    }

    private void CheckSiegeNeedHelperAgent()
    {
        if (isSiegeBase == true)
        {
            return;
        }

        RemoveCondition(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_SIEGE);

        // A linked agent without a siege is unlinked. Otherwise it is flagged while the siege
        // needs an agent in place.
        if (HaveCondition(Conditions.AGENT_LINKED_TO_SIEGE))
        {
            if (m_siege == null)
            {
                Debug.LogError("m_siege == null. ResetSiege!");
                ResetSiege();
                return;
            }

            if (m_siege.needAgentInPlace)
            {
                AddCondition(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_SIEGE);
            }
        }
    }

    private void ThinkNearSiege()
    {
        if (isSiegeBase)
        {
            return;
        }

        if (m_siege == null)
        {
            RemoveCondition(Conditions.NEAR_SIEGE);
            return;
        }

        if (HaveCondition(Conditions.NEAR_SIEGE))
        {

            // Mirrors the siege: MOVE_NEAR_SIEGE while it moves to its target, STAND_NEAR_SIEGE
            // while it stands.
            if (m_siege.HaveCondition(Conditions.NEED_MOVE_TO_TARGET))
            {
                AddCondition(Conditions.MOVE_NEAR_SIEGE);
                RemoveCondition(Conditions.STAND_NEAR_SIEGE);
            }
            else
            {
                AddCondition(Conditions.STAND_NEAR_SIEGE);
                RemoveCondition(Conditions.MOVE_NEAR_SIEGE);
            }
        }
    }

    public void DisableBuildingsFindForSomeTime()
    {
        // Starts the five-second ignore window that Think reads.
        m_buildingFindDisabledTime = Time.realtimeSinceStartup;
        m_enemyBuildingsInAgroRadius.Clear();
    }

    protected void FindBuildingsInRadius()
    {
        // Cleared before the early returns, so ignored or paused searches never leave a stale
        // flag.
        RemoveCondition(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS);

        if (HaveCondition(Conditions.IGNORE_ENEMY_BUILDINGS))
        {
            return;
        }

        if (HaveCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES) == false)
        {
            return;
        }

        m_enemyBuildingsInAgroRadius = Map.instance.GetBuildingsInRadius(position, agroRadius, m_filterBuildingsInRadius, m_excludeBuildingsInRadius);


        if (m_enemyBuildingsInAgroRadius.Count > 0)
        {
            for (int i = 0; i < m_enemyBuildingsInAgroRadius.Count; i++)
            {
                // One building with a free attack slot is enough.
                if (HavePositionForAttack(m_enemyBuildingsInAgroRadius[i]))
                {
                    AddCondition(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS);
                    break;
                }
            }
        }
    }

    protected void UpdateMainTarget()
    {
        // Any main target marks one and checks if the agent stands in its cell. Moving there is
        // barred only while buildings are ignored.
        m_mainTarget = Map.instance.GetMainTarget();

        if (m_mainTarget != null)
        {
            AddCondition(Conditions.ENEMY_HAVE_MAIN_TARGET);
            SetCondition(Conditions.ENEMY_IN_MAIN_TARGET_CELL, m_cell == m_mainTarget.cell);

            bool enableMoveToMainTarget = true;
            if (HaveCondition(Conditions.IGNORE_ENEMY_BUILDINGS))
            {
                enableMoveToMainTarget = false;
            }
            else if (m_enemyBuildingsInAgroRadius.Contains(m_mainTarget) && HaveCondition(Conditions.ENEMY_HAVE_FREE_PLACE_NEAR_BUILDING_IN_AGRO_RADIUS))
            {
                enableMoveToMainTarget = true;
            }

            SetCondition(Conditions.ENEMY_CAN_MOVE_TO_MAIN_TARGET, enableMoveToMainTarget);

        }
        else
        {
            RemoveCondition(Conditions.ENEMY_HAVE_MAIN_TARGET);
            SetCondition(Conditions.ENEMY_IN_MAIN_TARGET_CELL, false);
            SetCondition(Conditions.ENEMY_CAN_MOVE_TO_MAIN_TARGET, false);
        }
    }

    public virtual bool HavePositionForAttack(BaseBuilding building)
    {
        // Ranged agents always qualify. Melee agents need a free near-building slot for their type
        // and graph node.
        return combatType == CombatType.RANGED ||
            building.nearBuildingPositionsManager.GetFreeNearBuildingPositions(nearBuildingPositionType, mainGraphType, mainGraphNode) != null;
    }

    public void RemoveEnemy(Agent enemy)
    {
        m_enemies.Remove(enemy);
        UpdateHaveEnemyCondition();
    }

    protected virtual void UpdateHaveEnemyCondition()
    {
        if (m_isWorker)
        {
            return;
        }
        // Only m_enemies[0], the nearest entry, is measured. Attack-radius state is rebuilt each
        // call, and an empty list clears the agro and pick flags.
        RemoveCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS);

        if (m_enemies.Count > 0)
        {
            bool haveUserSelectedEnemy = HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK);

            float distance = Vector3.Distance(position, m_enemies[0].position);
            if (haveUserSelectedEnemy)
            {
                AddCondition(Conditions.HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY);
            }

            if (distance < agroRadius)
            {
                AddCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS);
            }

            if (haveUserSelectedEnemy)
            {
                // Picked targets count as in range within agro for melee and within attack radius
                // for ranged.
                if ((m_combatType == CombatType.MELEE && distance < agroRadius) || 
                    (m_combatType == CombatType.RANGED && distance < attackRadius))
                {
                    AddCondition(Conditions.HAVE_ENEMIES_IN_AGRO_OR_ATTACK_RADIUS_FROM_USER_PICK_LIST);
                }
            }

            if (distance < attackRadius)
            {
                AddCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS);
            }
        }
        else
        {
            RemoveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS);
            RemoveCondition(Conditions.HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY);
            RemoveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_OR_ATTACK_RADIUS_FROM_USER_PICK_LIST);
        }
    }

    public bool haveShield
    {
        get
        {
            return m_shield != null;
        }
    }

    public float baseROVRadius
    {
        get
        {
            return m_baseRvoRadius;
        }
    }

    public float rvoRadiusInCombat
    {
        get
        {
            return m_rvoRadiusInCombat;
        }
    }

    public void IncAgentRVORadius()
    {
        // Grows 1 unit per second and clamps at the combat radius.
        if (m_navAI.radius < m_rvoRadiusInCombat)
        {
            m_navAI.radius += Time.deltaTime * 1;
        }
        if (m_navAI.radius > m_rvoRadiusInCombat)
        {
            m_navAI.radius = m_rvoRadiusInCombat;
        }
    }

    public void DecRVORadius()
    {
        // Shrinks 2 units per second and clamps at the base radius.
        if (m_navAI.radius > m_baseRvoRadius)
        {
            m_navAI.radius -= Time.deltaTime * 2;
        }
        if (m_navAI.radius < m_baseRvoRadius)
        {
            m_navAI.radius = m_baseRvoRadius;
        }
    }

    public void ResetRVORadius()
    {
        m_navAI.radius = m_baseRvoRadius;
    }

    public void CombatRVORadius()
    {
        m_navAI.radius = m_rvoRadiusInCombat;
    }

    public bool canContinueRangedAttack
    {
        get
        {
            return m_canContinueRangedAttack;
        }
        set
        {
            m_canContinueRangedAttack = value;
        }
    }

    public Seeker seeker
    {
        get
        {
            return m_seeker;
        }
    }

    public void CreateStunCircle()
    {
        // Hovers just above the NavAI height and starts with zero world rotation.
        m_stunCircle = Instantiate(Game.instance.m_stunCirclePrefab, transform);
        m_stunCircle.transform.localPosition = new Vector3(0, m_navAI.height + 0.3f, 0);
        m_stunCircle.transform.eulerAngles = new Vector3(0, 0, 0);
    }

    public void DestroyStunCircle()
    {
        Destroy(m_stunCircle);
        m_stunCircle = null;
    }

    public void ResetStunHealth()
    {
        m_stunHealth = m_maxStunHealth;
    }

    public float arrowSpeed
    {
        get
        {
            return m_arrowSpeed;
        }
    }

    public void SetOnWallPosition(CharacterWallPosition cwPosition)
    {
        // The old slot is released only when it differs. cwPosition must not be null.
        if (m_haveOnWallPosition && m_onWallPosition != cwPosition)
        {
            m_onWallPosition.RemoveAgent(this);
        }
        m_onWallPosition = cwPosition;
        m_onWallPosition.AddAgent(this);
        m_haveOnWallPosition = true;

        ConstrainInsideGraph();

        // Enemies of the player open the building's doors at their height when the slot asks for
        // it.
        if (FactionsHepler.IsEnemy(m_faction, Factions.PLAYER))
        {
            if (m_onWallPosition.openDoorsIfOccupiedByEnemy && m_building != null)
            {
                m_building.OpenDoorsOnHeight(position);
            }
        }

        // Reaching the final target slot flags arrival. Attack permission is rechecked for the new
        // slot.
        if (m_onWallPosition == m_finalTargetWallPosition)
        {
            AddCondition(Conditions.FINAL_TARGET_ON_WALL_POSITION_REACHED);
        }
        else
        {
            RemoveCondition(Conditions.FINAL_TARGET_ON_WALL_POSITION_REACHED);
        }


        UpdateCanAttack();
    }

    public void ConstrainInsideGraph()
    {
        // Ladder slots and the point graph turn the graph constraint off. Everywhere else it is
        // on.
        if (m_onWallPosition && m_onWallPosition.isOnLadder)
        {
            m_navAI.constrainInsideGraph = false;
            return;
        }

        if (HaveCondition(Conditions.ON_POINT_GRAPH))
        {
            m_navAI.constrainInsideGraph = false;
        }
        else
        {
            m_navAI.constrainInsideGraph = true;
        }
    }

    public void DbgSetTargetOnWallPosition(CharacterWallPosition position)
    {
        m_dbg_targetWallPosition = position;
    }

    public void SetFinalTargetPosition(CharacterWallPosition finalTargetWallPosition)
    {
        // Releases the old target's user link only if it points at this agent.
        if (m_finalTargetWallPosition != null && m_finalTargetWallPosition.usedAsFinalTargetPositionByAgent == this)
        {
            m_finalTargetWallPosition.usedAsFinalTargetPositionByAgent = null;
        }

        m_finalTargetWallPosition = finalTargetWallPosition;
        
        if (finalTargetWallPosition != null && m_onWallPosition != finalTargetWallPosition)
        {
            RemoveCondition(Conditions.FINAL_TARGET_ON_WALL_POSITION_REACHED);
        }

        // A new target paths at once to its units-graph node and remembers its position for
        // retries. NEED_MOVE_TO_INPUT_POSITION and ThinkOnNextFrame make the agent react next
        // frame.
        if (m_finalTargetWallPosition != null)
        {
            AddCondition(Conditions.HAVE_FINAL_TARGET_ON_WALL_POSITION);
            Debug.Log("SetFinalTargetPosition!" );
            SetTargetPos((Vector3)m_finalTargetWallPosition.unitsGraphNode.position, true);
            m_lastFinalTargetPositionPos = m_finalTargetWallPosition.position;
            AddCondition(Conditions.NEED_MOVE_TO_INPUT_POSITION);
            ThinkOnNextFrame();

            m_finalTargetWallPosition.usedAsFinalTargetPositionByAgent = this;
        }
        else
        {
            RemoveCondition(Conditions.HAVE_FINAL_TARGET_ON_WALL_POSITION);
        }

    }

    public void SetTargetOnWallPositionAndMoveToIt(CharacterWallPosition cwPosition, Vector3 offset)
    {
        DbgSetTargetOnWallPosition(cwPosition);
        m_onWallPath.SetTargetOnWallPosition(cwPosition);
        // MOVING_TO_ON_WALL_POSITION is added after SetTargetPos, which could otherwise clear it.
        SetTargetPos((Vector3)cwPosition.unitsGraphNode.position + offset, true);
        AddCondition(Conditions.MOVING_TO_ON_WALL_POSITION);
        m_seeker.debugFlag = true;
    }

    public void DBGResetTargetOnWallPosition()
    {
        m_dbg_targetWallPosition = null;
    }

    public void FreeOnWallPosition()
    {
        
        // Always clears the flag and the reached condition, even with no slot held.
        if (m_onWallPosition)
        {
            m_onWallPosition.RemoveAgent(this);
        }

        m_onWallPosition = null;
        m_haveOnWallPosition = false;

        RemoveCondition(Conditions.FINAL_TARGET_ON_WALL_POSITION_REACHED);
    }

    public void OnRichSpecial(RichAI richAI, Transform first, Transform second, NodeLink2 nodeLink)
    {
    }

    public void SetNearBuildingPosition(NearBuildingPosition pos)
    {
        // Frees any held slot first. Passing null just releases.
        FreeNearBuildingPosition();

        m_nearBuildingPosition = pos;
        if (m_nearBuildingPosition != null)
        {
            m_nearBuildingPosition.AddAgent(this, true);
        }
    }

    public void FreeNearBuildingPosition()
    {
        if (m_nearBuildingPosition != null)
        {
            m_nearBuildingPosition.RemoveAgent(this, true);
        }
        m_nearBuildingPosition = null;
    }

    public void LockInPositionForCombat()
    {
        // Do not release lock very long
        m_combatLockFrames = 0;
        // Movement stops on every call, but the lock set-up runs only once.
        RemoveCondition(Conditions.NEED_RELEASE_COMBAT_LOCK);

        
        EnableNavAIMovement(false);
        StopInPosition();
        
        if (HaveCondition(Conditions.COMBAT_LOCKED_IN_POSITION) == false)
        {
            AddCondition(Conditions.COMBAT_LOCKED_IN_POSITION);
            SetCombatTagAndWalkable();

            // More than one agent on a tower top opens a 0.15 s RVO window, which Think closes.
            // Any on-wall path is reset.
            if (m_onWallPosition!= null && m_onWallPosition.isOnTopOfTower && m_onWallPosition.agentsCount > 1)
            {
                AddCondition(Conditions.COMBAT_LOCKED_IN_POSITION_RVO_MOVE);
                m_combatLockedTime = Time.realtimeSinceStartup;
            }

            if (m_useOnWallPath && m_onWallPath.pathSet)
            {
                m_onWallPath.Reset();
            }
        }

        // During that window the agent may move again so RVO can spread the agents out.
        if (HaveCondition(Conditions.COMBAT_LOCKED_IN_POSITION_RVO_MOVE))
        {
            m_navAI.canMove = true;
            ConstrainInsideGraph();
        }
    }

    public void ReleaseCombatLockWithDelay()
    {
        // UpdateReleaseCombatLock releases once more than two frames pass without another
        // LockInPositionForCombat.
        m_combatLockFrames = 0;
        AddCondition(Conditions.NEED_RELEASE_COMBAT_LOCK);
    }

    public void ReleaseCombatLock()
    {
        // Undoes only an active lock: movement, graph tags and the RVO window.
        if (HaveCondition(Conditions.COMBAT_LOCKED_IN_POSITION))
        {
            RemoveCondition(Conditions.COMBAT_LOCKED_IN_POSITION);
            EnableNavAIMovement(true);
            RestoreTagAndWalkable();
            RemoveCondition(Conditions.COMBAT_LOCKED_IN_POSITION_RVO_MOVE);
        }
    }

    public void RVOCollisionEnemyAndPlayer()
    {
        m_rvo.collidesWith = Pathfinding.RVO.RVOLayer.DefaultAgent | Pathfinding.RVO.RVOLayer.Layer3;
    }

    public void RVOCollisionEnemy()
    {
        m_rvo.collidesWith = Pathfinding.RVO.RVOLayer.Layer3;
    }

    public override void DisableRVO()
    {
        // Applies the stored m_rvoEnabled, which UpdateRVOToSurfaceType recomputes from this
        // condition on its next call.
        RemoveCondition(Conditions.ENABLE_RVO_ON_TERRAIN);
        UpdateRVOEnable();
    }

    public override void EnableRVO()
    {
        AddCondition(Conditions.ENABLE_RVO_ON_TERRAIN);
        UpdateRVOEnable();
    }

    public override void EnableNavAIMovement(bool flag)
    {
        base.EnableNavAIMovement(flag);

        // The graph constraint is also dropped when movement is disabled.
        if (flag == false)
        {
            m_navAI.constrainInsideGraph = false;
        }
    }

    public AliveObject PickEnemyBuilding(float l1, float l2, AliveObject _building, AliveObject _deffenceStructure)
    {

        // Siege bases with both candidates pick the defensive structure when l1/l2 exceeds 1.5,
        // e.g. 6/3 = 2. Otherwise the building is picked.
        float prc = l1 / l2;


        bool isSiegeBase = this.isSiegeBase;

        if ((_building != null && _deffenceStructure != null) && isSiegeBase && prc > 1.5f)
        {
            return _deffenceStructure;
        }
        else
        {
            return _building;
        }
    }

    public CharacterWallPosition onWallPosition
    {
        get
        {
            return m_onWallPosition;
        }
    }

    public override void OnMoveCompleted()
    {
    }

    public void OnWalkableRestored()
    {
        // The restore callback re-applies the constraint except on the point graph.
        if (HaveCondition(Conditions.ON_POINT_GRAPH))
        {
            return;
        }
        m_navAI.constrainInsideGraph = true;
    }

    public bool inOnWallPath
    {
        get
        {
            return m_onWallPath.pathSet || m_haveOnWallPosition;
        }
    }

    public bool haveOnWallPosition
    {
        get
        {
            return m_haveOnWallPosition == true;
        }
    }


    public DamageData GetDamageData()
    {
        Buff b = m_buffs.Find(x => x.type == BuffType.DAMAGE);
        float mult = 1;
        if (b != null)
        {
            mult = b.buffMult;
        }


        DamageData damageData = null;
        if (m_combatType == CombatType.MELEE)
        {
            // Melee hits use the per-instance clone. Ranged hits use the arrow prefab's projectile
            // data.
            damageData = new DamageData(this, m_myDamageDataSO);
        }
        else
        {
            damageData = new DamageData(this, m_arrowPrefab.GetComponent<Projectile>().damageData);
        }
        return damageData;
    }

    public int maxLevel
    {
        get
        {
            return m_levelStats.maxLvl;
        }
    }

    public AgentLvLStats stats
    {
        get
        {
            return m_levelStats;
        }
    }

    public void ApplyLevelStats()
    {
        // Stun health is taken from the current level and refilled, and the attack delay is taken
        // from the level stats.
        m_maxStunHealth = m_levelStats.GetStunHealth(m_level);
        m_stunHealth = m_maxStunHealth;
        m_attackDelay = m_levelStats.attackDelay;
    }

    public void SetFormation(Formation newFormation)
    {
        // Leaving an old formation goes through ResetFormation, which also drops the siege link.
        if (m_formation == newFormation)
        {
            return;
        }

        if (m_formation != null)
        {
            if (m_formation != newFormation)
            {
                ResetFormation();
            }
            else
            {
                return;
            }
        }

        m_formation = newFormation;

        AddCondition(Conditions.HAVE_FORMATION);

    }

    public void OccupyNewPositionInFormation()
    {
        // Releases any held slot before taking a free one.
        if (m_formationPosId != -1)
        {
            m_formation.shape.ResetPositionOccypation(m_formationPosId);
        }
        m_formationPosId = m_formation.GetFreeOccupation();

        m_formation.OccupyPosition(m_formationPosId);
    }

    public void ResetFormation()
    {
        // Clears every formation condition and the slot id, even with no formation.
        if (m_formation)
        {
            m_formation.RemoveAgent(this);
            m_formation = null;
        }

        RemoveCondition(Conditions.AGENT_LINKED_TO_SIEGE);

        m_formationPosId = -1;
        RemoveCondition(Conditions.HAVE_FORMATION);
        RemoveCondition(Conditions.NEED_MOVE_IN_FORMATION);
        RemoveCondition(Conditions.NEED_REACH_FORMATION);
    }

    public override void AddCondition(Condition condition)
    {
        base.AddCondition(condition);
       
        // Death or a push makes the agent react on the next frame.
        if (condition == Conditions.DEAD || condition == Conditions.PUSHED_BACK)
        {
            ThinkOnNextFrame();
        }
    }

    public void ResetSiege()
    {
        // Unlinks the siege and leaves its formation.
        RemoveCondition(Conditions.NEAR_SIEGE);
        m_siege = null;
        ResetFormation();
    }

    public void SetInsideBuilding(BaseBuilding building)
    {
        m_insideBuilding = building;
        AddCondition(Conditions.STAND_IN_BUILDING);
    }

    public void ResetInsideBuilding()
    {
        RemoveCondition(Conditions.STAND_IN_BUILDING);
        m_insideBuilding = null;
    }

    /// <summary>
    /// Frees the wall position. The position held before freeing is compared with the final
    /// target.
    /// </summary>
    public void ResetCharacterWallPosition()
    {
        // Taken before FreeOnWallPosition nulls the field.
        CharacterWallPosition prevOnWallPosition = m_onWallPosition;
        FreeOnWallPosition();
        m_onWallPath.Reset();
        StopInPosition();

        // If the final target was missing or was the slot just left, it is dropped and a retry at
        // its last position is queued. Think runs the retry once graph updates finish.
        if (m_finalTargetWallPosition == null || m_finalTargetWallPosition == prevOnWallPosition)
        {
            SetFinalTargetPosition(null);
            TryFindNewTargetOnWallPosition();
        }

        if (m_finalTargetWallPosition != null)
        {
            SetTargetPos(m_finalTargetWallPosition.position, true);
        }
    }

    public void PlayStartMoveSFX()
    {
        m_startMoveSFX?.Play(m_audioSource);
    }

    public void TryFindNewTargetOnWallPosition()
    {
        // Think reads both the condition and this position.
        AddCondition(Conditions.TRY_FIND_NEW_TARGET_ON_WALL_POSITION);
        m_tryFindNewFinalTargetPositionPos = m_lastFinalTargetPositionPos;
    }

    public bool canEngageEnemy
    {
        get
        {
            // True for agro enemies when agro attack is allowed, for enemies near a pick, or for
            // enemies in attack range.
            if (HaveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS) && canAttackEnemiesInAgroRadius == true)
            {
                return true;
            }

            if (HaveCondition(Conditions.HAVE_ENEMIES_IN_RADIUS_FROM_USER_PICK_ENEMY))
            {
                return true;
            }

            if (HaveCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS))
            {
                return true;
            }

            return false;
        }
    }

    public virtual bool NeedAgrToAttakingEnemyWhileAttackBuilding()
    {
        // Only a damaged agent that is attacking a building with enemies in agro range.
        if (HaveCondition(Conditions.TAKE_DAMAGE) && HaveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS) && enemy is BaseBuilding)
        {
            return true;
        }
        return false;
    }

    public bool canAttackEnemiesInAgroRadius
    {
        get
        {
            // Player units on walls do not chase agro enemies.
            return HaveCondition(Conditions.ATTACK_IF_ENEMIES_IN_AGRO_RADIUS) && HaveCondition(Conditions.PLAYER_UNIT_ON_WALLS) == false;
        }
    }

    public void SavePositionBeforeCombat()
    {
        m_positionBeforeCombat = position;
    }

    public CharacterWallPosition finalTargetWallPosition
    {
        get
        {
            return m_finalTargetWallPosition;
        }
    }

    public NearBuildingPosition nearBuildingPosition
    {
        get
        {
            return m_nearBuildingPosition;
        }
    }

    public bool isWorker
    {
        get
        {
            return m_isWorker;
        }
    }

    public bool isSiegeBase
    {
        get
        {
            return m_isSiegeBase;
        }
    }

    public BaseBuilding building
    {
        get
        {
            return m_building;
        }
    }

    public bool useOnWallPath
    {
        get
        {
            return m_useOnWallPath;
        }
        set
        {
            m_useOnWallPath = value;
        }
    }

    public SiegeBase siege
    {
        get
        {
            return m_siege;
        }
    }

    public void SetSiege(SiegeBase siege)
    {
        m_siege = siege;
    }



    public OnWallPath onWallPath
    {
        get
        {
            return m_onWallPath;
        }
    }
    public Animator unityAnimator
    {
        get
        {
            return m_unityAnimator;
        }
    }



    public virtual void MoveToPoint(Vector3 point)
    {
        SetTargetPos(point, true);
    }

    public override void SetTargetPos(Vector3 pos, bool searchNow = false)
    {
        // One-shot flag: it forces an immediate search and clears itself.
        if (HaveCondition(Conditions.SEARCH_PATH_ON_NEXT_SET_TARGET))
        {
            RemoveCondition(Conditions.SEARCH_PATH_ON_NEXT_SET_TARGET);
            searchNow = true;
        }

        // MOVING_TO_ON_WALL_POSITION survives only on on-wall paths where the debug target equals
        // the held slot.
        if (m_useOnWallPath == false || (m_dbg_targetWallPosition != m_onWallPosition))
        {
            RemoveCondition(Conditions.MOVING_TO_ON_WALL_POSITION);
        }

        base.SetTargetPos(pos, searchNow);
    }

    public void ResetMovingInArmy()
    {
        // Leaving the army restores the base speed.
        if (HaveCondition(Conditions.ENEMY_MOVING_IN_ARMY))
        {
            RemoveCondition(Conditions.ENEMY_MOVING_IN_ARMY);
            SetBaseMoveSpeed();
        }
    }

    public Vector3 GetEnemyBuildingPosition()
    {
        // if goes to main target, then use agroHelper pos
        if (HaveCondition(Conditions.ENEMY_MOVE_TO_MAIN_TARGET) && HaveCondition(Conditions.ENEMY_MOVING_IN_ARMY))
        {
            // Otherwise the enemy must not be null.
            return m_targetPositionInArmy;
        }
        else
        {
            return enemy.position;
        }
    }

    public bool IsAgentInAttackRadius(AliveObject enemyBuilding)
    {
        float radius = attackRadius;

        // A local-space box grown by the reach on every side. A 4×2 building with reach 1 accepts
        // x in (-3,3) and z in (-2,2), corners included.
        Vector3 locPos = enemyBuilding.transform.InverseTransformPoint(position);

        if (locPos.x > -enemyBuilding.m_combatSizeX / 2 - radius &&
           locPos.x < enemyBuilding.m_combatSizeX / 2 + radius &&
           locPos.z > -enemyBuilding.m_combatSizeZ / 2 - radius && locPos.z < enemyBuilding.m_combatSizeZ / 2 + radius)
        {
            return true;
        }
        return false;
    }

    public Vector3 GetPositionBeforeCombat()
    {
        // Formation members return to their slot.
        if (HaveCondition(Conditions.HAVE_FORMATION))
        {
            return m_formation.GetPosition(m_formationPosId);
        }
        else
        {
            return m_positionBeforeCombat;
        }
    }

    public override void Resurrect()
    {
        // Exits the schedule before conditions are cleared, then reactivates the object, model and
        // collider. The event and one Think follow.
        if (dead)
        {
            Game.instance.RemoveDeadPlayerWarior(this);
            m_aiBehavior.ExitCurrentShedule(this);

            m_conditions.Clear();
            EnableNavAIMovement(true);
            m_aiBehavior.ResetCurrentSchedule();
            ResetRVORadius();
            gameObject.SetActive(true);
            CreateModel();
            EnableCollider(true);
            m_animator.ResetAnimator();

            if (onResurrect != null)
            {
                onResurrect(this);
            }

            Think();
        }

    }

    protected void UpdateDisolve()
    {
        // Alive orc agents of four types count m_disolveShowPrc down by half per second to 0, e.g.
        // 1 to 0 in 2 s. The value is pushed to the GPU-instanced crowd buffer.
        bool gpuiConditions = m_agentType == AgentType.AXEMAN || m_agentType == AgentType.AXEMAN_SHIELD || m_agentType == AgentType.ENEMY_ARCHER
            || m_agentType == AgentType.ENEMY_KNIGHT2H;
        if (m_faction == Factions.ORCS && gpuiConditions && m_disolveShowPrc > 0 && dead == false)
        {
            m_disolveShowPrc -= Time.deltaTime / 2;
            if (m_disolveShowPrc < 0)
            {
                m_disolveShowPrc = 0;
            }
            GPUInstancerAPI.UpdateVariation(m_gpuiCrowdManager, m_crowdInstance, "disolvePrcBuffer", m_disolveShowPrc);
        }
    }
    

    #region save/load
    public virtual void Load(AgentSave save)
    {
        // One Think and a behaviour update run before the id, rotation and health are restored.
        navAI.UdateNearestNode(position);


        // process one think
        Think();
        m_aiBehavior.Update();

        LoadID(save.id);

        transform.eulerAngles = new Vector3(0, save.rotation, 0);
        health = save.health;

        if (m_isWorker == false)
        {
            // Dead non-workers die, lose their model and are hidden through GoToValhala.
            if (save.dead)
            {
                Die();
                DestroyModel();
                GoToValhala();
            }
            else
            {
                if (save.needMoveToTarget)
                {
                    SetTargetPos(save.destination.V, true);
                }

                // The final target is restored before the slot, so SetOnWallPosition can compare
                // them and set the reached flag.
                if (save.finalTargetWallPositionId != -1)
                {
                    CharacterWallPosition finalTargetPos = OnWallPositionsManager.instance.GetPosition(save.finalTargetWallPositionId);
                    SetFinalTargetPosition(finalTargetPos);
                }

                if (save.onWallPositionId != -1)
                {
                    SetOnWallPosition(OnWallPositionsManager.instance.GetPosition(save.onWallPositionId));
                }

                // The pick is restored by id, and the id is fetched only when it was saved.
                if (save.attackEnemyFromUserPick)
                {
                    AddCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK);
                    if (save.userPickEnemyId != -1)
                    {
                        m_userSelectedEnemy = Game.instance.GetAgentById(save.userPickEnemyId);
                    }
                    m_lastUserSelectedEnemyPosition = save.userPickEnemyLasyPos.V;
                }
            }
        }

    }

    public virtual void ApplySaveData(AgentSave save)
    {
        save.id = id;
        save.type = m_agentType;
        save.position.V = position;
        save.rotation = transform.eulerAngles.y;

        save.dead = dead;
        save.health = health;


        save.needMoveToTarget = HaveCondition(Conditions.NEED_MOVE_TO_TARGET);

        // The destination is, in order of priority, the on-wall path's original endpoint (which
        // also forces a move), the formation target, or the NavAI destination.
        if (useOnWallPath && m_onWallPath.pathSet)
        {
            save.needMoveToTarget = true;
            save.destination.V = m_onWallPath.originalEndpoint;
        }
        else if (m_formation != null)
        {
            save.destination.V = m_formation.target;
        }
        else
        {
            save.destination.V = m_navAI.destination;
        }

        save.finalTargetWallPositionId = m_finalTargetWallPosition != null ? m_finalTargetWallPosition.id : -1;

        save.onWallPositionId = -1;
        // An agent holding a slot saves the slot's position. -1 marks no slot.
        if (m_onWallPosition)
        {
            save.position.V = m_onWallPosition.position;

            save.onWallPositionId = m_onWallPosition.id;
        }

        if (HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK))
        {
            save.attackEnemyFromUserPick = true;
            save.userPickEnemyId = -1;
            // The picked enemy's id is stored only while it is alive, otherwise -1.
            if ((m_userSelectedEnemy != null && m_userSelectedEnemy.alive))
            {
                save.userPickEnemyId = m_userSelectedEnemy.id;
            }
            save.userPickEnemyLasyPos.V = m_lastUserSelectedEnemyPosition;
        }
    }

    public void GoToValhala()
    {
        // Dead agents are listed in Game and hidden, where Resurrect can find them.
        Game.instance.AddDeadPlayerWarior(this);
        gameObject.SetActive(false);
    }

    #endregion

    public override GraphNode unitsGraphNode
    {
        get
        {
            // Near a siege, the siege's node stands in for the agent's own.
            if (HaveCondition(Conditions.NEAR_SIEGE))
            {
                return m_siege.unitsGraphNode;
            }
            return base.unitsGraphNode;
        }
    }

    // return first agent ladder in path
    public SiegeLadderBase GetFirstLadderInWay()
    {
        // First ladder on the on-wall path, or null.
        List<SiegeLadderBase> ladders = onWallPath.GetLaddersInPath();
        if (ladders.Count > 0)
        {
            return ladders[0];
        }
        return null;
    }

    public bool PerformanceTest()
    {
        // Tests DEAD's mask at its index in conditions_binary.
        return ((conditions_binary[DEAD.i] & DEAD.val) > 0);
    }

    public virtual void OnArrowDoDamage(AliveObject target)
    {
        // Lets arrows raise onDoDamage on their shooter.
        if (onDoDamage != null)
        {
            onDoDamage(this, target);
        }
    }

    public List<BuildingFunctionType> ignoreBuildingTypes
    {
        get
        {
            return m_ignoreBuildingTypes;
        }
    }

    public bool ignoreUnits
    {
        get
        {
            return m_ignoreUnits;
        }
    }

    public Dictionary<BuildingType, bool> pickBuildingsWhenNoPathFilter
    {
        get
        {
            return m_pickBuildingsWhenNoPathFilter;
        }
    }

    public CombatType combatType
    {
        get
        {
            return m_combatType;
        }
    }

    public bool rangedCombatType
    {
        get
        {
            return m_combatType == CombatType.RANGED;
        }
    }

    public float agroRadius
    {
        get
        {
            // Melee: reach plus offset, e.g. 1 + 3 = 4. Ranged agents use their reach.
            if (m_combatType == CombatType.MELEE)
            {
                return attackRadius + m_agroRadiusOffset;
            }
            return attackRadius;
        }
    }

    public float attackRadius
    {
        get
        {
            // Base reach plus the surface bonus from the last Think.
            return m_attackRadius + m_addAttackRadius;
        }
    }

    public Seeker closestEnemySeeker
    {
        get
        {
            return m_closestEnemySeeker;
        }
    }

    public Seeker buildingHelperGraphSeeker
    {
        get
        {
            return m_buildingHelperGraphSeeker;
        }
    }

    public bool attackEnemiesOnDefStructures
    {
        get
        {
            return m_atackEnemiesOnDefStructures;
        }
    }

    public List<AliveObject> enemies
    {
        get
        {
            return m_enemies;
        }
    }

    public List<ReachableAgentStruct> enemiesNearSelectedEnemy
    {
        get
        {
            return m_enemiesNearSelectedEnemy;
        }
    }

    public bool isHealing
    {
        get
        {
            return m_isHealing;
        }
        set
        {
            m_isHealing = value;
        }
    }

    public bool attackTime
    {
        get
        {
            // Strictly more than the delay since the last attack. RandomAttackTime can push this
            // into the future.
            return Time.realtimeSinceStartup - m_lastAttackTime > m_attackDelay;
        }
    }

    public Vector3 pushBackForce
    {
        get
        {
            return m_pushBackForce;
        }
    }

    public Formation formation
    {
        get
        {
            return m_formation;
        }
    }

    public int formationPosId
    {
        get
        {
            return m_formationPosId;
        }
    }

    public virtual NearBuildingPositionType nearBuildingPositionType
    {
        get
        {
            return NearBuildingPositionType.AGENT;
        }
    }

    public List<BaseBuilding> enemyBuildingsInAgroRadius
    {
        get
        {
            return m_enemyBuildingsInAgroRadius;
        }
    }

    public BaseBuilding mainTarget
    {
        get
        {
            return m_mainTarget;
        }
    }

    public List<SiegeBase> siegesInRadius
    {
        get
        {
            return m_sieges;
        }
    }

    public bool haveEnemy
    {
        get
        {
            return HaveCondition(Conditions.HAVE_ENEMY_AGENT) || HaveCondition(Conditions.HAVE_ENEMY_BUILDING);
        }
    }

    public bool canMoveToSiegeFormation
    {
        get
        {
            // Only when no formation or siege link exists and the agent is outside the main
            // target's cell, with a free siege place found.
            return HaveCondition(Conditions.ENEMY_IN_MAIN_TARGET_CELL) == false && HaveCondition(Conditions.NEAR_SIEGE) == false
                && HaveCondition(Conditions.HAVE_FORMATION) == false && HaveCondition(Conditions.ENEMY_HAVE_FREE_PLACE_IN_SIEGE_FORMATION);
        }
    }

    public override bool useAutoRepath
    {
        get
        {
            // Auto-repath stops once an on-wall path has been approached.
            return m_needAutoRepath && (m_useOnWallPath == false || (m_useOnWallPath && HaveCondition(Conditions.ON_WALL_PATH_APPROACHED) == false));
        }
    }

    public BaseBuilding insideBuilding
    {
        get
        {
            return m_insideBuilding;
        }
    }

    public Agent userSelectedEnemy
    {
        get
        {
            return m_userSelectedEnemy;
        }
    }

    public BaseBuilding userSelectedBuilding
    {
        get
        {
            return m_userSelectedBuilding;
        }
    }

    public float damageRadius
    {
        get
        {
            return m_damageRadius;
        }
    }

    public Vector3 targetPositionInArmy
    {
        get
        {
            return m_targetPositionInArmy;
        }
        set
        {
            m_targetPositionInArmy = value;
        }
    }

    public BaseWallSegment hidingBuilding
    {
        get
        {
            return m_hidingBuilding;
        }
    }

    public Agent lastEnemyThatHitMe
    {
        get
        {
            return m_lastEnemyThatHitMe;
        }
    }

    public MapCell cell
    {
        get
        {
            return m_cell;
        }
    }

    public bool inAttack
    {
        get
        {
            // Covers both attack and wait-attack schedules, melee and ranged.
            return m_aiBehavior.currentSchedule.id == ScheduleId.MELEE_ATTACK || m_aiBehavior.currentSchedule.id == ScheduleId.WAIT_MELEE_ATTACK
                || m_aiBehavior.currentSchedule.id == ScheduleId.RANGED_ATTACK || m_aiBehavior.currentSchedule.id == ScheduleId.WAIT_RANGED_ATTACK;
        }
    }

    public bool canTryMoveAlongSiegeLadder
    {
        get
        {
            // Needs a ladder nearby, and no enemy or a wall segment or tower as enemy.
            return HaveCondition(Conditions.ENEMY_HAVE_LADDER_IN_RADIUS) && (enemy == null || enemy is BaseWallSegment || enemy is Tower);
        }
    }

    public DamageDataSO damageData
    {
        get
        {
            // Per-instance clone made in OnEnable, null if no template was set.
            return m_myDamageDataSO;
        }
    }

    public DamageDataSO baseDamageData
    {
        get
        {
            return m_damageDataSO;
        }
    }
}
