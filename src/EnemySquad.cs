/*
 * Describes one enemy squad laid out in lines of up to agentsInLine agents. It computes the line
 * count, each line's width and the squad's footprint from the owning battalion's spacing. Agent
 * size is square, with both sides set from EnemyManager's radius for the type, so the manager
 * instance must exist before construction.
 */
using UnityEngine;

public class EnemySquad
{
    public EnemySquad(AgentType type, int agentsCount, int agentsInLine, EnemyBattalion army)
    {
        m_agentType = type;
        m_agentsCount = agentsCount;
        m_agentsInLine = agentsInLine;
        m_agentSize = Vector2.one * EnemyManager.instance.GetAgentRadius(type);
        m_army = army;
    }

    public void SetLinkedSiege(EnemySquad squad)
    {
        m_linkedSiege = squad;
    }

    public int LineCount()
    {
        // For example, 10 agents at 4 per line give ceil(2.5) = 3 lines.
        return (agentsCount <= agentsInLine) ? 1 : Mathf.CeilToInt(agentsCount / (float)agentsInLine);
    }

    public float GetLineWidth(int lineIndex)
    {
        if (lineIndex == LineCount() - 1)
        {
            // 10 agents at 4 per line leave 10 - 2·4 = 2 on the last line. An exact multiple such
            // as 8 gives 0, which means a full line.
            int lastLineCount = agentsCount - GetCountFullLine() * agentsInLine;
            if (lastLineCount == 0)
            {
                lastLineCount = agentsInLine;
            }
            return (lastLineCount - 1) * m_army.data.distBetweenAgents + lastLineCount * m_agentSize.x;
        }
        return Size().x;
    }

    public int GetCountFullLine()
    {
        return Mathf.FloorToInt(agentsCount / (float)agentsInLine);
    }

    public Vector2 Size()
    {
        // Width uses the agent count when it is smaller than a full line; height counts the lines,
        // with a gap between each pair.
        int lineAgentCount = m_agentsInLine;
        if (agentsCount < agentsInLine)
        {
            lineAgentCount = agentsCount;
        }
        return new Vector2((lineAgentCount - 1) * m_army.data.distBetweenAgents + lineAgentCount * m_agentSize.x, 
            (LineCount() - 1) * m_army.data.distBetweenAgents + LineCount() * m_agentSize.y);
    }

    int m_agentsInLine = 0;

    int m_agentsCount = 0;

    Vector2 m_agentSize;

    AgentType m_agentType = AgentType.ARCHER;

    Vector3 m_position = Vector3.zero;

    public AgentType agentType
    {
        get { return m_agentType; }
    }

    EnemyBattalion m_army = null;

    public int agentsInLine
    {
        get { return m_agentsInLine; }
    }

    public int agentsCount
    {
        get { return m_agentsCount; }
    }

    public Vector2 agentSize
    {
        get { return m_agentSize; }
    }

    public Vector3 position
    {
        get { return m_position; }
        set { m_position = value; }
    }

    EnemySquad m_linkedSiege = null;
    public EnemySquad linkedSiege
    {
        get { return m_linkedSiege; }
    }

    bool m_haveFormation = false;
    int m_agentsInFormation = 0;

    public bool haveFormation
    {
        get { return m_haveFormation; }
        set { m_haveFormation = value; }
    }

    public int agentsInFormation
    {
        get { return m_agentsInFormation; }
        set { m_agentsInFormation = value; }
    }
}
