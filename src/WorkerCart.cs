/*
 * Shows the load model matching the cart type and turns the wheels each frame in proportion to the
 * distance moved.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorkerCart : MonoBehaviour
{
    [SerializeField]
    GameObject m_wood;
    [SerializeField]
    GameObject m_stone;
    [SerializeField]
    GameObject m_gold;

    [SerializeField] float m_wheelRadius = 0.25f;
    [SerializeField] Vector3 m_wheelRadiusGizmoOffset = Vector3.zero;
    [SerializeField] List<Transform> m_wheels;

    Vector3 m_prevPos;
    /// <summary>
    /// Holds the wheel circumference, set by Init; Update divides by it.
    /// </summary>
    float l;
    public void Init(WorkerCartType type)
    {
        m_wood.SetActive(type == WorkerCartType.WOOD);
        m_stone.SetActive(type == WorkerCartType.STONE);
        m_gold.SetActive(type == WorkerCartType.GOLD);
        l = 2 * m_wheelRadius * Mathf.PI;
    }

    private void Update()
    {
        float distance = (transform.position - m_prevPos).magnitude;
        m_prevPos = transform.position;

        // Degrees turned = distance / circumference * 360. With radius 0.25 the circumference is
        // about 1.571, so moving 0.157 turns each wheel about 36 degrees.
        float rotate = distance / l * 360f;

        foreach (var w in m_wheels)
        {
            w.Rotate(Vector3.right, rotate);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.TransformPoint(m_wheelRadiusGizmoOffset), m_wheelRadius);
    }
}
