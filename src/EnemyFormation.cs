/*
 * Asset listing formation lines by agent type, count and spacing, with a helper that gives each
 * line's width.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "enemy formation", menuName = "EnemyFormation")]
public class EnemyFormation : ScriptableObject
{
    [Serializable]
    public class EnemyFormationLine
    {
        public int m_count;

        public AgentType m_type = AgentType.ARCHER;

        public float m_distBetween = 1f;

        public float m_distToPrevLine = 1f;
    }

    [SerializeField]
    [HideInInspector]
    private List<EnemyFormationLine> m_lines = new List<EnemyFormationLine>();

    public List<EnemyFormationLine> lines => m_lines;

    /// <summary>
    /// The width spans the first agent to the last: 5 agents 1.5 apart give 4 × 1.5 = 6, and a
    /// count of 0 yields a negative width.
    /// </summary>
    public float GetLineWidth(int index)
    {
        return (float)(m_lines[index].m_count - 1) * m_lines[index].m_distBetween;
    }
}
