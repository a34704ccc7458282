/*
 * Spawns agentsCount box agents at random positions and headings inside a size-by-size square
 * around this object. Each one is set to search for agents without recolouring its neighbours, and
 * the square is drawn as a wire gizmo.
 */
using System.Collections.Generic;
using UnityEngine;

public class FindAgentsInFrontStressTest : MonoBehaviour
{
    public float size = 10;
    public int agentsCount = 200;

    public GameObject m_boxAgentPrefab;
    public List<BoxAgent> boxes = new List<BoxAgent>();


    void Start()
    {
        for (int i = 0; i < agentsCount; i++)
        {
            // x and z run from -size/2 to size/2, so a size of 10 gives -5 to 5; y is fixed at
            // 0.75.
            Vector3 randomPos = new Vector3(Random.Range(-size / 2, size / 2), 0.75f, Random.Range(-size / 2, size / 2));
            var box = Instantiate(m_boxAgentPrefab);
            box.transform.position = transform.position + randomPos;
            // The int overload of Random.Range excludes the maximum, so headings are whole degrees
            // from 0 to 359.
            box.transform.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
            boxes.Add(box.GetComponent<BoxAgent>());
            box.GetComponent<BoxAgent>().findAgents = true;
            box.GetComponent<BoxAgent>().changeNeighboursMaterial = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDrawGizmos()
    {
        // The height of 5 only affects the gizmo box.
        Gizmos.DrawWireCube(transform.position, new Vector3(size, 5, size));
    }
}
