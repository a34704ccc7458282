/*
 * Turns a danger budget into one battalion of enemy squads laid out in a row, then spawns them.
 * SetDanger must run first to fix the budget. Create then turns a parent object at the spawn point
 * toward the army's target, converts the budget into main and formation enemy counts, splits those
 * counts into squads, and lays the squads out in that parent's local space. Spawn walks every
 * squad row by row, creating agents at world positions and attaching formation agents to their
 * siege. The two parent objects and m_squads are shared across all of these steps, and Destroy
 * removes the parents.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyBattalion
{
    /// <summary>
    /// m_enemyCount counts main enemies. m_addEnemyCount counts the extra formation enemies bought
    /// alongside them.
    /// </summary>
    private Dictionary<AgentType, int> m_enemyCounts = new Dictionary<AgentType, int>();
    private int m_enemyCount;
    private int m_addEnemyCount;

    private List<EnemySquad> m_squads = new List<EnemySquad>();
    private List<List<EnemySquad>> m_squadsLine = new List<List<EnemySquad>>();

    private GameObject m_armyParentGO;
    private GameObject m_squadParentGO;

    private Vector3 m_spawnPos = Vector3.zero;

    private float m_waveDanger;
    private EnemyLineData m_data;

    private int m_squadsInLine;

    private EnemyArmy m_army;

    /// <summary>
    /// Positions recorded for gizmos only. They are filled whether or not agents are actually
    /// created.
    /// </summary>
    private List<KeyValuePair<AgentType, Vector3>> m_formationPositionsDebug = new List<KeyValuePair<AgentType, Vector3>>();
    private List<KeyValuePair<AgentType, Vector3>> m_mirroredPositionsDebug = new List<KeyValuePair<AgentType, Vector3>>();

    /// <summary>
    /// Only front-row agents of main squads; GetMiddlePosition averages these.
    /// </summary>
    private List<Agent> m_agents = new List<Agent>();

    private bool m_spawned;

    public EnemyBattalion(Vector3 spawnPos, EnemyLineData lineData, EnemyArmy army)
    {
        m_spawnPos = spawnPos;
        m_data = lineData;
        m_army = army;
    }

    /// <summary>
    /// Clamps the budget to the army's maximum for this line data and returns the excess so the
    /// caller can pass it on. Example: danger 30 with a maximum of 20 stores 20 and returns 10;
    /// danger 15 stores 15 and returns 0.
    /// </summary>
    public float SetDanger(float danger)
    {
        float maxDanger = m_army.GetMaxLineDanger(m_data);
        if (danger > maxDanger)
        {
            m_waveDanger = maxDanger;
            LogLostDanger(danger - maxDanger);
            return danger - maxDanger;
        }
        else
        {
            m_waveDanger = danger;
            return 0;
        }
    }

    public void DrawGizmos() //debug
    {
        // GetMiddlePosition returns infinity when no tracked agent is alive.
        Gizmos.DrawSphere(GetMiddlePosition(), 0.3f);

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(m_spawnPos, 0.3f);
        if (m_armyParentGO != null)
        {
            foreach (var formPos in m_formationPositionsDebug)
            {
                float radius = 0.3f;
                switch (formPos.Key)
                {
                    case AgentType.AXEMAN:
                        Gizmos.color = Color.red;
                        break;
                    case AgentType.AXEMAN_SHIELD:
                        Gizmos.color = Color.green;
                        break;
                    case AgentType.ENEMY_ARCHER:
                        Gizmos.color = Color.cyan;
                        break;
                    case AgentType.ENEMY_KNIGHT2H:
                        Gizmos.color = Color.yellow;
                        break;
                    case AgentType.RAM:
                    case AgentType.CATAPULT:
                    case AgentType.SIEGE_TOWER:
                    case AgentType.LADDER:
                        Gizmos.color = Color.blue;
                        radius = 0.6f;
                        break;
                }
                Gizmos.DrawSphere(formPos.Value, radius);
            }

            foreach (var mirrPos in m_mirroredPositionsDebug)
            {
                float radius = 0.3f;

                switch (mirrPos.Key)
                {
                    case AgentType.AXEMAN:
                        Gizmos.color = Color.red;
                        break;
                    case AgentType.AXEMAN_SHIELD:
                        Gizmos.color = Color.green;
                        break;
                    case AgentType.ENEMY_ARCHER:
                        Gizmos.color = Color.cyan;
                        break;
                    case AgentType.ENEMY_KNIGHT2H:
                        Gizmos.color = Color.yellow;
                        break;
                    case AgentType.RAM:
                    case AgentType.CATAPULT:
                    case AgentType.SIEGE_TOWER:
                    case AgentType.LADDER:
                        Gizmos.color = Color.blue;
                        radius = 0.6f;
                        break;
                }
                Gizmos.DrawSphere(mirrPos.Value, radius);
            }
        }



        Gizmos.color = new Color(1f, 1f, 1f, 0.5f);

        foreach (var line in m_squadsLine)
        {
            foreach (var squad in line)
            {
                Gizmos.DrawSphere(m_armyParentGO.transform.TransformPoint(squad.position), 0.4f);
            }
        }

        Gizmos.color = new Color(0f, 0f, 0f, 1f);
        Gizmos.DrawSphere(m_spawnPos, 1f);
    }

    /// <summary>
    /// Order matters: counts need the danger set by SetDanger, squads need counts, and placement
    /// needs squads and the parent objects. In the formation branch the counts are added to rather
    /// than reset, so a second Create would grow them.
    /// </summary>
    public void Create()
    {
        PlaceArmy();
        FindEnemyCounts();
        CreateSquades();
        PlaceSquads();
        Debug.Log("line created: " + data.enemyType + " count: " + (m_enemyCount + m_addEnemyCount));
    }
    public void Spawn()
    {
        PlaceEnemies();
        m_spawned = true;
        Debug.Log("spawn line");
    }

    public void Destroy()
    {
        if (m_armyParentGO != null)
        {
            GameObject.Destroy(m_armyParentGO);
        }
    }

    #region position_logic
    /// <summary>
    /// Squad positions are local to this parent. Levelling the target to the spawn height makes
    /// LookAt turn only about Y, so forward is horizontal and points at the target.
    /// </summary>
    private void PlaceArmy()
    {
        if (!m_armyParentGO)
        {
            m_armyParentGO = new GameObject("posParent");
        }
        if (!m_squadParentGO)
        {
            m_squadParentGO = new GameObject("squadParent");
            m_squadParentGO.transform.SetParent(m_armyParentGO.transform);
        }

        m_armyParentGO.transform.position = m_spawnPos;
        var target = m_army.GetTargetTransform().position;
        target.y = m_spawnPos.y;
        m_armyParentGO.transform.LookAt(target);
    }

    /// <summary>
    /// With formations, each pass buys one main enemy plus a full formation while the remainder
    /// exceeds a full squad's danger. After that it buys one more main enemy and as many formation
    /// enemies as the integer part of the rest allows, and logs what is left. Example: main cost
    /// 10, formation cost 2, formation 2x3, squad danger 25, budget 60. 60 becomes 38, then 16,
    /// then one main enemy leaves 6, which buys 3 formation enemies. The result is 3 main and 15
    /// formation enemies.
    /// </summary>
    private void FindEnemyCounts()
    {
        var rules = EnemyManager.instance.GetRule(data.enemyType);

        if(data.canHaveFormation)
        {
            var rulesForm = EnemyManager.instance.GetRule(m_data.formationType);

            float tmpWaveDanger = m_waveDanger;
            while (tmpWaveDanger > 0)
            {
                float squadDanger = GetFullSquadDanger();
                if (tmpWaveDanger > squadDanger)
                {
                    m_enemyCount += 1;
                    tmpWaveDanger -= rules.dangerCost;
                    int addEnemyCount = m_data.formationSize.x * m_data.formationSize.y;
                    m_addEnemyCount += addEnemyCount;
                    tmpWaveDanger -= rulesForm.dangerCost * addEnemyCount;
                    continue;
                }
                else if(tmpWaveDanger >= rules.dangerCost)
                {
                    m_enemyCount += 1;
                    tmpWaveDanger -= rules.dangerCost;
                    int formAddCount = (int)(tmpWaveDanger) / rulesForm.dangerCost;
                    if(formAddCount > 0)
                    {
                        m_addEnemyCount += formAddCount;
                        tmpWaveDanger -= rulesForm.dangerCost * formAddCount;
                        if (tmpWaveDanger > 0)
                        {
                            LogLostDanger(tmpWaveDanger);
                            tmpWaveDanger = 0;
                        }
                    }
                    else
                    {
                        LogLostDanger(tmpWaveDanger);
                        tmpWaveDanger = 0;
                    }
                }
                else
                {
                    LogLostDanger(tmpWaveDanger);
                    tmpWaveDanger = 0;
                }
            }
        }
        else
        {
            // The cast applies to m_waveDanger before the division: 25.5 with cost 10 gives 2
            // enemies and logs 5.5 as lost.
            m_enemyCount = (int)m_waveDanger / rules.dangerCost;
            LogLostDanger(m_waveDanger - m_enemyCount * rules.dangerCost);
        }
    }

    private void LogLostDanger(float dangerLost)
    {
        Debug.Log("lost " + dangerLost + " danger");
    }

    /// <summary>
    /// Main squads are sized evenly. Example: 7 enemies, 3 per row, 2 rows max gives ceil(7/6) = 2
    /// squads of ceil(7/2) = 4, so squads of 4 and 3. Only squads that get the full size receive a
    /// linked formation squad of ceil(addCount / enemyCount) agents, capped by what remains. The
    /// remainder squad gets none.
    /// </summary>
    private void CreateSquades()
    {
        m_squads.Clear();

        var agentSize = EnemyManager.instance.GetRule(data.enemyType);

        int enemyInLine = FindCountEnemyInLine(m_enemyCount, m_data.minSquadLineSize, m_data.maxSquadLineSize);
        // Passing formationSize.x as both bounds makes formation rows exactly that wide.
        int addEnemyInLine = FindCountEnemyInLine(m_addEnemyCount, m_data.formationSize.x, m_data.formationSize.x);

        int tmpEnemyCount = m_enemyCount;
        int tmpFormEnemyCount = m_addEnemyCount;

        int squadCount = GetSquadCount(tmpEnemyCount, enemyInLine);
        int curSquadEnemyCount = Mathf.CeilToInt((float)tmpEnemyCount / (float)squadCount);

        List<EnemySquad> linkedSquads = new List<EnemySquad>();

        while(tmpEnemyCount > 0)
        {
            EnemySquad squad = null;
            if (tmpEnemyCount >= curSquadEnemyCount)
            {
                squad = new EnemySquad(data.enemyType, curSquadEnemyCount, enemyInLine, this);
                tmpEnemyCount -= curSquadEnemyCount;

                if(data.canHaveFormation && tmpFormEnemyCount > 0)
                {
                    int formAgentPrefab = Mathf.CeilToInt((float)m_addEnemyCount / (float)m_enemyCount);
                    if(formAgentPrefab > tmpFormEnemyCount)
                    {
                        formAgentPrefab = tmpFormEnemyCount;
                    }

                    squad.haveFormation = true;
                    squad.agentsInFormation = formAgentPrefab;

                    EnemySquad formationSquad = new EnemySquad(m_data.formationType, formAgentPrefab, addEnemyInLine, this);

                    formationSquad.SetLinkedSiege(squad);
                    linkedSquads.Add(formationSquad);

                    tmpFormEnemyCount -= formAgentPrefab;
                }

            }
            else
            {
                squad = new EnemySquad(data.enemyType, tmpEnemyCount, enemyInLine, this);
                tmpEnemyCount = 0;
            }
            m_squads.Add(squad);
        }

        // Linked squads go after all main squads, so their siege squad is placed and spawned
        // before them in the later loops.
        m_squads.AddRange(linkedSquads);
    }

    /// <summary>
    /// Main squads run left to right along x, with centres spaced by half of each width plus
    /// distBetweenSquads. A linked squad copies its siege squad's position, then sits behind the
    /// whole main row by the row height, half the siege squad's depth, and one more unit.
    /// </summary>
    private void PlaceSquads()
    {
        int lineIndex = 0; //currently not used
        Vector3 pos = Vector3.zero;

        int squadCountInLine = 0;

        m_squadsLine.Add(new List<EnemySquad>());

        for (int squadIndex = 0; squadIndex < m_squads.Count; squadIndex++)
        {
            var squad = m_squads[squadIndex];

            squadCountInLine += 1;

            if (squadCountInLine > 1)
            {
                pos.x += m_squads[squadIndex - 1].Size().x / 2f + squad.Size().x / 2f + m_data.distBetweenSquads;
            }

            if(squad.linkedSiege != null)
            {
                pos = squad.linkedSiege.position;
                pos.z -= GetLineHeight() + squad.linkedSiege.Size().y / 2 + 1;
            }

            squad.position = pos;
        }

        AlignLine(lineIndex);
    }

    private void PlaceEnemies()
    {
        m_formationPositionsDebug.Clear();
        m_mirroredPositionsDebug.Clear();

        var formations = new Dictionary<EnemySquad, SiegeBase>();

        int linkedSquadLinesInMainSquad = 0;
        foreach (var squad in m_squads)
        {
            if (!squad.haveFormation)
            {
                if (squad.LineCount() > linkedSquadLinesInMainSquad)
                {
                    linkedSquadLinesInMainSquad = squad.LineCount();
                }
            }
        }

        for (int squadIndex = 0; squadIndex < m_squads.Count; squadIndex++)
        {
            var squad = m_squads[squadIndex];
            Vector3 pos = Vector3.zero;

            int agentCount = squad.agentsCount;
            int lines = squad.LineCount();

            // Moving the squad parent to the squad's offset lets TransformPoint turn squad-local
            // agent positions into world positions that carry the army's rotation.
            m_squadParentGO.transform.localPosition = squad.position;

            // The siege for this squad was stored in formations when its main squad was spawned
            // earlier in this loop, because linked squads come last.
            if(squad.linkedSiege != null)
            {
                formations[squad.linkedSiege].SetFormationSize(squad.agentsInLine, squad.LineCount());
                formations[squad.linkedSiege].SetMaxAgentsInFormation(squad.agentsCount);
            }

            for (int lineIndex = 0; lineIndex < lines; lineIndex++)
            {
                // Each row starts half an agent in from the squad's left edge. A partial last row
                // is instead centred on its own width.
                pos.x = -squad.Size().x / 2f + squad.agentSize.x / 2f;

                int agentCountInLine = 0;
                if (agentCount >= squad.agentsInLine)
                {
                    agentCountInLine = squad.agentsInLine;
                }
                else
                {
                    agentCountInLine = agentCount;
                    pos.x = -squad.GetLineWidth(lineIndex) / 2f + squad.agentSize.x / 2f;
                }
                agentCount -= agentCountInLine;
                for (int agentIndex = 0; agentIndex < agentCountInLine; agentIndex++)
                {
                    //real position
                    var targetPos = m_squadParentGO.transform.TransformPoint(pos);

                    if (data.randomizePosition)
                    {
                        // Jitter stays within a circle whose radius is half the agent gap, and is
                        // applied on the horizontal plane only.
                        var rand = UnityEngine.Random.insideUnitCircle * (m_data.distBetweenAgents / 2);
                        targetPos.x += rand.x;
                        targetPos.z += rand.y;
                    }


                    m_formationPositionsDebug.Add(new KeyValuePair<AgentType, Vector3>(squad.agentType, targetPos));


                    // The same local position, mapped through the shared helper transform instead
                    // of this battalion's parent, becomes the agent's place in the army.
                    var targetPosInArmy = GetMirroredPos(pos + m_squadParentGO.transform.localPosition);
                    m_mirroredPositionsDebug.Add(new KeyValuePair<AgentType, Vector3>(squad.agentType, targetPosInArmy));
                    pos.x += squad.agentSize.x + m_data.distBetweenAgents;

                    if(EnemyManager.instance.spawnEnemy)
                    {
                        var agent = EnemyManager.instance.CreateAgent(squad.agentType, targetPos);
                        agent.RotateToAim(m_armyParentGO.transform.forward);
                        agent.targetPositionInArmy = targetPosInArmy;
                        agent.AddCondition(Conditions.ENEMY_MOVING_IN_ARMY);


                        if (m_army.haveSiege) { 
                            agent.SetMoveSpeed(EnemyManager.instance.armySpeedWithSiege);
                        }

                        // Only main-squad front rows feed the middle-position average.
                        if (squad.linkedSiege == null && lineIndex == 0)
                        {
                            m_agents.Add(agent);
                        }

                        if (agent is SiegeBase)
                        {
                            SiegeBase siege = (SiegeBase)agent;
                            siege.CreateFormation(squad.agentsInFormation);

                            formations.Add(squad, siege);
                        }

                        if(squad.linkedSiege != null)
                        { 
                            formations[squad.linkedSiege].AddAgentToFormation(agent);
                        }
                    }
                }
                // Rows step toward negative local z, away from the target the parent faces, so
                // later rows stand behind the first.
                pos.z -= squad.agentSize.y + m_data.distBetweenAgents;
            }
        }
    }

    private Vector3 GetMirroredPos(Vector3 pos)
    {
        return EnemyManager.instance.helperTransform.TransformPoint(pos);
    }

    public float GetHeight()
    {
        if(!m_data.canHaveFormation)
        {
            return GetLineHeight();
        }
        else
        {
            return GetLineHeightWithAddEnemy();
        }
    }

    /// <summary>
    /// Centres the row of main squads on local x = 0. Example: widths 4 and 6 with a gap of 2 give
    /// a total width of 12; the first squad is placed at -6 + 2 = -4 and the second at -4 + 2 + 3 +
    /// 2 = 3. Linked squads take their siege squad's already-aligned x.
    /// </summary>
    private void AlignLine(int lineIndex)
    {
        Vector3 linePosX = Vector3.zero;
        for (int i = 0; i < m_squads.Count; i++)
        {
            var squad = m_squads[i];

            if (i == 0)
            {
                linePosX.x = -GetLineWidth() / 2f + squad.Size().x / 2f;
            }
            else
            {
                linePosX.x += m_squads[i - 1].Size().x / 2f + squad.Size().x / 2f + m_data.distBetweenSquads;
            }

            if(squad.linkedSiege != null)
            {
                linePosX.x = squad.linkedSiege.position.x;
            }

            var pos = squad.position;
            pos.x = linePosX.x;
            squad.position = pos;
        }
    }

    /// <summary>
    /// Tries widths from max down to min + 1 and returns the first that fits at least two full
    /// squads; otherwise it returns min. Example: min 2, max 4, square squads. 40 enemies fit 2
    /// squads at width 4, so 4 is returned. 7 enemies fit none, so 2 is returned.
    /// </summary>
    private int FindCountEnemyInLine(int enemyCount, int minSquadLineSize, int maxSquadLineSize)
    {
        int enemyInLine = maxSquadLineSize;
        for(; enemyInLine > minSquadLineSize; enemyInLine--)
        {
            if(GetFullSquadCount(enemyCount, enemyInLine) >= 2)
            {
                return enemyInLine;
            }
        }
        return enemyInLine;
    }

    private int GetSquadCount(int enemyCount, int enemyInLine)
    {
        return Mathf.CeilToInt((float)enemyCount / (float)(enemyInLine * GetMaxLineCount(enemyInLine)));
    }

    private int GetFullSquadCount(int enemyCount, int enemyInLine)
    {
        return Mathf.FloorToInt((float)enemyCount / (float)(enemyInLine* GetMaxLineCount(enemyInLine)));
    }

    private int GetMaxLineCount(int countEnemyInLine)
    {
        // A non-positive maxSquadLineCount makes squads square, with as many rows as agents per
        // row.
        if(m_data.maxSquadLineCount <= 0)
        {
            return countEnemyInLine;
        }
        return m_data.maxSquadLineCount;
    }

    /// <summary>
    /// Total width of the main squads plus one gap between each neighbouring pair. Linked squads
    /// are excluded.
    /// </summary>
    private float GetLineWidth()
    {
        float width = 0;
        List<EnemySquad> squads = m_squads.FindAll(x => x.linkedSiege == null);
        squads.ForEach(x => width += x.Size().x);
        width += m_data.distBetweenSquads * (squads.Count - 1);
        return width;
    }

    private float GetLineHeight()
    {
        float height = 0;
        List<EnemySquad> squads = m_squads.FindAll(x => x.linkedSiege == null);
        foreach (var squad in squads)
        {
            if (squad.Size().y > height)
            {
                height = squad.Size().y;
            }
        }
        return height;
    }

    /// <summary>
    /// The deepest main squad plus the deepest linked squad, which roughly matches the front row
    /// followed by the formations behind it.
    /// </summary>
    private float GetLineHeightWithAddEnemy()
    {
        float height = 0;
        List<EnemySquad> squads = m_squads.FindAll(x => x.linkedSiege == null);
        foreach (var squad in squads)
        {
            if (squad.Size().y > height)
            {
                height = squad.Size().y;
            }
        }

        float addHeight = 0;
        squads = m_squads.FindAll(x => x.linkedSiege != null);
        foreach(var squad in squads)
        {
            if(squad.Size().y > addHeight)
            {
                addHeight = squad.Size().y;
            }
        }

        return height + addHeight;
    }
    #endregion

    /// <summary>
    /// Returns false for an empty battalion.
    /// </summary>
    public bool IsHaveSquadExeptArcher()
    {
        foreach(var squad in m_squads)
        {
            if(squad.agentType != AgentType.ENEMY_ARCHER)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Averages the living tracked agents, then moves the result back toward the spawn point by the
    /// battalion's full depth. While the centre is still within 0.1 of the spawn point, the
    /// direction away from the attack target is used instead. The height is sampled from the
    /// terrain.
    /// </summary>
    public Vector3 GetMiddlePosition()
    {
        Vector3 pos = Vector3.zero;
        int posCount = 0;
        foreach (var agent in m_agents)
        {
            if (agent != null && !agent.dead)
            {
                pos += agent.transform.position;
                posCount++;
            }
        }
        if (posCount == 0)
        {
            return new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
        }
        pos /= posCount;

        var dir = m_spawnPos - pos;

        if(dir.magnitude <= 0.1f)
        {
            dir = pos - EnemyManager.instance.targetForAttack.transform.position;
        }

        pos += dir.normalized * GetLineHeightWithAddEnemy();
        pos.y = Map.instance.terrain.SampleHeight(pos);
        return pos;
    }

    private float GetFullLineDanger()
    {
        return m_data.GetMaxDanger(-1f);
    }

    private float GetFullSquadDanger()
    {
        return m_data.GetMaxSquadDanger();
    }

    public EnemyLineData data { get => m_data; }
    public Vector3 position => m_spawnPos;
    public bool spawned => m_spawned;

    /// <summary>
    /// The free headroom must cover the whole battalion. Example: a maximum of 100 with 90 alive
    /// leaves 10, which is not enough for 12.
    /// </summary>
    public bool canBeSpawned => EnemyManager.instance.maxEnemies - Game.instance.GetEnemiesCount() >= (m_enemyCount + m_addEnemyCount);
}
