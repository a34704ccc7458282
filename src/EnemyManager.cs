/*
 * Plans and runs enemy night attacks. It picks the map cells that enemies attack from, turns the
 * wave number into a danger budget, and builds EnemyArmy objects that Update advances until each
 * has created all its lines. A TrySpawnEnemy request is held until the gates are shut and graph
 * updates finish. Then both hidden siege agents search for walls, and only when both report
 * PATH_FOUND does SpawnEnemies split the danger across the attack cells. The start cell is chosen
 * after castle placement, in each PrepareNextNight, or on a load without a saved cell. The choice
 * waits while PathToPlayerArea searches are still running.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using System.Linq;
using System;

public class EnemyManager : MonoBehaviour
{
    public delegate void OnAttackCellFound();
    public event OnAttackCellFound onAttackCellFound;

    /// <summary>
    /// Singleton, assigned only in Init, so instance is null until Init has run.
    /// </summary>
    static EnemyManager m_instance = null;
    
    [SerializeField]
    private bool m_spawnEnemy = false;
    [SerializeField]
    private int m_maxEnemies = 10;
    [SerializeField]
    private EnemyArmyData m_testGroup = null;
    [SerializeField]
    private EnemyManagerAgent m_hidenSiegeTowerAgent = null;
    [SerializeField]
    private EnemyManagerAgent m_hidenSiegeLadderAgent = null;
    [SerializeField]
    private List<EnemyLineData> m_linesData = new List<EnemyLineData>();
    [SerializeField]
    private List<EnemySpawnRules> m_enemyRules = new List<EnemySpawnRules>();
    [SerializeField]
    private List<GameObject> m_enemyAgents = new List<GameObject>();

    [Space(10), SerializeField]
    private float m_radius = 80;
    [SerializeField]
    private bool useDebugAngle = false;
    [SerializeField]
    private float debugAngle = 90.0f;
    [SerializeField]
    private float m_baseWaveDanger = 20.0f;
    [SerializeField]
    private float m_waveDanger = 20.0f;

    [SerializeField]
    private Material m_borderFogMaterial = null;

    private List<GameObject> m_spawnedSquads = new List<GameObject>();
    private Vector3 m_spawnPos;
    [SerializeField]
    private float m_armySpeedWithSiege = 1.0f;
    [SerializeField]
    private Transform m_helperTransform = null;
    [SerializeField]
    private GameObject m_enemyDirrection = null;
    [SerializeField]
    private GameObject m_targetForAttack = null;

    [SerializeField]
    private float m_nextAttackAngle = 0;
    [Space(10)]
    private int m_minPathDistanceToPlayerArea = 2;
    [SerializeField]
    private float m_changeRateWaveCount = 5.0f;

    /// <summary>
    /// Set while the current spawn is a temporary wave, so that FindDanger restores
    /// m_cachedWaveDanger instead of using the wave formula.
    /// </summary>
    private bool m_tempWave = false;
    /// <summary>
    /// Danger of the regular wave, saved before a temporary wave overwrites m_waveDanger.
    /// </summary>
    private float m_cachedWaveDanger;

    [SerializeField]
    private int m_wave = 1;
    [SerializeField]
    private int m_maxWave = -1;
    /// <summary>
    /// Seconds spent at night with no enemies alive; only PrepareNextNight resets it.
    /// </summary>
    private float m_currEndNightTime = 0.0f;
    /// <summary>
    /// Seconds of such a quiet night before UpdateCheckEnemies advances the phase.
    /// </summary>
    private float m_maxEndNightDelay = 5.0f;
    /// <summary>
    /// Global flag that Update sets each frame from whether any army remains.
    /// </summary>
    public static bool IN_ENEMY_ARMY_SPAWN_PROCESS = false;
    /// <summary>
    /// Seconds since the last SpawnEnemies call; it only grows while armies remain.
    /// </summary>
    public static float ARMY_SPAWN_FINISH_TIME = 0;

    /// <summary>
    /// Armies still being created; Update destroys and removes each one once AllLineCreated reports
    /// true.
    /// </summary>
    private List<EnemyArmy> m_armies = new List<EnemyArmy>();
    /// <summary>
    /// First stage of a spawn request: TrySpawnEnemy sets it, and UpdateCreateEnemies clears it
    /// once the gates are shut and graph updates are done.
    /// </summary>
    private bool m_waitGatesClosed = false;
    /// <summary>
    /// Second stage: waiting for both hidden siege agents to find their paths before spawning.
    /// </summary>
    private bool m_inEnemiesCreating = false;
    private bool m_armiesCreated = false;
    private bool m_needNeighborCellAsStartCell = false;
    private bool m_waitPathToArea = false;
    /// <summary>
    /// Danger and temp-wave flag kept from TrySpawnEnemy until the deferred SpawnEnemies call.
    /// </summary>
    private float m_cachedDanger = 0;
    private bool m_cachedTempWave = false;
    private Vector3 m_nextSpawnPos = Vector3.zero;
    /// <summary>
    /// Set when a start-cell search was asked for while path searches were still running.
    /// </summary>
    private bool m_needFindStartCell = false;
    /// <summary>
    /// Index 0 is the start cell; further entries are adjacent cells added when the danger needs
    /// more than one. Every entry is kept blocked for attackers.
    /// </summary>
    private List<MapCell> m_attackCells = new List<MapCell>();

    private float m_dangerMul = 1.0f;
    /// <summary>
    /// Steps from each candidate neighbour to the start cell; stays 0 until that neighbour's path
    /// callback arrives.
    /// </summary>
    private Dictionary<MapCell, int> m_distToNeighborCell = new Dictionary<MapCell, int>();
    /// <summary>
    /// Count of neighbour path callbacks received; FindAddAttackCells runs when it equals the
    /// dictionary size.
    /// </summary>
    private int m_pathFinished = 0;

    private void Start()
    {
        Map.instance.onCastlePlaced += OnCastlePlace;
    }

    void OnCastlePlace()
    {
        StartFindStartCell();
    }

    private void OnCaptureAreaIncreased(MapCell cell)
    {
        
    }

    /// <summary>
    /// UpdateSettings must come before FindDanger, because the danger formula multiplies by
    /// m_dangerMul.
    /// </summary>
    public void Init()
    {
        m_instance = this;
        UpdateSettings();
        FindDanger();
    }

    public void UpdateSettings()
    {
        // -1 marks an unlimited game, and CheckGameWin skips the win test for it.
        switch (NewGameSettings.s_currentGameSettings.duration)
        {
            case GameDurationSetting.GD_10_DAYS: m_maxWave = 10; break;
            case GameDurationSetting.GD_15_DAYS: m_maxWave = 15; break;
            case GameDurationSetting.GD_20_DAYS: m_maxWave = 20; break;
            case GameDurationSetting.GD_25_DAYS: m_maxWave = 25; break;
            case GameDurationSetting.GD_30_DAYS: m_maxWave = 30; break;
            case GameDurationSetting.DEMO_5_DAYS: m_maxWave = 5; break;
            case GameDurationSetting.GD_UNLIMITED_DAYS: m_maxWave = -1; break;
        }

        // Scales every wave's danger; a difficulty not listed keeps the previous multiplier, which
        // starts at 1.
        switch (NewGameSettings.s_currentGameSettings.combatDifficulty)
        {
            case CombatDifficulty.HAPPY_SHEEP: m_dangerMul = 0.125f; break;
            case CombatDifficulty.VILLAGER: m_dangerMul = 0.25f; break;
            case CombatDifficulty.RECRUIT: m_dangerMul = 0.5f; break;
            case CombatDifficulty.KNIGHT: m_dangerMul = 0.75f; break;
            case CombatDifficulty.VETERAN: m_dangerMul = 1.0f; break;
            case CombatDifficulty.HERO: m_dangerMul = 1.5f; break;
            case CombatDifficulty.KING: m_dangerMul = 2.0f; break;
            case CombatDifficulty.DIVINITY: m_dangerMul = 3.0f; break;
        }
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }
    public static EnemyManager instance
    {
        get { return m_instance; }
    }

    private void Update()
    {
        if (Game.IN_MAIN_MENU)
        {
            return;
        }

        // Stepping i back after a removal keeps the army that shifts into slot i from being
        // skipped.
        for (int i = 0; i < m_armies.Count; i++)
        {
            m_armies[i].Update();
            if (m_armies[i].AllLineCreated())
            {
                RemoveArmy(m_armies[i]);
                --i;
            }
        }

        // The flag is computed after finished armies are removed, so it drops on the same frame
        // the last army finishes.
        IN_ENEMY_ARMY_SPAWN_PROCESS = m_armies.Count != 0;
        if (IN_ENEMY_ARMY_SPAWN_PROCESS)
        {
            ARMY_SPAWN_FINISH_TIME += Time.deltaTime;
        }

        for (int i = 0; i < m_armies.Count; i++)
        {
            if (!m_armies[i].AllLineCreated())
                m_armies[i].Update();
        }

        // Each frame this checks for the end of a quiet night, then moves a pending spawn forward,
        // then runs a deferred start-cell search.
        UpdateCheckEnemies();

        UpdateCreateEnemies();

        UpdateFindStartCell();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, radius);

        if (useDebugAngle)
        {
            Gizmos.color = Color.green;
            // debugAngle is in degrees; 90 becomes π/2, and this overwrites m_nextAttackAngle so
            // the ray shows that direction.
            m_nextAttackAngle = ((debugAngle / 180) * Mathf.PI);
        }

        // The ray lies in the XZ plane, at angle 0 along +X, with length radius.
        Gizmos.DrawRay(transform.position, new Vector3(Mathf.Cos(m_nextAttackAngle), 0, Mathf.Sin(m_nextAttackAngle))*radius);
    }

    void OnDrawGizmos()
    {
        m_armies.ForEach(x => x.DrawGizmos());
    }

    /// <summary>
    /// While PathToPlayerArea searches are unfinished the search is only flagged;
    /// UpdateFindStartCell runs it on the first frame all of them finish.
    /// </summary>
    public void StartFindStartCell()
    {
        if (PathToPlayerArea.IsAllSearchingComplited())
        {
            FindStartCell();
        }
        else
        {
            m_needFindStartCell = true;
        }
    }

    void UpdateCreateEnemies()
    {
        // Siege paths are searched only once the gates are shut and the pathfinding graph is up to
        // date.
        if (m_waitGatesClosed && !Map.instance.gatesOpened && GraphUpdater.allUpdatesCompleted)
        {
            m_waitGatesClosed = false;
            // Without an attack cell (no start cell was found) no enemies are created.
            m_inEnemiesCreating = m_attackCells.Count > 0;
            if (m_inEnemiesCreating)
                FindTowerLadderPath();
        }

        // Spawning waits until both the ladder agent and the tower agent have found a path.
        if (m_inEnemiesCreating && m_hidenSiegeLadderAgent.HaveCondition(Conditions.PATH_FOUND) && m_hidenSiegeTowerAgent.HaveCondition(Conditions.PATH_FOUND))
        {
            m_inEnemiesCreating = false;
            SpawnEnemies(m_cachedDanger, m_cachedTempWave);
        }
    }

    void UpdateFindStartCell()
    {
        if (m_needFindStartCell && PathToPlayerArea.IsAllSearchingComplited())
        {
            m_waitPathToArea = false;
            m_needFindStartCell = false;
            FindStartCell();
        }
    }

    void UpdateCheckEnemies()
    {
        // Quiet time builds up only at night with automatic day/night on, no pending spawn and no
        // enemies alive.
        if (!SunAndMoon.instance.isDay && Game.instance.autoChangeDayNight && !waitSpawnEnemy && !Game.instance.HaveAliveEnemies())
        {
            m_currEndNightTime += Time.deltaTime;
            // Because the timer is reset only in PrepareNextNight, the phase advances once more
            // than 5 seconds of such time have built up during the night.
            if (m_currEndNightTime > m_maxEndNightDelay)
            {
                Game.instance.NextPhase(false);

                if (Game.TUTORIAL_ENABLED && !TutorialCombat.STARTED)
                {
                    TutorialGUI.instance.SetStage(new TutorialCombat());
                }
            }
        }
    }

    public void CheckGameWin()
    {
        // m_wave has gone past the last wave, for example wave 11 in a 10-day game.
        if(m_maxWave != -1 && m_wave > m_maxWave)
        {
            TutorialGUI.instance.SetStage(new TutorialGameWin());
        }
    }

    /// <summary>
    /// Advances to the next wave, clears the quiet-night timer and any armies, recomputes the
    /// danger and picks a new start cell.
    /// </summary>
    public void PrepareNextNight()
    {
        m_wave++;
        m_currEndNightTime = 0.0f;
        ClearArmies();
        FindDanger();
        StartFindStartCell();

        Debug.Log("wave >>> "+m_wave);
        Debug.Log("danger >>> " + m_waveDanger);
    }

    private void FindDanger()
    {
        m_waveDanger = GetWaveDanger(m_wave);

        // After a temporary wave, the regular danger saved by SpawnEnemies replaces the formula
        // value.
        if (m_tempWave)
        {
            m_waveDanger = m_cachedWaveDanger;
        }
    }

    void FindStartCell()
    {
        List<PathToPlayerArea> pathsWithDist = PathToPlayerArea.GetPathsWithDist(minPathDistanceToPlayerArea);
        // Fewer than 3 candidates at the minimum distance also brings in those at one step more,
        // to widen the choice.
        if(pathsWithDist.Count < 3)
        {
            pathsWithDist.AddRange(PathToPlayerArea.GetPathsWithDist(minPathDistanceToPlayerArea + 1));
        }

        // When no path qualifies, any blocked cell marked as a possible spawner is used instead.
        // If none exists, no start cell is chosen.
        if (pathsWithDist.Count == 0)
        {
            var blockedCells = Map.instance.GetBlockedCells();
            foreach (var s in blockedCells)
            {
                PathToPlayerArea path = s.GetComponent<PathToPlayerArea>();
                if (path.canBeEnemySpawner)
                {
                    pathsWithDist.Add(path);
                }
            }
        }

        if (pathsWithDist.Count == 0)
        {
            return;
        }

        MapCell randomCell = null;
        // The draw is repeated up to 20 times to avoid the previous start cell. With a single
        // candidate, that cell is kept after 20 tries.
        int failsafe = 20;
        do
        {
            randomCell = pathsWithDist[UnityEngine.Random.Range(0, pathsWithDist.Count)].cell;
            failsafe--;
        }
        while (m_attackCells.Count > 0 && randomCell == m_attackCells[0] && failsafe > 0);
        SetStartCell(randomCell);

        // Extra attack cells are only requested here. FindAddAttackCells adds them later from the
        // path callbacks, so onAttackCellFound fires while only the start cell is set.
        if (NeedCell() > 1)
        {
            FindDistanceToNeighborsCell();
        }

        if(onAttackCellFound != null)
        {
            onAttackCellFound();
        }

    }

    public float GetWaveDanger(int wave)
    {
        // For example, base 20, wave 1 and multiplier 1 give sqrt(1000) ≈ 31.62 plus 20^1.55/200 ≈
        // 0.52, so about 32.1.
        return (Mathf.Sqrt(m_baseWaveDanger * wave * 50) + Mathf.Pow(wave * m_baseWaveDanger, 1.55f) / 200) * m_dangerMul;
    }


    /// <summary>
    /// True as soon as any one neighbour of cell belongs to the captured area.
    /// </summary>
    private bool NeighborInCupturedArea(MapCell cell)
    {
        foreach (var s in cell.neighbors)
        {
            if (Map.instance.capturedArea.HaveCell(s as MapCell))
                return true;
        }
        return false;
    }

    public void UpdateEnemyDirrectionHelperAngle(float angle)
    {
        // Both rotate about Y by the negated angle; the helper is turned a further -90 degrees.
        m_enemyDirrection.transform.eulerAngles = new Vector3(0, -angle, 0);
        m_helperTransform.transform.eulerAngles = new Vector3(0, -angle - 90, 0);
    }

    public void UpdateEnemyDirrectionSize(float size)
    {
        m_enemyDirrection.transform.localScale = new Vector3(size, 1, 1);
    }

    /// <summary>
    /// Builds one army at the start cell with the full wave danger, ignoring extra attack cells, so
    /// at least one attack cell must exist. Armies built from the given data are flagged
    /// m_debugSpawn; without data the serialized group is used.
    /// </summary>
    public void SpawnEnemies(EnemyArmyData data = null)
    {
        ClearArmies();

        EnemyArmyInCell army = new EnemyArmyInCell(m_attackCells[0], m_waveDanger);
        m_armies.Add(army);


        if (data)
        {
            m_armies.ForEach(x => ((EnemyArmyInCell)x).m_debugSpawn = true);
            m_armies.ForEach(x => x.Create(data));
        }
        else
        {
            m_armies.ForEach(x => x.Create(enemyLineGroup));
        }
    }

    public void TrySpawnEnemy()
    {
        TrySpawnEnemy(m_waveDanger);
    }

    /// <summary>
    /// Only records the request; UpdateCreateEnemies carries out the spawn over later frames.
    /// </summary>
    public void TrySpawnEnemy(float danger, bool tempWave = false)
    {
        m_waitGatesClosed = true;
        m_cachedDanger = danger;
        m_cachedTempWave = tempWave;
    }

    private void FindTowerLadderPath()
    {
        // Both agents search from the start cell, and their PATH_FOUND conditions decide when the
        // spawn goes ahead.
        hidenSiegeTowerAgent.TryFindWalls(m_attackCells[0].position);
        hidenSiegeLadderAgent.TryFindWalls(m_attackCells[0].position);
    }

    public void SpawnEnemies(float danger, bool tempWave = false)
    {
        ClearArmies();

        // For a temporary wave the current danger is saved, so FindDanger can restore it. The
        // given danger then replaces m_waveDanger, and later danger queries see that value.
        m_tempWave = tempWave;
        if (m_tempWave)
        {
            m_cachedWaveDanger = m_waveDanger;
        }

        m_waveDanger = danger;

        SpawnArmy();

        IN_ENEMY_ARMY_SPAWN_PROCESS = true;
        ARMY_SPAWN_FINISH_TIME = 0;
    }

    private void FindDistanceToNeighborsCell()
    {
        m_pathFinished = 0;
        m_distToNeighborCell.Clear();
        // Prefers neighbours at least the minimum path length away, and falls back to length 1. An
        // empty list gives no callbacks and no extra cells.
        List<PathToPlayerArea> cellNeighbours = GetCellNeighboursForAttack(m_attackCells[0], minPathDistanceToPlayerArea);
        if (cellNeighbours.Count == 0)
        {
            cellNeighbours = GetCellNeighboursForAttack(m_attackCells[0], 1);
        }

        for (int i = 0; i < cellNeighbours.Count; ++i)
        {
            cellNeighbours[i].CalculatePathToCell(m_attackCells[0]);
            // Each neighbour gets its own path search to the start cell, and its dictionary entry
            // stays 0 until the callback fills it.
            cellNeighbours[i].onPathToChellFound += OnPathToCellFound;
            m_distToNeighborCell.Add(cellNeighbours[i].GetComponent<MapCell>(), 0);
        }
    }

    public List<PathToPlayerArea> GetCellNeighboursForAttack(MapCell cell, int maxDistToPlayerArea)
    {
        List<PathToPlayerArea> pathList = new List<PathToPlayerArea>();
        List<WallCreator> neighbors = cell.neighbors;
        for (int i = 0; i < neighbors.Count; ++i)
        {
            PathToPlayerArea path = neighbors[i].GetComponent<PathToPlayerArea>();
            // Keeps neighbours that may spawn enemies and whose pathLength is at least the given
            // value.
            if (path.canBeEnemySpawner && path.pathLength >= maxDistToPlayerArea)
            {
                pathList.Add(path);
            }
        }

        return pathList;
    }

    private void OnPathToCellFound(List<MapCell> path)
    {
        path[0].GetComponent<PathToPlayerArea>().onPathToChellFound -= OnPathToCellFound;
        // path[0] is the neighbour the search started from. The step count is Count - 1, so a
        // two-cell path gives 1.
        m_distToNeighborCell[path[0]] = path.Count - 1;
        ++m_pathFinished;
        if (m_distToNeighborCell.Count == m_pathFinished)
        {
            FindAddAttackCells();
        }
    }

    private void FindAddAttackCells()
    {
        List<MapCell> validCells = new List<MapCell>();
        foreach (var s in m_distToNeighborCell)
        {
            // Only neighbours one step from the start cell can be added.
            if (s.Value == 1)
            {
                validCells.Add(s.Key);
            }
        }

        // For example, NeedCell 3 with only one valid cell gives min(3, 2) = 2, so one extra cell
        // is added. The lower bound of 1 stops NeedCell 0 from adding any.
        int needCellCount = Mathf.Min(NeedCell(), validCells.Count + 1);
        needCellCount = Mathf.Max(needCellCount, 1);
        for (int i = 0; i < needCellCount - 1; ++i)
        {
            int randCell = UnityEngine.Random.Range(0, validCells.Count);
            m_attackCells.Add(validCells[randCell]);
            // Each chosen cell is blocked and removed from the pool, so no cell is picked twice.
            validCells[randCell].BlockAttackers(true);
            validCells.RemoveAt(randCell);
        }
    }

    void SpawnArmy()
    {
        foreach (var s in m_attackCells)
        {
            // Danger is split evenly, so 6000 across 2 cells gives 3000 per army.
            AddArmyInCell(s, m_waveDanger / m_attackCells.Count);
        }

        m_armies.ForEach(x => x.Create(0, 0));
    }

    void SetStartCell(MapCell cell)
    {
        // Unblocks the previous attack cells before replacing them with the single new start cell.
        foreach (var s in m_attackCells)
        {
            s.BlockAttackers(false);
        }

        m_attackCells.Clear();
        m_attackCells.Add(cell);
        m_attackCells[0].BlockAttackers(true);
    }

    int NeedCell()
    {
        // Rounds up per 3000 danger, capped at 3: 4500 gives 2, 10000 gives 3, and 0 gives 0.
        var cell = Mathf.CeilToInt(m_waveDanger / 3000);
        return cell <= 3 ? cell : 3;
    }

    void AddArmyInCell(MapCell cell, float danger)
    {
        EnemyArmyInCell army = new EnemyArmyInCell(cell, danger);
        m_armies.Add(army);
    }

    private void ClearArmies()
    {
        // RemoveArmy shrinks the list, so slot 0 is taken again until the list is empty.
        while (m_armies.Count > 0)
        {
            RemoveArmy(m_armies[0]);
        }
    }

    public EnemyLineData GetLineData(AgentType type)
    {
        // Returns an Instantiate copy of the matching entry, so changes made by the caller leave
        // the serialized entry as it was.
        return Instantiate(m_linesData.Find(x => x.enemyType == type));
    }

    public List<EnemySpawnRules> GetRules(params AgentType[] types)
    {
        List<EnemySpawnRules> rules = new List<EnemySpawnRules>();

        for (int i = 0; i < types.Length; ++i)
        {
            rules.Add(GetRule(types[i]));
        }

        return rules;
    }

    public EnemySpawnRules GetRule(AgentType agent)
    {
        // First rule with that agent type; List.Find returns null if there is none.
        return m_enemyRules.Find(x => x.type == agent);
    }

    public List<EnemySpawnRules> GetPossibleEnemyRules(Vector3 pos)
    {
        // Keeps rules whose minimum danger the current wave reaches, then drops ladders and towers
        // when their hidden agent has no enemy building.
        List<EnemySpawnRules> rules = m_enemyRules.FindAll(x => x.minWaveDanger <= m_waveDanger);

        if (!hidenSiegeLadderAgent.HaveCondition(Conditions.HAVE_ENEMY_BUILDING))
        {
            rules.RemoveAll(x => x.type == AgentType.LADDER);
        }

        if (!hidenSiegeTowerAgent.HaveCondition(Conditions.HAVE_ENEMY_BUILDING))
        {
            rules.RemoveAll(x => x.type == AgentType.SIEGE_TOWER);
        }

        return rules;
    }

    public float waveDanger
    {
        get { return m_waveDanger; }
        set { m_waveDanger = value; }
    }

    public float baseWaveDanger
    {
        get { return m_baseWaveDanger; }
        set { m_baseWaveDanger = value; }
    }

    public float fogRadius
    {
        get
        {
            // Radius minus 18; the default 80 gives 62.
            return m_radius - 18;
        }
    }

    public GameObject targetForAttack
    {
        get { return m_targetForAttack; }
    }

    public Transform helperTransform
    {
        get { return m_helperTransform; }
    }

    public EnemyArmyData enemyLineGroup
    {
        get { return m_testGroup; }
    }

    public bool spawnEnemy
    {
        get { return m_spawnEnemy; }
    }

    public int wave
    {
        get { return m_wave; }
        set { m_wave = value; }
    }

    public int maxWave
    {
        get { return m_maxWave; }
    }

    public float armySpeedWithSiege
    {
        get { return m_armySpeedWithSiege; }
    }

    public float nextAttackAngle
    {
        get { return m_nextAttackAngle; }
        set { m_nextAttackAngle = value; }
    }

    public float radius
    {
        get { return m_radius; }
        set { m_radius = value; }
    }

    public EnemyManagerAgent hidenSiegeTowerAgent
    {
        get { return m_hidenSiegeTowerAgent; }
    }

    public EnemyManagerAgent hidenSiegeLadderAgent
    {
        get { return m_hidenSiegeLadderAgent; }
    }

    public int minPathDistanceToPlayerArea
    {
        get { return m_minPathDistanceToPlayerArea; }
    }

    public MapCell startCell
    {
        // Null when no attack cell is set.
        get { return (m_attackCells == null || m_attackCells.Count <= 0) ? null : m_attackCells[0]; }
    }

    public int maxEnemies
    {
        get { return m_maxEnemies; }
    }

    public bool allArmiesSpawned
    {
        // True once no spawn request is pending and every army has been removed after creating all
        // its lines.
        get { return !waitSpawnEnemy && m_armies.Count == 0; }
    }

    public bool waitSpawnEnemy
    {
        get { return m_waitGatesClosed || m_inEnemiesCreating; }
    }

    public EnemyManager()
    {

    }

    public void CreateDebugAgent(AgentType type, int count, float spawnCircleRadius, Vector3 position)
    {
        // Places count copies of the prefab at random points in a circle of spawnCircleRadius
        // around position.
        m_spawnPos = position;

        GameObject enemyPref = GetAgentPref(type);

        if (enemyPref == null)
        {
            Debug.LogError("CreateDebugAgent: enemyPref == null!");
            return;
        }
        UnityEngine.GameObject debugAgent = null;
        for (int i = 0; i < count; i++)
        {
            debugAgent = GameObject.Instantiate(enemyPref);
            debugAgent.transform.position = m_spawnPos + HandyFunctions.RandomPosInCircleXZ(spawnCircleRadius);
        }

        if (SunAndMoon.instance.isDay && count > 0)
        {
            Factions fact = debugAgent.GetComponent<Agent>().faction;
        }
    }

    public Agent CreateAgent(AgentType type, Vector3 pos)
    {
        GameObject enemyPref = GetAgentPref(type);
        Agent myEnemy = GameObject.Instantiate(enemyPref, pos, default(Quaternion)).GetComponent<Agent>();

        return myEnemy;
    }

    GameObject GetAgentPref(AgentType type)
    {
        // First prefab whose Agent type matches, or null; HaveAgentInPrefab depends on that null,
        // while CreateAgent and GetAgentRadius use the result directly.
        return m_enemyAgents.Find(x => x.GetComponent<Agent>().agentType == type);
    }

    public bool HaveAgentInPrefab(AgentType type)
    {
        return GetAgentPref(type) != null;
    }

    public float GetAgentRadius(AgentType type)
    {
        return GetAgentPref(type).GetComponent<Agent>().baseROVRadius;
    }

    public void ShowEnemyDirrection()
    {
        m_enemyDirrection.SetActive(true);
    }

    public void HideEnemyDirrection()
    {
        m_enemyDirrection.SetActive(false);
    }

    public void RemoveArmy(EnemyArmy army)
    {
        army.Destroy();
        m_armies.Remove(army);
    }

    public float GetNightTime()
    {
        // Starts at 30 and adds dangerCost/15 for each enemy, so two enemies costing 60 give 30 +
        // 4 + 4 = 38.
        float time = 30.0f;
        var enemies = Game.instance.GetAllEnemies();
        foreach(var en in enemies)
        {
            time += GetRule(en.agentType).dangerCost/15;
        }
        return time;
    }

    private void OnDisable()
    {
        // Undoes the subscription made in Start.
        Map.instance.onCastlePlaced -= OnCastlePlace;
    }

    private void LoadAddCells(List<int> cells)
    {
        if(cells != null)
        {
            foreach(var s in cells)
            {
                m_attackCells.Add(Map.instance.GetCellWithId(s));
                // Each restored extra cell is blocked, as it was when first chosen.
                m_attackCells[m_attackCells.Count - 1].BlockAttackers(true);
            }
        }
    }

    public void Load(EnemyManagerSave save)
    {
        // A saved start cell id of 0 or more restores the cells without a search; otherwise a new
        // search is started.
        if (save != null && save.m_attackCellId >= 0)
        {
            SetStartCell(Map.instance.GetCellWithId(save.m_attackCellId));
            LoadAddCells(save.m_addAttackCellIds);
        }
        else
        {
            StartFindStartCell();
        }
    }

    public EnemyManagerSave save
    {
        get
        {
            List<int> addAttackCellIds = new List<int>();
            for (int i = 1; i < m_attackCells.Count; ++i)
            {
                addAttackCellIds.Add(m_attackCells[i].id);
            }

            // The start cell is saved as its id, or -1 when none is set, and the extra cells as a
            // list of ids in order.
            return new EnemyManagerSave()
            {
                m_attackCellId = (m_attackCells.Count > 0 && m_attackCells[0] != null ? m_attackCells[0].id : -1),
                m_addAttackCellIds = addAttackCellIds
            };
        }
    }
}
