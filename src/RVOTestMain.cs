/*
 * Spawns a square grid of RvoTest agents at start. While the left mouse button is held, it moves
 * the target marker and every agent's goal to the point under the cursor on the floor layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class RVOTestMain : MonoBehaviour
{
    public Camera camera;
    public GameObject agentPrefab;
    public Transform target;
    public int agentsSizeCount = 7;
    public Transform agetsCenter;
    public List<RvoTest> agents = new List<RvoTest>();
    // Start is called before the first frame update
    void Start()
    {
        SpawnAgents(agetsCenter.position, agentsSizeCount);
    }

    // Update is called once per frame
    void Update()
    {
        var floorMask = LayerMask.GetMask("floor");
        RaycastHit hit;
        Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition),out hit ,Mathf.Infinity ,floorMask);
        // hit.collider is null when the ray misses, so a click off the floor changes nothing.
        if (hit.collider && Input.GetMouseButton(0))
        {
            target.position = hit.point;
            foreach (var item in agents)
            {
                item.GetComponent<RvoTest>().SetTarget(hit.point);
            }
        }
    }

    void SpawnAgents(Vector3 pos, int oneSize)
    {
        float size = 0.7f;
        for (int i = 0; i < oneSize; i++)
        {
            for (int j = 0; j < oneSize; j++)
            {
                // Agents are spaced 0.7 apart and shifted by half the count. With 7 per side, x
                // and z run from -3.5 to 0.7.
                Vector3 agentPos = new Vector3(i * size - oneSize / 2f, 0, j * size - oneSize / 2f);
                var clone = Instantiate(agentPrefab, agentPos, default);
                agents.Add(clone.GetComponent<RvoTest>());
                // Each agent is added to the list before Init hands it this manager.
                clone.GetComponent<RvoTest>().Init(this);
            }
        }
    }
}
