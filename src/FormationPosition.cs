/*
 * One slot of a formation shape: its world position, recomputed by the shape, and whether the slot
 * is occupied.
 */
using UnityEngine;

public class FormationPosition
{
    private Vector3 m_position = Vector3.zero;
    public Vector3 position
    {
        get
        {
            return m_position;
        }
        set
        {
            m_position = value;
        }
    }

    private bool m_isOccupation = false;
    public bool isOccupation
    {
        get
        {
            return m_isOccupation;
        }
        set
        {
            m_isOccupation = value;
        }
    }
}
