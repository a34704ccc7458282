/*
 * Paints a tag onto grid nodes within a radius of a position and restores them later, and several
 * changers may overlap on one node. Static dictionaries keep, for each node, the tag it had before
 * any changer, how many changers hold it and the lowest tag written; an overlapped node shows the
 * highest tag. Requests are queued in static lists and applied together in one A* work item when
 * UpdateBatches runs and more than 1/30 s has passed since the last batch. ClearStaticContainers
 * resets all shared state.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class TagChangerNoMono
{
	public uint newTag;

	public bool useGridDistance = true;
	public int radius = 1;
	public Vector3 position;

	public List<GraphNode> lastChangedNodes = new List<GraphNode>();
	/// <summary>
	/// ChangeTag adds entries to lowestOverridedTag and overridedTagsCount together with
	/// changedNodesCount; changedNodesTags keeps the node's tag from before the first change.
	/// </summary>
	public static Dictionary<GraphNode, uint> lowestOverridedTag = new Dictionary<GraphNode, uint>();
	public static Dictionary<GraphNode, uint> overridedTagsCount = new Dictionary<GraphNode, uint>();
	public static Dictionary<GraphNode, uint> changedNodesCount = new Dictionary<GraphNode, uint>();
	public static Dictionary<GraphNode, uint> changedNodesTags = new Dictionary<GraphNode, uint>();

	public TagChangerMono donIncOverridesFromTagChanger = null;
	public bool destroyed = false;
	public bool changeOnStart = false;

	public int m_graphId = 0;

	private const float BATCH_DELAY_TIME = 1f/30f;
	private static List<TagChangerNoMono> m_changersBatch = new List<TagChangerNoMono>();
	private static List<TagChangerNoMono> m_restoreBatch = new List<TagChangerNoMono>();
	private static float m_lastBatchTime = -1f;
	private static bool m_needBatchUpdate = false;

	public delegate void OnTagRestoredHandler();
	public event OnTagRestoredHandler OnTagRestored;

	public static void ClearStaticContainers()
	{
		lowestOverridedTag.Clear();
		overridedTagsCount.Clear();
		changedNodesCount.Clear();
		changedNodesTags.Clear();

		m_restoreBatch.Clear();
		m_changersBatch.Clear();
	}

	public void OnDestroy()
	{
		destroyed = true;
	}

	public void RestoreTagWithNextBatch()
	{
		m_restoreBatch.Add(this);
		m_needBatchUpdate = true;
	}

	public void RestoreTag()
	{
		if (lastChangedNodes.Count == 0) return;

		foreach (GraphNode node in lastChangedNodes)
		{
			if (overridedTagsCount.ContainsKey(node))
			{
				overridedTagsCount[node]--;

				// With one holder left the node gets the lowest tag seen, unless this changer held it:
				// the one left then holds the higher tag, which the node already shows.
				if (overridedTagsCount[node] == 1 && newTag != lowestOverridedTag[node])
				{
					node.Tag = lowestOverridedTag[node];
				}
				
				if (overridedTagsCount[node] == 0)
				{
					lowestOverridedTag.Remove(node);
					overridedTagsCount.Remove(node);
				}
			}

			// When the last holder leaves, the tag saved before the first change is put back.
			changedNodesCount[node]--;

			if (changedNodesCount[node] == 0)
			{
				node.Tag = changedNodesTags[node];
				changedNodesCount.Remove(node);
				changedNodesTags.Remove(node);
			}
		}

		lastChangedNodes.Clear();

		if (OnTagRestored != null)
		{
			OnTagRestored();
		}
	}

	public void ChangeTagWithNextBatch()
	{
		m_changersBatch.Add(this);
		m_needBatchUpdate = true;
	}

	public void ChangeTag()
	{
		if (lastChangedNodes.Count > 0)
		{
			RestoreTag();
		}

		// A destroyed changer still releases its old nodes above but paints no new ones.
		if (destroyed) return;

		lastChangedNodes.Clear();

		GridGraph myGraph = AstarPath.active.graphs[m_graphId] as GridGraph;
		GraphNode n = myGraph.GetNearest(position).node;

		if (n == null)
		{
			Debug.LogError("TagChangerNoMono:ChangeTag node == null! No changes where made");
			return;
		}

		Int3 myPosition = (Int3)position;
		// nodeSize is in world units and Int3 uses 1000 per unit, so a nodeSize of 1 gives 1000.
		int cost = (int)(myGraph.nodeSize * 1000f);
		int height = (int)(myGraph.nodeSize * 1000f);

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

					//make changes
					uint lowestTag = (uint)Mathf.Min(newTag, tile.Tag);
					// Example: a node painted 3 by one changer gets newTag 1 from a second. The
					// lowest tag becomes min(1,3)=1, the count becomes 2, and the node keeps tag
					// 3, the maximum.
					lowestOverridedTag[tile] = (uint)Mathf.Min(lowestTag, lowestOverridedTag[tile]);
					overridedTagsCount[tile]++;
					tile.Tag = (uint)Mathf.Max(tile.Tag, newTag);
				}
				else
				{
					changedNodesCount.Add(tile, 1);
					changedNodesTags.Add(tile, tile.Tag);

					//make changes
					tile.Tag = newTag;
					
					lowestOverridedTag.Add(tile, newTag);
					overridedTagsCount.Add(tile, 1);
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
	}

	public static void UpdateBatches()
	{
		if (m_needBatchUpdate)
		{
			// For example, with the last batch at 10.00 s, a request at 10.02 s waits for a call
			// after about 10.033 s.
			if (Time.time - m_lastBatchTime > BATCH_DELAY_TIME)
			{
				ChangeTagsBatch();
			}
		}
	}

	public static void ChangeTagsBatch()
	{
		AstarPath.active.AddWorkItem(new AstarWorkItem(() =>
		{
			// The timestamp and flag change when A* runs the work item, not when it is queued.
			m_lastBatchTime = Time.time;
			m_needBatchUpdate = false;

			// Changes run before restores, so a changer queued for both in one batch ends up
			// restored.
			foreach (TagChangerNoMono i in m_changersBatch)
			{
				i.ChangeTag();
			}

			m_changersBatch.Clear();

			foreach (TagChangerNoMono i in m_restoreBatch)
			{
				i.RestoreTag();
			}

			m_restoreBatch.Clear();
		}));
	}
}
