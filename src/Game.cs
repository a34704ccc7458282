/*
 * Keeps a shared registry of live agents, neutrals, tower sieges, dead player warriors, wild
 * animals and arrows, and answers the faction, distance and screen-space queries that other
 * systems run over them. Start initializes scene managers found by name in a fixed order and
 * publishes the component through a static instance. Each Update advances a global frame counter,
 * copies the inspector colors into statics, steps the day/night cycle, and then runs the batch and
 * near-building updates. A day lasts a wave-dependent number of seconds and then NextPhase
 * switches to night; a night waits for all armies to spawn, counts down, and then kills the
 * remaining ORCS agents. Static flags carry scene-loading state, and a dictionary counts how many
 * attackers are assigned to each object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using GPUInstancer;

public class Game : MonoBehaviour {
	public GameObject m_closestBuildingFinderPrefab;
    public GameObject m_stunCirclePrefab;
    public Transform m_buildingFindersHolder;
    [SerializeField] GameObject m_lostMoneyFX_prefab;
    public GameObject m_playerSquadLightSource;
    public GameObject m_enemySquadLightSource;

    public Camera m_cam;

    /// <summary>
    /// Used only by the test ragdoll spawner in Update, which copies it into the damage data's push
    /// force.
    /// </summary>
    [SerializeField] float m_ragdollPushForce = 100f;

    [SerializeField] int m_debugMood = 0;
    [SerializeField] int m_debugFoodIncome = 0;

    [SerializeField] GameObject m_testRagdoll;
    [SerializeField] bool m_testAutoCreateRagdolls;
    /// <summary>
    /// Countdown for the auto-spawn test; it is reset to 1 after each spawn, so with
    /// m_testAutoCreateRagdolls on, one ragdoll appears roughly every second.
    /// </summary>
    float m_testAutoCreateRagdollsTime = 0;
    [SerializeField] Transform m_ragdollDamagePosition;

    [SerializeField]
    GPUInstancerDetailManager m_detailManager;

    [SerializeField]
    GameObject m_canvas;

    public delegate void OnPhaseChanged();
    /// <summary>
    /// Raised at the end of NextPhase for both directions, after the day or night branch has run
    /// and before the music transition and animal sleep update.
    /// </summary>
    public event OnPhaseChanged onPhaseChanged;

    public Vector3 DEBUG_TREE_ROTATION = Vector3.zero;
    [Space]
    public bool DEBUG_USE_TREE_ROTATION = false;

    [Space]
    [SerializeField] StatsGUI m_statsGUI;

    /// <summary>
    /// Main registry of live agents; nearly every query below scans it linearly, so their cost
    /// grows with the unit count.
    /// </summary>
    List<Agent> m_agents = new List<Agent>();
    List<Neutral> m_neutrals = new List<Neutral>();
    List<TowerSiege> m_towerSiges = new List<TowerSiege>();
    /// <summary>
    /// AddDeadPlayerWarior moves agents here from m_agents, so through that path an agent sits in
    /// only one of the two lists.
    /// </summary>
    List<Agent> m_deadPlayerWarriors = new List<Agent>();
    List<WildAnimal> m_animals = new List<WildAnimal>();
    List<BaseArrow> m_arrows = new List<BaseArrow>();

    [SerializeField] Material m_outlineHelperGreen;

    [SerializeField] NewPeopleGUI m_newPeopleGUI;

    //colors
    public Color m_highlitedSquadColor = new Color(1f, 0.8f, 0f, 1f);
    public Color m_selectedSquadColor = new Color(0f, 1f, 0f, 1f);
    public Color m_highlitedBuildingColor = new Color(1f, 1f, 1f, 1f);
    public Color m_selectedBuildingColor = new Color(0f, 1f, 0f, 1f);
    public Color m_canLvlUpBuildingColor = new Color(0f, 1f, 0f, 1f);
    public Color m_lvlUpBuildingColor = new Color(1f, 1f, 0f, 1f);

    /// <summary>
    /// Each static below holds its initializer value until the first Update overwrites it, except
    /// highlitedEnemySquadColor, which has no instance counterpart and is never overwritten here.
    /// </summary>
    public static Color highlitedSquadColor = new Color(1f, 0.8f, 0f, 1f);
    public static Color highlitedEnemySquadColor = new Color(1f, 0f, 0f, 1f);
    public static Color selectedSquadColor = new Color(0f, 1f, 0f, 1f);
    public static Color highlitedBuildingColor = new Color(1f, 0.8f, 0f, 1f);
    public static Color selectedBuildingColor = new Color(0f, 1f, 0f, 1f);
    public static Color canLvlUpBuildingColor = new Color(1f, 1f, 0f, 1f);
    public static Color lvlUpBuildingColor = new Color(1f, 1f, 0f, 1f);

    //sun
    [SerializeField] Transform m_stoneMaskHolder;
    [SerializeField] Easings.Functions m_sunMoodEasing;

    //times
    [SerializeField] float m_baseDayTime = 360;
    [SerializeField] float m_dayTimeInc = 60;
    /// <summary>
    /// Interval in seconds between stats refreshes during the day.
    /// </summary>
    [SerializeField] float m_collectResourcesTime = 5;
    /// <summary>
    /// Actual length of the current day, recomputed by UpdateCurrDayTime.
    /// </summary>
    float m_dayTime = 360;
    /// <summary>
    /// Seconds of night with gates open before Map.OnNightBegin is called again.
    /// </summary>
    float m_timeToCloseGates = 1;

    /// <summary>
    /// Mirrors m_agents.Count; updated only by AddAgent and RemoveAgent, so direct edits through
    /// the agents property leave it stale.
    /// </summary>
    int m_agentsCount = 0;
    /// <summary>
    /// True once all enemy armies have spawned and the night countdown is running.
    /// </summary>
    bool m_nightEnding = false;
    float m_currentNightTime = 0;
    float m_nightTime = 0;

    float m_currentTimeToCloseGates = 0;
    /// <summary>
    /// Elapsed seconds of the current day; serialized so it can be watched in the inspector.
    /// </summary>
    [SerializeField] float m_currentDayTime = 0;
    float m_currentCollectResourcesTime = 0;

    //cheats
    [Space(10)]
    [SerializeField] bool m_instaBuild = false;
    [SerializeField] bool m_freeBuilding = false;
    [SerializeField] bool m_autoChangeDayNight = true;
    [SerializeField] bool m_controllEnemyUnits = false;
    [SerializeField] bool m_useCustomSunMoonAngle = false;
    [SerializeField] float m_customSunMoonAngle = 0;
    [SerializeField] bool m_disableInputAndGUI = false;
    [SerializeField] bool m_showCaptureArea = true;

    public bool spendFood = true;
    public bool m_canCaptureCells = true;
    public bool m_canDisassembleBuildings = true;

    string m_lastKeys = "";
    bool treesEnabled = true;

    public bool paused;

    //trailer
    [Space(10)]
    [SerializeField] GameObject m_cutscene;
    [SerializeField] GameObject m_cutsceneCity;

    //mainmenu
    [Space(10)]
    [SerializeField] GameObject m_cameraHolder;
    [SerializeField] GameObject m_mainMenuCinematics_prefab;


    [SerializeField] GPUInstancerPrefabManager m_crowdManager;
    [SerializeField] GPUInstancerPrefabManager m_prefabManager;

    /// <summary>
    /// Static, so these flags keep their values across scene loads; Load sets several of them
    /// before the scene is replaced.
    /// </summary>
    public static bool IN_SCENE_LOAD = false;
    public static bool IN_SAVE_LOAD_GAME = false;
    public static bool IN_SAVE_LOAD_NEW_SCENE = false;
    public static string loadingSaveName = "";
    public static bool IN_MAIN_MENU_LOAD = false;
    public static bool IN_MAIN_MENU = false;
    public static bool TUTORIAL_ENABLED = true;
    public static bool CURSORS_ENABLED = true;

    /// <summary>
    /// Incremented once per Update of this component and never reset here.
    /// </summary>
    private static int s_FRAME = 0;

    public static int FRAME
    {
        get
        {
            return s_FRAME;
        }
    }

    /// <summary>
    /// Null until Start runs, so objects that read it earlier get null.
    /// </summary>
    public static Game instance
    {
        get
        {
            return m_instance;
        }
    }

    private static Game m_instance = null;

    /// <summary>
    /// The Init calls run in the order listed; EnemyManager is initialized before UpdateCurrDayTime
    /// reads its wave at the end.
    /// </summary>
    void Start()
    {
        m_instance = this;
		
		// The tutorial is on only when the saved preference is 1 (or absent, which defaults to 1)
		// and the main menu is not active.
		TUTORIAL_ENABLED = (PlayerPrefs.GetInt("TUTORIAL_ENABLED", 1) == 1 && !IN_MAIN_MENU);

        Cursor.lockState = CursorLockMode.Confined;


        // GameObject.Find and GetComponent return null when the object or component is missing, so
        // the chained Init call then throws a NullReferenceException.
        GameObject.Find("EnemyManager").GetComponent<EnemyManager>().Init();
        GameObject.Find("Camera").GetComponent<MyCamera>().Init();
        GameObject.Find("AnimationEvents").GetComponent<AnimationEvents>().Init();
        GameObject.Find("BuildingManager").GetComponent<BuildingManager>().Init();
        GameObject.Find("BuildingManager").GetComponent<BuildingLevelManager>().Init();
        GameObject.Find("TreesGenerator").GetComponent<TreesGenerator>().Init();
        GetComponent<FormationManager>().Init();
        m_statsGUI.InitStats();


        FactionsHepler.Init();

        MainGUI.instance.UpdatePhase();
		
		GameObject.Find("ResourceManager").GetComponent<ResourceManager>().Init();
		GameObject.Find("TaxManager").GetComponent<TaxManager>().Init();

		// Starting the timer at the full interval makes the first daytime UpdateCollecteResources
		// cross the threshold and refresh stats immediately.
		m_currentCollectResourcesTime = m_collectResourcesTime;
        LoadGraphicsQualityFromPlayerPrefs();
		
		UpdateCurrDayTime();
    }

    void Update () {
        s_FRAME++;
        m_testAutoCreateRagdollsTime -= Time.deltaTime;
        // Spawns a test ragdoll on the Insert key, or on each expiry of the one-second timer when
        // auto mode is on.
        if (Input.GetKeyDown(KeyCode.Insert) || (m_testAutoCreateRagdolls && m_testAutoCreateRagdollsTime < 0))
        {
            m_testAutoCreateRagdollsTime = 1;

            GameObject r = Instantiate(m_testRagdoll);
            m_testRagdoll.transform.position = new Vector3(120, 7, 120);
            // Builds a cleared damage description with the configured push force, aimed along the
            // forward axis of the damage marker and located at its position.
            DamageDataSO ddSO = DamageDataSO.GetClearDD();
            ddSO.ragdollPushForce = m_ragdollPushForce;
            DamageData dd = new DamageData(null, ddSO);
            dd.SetDamageDirrection(m_ragdollDamagePosition.forward);
            dd.position = m_ragdollDamagePosition.position;

            r.SetActive(true);
            r.GetComponent<Ragdoll>().Init(dd, "stand", 0.5f, transform.localScale.x);
        }

        if(m_debugMood != m_lastDebugMoodVal)
        {
            m_lastDebugMoodVal = m_debugMood;
        }

        // Copying every frame lets inspector edits of the colors show up immediately for code that
        // reads the statics.
        highlitedSquadColor = m_highlitedSquadColor;
        selectedSquadColor = m_selectedSquadColor;
        highlitedBuildingColor = m_highlitedBuildingColor;
        selectedBuildingColor = m_selectedBuildingColor;
        canLvlUpBuildingColor = m_canLvlUpBuildingColor;
        lvlUpBuildingColor = m_lvlUpBuildingColor;

        // The phase logic runs before the batch updates below, so phase changes made in this frame
        // happen before those updates.
        UpdateGameCicle();

        TagChangerNoMono.UpdateBatches();
        WalkableChangerNoMono.UpdateBatches();

        NearBuildingPositionsManager.UpdateNearBuildingPositions();
    }

    IEnumerator ExampleCoroutine()
    {
        Debug.Log("Started Coroutine at timestamp : " + Time.time);

        //yield on a new YieldInstruction that waits for 1.2 seconds.
        yield return new WaitForSeconds(1.2f);

        Debug.Log("Finished Coroutine at timestamp : " + Time.time);
    }

    /// <summary>
    /// Contains keeps the list free of duplicates at O(n) cost per add; Remove is a no-op for
    /// absent entries.
    /// </summary>
    public void AddTowerSiege(TowerSiege tSiege)
    {
        if (!m_towerSiges.Contains(tSiege))
        {
            m_towerSiges.Add(tSiege);
        }
    }

    public void RemoveTowerSiege(TowerSiege tSiege)
    {
        m_towerSiges.Remove(tSiege);
    }

    public void AddNeutral(Neutral neutral)
    {
        if (!m_neutrals.Contains(neutral))
        {
            m_neutrals.Add(neutral);
        }
    }

    public void RemoveNeutral(Neutral neutral)
    {
        m_neutrals.Remove(neutral);
    }

    /// <summary>
    /// The count changes only on a real insert, but player agents trigger an army stats refresh
    /// even when they were already registered.
    /// </summary>
    public void AddAgent(Agent agent)
    {
        if (!m_agents.Contains(agent))
        {
            m_agents.Add(agent);

            m_agentsCount = m_agents.Count;
        }

        if (agent.faction == Factions.PLAYER)
        {
            StatsGUI.instance.UpdateArmyStats();
        }
    }

    public void RemoveAgent(Agent agent)
    {
        m_agents.Remove(agent);

        m_agentsCount = m_agents.Count;
    }

    /// <summary>
    /// Moves an agent from the live list to the dead list; a second call for the same agent does
    /// nothing, not even a stats refresh.
    /// </summary>
    public void AddDeadPlayerWarior(Agent agent)
    {
        if (!m_deadPlayerWarriors.Contains(agent))
        {
            RemoveAgent(agent);

            m_deadPlayerWarriors.Add(agent);

            StatsGUI.instance.UpdateArmyStats();
        }
    }

    /// <summary>
    /// Refreshes army stats even when the agent was not in the list.
    /// </summary>
    public void RemoveDeadPlayerWarior(Agent agent)
    {
        m_deadPlayerWarriors.Remove(agent);

        StatsGUI.instance.UpdateArmyStats();
    }

    /// <summary>
    /// Returns the earliest-added dead warrior without the BEING_RESURRECTED condition, but neither
    /// removes nor marks it, so repeated calls keep returning the same agent until its condition or
    /// list membership changes.
    /// </summary>
    public Agent TakeDeadWarrior()
    {
        foreach (Agent dPW in m_deadPlayerWarriors)
        {
            if (!dPW.HaveCondition(Conditions.BEING_RESURRECTED))
            {
                return dPW;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same test as TakeDeadWarrior, so it is true exactly when TakeDeadWarrior would
    /// return non-null.
    /// </summary>
    public bool HaveWarriorNeedResurrecting()
    {
        foreach (Agent dPW in m_deadPlayerWarriors)
        {
            if (!dPW.HaveCondition(Conditions.BEING_RESURRECTED))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Marks every registered agent housed in the building, whatever its faction.
    /// </summary>
    public void AddInFallingBuildingCondition(BaseBuilding building)
    {
        foreach (Agent agent in m_agents)
        {
            if (agent.building == building)
            {
                agent.AddCondition(Conditions.IN_FALLING_BUILDING);
            }
        }
    }

	/// <summary>
	/// Factions.ANY matches every faction; a new list is allocated on each call.
	/// </summary>
	public List<Agent> GetAgentsInBuilding(BaseBuilding building, Factions faction)
	{
		List<Agent> reachAgents = new List<Agent>();
		
		for (int i = 0; i < m_agents.Count; i++)
        {
			Agent e = m_agents[i];

			if(faction == Factions.ANY || e.faction == faction) {
				if (e.building == building)
				{
					reachAgents.Add(m_agents[i]);

				}
			}
		}
		
		return reachAgents;
	}

    /// <summary>
    /// Returns alive agents strictly closer than radius. With myFaction ANY, the enemies flag is
    /// ignored; otherwise enemies=true keeps enemies of myFaction and false keeps everyone else,
    /// including myFaction itself. Example: radius 10 excludes an agent at exactly 10.
    /// </summary>
    public List<Agent> GetAgentsInRadius2(Vector3 pos, float radius, Factions myFaction = Factions.ANY, bool enemies = true, bool includeNeutrals = true, bool distance2D = false)
    {
        List<Agent> reachEnemies = new List<Agent>();

        Vector3 posXY = HandyFunctions.XYZtoXY(pos);

        for (int i = 0; i < m_agents.Count; i++)
        {
            Agent e = m_agents[i];
            // Neutral-faction agents are dropped only when includeNeutrals is false.
            if (e.faction != Factions.NEUTRALS || includeNeutrals)
            {
                float distance = 0.0f;
                // The 2D mode compares HandyFunctions.XYZtoXY projections of both points instead
                // of full 3D positions.
                if (distance2D)
                {
                    distance = Vector2.Distance(posXY, HandyFunctions.XYZtoXY(e.position));
                }
                else
                {
                    distance = Vector3.Distance(pos, e.position);
                }

                if (e.alive)
                {
                    if (myFaction == Factions.ANY || (enemies && FactionsHepler.IsEnemy(e.faction, myFaction)) || (!enemies && !FactionsHepler.IsEnemy(e.faction, myFaction)))
                    {
                        if (distance < radius)
                        {
                            reachEnemies.Add(m_agents[i]);
                        }
                    }
                }
            }
        }

        return reachEnemies;
    }

    /// <summary>
    /// Appends reachable enemies to the caller's list without clearing it. Targets are filtered by
    /// faction, alive state, worker type, tower and surface rules, then by distance, neutral cell,
    /// tower crowding and melee or ranged reachability.
    /// </summary>
    public void GetEnemiesInRadius(Agent agent, Vector3 position, List<ReachableAgentStruct> reachEnemies, float radius, MapCell includeNeutralsFromCell = null)
    {
        _ = agent.navAI.unitsGraphNode;



        bool reachable = false;
        Factions agentFaction = agent.faction;
        for (int i = 0; i < m_agents.Count; i++)
        {
            Agent e2 = m_agents[i];

            Factions faction = e2.faction;
            if (FactionsHepler.IsEnemy(agentFaction, faction))
            {
                // Workers are never returned as combat targets.
                if (e2.alive && e2.agentType != AgentType.WORKER)
                {
                    // Ranged attackers skip targets that have the INSIDE_TOWER condition.
                    if (agent.combatType != CombatType.RANGED || !e2.HaveCondition(Conditions.INSIDE_TOWER))
                    {
                        bool agentAttacksUserPick = agent.HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK);
                        // A player melee agent on terrain skips targets that are off terrain,
                        // unless it is attacking a target the user picked.
                        if (!(agent.faction == Factions.PLAYER && agent.surfaceType == SurfaceType.TERRAIN && agent.combatType == CombatType.MELEE && e2.surfaceType != SurfaceType.TERRAIN && !agentAttacksUserPick))
                        {
                            float distance = Vector3.Distance(position, e2.position);
                            if(distance > radius)
                            {
                                continue;
                            }
                            // A neutral passes when it shares the agent's cell and the agent is on
                            // terrain, or when it is in includeNeutralsFromCell.
                            if (e2.faction == Factions.NEUTRALS)
                            {
                                Neutral neutral = e2 as Neutral;
                                if (neutral.cell != agent.cell || agent.surfaceType != SurfaceType.TERRAIN)
                                {
                                    if(neutral.cell != includeNeutralsFromCell) {
                                        continue;
                                    }
                                }
                            }

                            if (agent.combatType == CombatType.MELEE)
                            {
                                // For non-player melee attackers, a tower occupant is skipped once
                                // the occupants of that tower from the target's faction have 9 or
                                // more assigned attackers in total. Example: three defenders with
                                // 3 assignments each give 9, so none of them is returned.
                                if (agent.faction != Factions.PLAYER && e2.building != null && e2.building.isTower)
                                {
                                    List<Agent> agentsInBuilding = GetAgentsInBuilding(e2.building, faction);
                                    int tempCount = 0;
                                    foreach(Agent a in agentsInBuilding) {
                                        tempCount += AssignsAsEnemy(a);
                                    }
                                    if (tempCount >= 9)
                                    {
                                        continue;
                                    }
                                }

                                reachable = HandyFunctions.MeleeAgentGraphCheck(agent, e2);

                                if(!reachable) {
                                    continue;
                                }
                            }
                            else
                            {
                                // Ranged reachability comes from the cached manager, using both
                                // positions and the attacker's arrow speed.
                                reachable = CachedRagedCombatManager.instance.CanStartRangedCombatBetweenPositions(agent.position, e2.position, agent.arrowSpeed);
                            }

                            if (reachable)
                            {
                                reachEnemies.Add(new ReachableAgentStruct() { agent = e2, distance = distance });
                                // The break happens only after adding, and the count includes
                                // entries already present, so a list that starts empty ends with
                                // at most 31 entries.
                                if(reachEnemies.Count > 30)
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike GetEnemiesInRadius, this applies no worker, tower or surface filters and no size
    /// limit; only alive enemies in the given cell that pass the melee graph check are appended.
    /// </summary>
    public void GetEnemiesInCell(Agent agent, MapCell cell, List<ReachableAgentStruct> reachEnemies)
    {
        foreach(Agent e2 in m_agents) {
            if (e2.alive && FactionsHepler.IsEnemy(agent.faction, e2.faction) && cell == e2.cell && HandyFunctions.MeleeAgentGraphCheck(agent, e2))
            {
                reachEnemies.Add(new ReachableAgentStruct() { agent = e2, distance = Vector3.Distance(agent.position, e2.position) });
            }
        }
        
    }

    /// <summary>
    /// A filter that returns true excludes that siege unit; a null filter keeps every alive siege
    /// unit strictly inside radius.
    /// </summary>
    public List<SiegeBase> GetSiegeInRadius(Vector3 pos, float radius, Agent.SiegeFilterDelegate siegeFilter)
    {
        List<SiegeBase> reachSiege = new List<SiegeBase>();

        for (int i = 0; i < m_agents.Count; i++)
        {
            Agent agent = m_agents[i];

            if (agent.isSiegeBase && agent.alive)
            {
                if (Vector3.Distance(pos, agent.position) < radius)
                {
                    SiegeBase sieged = (SiegeBase)agent;
                    if (siegeFilter == null || !siegeFilter(sieged))
                    {
                        reachSiege.Add(sieged);
                    }
                }
            }
        }

        return reachSiege;
    }

    /// <summary>
    /// "Enemies" here means agents of faction ORCS only, with no alive check; a new list is
    /// returned.
    /// </summary>
    public List<Agent> GetAllEnemies()
    {
        return m_agents.FindAll(delegate (Agent agent)
        {
            return agent.faction == Factions.ORCS;
        });
    }

    /// <summary>
    /// Same predicate as GetAllEnemies, counted without allocating.
    /// </summary>
    public int GetEnemiesCount()
    {
        int count = 0;
        foreach (Agent agent in m_agents)
        {
            if (agent.faction == Factions.ORCS)
            {
                ++count; 
            }
        }
        return count;
    }

    public void AddArrow(BaseArrow arrow)
    {
        if(!m_arrows.Contains(arrow)) {
            m_arrows.Add(arrow);
        }
    }

    public void RemoveArrow(BaseArrow arrow)
    {
        m_arrows?.Remove(arrow);
    }

    /// <summary>
    /// Picks the nearest arrow from a hostile faction within radius whose reversed up axis points
    /// into the same half-space as forward (dot &gt; 0), unless ignoreDot. Example: forward (0,0,1)
    /// and arrow up (0,0,-1) give dot 1, so the arrow qualifies.
    /// </summary>
    public BaseArrow GetClosestEnemyArrow(Factions _faction, Vector3 pos, Vector3 forward, float radius, bool ignoreDot = false)
    {
        BaseArrow closest = null;
        float distanceToClosest = -1;
        foreach (BaseArrow arrow in m_arrows)
        {
            if (FactionsHepler.IsEnemy(_faction, arrow.faction))
            {
                {
                    float distance = Vector3.Distance(pos, arrow.position);
                    float dot = Vector3.Dot(forward, -arrow.transform.up);
                    if (distance < radius)
                    {
                        // The first qualifying arrow is taken through the null check on closest,
                        // so the -1 starting distance is never compared.
                        if (!closest || distance < distanceToClosest)
                        {
                            if (dot > 0 || ignoreDot)
                            {
                                closest = arrow;
                                distanceToClosest = distance;
                            }
                        }
                    }
                }
            }

        }
        return closest;
    }

    public void UpdateStats()
    {
        m_statsGUI.UpdateStats(false);
    }

    /// <summary>
    /// Selects alive, non-worker player agents whose screen-space projection falls inside
    /// screenRect, which is in pixels with Unity's bottom-left origin; the Vector2 conversion drops
    /// the depth component.
    /// </summary>
    public List<Agent> GetAgentsInRect(Rect screenRect)
    {
        List<Agent> agentsInRect = new List<Agent>();
        foreach (Agent agent in m_agents)
        {
            if (!agent.dead && !agent.isWorker && agent.faction == Factions.PLAYER)
            {
                Vector2 point = MyCamera.instance.camera.WorldToScreenPoint(agent.position);
                if (screenRect.Contains(point))
                {
                    agentsInRect.Add(agent);
                }
            }
        }

        return agentsInRect;
    }

    public void UpdateMeshUnderBuildngOnDestroyCoroutine(Vector3 position, Vector3 meshRebuildSize)
    {
        StartCoroutine(UpdateMeshUnderBuildngOnDestroy(position, meshRebuildSize));
    }
    /// <summary>
    /// The graph update runs after a WaitForEndOfFrame. The bounds center is raised by half the
    /// height, so the box starts at position.y: position y 0 and size y 4 give center 2, spanning 0
    /// to 4.
    /// </summary>
    public IEnumerator UpdateMeshUnderBuildngOnDestroy(Vector3 position, Vector3 meshRebuildSize)
    {
        yield return new WaitForEndOfFrame();
        GraphUpdateObject guo = new GraphUpdateObject(new Bounds(position + new Vector3(0, meshRebuildSize.y/2f, 0), new Vector3(meshRebuildSize.x, meshRebuildSize.y, meshRebuildSize.z)));
        AstarPath.active.UpdateGraphs(guo);
    }

    /// <summary>
    /// No duplicate check here, unlike the other Add methods.
    /// </summary>
    public void AddAnimal(WildAnimal animal)
    {
        m_animals.Add(animal);
    }

    public void RemoveAnimal(WildAnimal animal)
    {
        m_animals.Remove(animal);
    }

    /// <summary>
    /// Called from NextPhase with !isDay, so animals get GO_HOME at night and lose it by day.
    /// </summary>
    public void AllAnimalsSleep(bool flag)
    {
        foreach(WildAnimal animal in m_animals)
        {
            if(flag)
                animal.AddCondition(Conditions.GO_HOME);
            else
                animal.RemoveCondition(Conditions.GO_HOME);
        }
    }

    public GameObject lostMoneyPrefab
    {
        get
        {
            return m_lostMoneyFX_prefab;
        }
    }

    /// <summary>
    /// Returns the live list itself; callers that modify it bypass the duplicate checks and the
    /// m_agentsCount update.
    /// </summary>
    public List<Agent> agents
    {
        get
        {
            return m_agents;
        }
    }

    public List<Neutral> neutrals
    {
        get
        {
            return m_neutrals;
        }
    }

    public List<TowerSiege> towerSiges
    {
        get
        {
            return m_towerSiges;
        }
    }

    public List<Agent> deadPlayerWariors
    {
        get
        {
            return m_deadPlayerWarriors;
        }
    }

	
	
	
	public Transform stoneMaskHolder {
		get {
            return m_stoneMaskHolder;
		}
	}

    public GPUInstancerDetailManager detailManager
    { 
        get
        {
            return m_detailManager;
        }
    }

    public bool isInstaBuild
    {
        get
        {
            return m_instaBuild;
        }
        set
        {
            m_instaBuild = value;
        }
    }

    public bool freeBuilding
    {
        get
        {
            return m_freeBuilding;
        }
        set
        {
            m_freeBuilding = value;
        }
    }

    public bool autoChangeDayNight
    {
        get
        {
            return m_autoChangeDayNight;
        }
        set
        {
            m_autoChangeDayNight = value;
        }
    }

    public bool controllEnemyUnits
    {
        get
        {
            return m_controllEnemyUnits;
        }
        set
        {
            m_controllEnemyUnits = value;
        }
    }

    public bool useCustomSunMoonAngle
    {
        get
        {
            return m_useCustomSunMoonAngle;
        }
        set
        {
            m_useCustomSunMoonAngle = value;
        }
    }

    public float customSunMoonAngle
    {
        get { return m_customSunMoonAngle; }
        // Applies the angle to SunAndMoon immediately; UpdateDayTime stops advancing while
        // useCustomSunMoonAngle is set.
        set { m_customSunMoonAngle = value; SunAndMoon.instance.SetDayNightTime(m_customSunMoonAngle); }
    }

    public bool disableInputAndGUI
    {
        get { return m_disableInputAndGUI; }
        set { m_disableInputAndGUI = value; MainGUI.instance.ShowIngameGUI(!m_disableInputAndGUI); }
    }

    public bool showCaptureArea
    {
        get { return m_showCaptureArea; }
        set { m_showCaptureArea = value; Map.instance.ShowCaptureArea(m_showCaptureArea); }
    }

    /// <summary>
    /// isDay is read again after the stats timer. If UpdateDayTime switches to night, the night
    /// handlers start on the next frame.
    /// </summary>
    public void UpdateGameCicle()
    {
        if (SunAndMoon.instance.isDay)
            UpdateCollecteResources();

        if (SunAndMoon.instance.isDay)
        {
            UpdateDayTime();
        }
        else
        {
            UpdateNightTime();
            UpdateClosingGates();
        }
    }

    public float currentDayTime
    {
        get { return m_currentDayTime; }
        // A plain write with no clamping or GUI refresh.
        set { m_currentDayTime = value; }
    }

    /// <summary>
    /// The counter resets to 0 instead of subtracting the interval, so any overshoot is lost: with
    /// an interval of 5 and an accumulated 5.02, the next cycle starts from 0.
    /// </summary>
    void UpdateCollecteResources()
    {
        m_currentCollectResourcesTime += Time.deltaTime;
        if (m_currentCollectResourcesTime >= m_collectResourcesTime)
        {
            m_currentCollectResourcesTime = 0;

            UpdateStats();
        }
    }

    public bool HaveNeutralsInCell(MapCell cell)
    {
        foreach(Neutral neutral in m_neutrals) {
            if (neutral.cell == cell)
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Advances the day clock unless auto day/night is off, handles the tutorial hold, updates the
	/// GUI and switches to night once the clock reaches the day length.
	/// </summary>
	void UpdateDayTime()
    {
        if (m_useCustomSunMoonAngle)
            return;

        if(m_autoChangeDayNight) {
            m_currentDayTime += Time.deltaTime;
        }

        const float TEST_time = 90;
        // With the tutorial on and under 90 s left, the clock is pinned at dayTime - 90 until
        // TutorialFood2 is completed and TutorialNight has started. Example: with dayTime 360,
        // reaching 271 elapsed (89 left) snaps the clock back to 270.
        if (m_dayTime - m_currentDayTime < TEST_time && TUTORIAL_ENABLED)
        {
            if(!TutorialFood2.COMPLETED || !TutorialNight.STARTED)
            {
                m_currentDayTime = m_dayTime - TEST_time;
            }
            if (!TutorialGUI.instance.inProgress && !TutorialNight.STARTED && TutorialFood2.COMPLETED)
            {
                TutorialGUI.instance.SetStage(new TutorialNight());
            }
        }

        // Passes the fraction of the day remaining and the seconds remaining: 90 of 360 elapsed
        // gives 0.75 and 270.
        MainGUI.instance.dayNightGUI.UpdateTime(1f - m_currentDayTime/m_dayTime, m_dayTime - m_currentDayTime);

        if (m_currentDayTime >= m_dayTime)
        {
            m_currentDayTime = 0;
            // NextPhase(true) enters night with enemy spawning; the day length is recomputed
            // afterwards from the current wave, ready for the next day.
            NextPhase(true);
			UpdateCurrDayTime();
        }
    }
	/// <summary>
	/// dayTime = base + sum over waves 2..wave of max(0, inc - 2(w-1)). Example: base 360, inc 60
	/// and wave 3 give 360 + 58 + 56 = 474; waves 31 and up add nothing; wave 1 or below leaves the
	/// base value.
	/// </summary>
	public void UpdateCurrDayTime()
	{
        m_dayTime = m_baseDayTime;
        for(int w = 2; w <= EnemyManager.instance.wave; w++) {
            m_dayTime += Mathf.Max(0, m_dayTimeInc - ((w-1) * 2));
        }
	
	}

    bool m_devFeatures;
    /// <summary>
    /// The setter raises onDevFeaturesChanged on every assignment, even when the value is
    /// unchanged.
    /// </summary>
    public bool devFeatures
    {
        get
        {
            return m_devFeatures;
        }
        set
        {
            m_devFeatures = value;
            onDevFeaturesChanged?.Invoke(m_devFeatures);
        }
    }

    public delegate void DevFeaturesChanged(bool val);
    public event DevFeaturesChanged onDevFeaturesChanged;

    /// <summary>
    /// val is the fraction of the phase already elapsed. By day the elapsed time becomes
    /// dayTime*val; by night the remaining time becomes nightTime*(1-val), so 0.25 with a 200 s
    /// night leaves 150. m_nightTime is set only when a night countdown starts.
    /// </summary>
    public void DBGSetPhaseTimePrc(float val)
    {
        if (SunAndMoon.instance.isDay)
        {
            m_currentDayTime = m_dayTime * val;
            MainGUI.instance.dayNightGUI.UpdateTime(1f - m_currentDayTime / m_dayTime, m_dayTime - m_currentDayTime);
        }
        else
        {

            m_currentNightTime = m_nightTime * (1f -  val);
            MainGUI.instance.dayNightGUI.UpdateTime(m_currentNightTime / m_nightTime, m_currentNightTime);
        }
    }

    /// <summary>
    /// Night runs in two stages: until all armies are spawned the GUI shows night with a 60/60
    /// placeholder, then a countdown of EnemyManager.GetNightTime seconds runs. At zero, every
    /// remaining ORCS agent takes max-health damage. This method never switches back to day itself.
    /// </summary>
    void UpdateNightTime()
    {
        if(Map.instance.GetMainTarget() == null) {
            return;
        }

        if (!m_autoChangeDayNight)
        {
            return;
        }

        if (m_nightEnding)
        {
            m_currentNightTime -= Time.deltaTime;
            MainGUI.instance.dayNightGUI.UpdateTime(m_currentNightTime/ m_nightTime, m_currentNightTime);

            if (m_currentNightTime <= 0)
            {
				m_currentNightTime = 0;
                m_nightEnding = false;
                // Works on a separate snapshot list, so damage that changes m_agents cannot
                // disturb this loop.
                List<Agent> enemies = GetAllEnemies();
                while(enemies.Count > 0) {
                    enemies[0].TakeDamage(new DamageData(enemies[0].maxHealth));
                    enemies.RemoveAt(0);
                }
            }
        }
        else
        {
            if (EnemyManager.instance.allArmiesSpawned)
            {
                MainGUI.instance.dayNightGUI.Night();
                m_nightEnding = true;
                m_nightTime = EnemyManager.instance.GetNightTime();
                m_currentNightTime = m_nightTime;
            }
            else if(MainGUI.instance.dayNightGUI.animState != DayNightGUI.AnimState.NIGHT)
            {
                MainGUI.instance.dayNightGUI.Night();
                MainGUI.instance.dayNightGUI.UpdateTime(60, 60);
            }
        }
    }

    /// <summary>
    /// While the gates stay open during the night, Map.OnNightBegin is called once per
    /// m_timeToCloseGates seconds; NextPhase resets the timer when day begins.
    /// </summary>
    void UpdateClosingGates()
    {
        if (!Map.instance.gatesOpened)
            return;

        m_currentTimeToCloseGates += Time.deltaTime;
        if(m_currentTimeToCloseGates >= m_timeToCloseGates)
        {
            m_currentTimeToCloseGates = 0;
            Map.instance.OnNightBegin();
        }
    }

    /// <summary>
    /// When leaving night, kills all ORCS agents first; passes false, so no enemies spawn when
    /// entering night this way.
    /// </summary>
    public void DBGNextPhase()
    {
        if(!SunAndMoon.instance.isDay)
        {
            KillAllEnemies();
        }
        NextPhase(false);
    }

    /// <summary>
    /// SunAndMoon flips first, so isDay below already reflects the new phase. Day resets the night
    /// state and asks EnemyManager to prepare the next night and check for a win. Night zeroes the
    /// day clock, sends workers home, removes unplaced buildings and ghosts, and spawns enemies
    /// only when withEnemy is set.
    /// </summary>
    public void NextPhase(bool withEnemy)
    {
        SunAndMoon.instance.NextPhase();
        
        if (SunAndMoon.instance.isDay)
        {
            WorkerManager.instance.ReturnToWork();
            MainGUI.instance.DayGUI();
            Map.instance.OnDayBegin();
            m_currentNightTime = 0f;
            m_nightEnding = false;
            m_currentTimeToCloseGates = 0;
            EnemyManager.instance.PrepareNextNight();
            EnemyManager.instance.CheckGameWin();

            ModifiedTerrainCam.instance.UpdateTerrainAfterRender();
            ModifiedTerrainCam.instance.EnableCam();

        }
        else
        {
            m_currentDayTime = 0;
            WorkerManager.instance.GoToHome();
            MainGUI.instance.NightGUI();
            Map.instance.DestroyNotPlacedBuilding();
            Map.instance.DestroyTowerOrGateGhost();
            if (withEnemy)
            {
				EnemyManager.instance.TrySpawnEnemy();
            }
            InfoWindow.instance.HideInfo();
        }

        onPhaseChanged?.Invoke();

        MusicManager.instance.StartTransition();
        AllAnimalsSleep(!SunAndMoon.instance.isDay);
    }

    /// <summary>
    /// Acts only when the position's queue is empty. Among agents whose wall path has this position
    /// next, the one with the highest currentPosId locks it, and ties keep the first found.
    /// Example: ids 0 and 3 pick 3; a lone candidate with id 0 locks nothing, because maxDistance
    /// must exceed 0.
    /// </summary>
    public void CheckIfAnyAgentNeedsOnWallPosition(CharacterWallPosition cwPosition)
    {
        if (cwPosition.agentsQueue.Count > 0)
            return;
        float maxDistance = -1;
        Agent agentForMaxDistance = null;
        foreach (Agent agent in m_agents)
        {
            if (agent.useOnWallPath && agent.onWallPath.IsPositionNext(cwPosition))
            {
                float dist = agent.onWallPath.currentPosId;
                if (maxDistance == -1 || dist > maxDistance)
                {
                    agentForMaxDistance = agent;
                    maxDistance = dist;
                }
            }
        }
        if (maxDistance > 0)
        {
            agentForMaxDistance.onWallPath.LockPositionForMyAgent(cwPosition);
        }
    }

    /// <summary>
    /// God mode and minimal-damage flags are cleared so the max-health hit lands. i steps back
    /// after each kill so that, if the kill removes the agent from m_agents, the agent shifted into
    /// index i is not skipped.
    /// </summary>
    public void KillAllEnemies()
    {
        for (int i = 0; i < m_agents.Count; i++)
        {
            Agent p = m_agents[i];

            if (p.faction == Factions.ORCS)
            {
                p.godMode = false;
                p.takesMinimalDamage = false;
                p.TakeDamage(new DamageData(p.maxHealth));
                i--;
            }
        }
    }

    /// <summary>
    /// Same scheme as KillAllEnemies, applied to workers of any faction.
    /// </summary>
    public void KillAllWorkers()
    {
        for (int i = 0; i < m_agents.Count; i++)
        {
            Agent p = m_agents[i];

            if (p.isWorker)
            {
                p.godMode = false;
                p.takesMinimalDamage = false;
                p.TakeDamage(new DamageData(p.maxHealth));
                i--;
            }
        }
    }

    /// <summary>
    /// Searches live agents first and dead player warriors only when includeDead is set; returns
    /// the first id match or null.
    /// </summary>
    public Agent GetAgentById(int id, bool includeDead = false)
    {
        foreach (Agent agent in m_agents)
        {
            if (agent.id == id)
                return agent;
        }
        if (includeDead)
        {
            foreach (Agent deadAgent in m_deadPlayerWarriors)
            {
                if (deadAgent.id == id)
                    return deadAgent;
            }
        }
        return null;
    }

    /// <summary>
    /// Disables the main camera and the captured-area object, points GPU instancing at the cutscene
    /// camera, and registers timed events on the ghost dolly cart mover.
    /// </summary>
    void StartCutscene()
    {
        GameObject.Find("Camera").GetComponent<Camera>().enabled = false;
        GameObject.Find("Map/capturedArea").SetActive(false);
        m_cutsceneCity.SetActive(true);
        GPUInstancerAPI.SetCamera(m_cutscene.transform.Find("CSCamera").GetComponent<Camera>());
        m_cutscene.gameObject.SetActive(true);
        TrailerGhost ghost = GameObject.Find("Ghost DollyCart").GetComponent<TrailerGhost>();
        TrailerGameName titleName = GameObject.Find("name_of_game").GetComponent<TrailerGameName>();
        GameObject.Find("Ghost DollyCart").GetComponent<TrailerDollyCartMover>().AddEvent(ghost.MoveCloser, 0.8f);
        GameObject.Find("Ghost DollyCart").GetComponent<TrailerDollyCartMover>().AddEvent(titleName.Show, 1f);
        GameObject.Find("Ghost DollyCart").GetComponent<TrailerDollyCartMover>().AddEvent(ghost.HideGhost, 1f);
    }

    /// <summary>
    /// Sets the main-menu flags before loading, so the next Start sees IN_MAIN_MENU and keeps the
    /// tutorial off.
    /// </summary>
    public static void LoadMainMenu()
    {
        IN_MAIN_MENU_LOAD = true;
        IN_MAIN_MENU = true;
		TutorialGUI.instance?.ResetTutorialFlags();
        Load("mm");
    }

    /// <summary>
    /// Refuses to run while a load is already in progress, and nothing here clears that flag.
    /// timeScale persists across scene loads, so it is reset to 1 here; the save name is stored
    /// statically for the reloaded scene to read.
    /// </summary>
    public static void Load(string saveName)
    {
        if(IN_SAVE_LOAD_GAME)
        {
            Debug.LogError("Game is in IN_SAVE_LOAD_GAME already!");
            return;
        }
        Time.timeScale = 1f;
        IN_SAVE_LOAD_GAME = true;
        IN_SCENE_LOAD = true;
        IN_SAVE_LOAD_NEW_SCENE = false;
        loadingSaveName = saveName;
        SceneManager.LoadScene("Game", LoadSceneMode.Single);
    }

    /// <summary>
    /// Find returns the first ORCS agent or null, and Unity's object-to-bool conversion turns that
    /// into the result; alive state is not checked.
    /// </summary>
    public bool HaveAliveEnemies()
    {
        if(m_agents.Find(delegate (Agent agent)
        {
            return agent.faction == Factions.ORCS;
        })) {
            return true;
        }
        return false;
    }

    public bool HaveAlivePlayerWarriors()
    {
        int count = AlivePlayerWarriors();
        return count > 0;
    }

    /// <summary>
    /// Counts non-worker player agents in the live list only; warriors moved to the dead list are
    /// not counted.
    /// </summary>
    public int AlivePlayerWarriors()
    {
        int count = 0;
        foreach (Agent agent in m_agents)
        {
            if (agent.faction == Factions.PLAYER && agent.agentType != AgentType.WORKER)
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// Only agents on WALLS are tested. A cheap circle check using the squared half-diagonal comes
    /// first, then an exact box check in building-local space. Example: combat sizes 4 and 6 give a
    /// squared radius of 4 + 9 = 13.
    /// </summary>
    public bool AnyAgentIntersectWithBuilding(BaseBuilding building)
    {
        float size = Mathf.Pow(building.m_combatSizeX / 2f, 2) + Mathf.Pow(building.m_combatSizeZ / 2f, 2);
        foreach (Agent agent in m_agents)
        {
            if (agent.surfaceType == SurfaceType.WALLS)
            {
                if ((HandyFunctions.XYZtoXY(building.position) - HandyFunctions.XYZtoXY(agent.position)).sqrMagnitude < size)
                {
                    Vector3 pos = building.transform.InverseTransformPoint(agent.position);
                    if (Mathf.Abs(pos.x) < building.m_combatSizeX / 2f && Mathf.Abs(pos.z) < building.m_combatSizeZ / 2f)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Frees the wall position for any agent standing on it, and also drops it as a final target
    /// when that agent's wall path is not yet set.
    /// </summary>
    public void ResetCharacterWallPositionForAgent(CharacterWallPosition pos)
    {
        foreach (Agent agent in m_agents)
        {
            if (agent.onWallPosition == pos)
            {
                agent.ResetCharacterWallPosition();
            }
            if (agent.finalTargetWallPosition == pos && !agent.onWallPath.pathSet)
            {
                agent.SetFinalTargetPosition(null);
            }
        }
    }

    public void ResetFinalTargetWallPositionForAgent(CharacterWallPosition pos)
    {
        foreach (Agent agent in m_agents)
        {
            if (agent.finalTargetWallPosition == pos && !agent.onWallPath.pathSet)
            {
                agent.SetFinalTargetPosition(null);
            }
        }
    }

    public void PerformanceTest()
    {
        foreach (Agent agent in m_agents)
        {
        }
    }

    public void MainMenuCinematics()
    {
        m_cameraHolder.SetActive(false);
        GameObject cinematicsParent = Instantiate(m_mainMenuCinematics_prefab);
        Camera camera = cinematicsParent.transform.GetComponentInChildren<Camera>();
    }

    /// <summary>
    /// Points the crowd, prefab and detail instancing managers at the same camera.
    /// </summary>
    public void ChangeGPUIManagersCamera(Camera cam)
    {
        m_crowdManager.cameraData.mainCamera = cam;
        m_prefabManager.cameraData.mainCamera = cam;
        m_detailManager.cameraData.mainCamera = cam;
    }

    /// <summary>
    /// Stores the level in PlayerPrefs before applying it, so LoadGraphicsQualityFromPlayerPrefs
    /// restores it on the next start.
    /// </summary>
    public static void SetQuality(int value)
    {
        PlayerPrefs.SetInt("GAME_QUALITY_SAVE_NAME", value);
        QualitySettings.SetQualityLevel(value);
    }

    public static void LoadGraphicsQualityFromPlayerPrefs()
    {
        // Uses quality index 3 when no level has been saved.
        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("GAME_QUALITY_SAVE_NAME", 3));
    }

    /// <summary>
    /// Reference count of attackers assigned to each object. Add increments, RemoveAssignAsEnemy
    /// decrements and drops the key at zero, RemoveFromAssigns drops it outright, and unknown keys
    /// read as 0. Example: two adds and one remove leave 1.
    /// </summary>
    public void AddAssignAsEnemy(AliveObject agent)
    {
        if (m_assignsAsEnemy.ContainsKey(agent))
        {
            m_assignsAsEnemy[agent]++;
        }
        else
        {
            m_assignsAsEnemy.Add(agent, 1);
        }
    }

    public void RemoveAssignAsEnemy(AliveObject agent)
    {
        if (m_assignsAsEnemy.ContainsKey(agent))
        {
            m_assignsAsEnemy[agent]--;
            if (m_assignsAsEnemy[agent] == 0)
            {
                m_assignsAsEnemy.Remove(agent);
            }
        }
    }

    public void RemoveFromAssigns(AliveObject agent)
    {
        if (m_assignsAsEnemy.ContainsKey(agent))
        {
            m_assignsAsEnemy.Remove(agent);
        }
    }

    public int AssignsAsEnemy(AliveObject agent)
    {
        if(!m_assignsAsEnemy.ContainsKey(agent)) {
            return 0;
        }
        else
        {
            return m_assignsAsEnemy[agent];
        }
    }

    /// <summary>
    /// Public, so direct writes bypass the drop-at-zero rule kept by RemoveAssignAsEnemy.
    /// </summary>
    public Dictionary<AliveObject, int> m_assignsAsEnemy = new Dictionary<AliveObject, int>();

    int m_lastDebugMoodVal;

    #region TEST
    public float TEST_FLOAT;
    #endregion
}
