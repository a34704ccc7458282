/*
 * Each agent periodically finds other agents inside a rectangle ahead of it: every 0.5 seconds,
 * after a random first delay so agents spread their scans over frames, it checks all boxes listed
 * by the FindAgentsInFrontStressTest on the object named Plane. A cheap world-space square test
 * gathers candidates, then a local-space test keeps only those in front, and materials can be
 * swapped to show each stage.
 */
using UnityEngine;

using System.Collections.Generic;

public class BoxAgent : MonoBehaviour
{
    public Material notInSearch;
    public Material inQuadRadius;
    public Material m_inFront;
    public MeshRenderer mesh;

    
    public float m_agentsFindZoneLenght = 2;
    public float m_agentsFindZoneWidth = 2;

    /// <summary>
    /// Set from m_agentsFindZoneWidth in Start only; later width changes affect the gizmo but not
    /// the search.
    /// </summary>
    private float m_halfZoneWidth = 1;

    public FindAgentsInFrontStressTest test;

    public List<BoxAgent> m_neighbours = new List<BoxAgent>();
    public bool findAgents;
    
    public bool changeNeighboursMaterial;

    public float m_updateNeighboursTime;
    const float MAX_UPDATE_NEIGHBOURS_TIME = 0.5f;
    /// <summary>
    /// Shared by all instances, so names run Cube0, Cube1 and so on in Start order.
    /// </summary>
    static int ID;
    void Start()
    {
        mesh = transform.Find("mesh").GetComponent<MeshRenderer>();
        test = GameObject.Find("Plane").GetComponent<FindAgentsInFrontStressTest>();
        // Other agents are tested against this start position, which the position property
        // returns; nothing here updates it afterwards.
        m_cachedPos = transform.position;
        name = "Cube" + ID.ToString();
        m_updateNeighboursTime =Random.Range(0f, MAX_UPDATE_NEIGHBOURS_TIME);
        m_halfZoneWidth = m_agentsFindZoneWidth/2;
        ID++;
        
    }

	public void ChangeMaterial(Material mat)
	{
        mesh.sharedMaterial = mat;
	}

	public Vector3 m_cachedPos = Vector3.zero;
    public Vector3 position
	{
        get
		{
            return m_cachedPos;
		}
	}
	// Update is called once per frame
	void Update()
    {
        m_updateNeighboursTime -= Time.deltaTime;
        if (findAgents && test != null && m_updateNeighboursTime < 0)
        {
            m_updateNeighboursTime = MAX_UPDATE_NEIGHBOURS_TIME;
            // Half-side of the square prefilter; it covers the rectangle, which reaches length
            // ahead and width/2 sideways, so width 2 and length 3 give 3.
            float radius = Mathf.Max(m_agentsFindZoneWidth, m_agentsFindZoneLenght);
            m_neighbours.Clear();
            for (int i = 0; i < test.boxes.Count; ++i)
            {
                BoxAgent box = test.boxes[i];
                Vector3 dir = box.position - transform.position;
                if (Mathf.Abs(dir.x) < radius && Mathf.Abs(dir.z) < radius)
                {
                    if (changeNeighboursMaterial)
                    {
                        box.ChangeMaterial(inQuadRadius);
                    }
                    m_neighbours.Add(box);
                }
                else
                {
                    if (changeNeighboursMaterial)
                    {
                        box.ChangeMaterial(notInSearch);
                    }
                }
            }
            for (int i = 0; i < m_neighbours.Count; ++i)
            {
                var box = m_neighbours[i];
                Vector3 pos = transform.InverseTransformPoint(box.position);
                // Local coordinates include rotation and scale; if this agent is in boxes, it
                // lands at (0,0,0), fails pos.z > 0 and is removed here.
                if (pos.x < m_halfZoneWidth && pos.x > -m_halfZoneWidth && pos.z < m_agentsFindZoneLenght && pos.z > 0)
                {
                    if (changeNeighboursMaterial)
                    {
                        box.ChangeMaterial(m_inFront);
                    }
                }
                else
                {
                    if (changeNeighboursMaterial)
                    {
                        box.ChangeMaterial(inQuadRadius);
                    }
                    // Stepping i back revisits the element that shifted into this slot.
                    m_neighbours.RemoveAt(i);
                    i--;
                }
            }
        }
    }

	/// <summary>
	/// Draws the search rectangle from the current width and length, plus the neighbours found by
	/// the last scan.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
        Vector3 v00 = transform.TransformPoint(new Vector3(-m_agentsFindZoneWidth / 2, 0, 0));
        Vector3 v01 = transform.TransformPoint(new Vector3(m_agentsFindZoneWidth / 2, 0, 0));
        Vector3 v10 = transform.TransformPoint(new Vector3(-m_agentsFindZoneWidth / 2, 0, m_agentsFindZoneLenght));
        Vector3 v11 = transform.TransformPoint(new Vector3(m_agentsFindZoneWidth / 2, 0, m_agentsFindZoneLenght));
        Gizmos.color = Color.white;
        
        Gizmos.DrawLine(v00, v01);
        Gizmos.DrawLine(v01, v11);
        Gizmos.DrawLine(v11, v10);
        Gizmos.DrawLine(v10, v00);
        Gizmos.color = Color.green;
		foreach (var neighbour in m_neighbours)
		{
            Gizmos.DrawWireSphere(neighbour.position, 0.4f);
		}
	}

}
