/*
 * Builds links between map cells in a pathfinding point graph once a map exists. Start subscribes
 * CreateGraph to both the new-map and map-loaded events. CreateGraph then queues a work item that
 * adds one node per cell at its mass center and links edge neighbors that share a height or a
 * slope. It flushes the work item at once.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;

/// <summary>
/// This class is for pathfinding graph to create link between cells
/// </summary>
public class CellGraphCreater : MonoBehaviour
{

	void Start()
	{
		Map.instance.onNewMapGenerated += CreateGraph;
		Map.instance.onMapLoaded += CreateGraph;
	}

	/// <summary>
	/// Creates graph
	/// </summary>
	void CreateGraph()
	{
		// Both subscriptions are removed on the first call, so the graph is built only for the
		// first map generated or loaded.
		Map.instance.onNewMapGenerated -= CreateGraph;
		Map.instance.onMapLoaded -= CreateGraph;

		var graph = AstarPath.active.graphs[4] as PointGraph;

		var cells = Map.instance.cells;
		var terr = TerrainEditor.instance.terrain;
		List<PointNode> nodes = new List<PointNode>();

		// Graph edits go through a work item so they run when the pathfinder allows updates;
		// FlushWorkItems below forces it to finish before CreateGraph returns.
		AstarPath.active.AddWorkItem(new AstarWorkItem(() =>
		{
			for (int i = 0; i < cells.Count; i++)
			{
				Vector3 pos = cells[i].massCenter;
				var lakes = cells[i].GetResources(ResourceType.FISH);

				if (lakes.Count > 0)
				{
					foreach (var l in lakes)
					{
						Lake lake = l.GetComponent<Lake>();
						// If the cell's position lies inside a lake, the node is lowered or raised
						// to that lake's height; if several lakes match, the last one wins.
						if (lake.IsPositionInLake(cells[i].position))
						{
							pos.y = lake.position.y;
						}
					}
				}

				// Nodes are added in cell order, so nodes[i] belongs to cells[i], which the
				// neighbor loop relies on.
				PointNode node = graph.AddNode((Int3)pos);
				nodes.Add(node);
			}

			for (int i = 0; i < nodes.Count; i++)
			{
				var neibs = cells[i].edgeNeighbors;
				for (int j = 0; j < neibs.Count; j++)
				{
					var c = neibs[j] as MapCell;
					int id = cells.IndexOf(c);

					// Connections are added in both directions, so this check skips a pair already
					// linked from the other side.
					if (!nodes[i].ContainsConnection(nodes[id]))
					{
						bool create = false;
						if (cells[i].height == cells[id].height)
						{
							create = true;
						}
						else if (HaveSlope(cells[i], c))
						{
							create = true;
						}

						if (create)
						{
							// Both directions get the same cost, taken from the Int3 distance
							// between the two node positions.
							uint distance = (uint)(nodes[id].position - nodes[i].position).costMagnitude;
							nodes[i].AddConnection(nodes[id], distance);
							nodes[id].AddConnection(nodes[i], distance);

						}
					}
				}
			}


		}));

		AstarPath.active.FlushWorkItems();
	}

	/// <summary>
	/// Returns true when any slope on cellB lies on the edge formed by the A and B ends of any
	/// slope on cellA.
	/// </summary>
	bool HaveSlope(MapCell cellA, MapCell cellB)
	{
		var terrainSlopeA = cellA.GetResources(ResourceType.TERRAIN_SLOPE);
		var terrainSlopeB = cellB.GetResources(ResourceType.TERRAIN_SLOPE);

		for (int i = 0; i < terrainSlopeA.Count; i++)
		{
			TerrainSlope slopeA = terrainSlopeA[i].GetComponent<TerrainSlope>();
			for (int j = 0; j < terrainSlopeB.Count; j++)
			{
				TerrainSlope slopeB = terrainSlopeB[j].GetComponent<TerrainSlope>();
				if (slopeB.IsOnEdge(slopeA.A, slopeA.B)) return true;
			}
		}
		return false;
	}

	void Update()
	{

	}
}
