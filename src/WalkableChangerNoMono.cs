/*
 * Sets the walkability of grid nodes within a radius of a position in graph 0 and later sets them
 * back to walkable. A static count of holders for each node means only the first changer writes a
 * node's flag and only the last release restores it. Requests are queued in static lists and
 * applied together in one A* work item, changes before restores, once UpdateBatches finds more
 * than 1/30 s since the last batch. CHANGE_TIME adds up the real seconds spent painting.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class WalkableChangerNoMono
{
	public bool useGridDistance = true;
	public int radius = 1;
	public bool flag = false;
	public Vector3 position;

	public List<GraphNode> lastChangedNodes = new List<GraphNode>();
	public static Dictionary<GraphNode, uint> changedNodesCount = new Dictionary<GraphNode, uint>();
	public bool destroyed = false;

	public static float CHANGE_TIME = 0;

	private const float BATCH_DELAY_TIME = 1f / 30f;
	private static List<WalkableChangerNoMono> m_changersBatch = new List<WalkableChangerNoMono>();
	private static List<WalkableChangerNoMono> m_restoreBatch = new List<WalkableChangerNoMono>();
	private static float m_lastBatchTime = -1f;
	private static bool m_needBatchUpdate = false;

	public static void ClearStaticContainers()
	{
		changedNodesCount.Clear();

		m_restoreBatch.Clear();
		m_changersBatch.Clear();
	}

	public void ResetoreWalkable()
	{
		foreach (GraphNode node in lastChangedNodes)
		{
			changedNodesCount[node]--;

			if (changedNodesCount[node] == 0)
			{
				// Release sets walkable to true whatever flag was painted.
				node.Walkable = true;
				changedNodesCount.Remove(node);
			}
		}

		lastChangedNodes.Clear();
	}

	public void ChangeWalkable()
	{
		if (lastChangedNodes.Count > 0)
		{
			ResetoreWalkable();
		}

		if (destroyed) return;

		float startTime = Time.realtimeSinceStartup;

		lastChangedNodes.Clear();

		GridGraph myGraph = AstarPath.active.graphs[0] as GridGraph;
		GraphNode n = myGraph.GetNearest(position).node;

		if (n == null)
		{
			Debug.LogError("WalkableChangerNoMono:ChangeWalkable node == null! No changes where made");
			return;
		}

		Int3 myPosition = (Int3)position;
		int cost = (int)(myGraph.nodeSize * 1000f);
		int height = (int)(myGraph.nodeSize * 1000f);

		if (radius >= 0)
		{
			List<GraphNode> paintedTiles = new List<GraphNode>();
			List<GraphNode> needToPaint = new List<GraphNode>();
			needToPaint.Add(n);
			paintedTiles.Add(n);

			// Breadth-first: each node taken from the queue is recorded for restore, and its
			// neighbours within range join the queue once, tracked by paintedTiles.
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
					tile.Walkable = flag;
				}

				if (radius > 0)
				{
					List<GraphNode> connections = new List<GraphNode>();
					tile.GetConnections(connections.Add);

					foreach (GraphNode c in connections)
					{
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

		float endTime = Time.realtimeSinceStartup;
		// Summed across all calls; nothing here resets it.
		CHANGE_TIME += (endTime - startTime);
	}

	public void ChangeWalkableWithNextBatch(bool _flag)
	{
		// The flag is stored now, so a second request in the same batch overwrites it, and both
		// queued entries paint with the last value.
		flag = _flag;
		m_changersBatch.Add(this);
		m_needBatchUpdate = true;
	}

	public void RestoreWalkableWithNextBatch()
	{
		m_restoreBatch.Add(this);
		m_needBatchUpdate = true;
	}

	public static void UpdateBatches()
	{
		if (m_needBatchUpdate)
		{
			if (Time.time - m_lastBatchTime > BATCH_DELAY_TIME)
			{
				ChangeWalkableBatch();
			}
		}
	}

	public static void ChangeWalkableBatch()
	{
		AstarPath.active.AddWorkItem(new AstarWorkItem(() =>
		{
			m_lastBatchTime = Time.time;
			m_needBatchUpdate = false;

			foreach (WalkableChangerNoMono i in m_changersBatch)
			{
				i.ChangeWalkable();
			}

			m_changersBatch.Clear();

			foreach (WalkableChangerNoMono i in m_restoreBatch)
			{
				i.ResetoreWalkable();
			}

			m_restoreBatch.Clear();
		}));
	}
}
