/*
 * Scatters randomly chosen prefabs over a square centred on this object, optionally at Start,
 * keeping only points whose terrain height falls in a band; OnDrawGizmosSelected outlines the
 * square.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaneSpawner : MonoBehaviour
{
    [SerializeField]
    bool m_spawnAtStart = false;
    [SerializeField]
    private int m_grassDensity = 1;
    [SerializeField]
    private float m_size = 100;
    [SerializeField]
    List<GameObject> m_prefabs;

    [SerializeField]
    private float maxY = 3.7f;
    [SerializeField]
    private float minY = 3.3f;
    [SerializeField]
    Terrain m_terrain;
    [SerializeField]
    bool m_ignoreYPos = false;
    void Start()
    {
        if (m_spawnAtStart)
            Spawn();
    }

    public void Spawn()
    {
        // Attempt count scales with area and density: size 100 and density 1 give 100 * 100 * 1 /
        // 100 = 100 tries.
        int maxPos = (int)((m_size * m_size) * m_grassDensity / 100f);

        for (int i = 0; i < maxPos; i++)
        {
            Vector3 instantiatePos = new Vector3(Random.Range(-m_size / 2f, m_size / 2f), 0, Random.Range(-m_size / 2f, m_size / 2f));
            // Offsets are relative to the spawner, so the square follows its position; without a
            // terrain y stays the spawner's own height.
            instantiatePos = instantiatePos + this.transform.position;

            if (m_terrain)
            {
                instantiatePos.y = m_terrain.SampleHeight(instantiatePos);
            }
            // The height band is exclusive at both ends, so fewer objects than attempts may appear
            // unless m_ignoreYPos is set.
            if ((instantiatePos.y < maxY && instantiatePos.y > minY) || m_ignoreYPos)
            {
                // The integer Random.Range excludes the upper bound, so each prefab index is valid
                // when the list is non-empty.
                int grassIndex = Random.Range(0, m_prefabs.Count);
                // Instances become children of the spawner.
                GameObject grassObject = Instantiate(m_prefabs[grassIndex], this.transform);
                float randomSize = Random.Range(0.9f, 0.1f);
                Vector3 size = new Vector3(randomSize, randomSize, randomSize);
                // Integer overload, so the yaw is a whole number from 0 to 359.
                float randomRot = Random.Range(0, 360);
                grassObject.transform.position = instantiatePos;
                grassObject.transform.localScale = size;
                grassObject.transform.localEulerAngles = new Vector3(0, randomRot, 0);
            }
        }
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(this.transform.position, new Vector3(this.m_size, 0.1f, this.m_size));
    }
}
