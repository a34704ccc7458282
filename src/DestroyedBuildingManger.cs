/*
 * Scene singleton that instantiates debris prefabs and dust particles for destroyed buildings; the
 * instance is set in Start, so it is null before then.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyedBuildingManger : MonoBehaviour
{
    private static DestroyedBuildingManger m_instance;
    [SerializeField] private List<GameObject> m_1x1 = new List<GameObject>();
    [SerializeField] private List<GameObject> m_2x1 = new List<GameObject>();
    [SerializeField] private List<GameObject> m_2x2 = new List<GameObject>();
    [SerializeField] private List<GameObject> m_4x1 = new List<GameObject>();
    [SerializeField] private List<GameObject> m_3x3 = new List<GameObject>();
    [SerializeField] private GameObject m_particles;

    private void Start()
    {
        m_instance = this;
    }

    public GameObject GetDestroyedBuilding()
    {
        // Picks uniformly from the 1x1 list only, since the integer Random.Range excludes its
        // upper bound; the list must hold at least one prefab.
        return GameObject.Instantiate(m_1x1[Random.Range(0, m_1x1.Count)]);
    }

    public GameObject GetParticles(float sizeX, float sizeY)
    {
        GameObject ps = GameObject.Instantiate(m_particles);
        ParticleSystem pS = ps.GetComponent<ParticleSystem>();
        // Stopped before the shape is resized to a sizeX by sizeY footprint, 0.1 high, then played
        // again.
        pS.Stop();
        ParticleSystem.ShapeModule shape = pS.shape;
        shape.scale = new Vector3(sizeX, 0.1f, sizeY);

        pS.Play();

        return ps;
    }

    public static DestroyedBuildingManger instance { get { return m_instance; } }
}
