/*
 * Settings for one enemy line of squads, with an optional formation, plus estimates of the most
 * danger a line can hold. Danger costs and agent radii come from EnemyManager.instance, so the
 * manager must exist before the danger or width helpers run.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "enemyLineData", menuName = "EnemyLineData")]
public class EnemyLineData : ScriptableObject
{
    [SerializeField]
    private AgentType m_enemyType = AgentType.ARCHER;

    [Header("squads settings")]
    [SerializeField]
    private int m_minSquadLineSize = 3;

    [SerializeField]
    private int m_maxSquadLineSize = 5;

    [SerializeField]
    private int m_maxSquadLineCount = 3;

    [Space(10f)]
    [SerializeField]
    private int m_maxSquadsInLine = 5;

    [SerializeField]
    private float m_distBetweenSquads = 2f;

    [SerializeField]
    private float m_distBetweenAgents = 1f;

    [SerializeField]
    [Space(10f)]
    private bool m_randomizePosition;

    [Header("formation settings")]
    [SerializeField]
    private bool m_canHaveFormation;

    [SerializeField]
    private AgentType m_formationType = AgentType.AXEMAN;

    [SerializeField]
    private Vector2Int m_formationSize = new Vector2Int(4, 3);

    public int minSquadLineSize => m_minSquadLineSize;

    public int maxSquadLineSize => m_maxSquadLineSize;

    public int maxSquadLineCount => m_maxSquadLineCount;

    public float distBetweenSquads => m_distBetweenSquads;

    public float distBetweenAgents => m_distBetweenAgents;

    public bool randomizePosition => m_randomizePosition;

    public AgentType enemyType => m_enemyType;

    public int maxSquadsInLine => m_maxSquadsInLine;

    public bool canHaveFormation => m_canHaveFormation;

    public Vector2Int formationSize => m_formationSize;

    public AgentType formationType
    {
        get
        {
            return m_formationType;
        }
        set
        {
            m_formationType = value;
        }
    }

    /// <summary>
    /// With no positive lineSize the squad count is m_maxSquadsInLine; otherwise it is how many
    /// whole squad widths fit, e.g. 20 / 8.5 floors to 2 squads.
    /// </summary>
    public float GetMaxDanger(float lineSize = -1f)
    {
        int squadCount = m_maxSquadsInLine;
        if (lineSize > 0f)
        {
            squadCount = Mathf.FloorToInt(lineSize / SquadWidth());
        }
        return (float)squadCount * GetMaxSquadDanger();
    }

    public float GetMaxSquadDanger()
    {
        EnemySpawnRules rule = EnemyManager.instance.GetRule(m_enemyType);
        // A zero or negative row count falls back to the column count, which makes the squad
        // square.
        int rowCount = ((m_maxSquadLineCount > 0) ? m_maxSquadLineCount : m_maxSquadLineSize);
        // E.g. 5 columns × 3 rows × dangerCost 5 = 75, and a 4 × 3 formation at cost 5 adds 60,
        // for 135.
        int maxDanger = m_maxSquadLineSize * rowCount * rule.dangerCost;
        if (m_canHaveFormation)
        {
            maxDanger += GetFormationMaxDanger();
        }
        return maxDanger;
    }

    /// <summary>
    /// Pins both the min and max columns to the same value and sets the row count.
    /// </summary>
    public void SetConstantSize(int columns, int rows)
    {
        m_minSquadLineSize = columns;
        m_maxSquadLineSize = columns;
        m_maxSquadLineCount = rows;
    }

    /// <summary>
    /// Gaps between agents, plus one agent radius per agent, plus the squad gap: 5 agents with
    /// spacing 1, radius 0.5 and gap 2 give 4 + 2.5 + 2 = 8.5.
    /// </summary>
    private float SquadWidth()
    {
        return (float)(m_maxSquadLineSize - 1) * m_distBetweenAgents + (float)maxSquadLineSize * EnemyManager.instance.GetAgentRadius(m_enemyType) + m_distBetweenSquads;
    }

    private int GetFormationMaxDanger()
    {
        EnemySpawnRules rule = EnemyManager.instance.GetRule(m_formationType);
        return m_formationSize.x * m_formationSize.y * rule.dangerCost;
    }
}
