/*
 * Caches this object's MeshFilter on enable and exposes it through meshFilter.
 */
using UnityEngine;
using UnityEngine.AI;

public class CombineMesh : MonoBehaviour
{
    private MeshFilter m_meshFilter;

    private void OnEnable()
    {
        m_meshFilter = GetComponent<MeshFilter>();
    }

    public MeshFilter meshFilter { get { return m_meshFilter; } }
}
