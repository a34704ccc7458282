using UnityEngine;
using System.Collections.Generic;

public class Forest : BaseResource
{
	public List<GameObject> m_treeUnderBuilding_prefabs;

	/// <summary>
	/// Trees are never taken out of this list, so counts and searches filter by the removed and
	/// fallen flags.
	/// </summary>
	public List<Tree2> m_trees = new List<Tree2>();

	public List<Tree2> m_treesToUpdate = new List<Tree2>();

	public List<Tree2> m_fallenTrees = new List<Tree2>();

	private List<GameObject> m_selectedTrees = new List<GameObject>();

	private List<Tree2> m_treesUnderBuilding = new List<Tree2>();

	/// <summary>
	/// Counts only trees that have not fallen, so a tree flagged as removed that has not fallen is
	/// still counted.
	/// </summary>
	public int notRemovedTreesCount {
		get {
			int _count = 0;
			foreach (Tree2 tree in m_trees)
			{
				if (!tree.fallen)
				{
					_count++;
				}
			}
			return _count;
		}
	}

	public int fallenTrees {
		get { return m_fallenTrees.Count; }
	}

	public override void Init(MapCell cell)
	{
		UpdateForestType();
		base.Init(cell);
		m_cell?.SetForest(this);
	}

	public void UpdateForestType()
	{
		// The cell is a forest only with more trees than the threshold. A count equal to the
		// threshold or below it gives wood.
		if (m_trees.Count > GameSettings.MIN_TREES_IN_CELL_FOR_FOREST)
		{
			m_type = ResourceType.FOREST;
		}
		else
		{
			m_type = ResourceType.WOOD;
		}

		m_save = false;
	}

	protected void Update()
	{
		for (int i = 0; i < m_treesToUpdate.Count; i++)
		{
			m_treesToUpdate[i].Update();
		}
	}

	public Tree2 GetClosestTree(Vector3 point)
	{
		Tree2 tree = null;

		foreach (var t in m_trees)
		{
			// Candidates are trees that are standing, not removed and free. The method returns
			// null when no tree qualifies.
			if (t.removed || t.fallen || !t.isFree)
			{
				continue;
			}

			if (tree == null)
			{
				tree = t;
			}

			if (Vector3.Distance(point, t.position) < Vector3.Distance(point, tree.position))
			{
				tree = t;
			}
		}

		return tree;
	}

	public Tree2 AddTree(int treeId, int treeType, PrefabInstancer instancer)
	{
		Tree2 tree = new Tree2();
		if (tree.Create(treeId, treeType, instancer, this))
			m_trees.Add(tree);
		else
			tree = null;
		return tree;
	}

	public int SelectTreesUnderBuildings(params BaseBuilding[] buildings)
	{
		List<Tree2> treesForSelect = new List<Tree2>();
		foreach (BaseBuilding building in buildings)
		{
			// Buildings that are not decorations get one extra unit of footprint on x and z.
			Vector3 addSize = building.isDecoration ? Vector3.zero : new Vector3(1f, 0f, 1f);
			var trees = FindTreesInBounds(building.gameObject, new Bounds(Vector3.zero + HandyFunctions.XYtoXYZ(building.combatBordersOffset), building.combatSize + addSize), false);
			treesForSelect.AddRange(trees);
		}

		for (int i = 0; i < m_treesUnderBuilding.Count; i++)
		{
			if (!treesForSelect.Contains(m_treesUnderBuilding[i]))
			{
				Destroy(m_selectedTrees[i]);
				m_selectedTrees.RemoveAt(i);

				m_treesUnderBuilding[i].ShowView();

				m_treesUnderBuilding.RemoveAt(i);

				i--;
			}
		}

		foreach (Tree2 tree in treesForSelect)
		{
			if (!m_treesUnderBuilding.Contains(tree))
			{
				var go = Instantiate(m_treeUnderBuilding_prefabs[tree.treeType], transform);
				go.transform.position = tree.spawnPosition;
				go.transform.localScale = tree.spawnScale;
				go.transform.rotation = tree.spawnRotation;
				tree.HideView(go.transform);

				m_selectedTrees.Add(go);
				m_treesUnderBuilding.Add(tree);
			}
		}

		return treesForSelect.Count;
	}

	public void RemoveTrees(GameObject obj, Bounds bounds)
	{
		RemoveTrees(FindTreesInBounds(obj, bounds, true));
	}

	public void RemoveTrees(Vector3 pos, float radius)
	{
		RemoveTrees(FindTreesInRadius(pos, radius, true));
	}

	/// <summary>
	/// Removed trees stay in m_trees with the removed flag set, so the search methods no longer
	/// return them.
	/// </summary>
	void RemoveTrees(List<Tree2> trees)
	{
		foreach (Tree2 tree in trees)
		{
			tree.Hide();
			m_treesToUpdate.Remove(tree);
			m_fallenTrees.Remove(tree);

			tree.removed = true;
		}
	}

	public void ResetSelection()
	{
		foreach (Tree2 tree in m_treesUnderBuilding)
		{
			tree.ShowView();
		}

		m_treesUnderBuilding.Clear();

		foreach (GameObject tree in m_selectedTrees)
		{
			Destroy(tree);
		}

		m_selectedTrees.Clear();
	}

	public void ChopTreesUnderBuilding(Vector3 buildingPos)
	{
		foreach (Tree2 tree in m_treesUnderBuilding)
		{
			Vector3 _dirToTree = (tree.position - buildingPos).normalized;
			// The fall direction is the direction from the building to the tree, turned -45
			// degrees about the vertical axis.
			tree.Chop(Quaternion.AngleAxis(-45f, Vector3.up) * _dirToTree, true);
			tree.removed = true;
			tree.ShowView();
		}
		m_treesUnderBuilding.Clear();
		if (notRemovedTreesCount < GameSettings.MIN_TREES_IN_CELL_FOR_FOREST && m_type == ResourceType.FOREST)
		{
			m_type = ResourceType.WOOD;
		}
		ResetSelection();
	}

	public void RemoveTreeFromFallenAndUpdated(Tree2 tree)
	{
		m_fallenTrees.Remove(tree);
		m_treesToUpdate.Remove(tree);
	}

	public void AddTreeToUpdate(Tree2 tree)
	{
		m_treesToUpdate.Add(tree);
	}

	public void TreeFallen(Tree2 tree)
	{
		m_fallenTrees.Add(tree);
	}

	public void UpdateTreesY()
	{
		foreach (Tree2 tree in m_trees)
		{
			tree.UpdateYPosition();
		}
	}

	List<Tree2> FindTreesInBounds(GameObject obj, Bounds bounds, bool includeFallen)
	{
		List<Tree2> trees = new List<Tree2>();

		foreach (Tree2 tree in m_trees)
		{
			if (tree.removed)
			{
				continue;
			}

			if (!includeFallen && tree.fallen)
			{
				continue;
			}

			// A tree counts as inside when a circle of radius 0.5 at its position, taken in the
			// object's local space, intersects a rectangle at the origin sized by the x and z of
			// the bounds.
			if (HandyFunctions.CircleWithRectIntersection(obj.transform.InverseTransformPoint(tree.position).XYZtoXY(), 0.5f, new Vector2(0f, 0f), new Vector2(bounds.size.x, bounds.size.z)))
			{
				trees.Add(tree);
			}
		}

		return trees;
	}

	List<Tree2> FindTreesInRadius(Vector3 pos, float radius, bool includeFallen)
	{
		List<Tree2> trees = new List<Tree2>();

		foreach (Tree2 tree in m_trees)
		{
			if (tree.removed)
			{
				continue;
			}

			if (!includeFallen && tree.fallen)
			{
				continue;
			}

			if (HandyFunctions.Distance2BetweenVector3(tree.position, pos) <= radius)
			{
				trees.Add(tree);
			}
		}

		return trees;
	}

	public void GrowAllTrees()
	{
		foreach (Tree2 tree in m_treesToUpdate)
		{
			tree.MaxGrowTime();
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		foreach (Tree2 tree in m_trees)
		{
			Gizmos.DrawWireSphere(tree.position, 0.2f);
		}

		Gizmos.color = Color.red;
		foreach (Tree2 tree in m_treesToUpdate)
		{
			Gizmos.DrawWireSphere(tree.position, 0.2f);
		}
	}

	public ForestSave GetSave()
	{
		ForestSave save = new ForestSave();
		// Requires m_cell to be set.
		save.cellID = m_cell.id;

		foreach (Tree2 tree in m_trees)
		{
			TreeSave treeSave = tree.save;
			save.trees.Add(treeSave);
		}

		return save;
	}

	public void ChangeNodesUnderATrees()
	{
		foreach (Tree2 tree in m_trees)
		{
			tree.ChangeNodesUnderATree(false);
		}
	}
}

[System.Serializable]
public class ForestSave
{
	public int cellID;
	public List<TreeSave> trees = new List<TreeSave>();
}
