/*
 * Builds a small set of points, read from child ImbeddedPointNode objects, into the third graph of
 * the active A* instance, linking them to each other and optionally to the nearest walkable node
 * of the first graph. Create turns on a child obstacle box, asks the GraphUpdater to update the
 * area around the object, and builds the points once that update reports done. CreateGraph queues
 * its work on the pathfinding work-item queue. Clear and OnDestroy make earlier nodes unwalkable
 * and cut their connections.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class ImbeddedPointGraph : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_rebuildSize = Vector3.one;

	[Space(10)]
	[SerializeField]
	private bool m_debugCreate = false;

	[SerializeField]
	private bool m_debugDrawGraph = false;
	[SerializeField]
	private bool m_drawGizmosSelected = true;

	[SerializeField]
	private List<ImbeddedPointNode> m_nodesPos = new List<ImbeddedPointNode>();
	private List<GraphNode> m_nodes = new List<GraphNode>();

	protected GameObject m_collider = null;
	BoxCollider m_triggerNoConstrainInsideGraph = null;

	protected GraphUpdater m_graphUpdater = null;

	PointGraph m_graph = null;

	#region Unity Functions
	private void OnDrawGizmosSelected()
	{
		if (m_drawGizmosSelected)
		{
			DrawGizmos();
		}
	}

	private void OnDrawGizmos()
	{
		if (!m_drawGizmosSelected)
		{
			DrawGizmos();
		}
	}

	private void DrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
		Gizmos.DrawWireCube(Vector3.zero, m_rebuildSize);
	}

	protected virtual void Start()
	{
		// Index 2 of the graphs array must be a PointGraph, or the cast yields null and
		// CreateGraph throws when it adds nodes.
		m_graph = AstarPath.active.graphs[2] as PointGraph;
	}

	protected virtual void OnEnable()
	{
		m_graphUpdater = GetComponent<GraphUpdater>();

		if (m_graphUpdater == null)
		{
			m_graphUpdater = gameObject.AddComponent<GraphUpdater>();
		}

		// Child nodes are gathered again on each enable, replacing the serialized list; their
		// order sets each node's index in CreateGraph.
		m_nodesPos = new List<ImbeddedPointNode>(GetComponentsInChildren<ImbeddedPointNode>());
		if (m_collider == null)
		{
			CreateCollider();
		}
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void Update()
	{
		if (m_debugCreate)
		{
			m_debugCreate = false;

			Create();
		}
	}
	#endregion

	protected void Create()
	{
		m_collider.SetActive(true);

		m_graphUpdater.UpdateGraph(transform.position, m_rebuildSize, false);
		// The handler unsubscribes itself, so each Create builds the graph only once.
		m_graphUpdater.OnGraphUpdated += OnGraphUpdated;
	}

	public void Clear()
	{
		if (AstarPath.active != null)
		{
			foreach (GraphNode n in m_nodes)
			{
				if (n != null)
				{
					// Nodes stay in the point graph; they are made unwalkable and unlinked in both
					// directions rather than removed.
					n.Walkable = false;
					n.ClearConnections(true);
				}
			}
		}

		m_nodes.Clear();
	}

	private void OnGraphUpdated()
	{
		m_graphUpdater.OnGraphUpdated -= OnGraphUpdated;
		CreateGraph();
	}

	protected void CreateGraph()
	{
		Clear();

		AstarPath.active.AddWorkItem(new AstarWorkItem(() =>
		{
			for (int i = 0; i < m_nodesPos.Count; i++)
			{
				PointNode tempNode = m_graph.AddNode((Int3)m_nodesPos[i].GetPosition());
				// The index is stored on the component so connection lists, which hold components,
				// can find the matching GraphNode in the second loop.
				m_nodesPos[i].nodeIndex = i;
				m_nodes.Add(tempNode);
			}

			for (int i = 0; i < m_nodes.Count; i++)
			{
				GraphNode n = m_nodes[i];

				foreach (ImbeddedPointNode b in m_nodesPos[i].connections)
				{
					GraphNode c = m_nodes[b.nodeIndex];

					// Links are added in both directions, so a pair listed on both ends is joined
					// only once.
					if (!n.ContainsConnection(c))
					{
						// Int3 uses 1000 units per world unit, so two nodes 2 world units apart
						// get a cost of 2000.
						uint costMagnitude = (uint)(n.position - c.position).costMagnitude;
						n.AddConnection(c, costMagnitude);
						c.AddConnection(n, costMagnitude);
					}
				}

				if (m_nodesPos[i].isConnectedWithWorld)
				{
					NNConstraint tempContraint = NNConstraint.None;
					// Mask bit 0 limits the search to graph index 0, and only walkable nodes are
					// accepted.
					tempContraint.graphMask = (GraphMask)(1 << 0);
					tempContraint.constrainWalkability = true;
					tempContraint.walkable = true;

					GraphNode world = AstarPath.active.GetNearest(m_nodesPos[i].transform.position, tempContraint).node;
					uint costMagnitude = (uint)(m_nodes[i].position - world.position).costMagnitude;
					m_nodes[i].AddConnection(world, costMagnitude);
					world.AddConnection(m_nodes[i], costMagnitude);
				}
			}
		}));
	}

	private void CreateCollider()
	{
		m_collider = new GameObject();
		// The obstacle box is sized to m_rebuildSize and stays inactive until Create turns it on.
		m_collider.layer = LayerMask.NameToLayer("graph_obstacle");
		m_collider.AddComponent<BoxCollider>();
		m_collider.transform.localScale = m_rebuildSize;
		m_collider.transform.SetParent(transform);
		m_collider.transform.localPosition = Vector3.zero;
		m_collider.SetActive(false);

		m_triggerNoConstrainInsideGraph = gameObject.AddComponent<BoxCollider>();
		m_triggerNoConstrainInsideGraph.isTrigger = true;
		// The trigger is one unit larger in total on each axis; for example, a rebuild size of
		// (2,1,2) gives a trigger of (3,2,3).
		m_triggerNoConstrainInsideGraph.size = m_rebuildSize + Vector3.one;

		// A kinematic Rigidbody lets the trigger report contacts without physics moving the
		// object.
		gameObject.AddComponent<Rigidbody>().isKinematic = true;
	}

	protected virtual void OnDestroy()
	{
		Clear();

		if (m_graphUpdater != null)
		{
			m_graphUpdater.OnGraphUpdated -= OnGraphUpdated;
		}
	}
}
