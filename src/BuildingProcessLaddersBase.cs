/*
 * Fits a rectangle of four corner markers and four edge lines to the footprint of an assigned
 * BoxCollider. It also copies that size to the BoxCollider on this object. It runs on Start and
 * can be called again when the footprint changes.
 */
using UnityEngine;

public class BuildingProcessLaddersBase : MonoBehaviour
{
    private void Start()
    {
        UpdateSize();
    }

    public void UpdateSize()
    {
        // This object's own BoxCollider takes the assigned collider's size but keeps its own
        // center.
        var guo = GetComponent<BoxCollider>();
        guo.size = m_collider.size;
        
        m_ltAngle.localPosition = new Vector3(-m_collider.size.x / 2, .5f, m_collider.size.z / 2);
        m_rtAngle.localPosition = new Vector3(m_collider.size.x / 2, .5f, m_collider.size.z / 2);
        m_rbAngle.localPosition = new Vector3(m_collider.size.x / 2, .5f, -m_collider.size.z / 2);
        m_lbAngle.localPosition = new Vector3(-m_collider.size.x / 2, .5f, -m_collider.size.z / 2);

        m_topLine.localPosition = new Vector3(0, .25f, -m_collider.size.z / 2);
        m_rightLine.localPosition = new Vector3(m_collider.size.x / 2, .25f, 0);
        m_bottomLine.localPosition = new Vector3(0, .25f, m_collider.size.z / 2);
        m_leftLine.localPosition = new Vector3(-m_collider.size.x / 2, .25f, 0);

        // Lines are 0.1 thick. With a 4 by 6 footprint, the top and bottom lines are 4 long at z
        // -3 and z 3, and the side lines are 6 long at x -2 and x 2.
        m_topLine.localScale = new Vector3(m_collider.size.x, .1f, .1f);
        m_rightLine.localScale = new Vector3(.1f, .1f, m_collider.size.z);
        m_bottomLine.localScale = new Vector3(m_collider.size.x, .1f, .1f);
        m_leftLine.localScale = new Vector3(.1f, .1f, m_collider.size.z);
    }

    [SerializeField]
    private BoxCollider m_collider;

    [SerializeField]
    private Transform m_ltAngle;
    [SerializeField]
    private Transform m_rtAngle;
    [SerializeField]
    private Transform m_rbAngle;
    [SerializeField]
    private Transform m_lbAngle;

    [SerializeField]
    private Transform m_topLine;
    [SerializeField]
    private Transform m_rightLine;
    [SerializeField]
    private Transform m_bottomLine;
    [SerializeField]
    private Transform m_leftLine;
}
