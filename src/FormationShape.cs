/*
 * Keeps a list of formation slots that agents claim and release by index, plus an optional cap on
 * the agent count. The base class never adds to m_positions; derived shapes can build or move them
 * in the empty virtual methods. Slot lookup, occupancy and gizmo drawing all read that one list.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class FormationShape
{
    protected int m_maxAgentsCount;
    protected int m_agentsCount;
    protected Formation m_formation;
    protected List<FormationPosition> m_positions = new List<FormationPosition>();
    /// <summary>
    /// Stays false until SetMaxAgentsCount is called, so CanAddAgent ignores the cap until then;
    /// nothing here sets it back to false.
    /// </summary>
    protected bool m_isLimited;
    protected bool m_mirrorPositions;
    private Color gizmoColor = new Color(1, 1, 1, 0.5f);

    public FormationShape(Formation formation)
    {
        m_formation = formation;
    }

    public void DrawGizmos()
    {
        Gizmos.color = gizmoColor;

        foreach (var position in m_positions) 
        {
            Gizmos.DrawWireSphere(position.position, 0.3f);
        }
    }

    public void SetAgentsCount(int agentsCount)
    {
        m_agentsCount = agentsCount;
    }
  
    public void SetMaxAgentsCount(int maxAgents)
    {
        m_maxAgentsCount = maxAgents;    
        m_isLimited = true;
    }

    public int agentsCount => m_agentsCount;

    public virtual void SetRectangleConstantSize(int columns, int rows)
    {

    }

    public Vector3 GetPosition(int id)
    {
        if (id < 0 || id >= m_positions.Count)
        {
            Debug.LogError("GetPosition: id out of bounds!");
            // Returns the formation's own position in place of an exception.
            return m_formation.position;
        }
        return m_positions[id].position;
    }

    public int GetFreePosition()
    {
        // Returns the lowest free index, or -1 when every slot is taken or the list is empty.
        for (int i=0; i < m_positions.Count; i++)
        {
            if (m_positions[i].isOccupation == false)
            {
                return i;
            }
        }
        return -1;
    }

    public void OccupyPosition(int id)
    {
        // There is no bounds check here, unlike the reset method below, so an invalid id throws.
        m_positions[id].isOccupation = true;
    }

    public void ResetPositionOccypation(int id)
    {
        if(id >= 0 && id < m_positions.Count)
        {
            m_positions[id].isOccupation = false;
        }
    }

    public void ResetOccupation()
    {
        m_positions.ForEach(x => x.isOccupation = false); 
    }

    public bool CanAddAgent()
    {
        if (!m_isLimited) return true;
        // With a cap of 5, this returns false at 5 agents and true at 4.
        return m_maxAgentsCount > m_agentsCount;
    }

    public virtual void UpdatePositions()
    {

    }

    public virtual void RecalculatePositionsToAgentsCount()
    {

    }

    public bool mirrorPositions
    {
        get { return m_mirrorPositions; }
        set { m_mirrorPositions = value;  }
    }

    public virtual float width => 1f;
}
