/*
 * Plans an attack wave as lines whose danger adds up to the wave's danger, then spawns each line
 * as an EnemyBattalion on a circle around the attack target. Create(radius, angle) builds the plan
 * and passes it to Create(data). When enemy spawning is on, only the first line spawns at once and
 * Update releases later lines one at a time. Otherwise every line spawns immediately, each placed
 * farther out. Subclasses can change line danger caps, spawn placement, target and a spawn gate
 * through the virtual members.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyArmy
{
    private EnemyLineData m_data;
    protected float m_waveDanger = 0f;
    private int m_createdLines = 0;
    private EnemyArmyData m_armyData;
    private float m_currentTimeToCheckPrevLine = 0f;
    /// <summary>
    /// Update acts only after 0.3 s has accumulated and more than 1 s has passed since the last
    /// line was created.
    /// </summary>
    private float m_timeToCheckPrevLine = 0.3f;
    private float m_currentTimeOffsetAfterCreateLine = 0f;
    private float m_timeOffsetAfterCreateLine = 1f;

    private Transform m_mainTargetTransform;

    private List<EnemyBattalion> m_battalions = new List<EnemyBattalion>();

    protected Vector3 m_spawnPosition = Vector3.zero;

    private float m_currentTimeToSpawnLine = 0f;
    /// <summary>
    /// After about 5 s of checks the next line spawns whatever the distance rules say.
    /// </summary>
    private float m_timeToSpawnLine = 5f;

    public EnemyArmy(float danger)
    {
        m_waveDanger = danger;
        m_mainTargetTransform = Map.instance.GetMainTarget().transform;
    }

    public void Update()
    {
        if (EnemyManager.instance.spawnEnemy && m_armyData != null && m_battalions.Count > 0)
        {
            m_currentTimeToCheckPrevLine += Time.deltaTime;
            m_currentTimeOffsetAfterCreateLine += Time.deltaTime;
            if (m_currentTimeToCheckPrevLine >= m_timeToCheckPrevLine && m_currentTimeOffsetAfterCreateLine > m_timeOffsetAfterCreateLine)
            {
                m_currentTimeToCheckPrevLine = 0f;
                // Only the newest battalion is checked: it is spawned first if it can be, and only
                // then is another line considered.
                EnemyBattalion lastBattalion = m_battalions[m_battalions.Count - 1];
                if (!lastBattalion.spawned)
                {
                    if (lastBattalion.canBeSpawned && this.armyCanBeSpawned)
                    {
                        lastBattalion.Spawn();
                    }
                }
                else
                {
                    if (m_createdLines < m_armyData.lines.Count)
                    {
                        // Every SpawnLine both adds a battalion and increments m_createdLines, so
                        // this index is the newest battalion.
                        Vector3 middlePosition = m_battalions[m_createdLines - 1].GetMiddlePosition();

                        // Grows by the check interval at each 0.3 s check, so the 5 s limit
                        // roughly follows time in play.
                        m_currentTimeToSpawnLine += m_timeToCheckPrevLine;
                        if ((Vector3.Distance(m_spawnPosition, m_mainTargetTransform.position) > Vector3.Distance(middlePosition, m_mainTargetTransform.position)) || m_currentTimeToSpawnLine >= m_timeToSpawnLine)
                        {
                            if (Vector3.Distance(m_spawnPosition, middlePosition) > m_armyData.lines[m_createdLines].m_distToPrevLine || m_currentTimeToSpawnLine >= m_timeToSpawnLine)
                            {
                                this.SpawnLine(m_createdLines);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example with max line danger 10 and wave 7: Ceil(0.7) is 1 and 7 lies in 5..10, so minCount
    /// is 2 and maxCount 5; Range then gives 2 to 4, or exactly minCount when the wave is under
    /// half the max squad danger.
    /// </summary>
    private int GetLineCount()
    {
        EnemyLineData lineData = EnemyManager.instance.GetLineData(AgentType.AXEMAN);
        float maxLineDanger = GetMaxLineDanger(lineData);
        float maxSquadDanger = lineData.GetMaxSquadDanger();
        int minCount = (int)Mathf.Ceil(m_waveDanger / maxLineDanger);
        if (minCount == 1 && m_waveDanger >= maxLineDanger/2f && m_waveDanger <= maxLineDanger)
        {
            minCount++;
        }
        int maxCount = minCount + 3;
        if (m_waveDanger < maxSquadDanger / 2f)
        {
            maxCount = minCount;
        }
        return Random.Range(minCount, maxCount);
    }

    public virtual float GetMaxLineDanger(EnemyLineData data)
    {
        return data.GetMaxDanger();
    }

    public AgentType GetAddData()
    {
        List<EnemySpawnRules> addRules = EnemyManager.instance.GetPossibleEnemyRules(m_spawnPosition);
        // Keeps only AXEMAN, AXEMAN_SHIELD, ENEMY_ARCHER and ENEMY_KNIGHT2H rules; the pick
        // becomes the line's add type, later written as formation type.
        addRules.RemoveAll(delegate(EnemySpawnRules x) { return x.type != AgentType.AXEMAN && x.type != AgentType.AXEMAN_SHIELD && x.type != AgentType.ENEMY_ARCHER && x.type != AgentType.ENEMY_KNIGHT2H; });
        int index = UnityEngine.Random.Range(0, addRules.Count);
        return addRules[index].type;
    }

    public void Create(float spawnRadius, float spawnAngle)
    {
        EnemyArmyData data = ScriptableObject.CreateInstance<EnemyArmyData>();
        data.SetDistance(spawnRadius);
        data.SetAngle(spawnAngle);
        List<EnemySpawnRules> ppenemyRules = EnemyManager.instance.GetPossibleEnemyRules(m_spawnPosition);

        List<EnemySpawnRules> siegeRules = ppenemyRules.FindAll(x => x.type == AgentType.LADDER || x.type == AgentType.SIEGE_TOWER);

        int lineCount = GetLineCount();
        // Splits the wave evenly, rounded up; e.g. 25 danger over 3 lines gives 9 per line.
        int lineMaxDanger = Mathf.CeilToInt(m_waveDanger / lineCount);

        float remainedDanger = m_waveDanger;
        if (ppenemyRules.Count > 0)
        {

            // Adds lines until the danger is used up, with the last line taking the remainder;
            // with no possible rules the plan stays empty.
            while (remainedDanger > 0)
            {
                EnemySpawnRules sr = null;
                // LADDER and SIEGE_TOWER rules are used only for the second line, when exactly one
                // line exists.
                if (siegeRules.Count > 0 && data.linesCount == 1)
                {
                    sr = siegeRules[Random.Range(0, siegeRules.Count)];
                }
                else
                {
                    sr = ppenemyRules[Random.Range(0, ppenemyRules.Count)];
                }
                EnemyLineData lineData = EnemyManager.instance.GetLineData(sr.type);

                int currentMaxLineDanger = lineMaxDanger;
                // A share of at least five times the unit's cost is jittered; e.g. 20 with cost 4
                // gives diff 10 and a result from 10 to 29, then capped at the line type's
                // maximum.
                if (currentMaxLineDanger >= sr.dangerCost * 5)
                {
                    int diff = (int)(lineMaxDanger * 0.5f);
                    currentMaxLineDanger += UnityEngine.Random.Range(-diff, diff);
                }
                currentMaxLineDanger = currentMaxLineDanger > GetMaxLineDanger(lineData) ? (int)GetMaxLineDanger(lineData) : currentMaxLineDanger;
                float distToPrevLine = 1f;
                // A line after a catapult, ram, siege tower or ladder line gets a gap of 2 instead
                // of 1.
                if (data.linesCount > 0)
                {
                    AgentType lastType = data.lastLine.m_type;
                    switch (lastType)
                    {
                        case AgentType.CATAPULT: 
                        case AgentType.RAM:
                        case AgentType.SIEGE_TOWER:
                        case AgentType.LADDER:
                            {
                                distToPrevLine = 2;
                            }
                            break;
                    }
                }

                AgentType addType = GetAddData();
                if (remainedDanger >= currentMaxLineDanger)
                {
                    data.AddLine(sr.type, addType, currentMaxLineDanger, distToPrevLine);
                    remainedDanger -= currentMaxLineDanger;
                }
                else
                {
                    data.AddLine(sr.type, addType, (int)remainedDanger, distToPrevLine);
                    remainedDanger = 0;
                }
            }
        }
        this.Create(data);
    }

    /// <summary>
    /// Without spawning enabled, each line is pushed out by its gap plus the previous battalion's
    /// height; e.g. gaps 1 and 2 with a first height of 3 place lines at offsets 1 and 6.
    /// </summary>
    public void Create(EnemyArmyData armyData)
    {
        m_armyData = armyData;
        if (m_armyData != null)
        {
            if (EnemyManager.instance.spawnEnemy)
            {
                if (m_armyData.lines.Count > 0)
                    this.SpawnLine(0);
            }
            else
            {
                float offset = 0f;
                for (int i = 0; i < m_armyData.lines.Count; i++)
                {
                    EnemyArmyData.LineData lineData = m_armyData.lines[i];
                    offset += lineData.m_distToPrevLine;
                    if (m_battalions.Count > 0)
                    {
                        offset += m_battalions[m_battalions.Count - 1].GetHeight();
                    }
                    this.SpawnLine(i, offset);
                }
            }
        }
    }

    public bool AllLineCreated()
    {
        // True only when every planned line exists and each battalion reports spawned.
        if (m_createdLines == m_armyData.lines.Count)
        {
            foreach (EnemyBattalion battalion in m_battalions)
            {
                if (!battalion.spawned)
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    private void SpawnLine(int index, float offset = 0f)
    {
        // Resetting both timers makes the next line wait over 1 s and restarts the 5 s fallback.
        m_currentTimeToSpawnLine = 0f;
        m_currentTimeOffsetAfterCreateLine = 0f;
        EnemyArmyData.LineData lineData = m_armyData.lines[index];
        FindSpawnPosition(offset);
        EnemyLineData data = EnemyManager.instance.GetLineData(lineData.m_type);
        // The formation type is written onto the EnemyLineData from EnemyManager before the
        // battalion is built from it.
        if (data.canHaveFormation)
        {
            data.formationType = lineData.m_addType;
        }
        EnemyBattalion battalion = new EnemyBattalion(m_spawnPosition, data, this);
        battalion.SetDanger(lineData.m_danger);
        battalion.Create();
        m_battalions.Add(battalion);
        m_createdLines++;
    }

    protected virtual void FindSpawnPosition(float offset)
    {
        // Degrees to radians, then a point on the XZ circle of radius distance + offset around the
        // target; e.g. 90° and 10 gives target + (0, 0, 10).
        float finalAngle = m_armyData.angle / 180f * Mathf.PI;
        m_spawnPosition = new Vector3(Mathf.Cos(finalAngle), 0f, Mathf.Sin(finalAngle)) * (m_armyData.distance + offset) + EnemyManager.instance.targetForAttack.transform.position;
        m_spawnPosition.y = TerrainEditor.instance.terrain != null ? TerrainEditor.instance.terrain.SampleHeight(m_spawnPosition) : 0f;
    }

    public virtual Transform GetTargetTransform()
    {
        return EnemyManager.instance.targetForAttack.transform;
    }

    public void Destroy()
    {
        m_battalions.ForEach(delegate (EnemyBattalion x) { x.Destroy(); });
    }

    public void DrawGizmos()
    {
        m_battalions.ForEach(delegate (EnemyBattalion x) { x.DrawGizmos(); });
    }

    public bool haveSiege
    {
        get
        {
            if (m_armyData != null)
            {
                return m_armyData.HaveSiege();
            }
            return false;
        }
    }

    /// <summary>
    /// Returning false here holds back the newest battalion's spawn in Update.
    /// </summary>
    protected virtual bool armyCanBeSpawned
    {
        get
        {
            return true;
        }
    }
}
