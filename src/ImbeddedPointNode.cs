/*
 * Marks one point of an embedded graph: its position, snapped to terrain height in play mode when
 * asked, the nodes it links to, whether it links to the world graph, and the index CreateGraph
 * assigns it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImbeddedPointNode : MonoBehaviour
{
	[SerializeField]
	private bool m_alignToTerrain = true;

	[SerializeField]
	private List<ImbeddedPointNode> m_connections = new List<ImbeddedPointNode>();

	[SerializeField]
	private bool m_isConnectedWithWorld = false;

	/// <summary>
	/// Stays -1 until the owning graph numbers this node.
	/// </summary>
	private int m_nodeIndex = -1;

	public Vector3 GetPosition()
	{
		Vector3 pos = transform.position;

		if (Application.isPlaying && m_alignToTerrain)
		{
			pos.y = TerrainEditor.instance.terrain.SampleHeight(pos);
		}

		return pos;
	}

	public int nodeIndex
	{
		get { return m_nodeIndex; }
		set { m_nodeIndex = value; }
	}

	public bool isConnectedWithWorld
	{
		get { return m_isConnectedWithWorld; }
	}

	public List<ImbeddedPointNode> connections
	{
		get { return m_connections; }
	}
}
