/*
 * Marks a spot with occupied and in-perimeter flags. When the object is selected, it draws a
 * yellow gizmo sphere if free and red if occupied. CloseShotPositionManager sets inPerimeter and
 * reads occupied.
 */
using UnityEngine;

public class CloseShotPosition : MonoBehaviour
{
    public bool m_occupied;
    bool m_inPerimeter = false;

    void Start()
    {
        
    }

    void Update()
    {

    }

    void OnDrawGizmosSelected()
    {
        if (!occupied)
            Gizmos.color = new Color(1, 1, 0, 0.5f);
        else
            Gizmos.color = new Color(1, 0, 0, 0.5f);
        float modelSize = 0.22f;
        Gizmos.DrawSphere(transform.position, modelSize);
    }

    public bool occupied
    {
        set
        {
            m_occupied = value;
        }
        get
        {
            return m_occupied;
        }
    }

    public bool inPerimeter
    {
        set
        {
            m_inPerimeter = value;
        }
        get
        {
            return m_inPerimeter;
        }
    }

}
