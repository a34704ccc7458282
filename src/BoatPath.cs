/*
 * Copies the world positions of an ordered list of node transforms once in Start and serves them
 * by index and count; selecting the object in the editor draws lines between consecutive nodes.
 */
using UnityEngine;

using System.Collections.Generic;

public class BoatPath : MonoBehaviour
{
	[SerializeField]
	private List<Transform> m_nodes;
	private List<Vector3> m_nodesPositions;
    // Start is called before the first frame update
    void Start()
    {
		m_nodesPositions = new List<Vector3>();
		foreach (var node in m_nodes)
		{
			m_nodesPositions.Add(node.position);
		}
	}

    // Update is called once per frame
    void Update()
    {
        
    }

	private void OnDrawGizmosSelected()
	{
		if (m_nodes.Count > 1)
		{
			for (int i = 0; i< m_nodes.Count - 1; ++i)
			{
				Gizmos.DrawLine(m_nodes[i].position, m_nodes[i + 1].position);
			}
		}
	}
	public Vector3 GetLastNodePosition()
	{
		// Reads the live transform, unlike GetPathNodePosition, which returns the Start snapshot.
		return m_nodes[m_nodes.Count - 1].position;
	}

	public Vector3 GetPathNodePosition(int nodeID)
	{
		return m_nodesPositions[nodeID];
	}

	public int PathNodesCount()
	{
		return m_nodesPositions.Count;
	}
}
