/*
 * Measures path lengths from a sawmill to the trees in its captured area and keeps them sorted so
 * that the nearest cuttable tree can be picked. Cells are queued on placement, on capture-area
 * growth and on a global refresh event. Update takes one queued cell at a time, only while no
 * search is running, and starts a multi-target path to every tree of that cell's forest.
 * OnPathComplete records or drops each tree and re-sorts the table, and the tree queries walk it
 * in that order.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class Sawmill : BaseBuilding
{
	private Seeker m_seeker;

	/// <summary>
	/// Tree to number of points in its path, used as the distance.
	/// </summary>
	private Dictionary<Tree2, float> m_distancesToTrees = new Dictionary<Tree2, float>();

	private List<MapCell> m_cellsToUpdate = new List<MapCell>();

	/// <summary>
	/// Only one search runs at a time because results are matched to m_searchingInForest.
	/// </summary>
	private bool m_inSearch;

	private Forest m_searchingInForest;

	private Dictionary<Tree2, List<Vector3>> m_dbgPaths = new Dictionary<Tree2, List<Vector3>>();

	public override void OnEnable()
	{
		base.OnEnable();
		m_seeker = GetComponent<Seeker>();
		// Removing before adding keeps the handler registered once across repeated enables.
		m_seeker.pathCallback -= OnPathComplete;
		m_seeker.pathCallback += OnPathComplete;
		Map.instance.capturedArea.onCaptureAreaIncreased += CaptureAreaIncreased;
		SawmillTreesDistanceUpdater.instance.onUpdateTreesDistancesInCapturedArea += UpdateAllTreesInCapturedArea;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		Map.instance.capturedArea.onCaptureAreaIncreased -= CaptureAreaIncreased;
		SawmillTreesDistanceUpdater.instance.onUpdateTreesDistancesInCapturedArea -= UpdateAllTreesInCapturedArea;
	}

	protected override void Update()
	{
		base.Update();
		if (!dead && !m_inSearch && m_cellsToUpdate.Count > 0)
		{
			// Cells without a forest are dequeued without a search.
			FindDistancesToCellTrees(m_cellsToUpdate[0]);
			m_cellsToUpdate.RemoveAt(0);
		}
	}

	public override void Place(MapCell cell)
	{
		base.Place(cell);
		foreach (MapCell cell2 in Map.instance.capturedArea.cells)
		{
			UpdateTreesForCell(cell2);
		}
	}

	public void UpdateTreesForCell(MapCell cell)
	{
		if (!m_cellsToUpdate.Contains(cell))
		{
			m_cellsToUpdate.Add(cell);
		}
	}

	private void FindDistancesToCellTrees(MapCell cell)
	{
		if (cell.forest != null)
		{
			Vector3[] array = new Vector3[cell.forest.m_trees.Count];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = cell.forest.m_trees[i].position;
			}
			m_inSearch = true;
			m_searchingInForest = cell.forest;
			// Targets follow the forest's tree order, which OnPathComplete uses to map path i back
			// to tree i; true asks for a path to every target.
			m_seeker.StartMultiTargetPath(base.transform.position, array, true, null, 1);
		}
	}

	protected virtual void OnPathComplete(Path newPath)
	{
		MultiTargetPath multiTargetPath = (MultiTargetPath)newPath;
		if (((Path)multiTargetPath).error)
		{
			// Flags are reset so the next queued cell can start; existing distances stay.
			m_inSearch = false;
			m_searchingInForest = null;
			return;
		}
		for (int i = 0; i < multiTargetPath.vectorPaths.Length; i++)
		{
			Tree2 key = m_searchingInForest.m_trees[i];
			if (multiTargetPath.vectorPaths[i] == null)
			{
				m_distancesToTrees.Remove(key);
				m_dbgPaths.Remove(key);
				continue;
			}
			int count = multiTargetPath.vectorPaths[i].Count;
			// A path ending more than 0.1 from its tree did not reach it, so the tree is dropped
			// from both tables.
			if (Vector3.Distance(multiTargetPath.originalTargetPoints[i], multiTargetPath.vectorPaths[i][multiTargetPath.vectorPaths[i].Count - 1]) > 0.1f)
			{
				m_distancesToTrees.Remove(key);
				m_dbgPaths.Remove(key);
			}
			else if (m_distancesToTrees.ContainsKey(key))
			{
				m_distancesToTrees[key] = count;
				m_dbgPaths[key] = multiTargetPath.vectorPaths[i];
			}
			else
			{
				m_distancesToTrees.Add(key, count);
				m_dbgPaths.Add(key, multiTargetPath.vectorPaths[i]);
			}
		}
		// Sorting by count makes the first match in the tree queries the nearest reachable tree.
		m_distancesToTrees = m_distancesToTrees.OrderBy((KeyValuePair<Tree2, float> x) => x.Value).ToDictionary((KeyValuePair<Tree2, float> x) => x.Key, (KeyValuePair<Tree2, float> x) => x.Value);
		m_inSearch = false;
		m_searchingInForest = null;
	}

	public bool HaveTreesToCut()
	{
		foreach (KeyValuePair<Tree2, float> distancesToTree in m_distancesToTrees)
		{
			// A tree qualifies when it can be cut and some free agent spot of this sawmill has a
			// units-graph path to it.
			if (m_nearBuildingPositionsManager.GetFreeNearBuildingPositions(NearBuildingPositionType.AGENT, GameGraphType.UNITS_GRAPH, distancesToTree.Key.unitsGraphNode) != null && distancesToTree.Key.canBeCut)
			{
				return true;
			}
		}
		return false;
	}

	public Tree2 GetClosestTreeToCut()
	{
		foreach (KeyValuePair<Tree2, float> distancesToTree in m_distancesToTrees)
		{
			if (m_nearBuildingPositionsManager.GetFreeNearBuildingPositions(NearBuildingPositionType.AGENT, GameGraphType.UNITS_GRAPH, distancesToTree.Key.unitsGraphNode) != null && distancesToTree.Key.canBeCut)
			{
				return distancesToTree.Key;
			}
		}
		return null;
	}

	public void CaptureAreaIncreased(MapCell cell)
	{
		UpdateTreesForCell(cell);
	}

	public void UpdateAllTreesInCapturedArea()
	{
		foreach (MapCell cell in Map.instance.capturedArea.cells)
		{
			UpdateTreesForCell(cell);
		}
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		if (m_distancesToTrees.Count <= 0)
		{
			return;
		}
		foreach (KeyValuePair<Tree2, List<Vector3>> dbgPath in m_dbgPaths)
		{
			Gizmos.color = Color.white;
			for (int i = 0; i < dbgPath.Value.Count - 1; i++)
			{
				Gizmos.DrawLine(dbgPath.Value[i], dbgPath.Value[i + 1]);
			}
		}
	}
}
