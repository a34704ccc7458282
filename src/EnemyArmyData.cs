/*
 * Asset describing an enemy army as an ordered list of lines, each with a danger value, a main and
 * an extra agent type, and its gap to the previous line, plus an overall distance and angle. Lines
 * are appended through AddLine and read back through the lines list or lastLine, and HaveSiege
 * scans them for siege units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "enemy army data", menuName = "EnemyArmyData")]
public class EnemyArmyData : ScriptableObject
{
    [Serializable]
    public class LineData
    {
        public int m_danger;

        public AgentType m_type = AgentType.ARCHER;

        public AgentType m_addType = AgentType.ARCHER;

        public float m_distToPrevLine = 1f;
    }

    [SerializeField]
    [HideInInspector]
    private List<LineData> m_lines = new List<LineData>();

    [SerializeField]
    private float m_distance = 1f;

    [SerializeField]
    private float m_angle = 1f;

    public List<LineData> lines => m_lines;

    /// <summary>
    /// Indexes Count - 1, so reading it on an empty list throws ArgumentOutOfRangeException.
    /// </summary>
    public LineData lastLine => m_lines[m_lines.Count - 1];

    public int linesCount => m_lines.Count;

    public float distance => m_distance;

    public float angle => m_angle;

    public void AddLine(AgentType mainType, AgentType addType, int danger, float distToPrevLine)
    {
        m_lines.Add(new LineData
        {
            m_type = mainType,
            m_addType = addType,
            m_danger = danger,
            m_distToPrevLine = distToPrevLine
        });
    }

    public void SetDistance(float dist)
    {
        m_distance = dist;
    }

    public void SetAngle(float angle)
    {
        m_angle = angle;
    }

    /// <summary>
    /// Only each line's main type is tested, so the extra type never counts toward siege, and an
    /// army with no lines returns false.
    /// </summary>
    public bool HaveSiege()
    {
        foreach (LineData line in m_lines)
        {
            if (line.m_type == AgentType.CATAPULT)
            {
                return true;
            }

            if (line.m_type == AgentType.RAM)
            {
                return true;
            }

            if (line.m_type == AgentType.SIEGE_TOWER)
            {
                return true;
            }

            if (line.m_type == AgentType.LADDER)
            {
                return true;
            }
        }
        return false;
    }
}
