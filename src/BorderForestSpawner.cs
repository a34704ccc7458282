/*
 * Once in Start, spawns m_maxTreeCount tree prefab copies as children in a ring: random angle,
 * random distance from m_radius to m_radius + m_offset, random yaw.
 */
using System.Collections.Generic;
using UnityEngine;

public class BorderForestSpawner : MonoBehaviour
{
    public float m_radius = 30;
    public float m_offset = 5;
    public float m_maxTreeCount = 2000;
    public GameObject m_tree;
    List<GameObject> m_trees = new List<GameObject>();

	// Start is called before the first frame update
	void Start()
    {
        float angle = 0;
        for (int i = 0; i< m_maxTreeCount; ++i)
        {
            float dist = Random.Range(m_radius, m_radius + m_offset);
            // Degrees to radians: 90 degrees becomes PI/2.
            angle = Random.Range(0f, 360f) / 180 * Mathf.PI;
            Vector3 pos = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * dist;
            GameObject tree = GameObject.Instantiate(m_tree, pos, Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0)), transform);
            // Reapplied as a local position so the ring is centered on this spawner.
            tree.transform.localPosition = pos;
            m_trees.Add(tree);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
