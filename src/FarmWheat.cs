/*
 * Wheat field building whose field is a square 3 units wide centred on the transform. Building it
 * triggers the wheat spawner, the gizmo outlines the square, and GetRandomPointInField returns a
 * point inside it.
 */
using UnityEngine;

public class FarmWheat : BaseBuilding
{
    [Space(10)]
    [SerializeField] private WheetSpawner m_wheatSpawner;
    [SerializeField] private Transform m_millerPoint;
    private float m_resourceBonus;

    private float m_farmHalfSize = 1.5f;

    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position + new Vector3(-m_farmHalfSize, 0f, m_farmHalfSize), transform.position + new Vector3(m_farmHalfSize, 0f, m_farmHalfSize));
        Gizmos.DrawLine(transform.position + new Vector3(m_farmHalfSize, 0f, m_farmHalfSize), transform.position + new Vector3(m_farmHalfSize, 0f, -m_farmHalfSize));
        Gizmos.DrawLine(transform.position + new Vector3(m_farmHalfSize, 0f, -m_farmHalfSize), transform.position + new Vector3(-m_farmHalfSize, 0f, -m_farmHalfSize));
        Gizmos.DrawLine(transform.position + new Vector3(-m_farmHalfSize, 0f, -m_farmHalfSize), transform.position + new Vector3(-m_farmHalfSize, 0f, m_farmHalfSize));
    }

    protected override void Built()
    {
        base.Built();
        m_wheatSpawner.Spawn();
    }

    public Vector3 GetRandomPointInField()
    {
        // Each axis is drawn from -1.5 to 1.5 around the transform, so the result keeps the
        // transform's height rather than the terrain's.
        return transform.position +
                new Vector3(Random.Range(-m_farmHalfSize, m_farmHalfSize), 0f, Random.Range(-m_farmHalfSize, m_farmHalfSize));
    }

    public Transform millerPoint { get { return m_millerPoint; } }
    public float resourceBonus { get { return m_resourceBonus; } }
}
