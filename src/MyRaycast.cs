/*
 * Casts a ray forward from this object each frame against groundMask, up to m_distance. When the
 * object is selected in the editor, it draws a line and a small sphere at the hit point.
 */
using UnityEngine;

public class MyRaycast : MonoBehaviour
{
    [SerializeField]
    private float m_distance = 5;
    [SerializeField]
    private LayerMask groundMask = ~0;
    private RaycastHit m_hit;

    void Start()
    {
        
    }

    void Update()
    {
        // The bool result is unused; only m_hit is read, by the gizmo drawing.
        Physics.Raycast(new Ray(transform.position, transform.forward), out m_hit, m_distance, groundMask);
    }

    void OnDrawGizmosSelected()
    {
        if (m_hit.collider)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawLine(transform.position, m_hit.point);
            Gizmos.DrawWireSphere(m_hit.point, 0.2f);
        }
    }
}
