/*
 * Test scene setup that spawns copies of agentPrefab and sets quality level 3. Each frame it moves
 * a sphere to where the mouse ray hits the floor or graph_walkable layers.
 */
using UnityEngine;
using Pathfinding;

public class GridGraphTest : MonoBehaviour
{
    public int agentsCount=50;
    public NodeLink2 link;
    private int layerMask;
    public Transform sphere;
    public GameObject agentPrefab;
    // Start is called before the first frame update
    void Start()
    {
        layerMask = LayerMask.GetMask(new string[] { "floor", "graph_walkable" });

        // The loop starts at 1, so agentsCount - 1 copies are made, for example 49 for the default
        // of 50.
        for (int i = 1; i < agentsCount; i++)
        {
            GameObject obj = Instantiate(agentPrefab);
        }

        QualitySettings.SetQualityLevel(3);

    }

    // Update is called once per frame
    void Update()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if(Physics.Raycast(ray,out hit,Mathf.Infinity,layerMask))
        {
            sphere.position = hit.point;
        }
    }
}
