/*
 * Lays slots out in a grid behind the formation's transform. Rows step backward by the row
 * spacing, and columns are centred on the transform and negated when mirrored. The last row is
 * shifted by the number of empty columns. The size is either fixed or derived from the agent
 * count, and the slot list grows or shrinks to columns times rows.
 */
using UnityEngine;

public class FormationRectangle : FormationShape
{
    bool m_isConstantSize = false;

    int m_columns = 0;
    int m_rows = 0;

    float m_columnsPercent = 1.5f;

    float m_rowSpace = 0.6f;
    float m_columnSpace = 0.6f;

    public FormationRectangle(Formation formation) : base(formation)
    {

    }

    public override void SetRectangleConstantSize(int columns, int rows)
    {
        m_isConstantSize = true;

        m_columns = columns;
        m_rows = rows;
        RecalculatePositionsToAgentsCount();
    }

    public override void UpdatePositions()
    {
        if (m_agentsCount == 0)
            return;

        float xOffsetMin = 0f;
        if (m_columns > 1)
        {
            // Example: 5 columns at 0.6 spacing give xOffsetMin 1.2, so the columns sit at -1.2,
            // -0.6, 0, 0.6 and 1.2.
            xOffsetMin = (m_columns - 1) * m_columnSpace / 2f;
        }

        float lastRowDist = (m_columnSpace * m_columns);
        for (int iRow = 0; iRow < m_rows; iRow++)
        {
            float zOffset = iRow * m_rowSpace;

            float lastRowOffsetMin = 0f;
            if (iRow == m_rows - 1)
            {
                int empty = m_columns - m_positions.Count % m_agentsCount;
                if (empty > 0)
                {
                    lastRowOffsetMin = (lastRowDist - m_columnSpace * empty) / 2f;
                }
            }

            for (int iColumn = 0; iColumn < m_columns; iColumn++)
            {
                float xOffset = lastRowOffsetMin + iColumn * m_columnSpace - xOffsetMin;
                if (m_mirrorPositions)
                    xOffset *= -1f;
                m_positions[iRow * m_columns + iColumn].position = m_formation.transform.TransformPoint(new Vector3(xOffset, 0f, -zOffset));
            }
        }
    }

    public override void RecalculatePositionsToAgentsCount()
    {
        FindSize();
        UpdatePositionsCount();
        UpdatePositions();
    }

    /// <summary>
    /// Columns are ceil(sqrt(count) * 1.5), at least 5, and rows are just enough to hold every
    /// agent. For 20 agents, sqrt is about 4.47, which gives 7 columns and 3 rows.
    /// </summary>
    void FindSize()
    {
        if (m_isConstantSize == false)
        {
            float rootCount = Mathf.Sqrt(m_agentsCount);
            m_columns = Mathf.CeilToInt(rootCount * m_columnsPercent);
            if (m_columns < 5)
                m_columns = 5;
            m_rows = Mathf.CeilToInt(m_agentsCount / (float)m_columns);
        }
    }

    /// <summary>
    /// Existing slot objects are kept; slots are only added or trimmed at the end.
    /// </summary>
    void UpdatePositionsCount()
    {
        int posCount = m_columns * m_rows;
        int posCountCur = m_positions.Count;

        if (posCount > posCountCur)
        {
            for (int i = 0; i < posCount - posCountCur; i++)
            {
                m_positions.Add(new FormationPosition());
            }
        }
        if (posCount < posCountCur)
        {
            m_positions.RemoveRange(posCount, posCountCur - posCount);
        }
    }

    public override float width
    {
        get { return m_columns * m_columnSpace; }
    }
}
