/*
 * Exposes a static instance that caches the NavMeshSurface on its GameObject. The instance stays
 * null until Start has run.
 */
using UnityEngine;
using UnityEngine.AI;

public class NavMeshBaker : MonoBehaviour
{
    static NavMeshBaker m_instance = null;
    private NavMeshSurface m_meshSurface = null;
    // Start is called before the first frame update
    void Start()
    {
        m_instance = this;
        m_meshSurface = GetComponent<NavMeshSurface>();
    }

    public void BuildNavMesh()
    {
    }
    public static NavMeshBaker instance
    {
        get { return m_instance; }
    }
}
