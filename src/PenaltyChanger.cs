/*
 * Raises the penalty of grid nodes around this object's position in graph 0 and later resets them.
 * A shared static dictionary counts how many changers hold each node, so a penalty returns to 0
 * only when the last holder releases it. Both operations run as A* work items, and ChangePenalty
 * first queues a reset of its previous area.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class PenaltyChanger : MonoBehaviour
{
	public bool useGridDistance = true;
	public int radius = 1;

	private Agent m_agent;
	public List<GraphNode> lastChangedNodes = new List<GraphNode>();
	public static Dictionary<GraphNode, uint> changedNodesCount = new Dictionary<GraphNode, uint>();
	private bool destroyed = false;
	private bool changeOnStart = false;

	private void Start()
	{
		m_agent = GetComponent<Agent>();

		if (changeOnStart)
		{
			ChangePenalty(0);
		}
	}

	private void Update()
	{

	}

	private void OnDestroy()
	{
		destroyed = true;
	}

	public void ResetorePenalty()
	{
		AstarPath.active.AddWorkItem(new AstarWorkItem(() =>
		{
			foreach (GraphNode node in lastChangedNodes)
			{
				// Only the first holder set the penalty; the last one to release it sets it to 0
				// and removes the entry.
				changedNodesCount[node]--;

				if (changedNodesCount[node] == 0)
				{
					node.Penalty = 0;
					changedNodesCount.Remove(node);
				}				
			}

			lastChangedNodes.Clear();
		}));
	}

	public void ChangePenalty(uint newPenalty)
	{
		if (lastChangedNodes.Count > 0)
		{
			ResetorePenalty();
		}

		AstarPath.active.AddWorkItem(new AstarWorkItem(() =>
		{
			if (destroyed) return;

			lastChangedNodes.Clear();

			GridGraph myGraph = AstarPath.active.graphs[0] as GridGraph;
			GraphNode n = myGraph.GetNearest(transform.position).node;

			Int3 myPosition = (Int3)transform.position;
			int cost = (int)(myGraph.nodeSize * 1000f);
			int height = (int)(myGraph.nodeSize * 1000f);

			// Breadth-first flood from the nearest node: radius 0 changes only that node, and a
			// negative radius changes none.
			if (radius >= 0)
			{
				List<GraphNode> paintedTiles = new List<GraphNode>();
				List<GraphNode> needToPaint = new List<GraphNode>();
				needToPaint.Add(n);
				paintedTiles.Add(n);

				while (needToPaint.Count > 0)
				{
					GraphNode tile = needToPaint[0];
					needToPaint.RemoveAt(0);
					lastChangedNodes.Add(tile);

					if (changedNodesCount.ContainsKey(tile))
					{
						changedNodesCount[tile]++;
					}
					else
					{
						changedNodesCount.Add(tile, 1);
						tile.Penalty = newPenalty;
					}

					if (radius > 0)
					{
						List<GraphNode> connections = new List<GraphNode>();
						tile.GetConnections(connections.Add);

						foreach (GraphNode c in connections)
						{
							// With useGridDistance the distance is measured from the start node,
							// otherwise from the object position; height is ignored. With nodeSize
							// 1 and radius 2, neighbours up to 2000 Int3 units (2 world units)
							// away are included.
							Int3 distance = useGridDistance ? n.position - c.position : myPosition - c.position;
							distance.y = 0;

							if (distance.magnitude <= radius * (useGridDistance ? cost : height) && !paintedTiles.Contains(c))
							{
								paintedTiles.Add(c);
								needToPaint.Add(c);
							}
						}
					}
				}
			}
		}));
	}
}
