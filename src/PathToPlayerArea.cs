/*
 * Searches, for each cell, a path from the cell to the player's captured area and ranks cells as
 * enemy spawn points by its length. Each enabled instance joins a static list and gets a delay of
 * 0.01 s times its place in that list, so searches after map load, castle placement and capture
 * growth start staggered. A search aims at the mass centers of all edge cells of the captured area
 * and keeps the found route as a list of cells. Static helpers select cells by path length and
 * report whether every search has finished.
 */
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathToPlayerArea : MonoBehaviour
{
	public delegate void OnPathToChellFound(List<MapCell> path);
	public event OnPathToChellFound onPathToChellFound;
	[SerializeField]
	private bool m_drawDebug = true;
	[SerializeField]
	private bool m_calculatePath;
	private Seeker m_seeker;
	private MapCell m_cell;
	private static List<PathToPlayerArea> s_paths = new List<PathToPlayerArea>();
	private List<MapCell> m_path = new List<MapCell>();
	private bool m_searchComplite;
	private float m_calcPathOffset = 0;
	private void OnEnable()
	{
		// Without a Map nothing is registered and the cell stays out of s_paths.
		if (Map.instance == null)
			return;

		m_cell = GetComponent<MapCell>();
		m_seeker = GetComponent<Seeker>();
		Map.instance.onCastlePlaced += OnCastlePlaced;
		Map.instance.onMapLoaded += OnMapLoaded;
		// During a save load the capture-area handler is subscribed at once, and otherwise
		// OnCastlePlaced subscribes it; the handler ignores events while loading.
		if (Game.IN_SAVE_LOAD_GAME)
		{
			Map.instance.capturedArea.onCaptureAreaIncreased += OnCaptureAreaIncreased;
		}
		s_paths.Add(this);
		// The third registered instance waits 0.03 s before searching.
		m_calcPathOffset = s_paths.Count * 0.01f;
	}

	private void OnMapLoaded()
	{
		StartCoroutine(OffsetedClacPath());
	}

	private void OnCaptureAreaIncreased(MapCell cell)
	{
		if(!Game.IN_SAVE_LOAD_GAME)
			StartCoroutine(OffsetedClacPath());
	}

	private void OnCastlePlaced()
	{
		StartCoroutine(OffsetedClacPath());
		Map.instance.capturedArea.onCaptureAreaIncreased += OnCaptureAreaIncreased;
	}
	private void OnDisable()
	{
		Map.instance.onCastlePlaced -= OnCastlePlaced;
		Map.instance.onMapLoaded -= OnMapLoaded;
		Map.instance.capturedArea.onCaptureAreaIncreased -= OnCaptureAreaIncreased;
		s_paths.Remove(this);
	}

	private void Update()
	{
		if(m_calculatePath)
		{
			// Inspector toggle that runs one search and clears itself.
			m_calculatePath = false;
			CalculatePath();
		}		
	}
	private void OnDrawGizmos()
	{
		if (Application.isPlaying && Map.instance.m_drawPathGizmos)
		{
			// Only paths at or past the minimum distance are drawn, fading from green to red over
			// 7 cells beyond it; with a minimum of 3 and a length of 6 the color is 3/7 toward
			// red, and Color.Lerp clamps past 7.
			if(pathLength >= EnemyManager.instance.minPathDistanceToPlayerArea)
				m_cell.GizmosDrawInsidePolygon(Color.Lerp(Color.green, Color.red, (pathLength - EnemyManager.instance.minPathDistanceToPlayerArea) / 7f));
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (Application.isPlaying && m_drawDebug)
		{
			if (pathLength > 0)
			{
				m_path[0].GizmosDrawInsidePolygon(Color.green);
				m_path[m_path.Count - 1].GizmosDrawInsidePolygon(Color.red);
				for (int i = 1; i < m_path.Count - 1;i++)
					m_path[i].GizmosDrawInsidePolygon(Color.blue);
			}
		}
	}
	IEnumerator OffsetedClacPath()
	{
		// Marked incomplete before the delay, so IsAllSearchingComplited does not report done
		// while this search waits.
		m_searchComplite = false;
		yield return new WaitForSeconds(m_calcPathOffset);
		CalculatePath();
	}

	public void CalculatePath()
	{
		// Cells that cannot spawn enemies keep an empty path, so their pathLength is -1.
		m_path.Clear();
		if(!canBeEnemySpawner)
		{
			m_searchComplite = true;
			return;
		}
		m_searchComplite = false;
		var edgeCells = Map.instance.capturedArea.GetEdgeCells();

		List<Vector3> targetPoints = new List<Vector3>();
		edgeCells.ForEach(x => { targetPoints.Add(x.massCenter);});
		// Graph mask 16 limits the search, and the callback receives the route to the chosen
		// target.
		m_seeker.StartMultiTargetPath(m_cell.massCenter, targetPoints.ToArray(), true, OnMultiPathFound, 16);
	}
	public void CalculatePathToCell(MapCell cell)
	{
		m_seeker.StartPath(m_cell.massCenter, cell.massCenter, OnPathFound, (GraphMask)16);
	}
	private void OnMultiPathFound(Path path)
	{
		m_searchComplite = true;
		if (path.error)
		{
			Debug.LogError("Map cell path error(" + m_cell.name + ")");
			return;
		}
		var multiPath = (MultiTargetPath)path;
		// The route is taken only if the chosen target was reached; otherwise m_path stays empty
		// from CalculatePath.
		if (multiPath.targetsFound[multiPath.chosenTarget] == true)
			m_path = PathToCellPath(multiPath.vectorPaths[multiPath.chosenTarget]);
	}
	private void OnPathFound(Path path)
	{
		if (path.error)
		{
			Debug.LogError("Map cell path error(" + m_cell.name + ")");
			return;
		}

		var newPath = PathToCellPath(path.vectorPath);
		if (onPathToChellFound != null)
			onPathToChellFound(newPath);
	}
	/// <summary>
	/// Starts with this cell, then adds the cell holding each later waypoint; a waypoint outside
	/// every cell is skipped with a log message.
	/// </summary>
	private List<MapCell> PathToCellPath(List<Vector3> path)
	{
		var prewCell = m_cell;
		var result = new List<MapCell>();
		result.Add(prewCell); 
		for (int i = 1; i < path.Count; i++)
		{
			if (prewCell == null)
				break;
			var cell = GetCellForPoint(path[i]);
			if (cell != null)
			{
				prewCell = cell;
				result.Add(prewCell);
			}
			else
			{
				Debug.Log("Error!!!! cant be NULL");
			}
		}
		return result;
	}
	private MapCell GetCellForPoint(Vector3 point)
	{
		var cells = Map.instance.cells;
		for (int i = 0; i < cells.Count; i++)
			if (cells[i].IsPointInVoronoiCell(point))
				return cells[i];
		return null;
	}
	public int pathLength {
		// Counts steps, not cells: start and target alone give 1, an empty path -1.
		get { return m_path.Count - 1; }
	}
	public MapCell cell{
		get { return m_cell; }
	}
	public List<MapCell> path {
		get { return m_path; }
	}
	public bool searchComplite {
		get { return m_searchComplite; }
	}
	public bool canBeEnemySpawner
	{
		// Captured cells, cells held by neutrals and cells with fish are excluded.
		get { return !m_cell.captured && !m_cell.occupiedNeutrals && !m_cell.HaveResource(ResourceType.FISH);}
	}
	public static List<PathToPlayerArea> GetPathsWithDist(int dist)
	{
		List<PathToPlayerArea> result = new List<PathToPlayerArea>();
		foreach (var path in s_paths)
		{
			if (path.pathLength == dist)
				result.Add(path);
		}
		return result;
	}
	public static bool IsAllSearchingComplited()
	{
		// While a save is loading this always reports unfinished.
		if (Game.IN_SAVE_LOAD_GAME)
			return false;

		foreach(var path in s_paths)
		{
			if (!path.searchComplite)
				return false;
		}
		return true;
	}
}
