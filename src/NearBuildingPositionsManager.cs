using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Creates the standing spots around one building and keeps those that overlap neighbouring
/// buildings switched off. Updates are batched in static state and run by
/// UpdateNearBuildingPositions at most once every four calls.
/// </summary>
public class NearBuildingPositionsManager : CachedMonoBehaviour
{
	[SerializeField]
	private List<NearBuildingPosition> m_positions = new List<NearBuildingPosition>();

	private List<NearBuildingPosition> m_shuffledPositions = new List<NearBuildingPosition>();

	private List<Bounds> m_nearBuildingPositionsDisablers = new List<Bounds>();

	[SerializeField]
	private GameObject m_nearBuildingPosition_prefab;

	private BaseBuilding m_building;

	/// <summary>
	/// Edges shorter than this get no spots at all; walls and gates raise it to 2.5.
	/// </summary>
	private float m_minEdgeSizeForNearBuildingPos = 1.2f;

	private bool m_removed;

	private static bool s_needUpdateNearWallPositions = false;

	private static Dictionary<Vector3, float> s_nearBuildingPositionsUpdateCenters = new Dictionary<Vector3, float>();

	private static List<NearBuildingPositionsManager> s_allManagers = new List<NearBuildingPositionsManager>();

	private static int s_updateNearBuildingsPositionsFrames = 0;

	/// <summary>
	/// Example: maxCombatSize 4 gives (2 + 0.8) * 1.3 = 3.64.
	/// </summary>
	public float areaRadius => (m_building.maxCombatSize / 2f + 0.8f) * 1.3f;

	public List<NearBuildingPosition> positions => m_positions;

	public List<NearBuildingPosition> shuffledPositions => m_shuffledPositions;

	public BaseBuilding building333 => m_building;

	private void OnEnable()
	{
		m_building = GetComponentInParent<BaseBuilding>();
		if (m_building.isWall || m_building.isGate)
		{
			m_minEdgeSizeForNearBuildingPos = 2.5f;
		}
		if (m_building.isWall)
		{
			((BaseWallSegment)m_building).onUpdateSize += UpdateNearBuildingPositionsDisablers;
		}
		// Must run before any placement so the overlap bounds exist when other managers test
		// against this one.
		UpdateNearBuildingPositionsDisablers();
		m_building.onPlaced += OnBuildingPlaced;
		m_building.onRemoved += OnBuildingRemoved;
		s_allManagers.Add(this);
	}

	private void OnDisable()
	{
		if (m_building.isWall)
		{
			((BaseWallSegment)m_building).onUpdateSize -= UpdateNearBuildingPositionsDisablers;
		}
		m_building.onPlaced -= OnBuildingPlaced;
		m_building.onRemoved -= OnBuildingRemoved;
		s_allManagers.Remove(this);
	}

	private void OnBuildingRemoved(BaseBuilding building)
	{
		// Guards against a second removal event re-running the neighbourhood update.
		if (!m_removed)
		{
			s_allManagers.Remove(this);
			m_removed = true;
			// Runs after this manager leaves s_allManagers, so its own spots are not reactivated.
			UpdateNearBuildingPositionsAfterBuildingRemoved(position, building.maxCombatSize);
		}
	}

	private void OnBuildingPlaced(BaseBuilding building)
	{
		CreateNearBuildingPositions();
	}

	/// <summary>
	/// Spots are built once; a non-empty list means they already exist.
	/// </summary>
	protected void CreateNearBuildingPositions()
	{
		if (m_positions.Count > 0)
		{
			return;
		}
		// Corners sit 0.5 outside the combat footprint, in local space, then go to world space.
		// Corners run in a loop so each edge shares its end points with the next.
		float num = 0.5f;
		Vector3 vector = new Vector3(-m_building.m_combatSizeX / 2f - num, 0f, (0f - m_building.m_combatSizeZ) / 2f - num);
		Vector3 vector2 = new Vector3((0f - m_building.m_combatSizeX) / 2f - num, 0f, m_building.m_combatSizeZ / 2f + num);
		Vector3 vector3 = new Vector3(m_building.m_combatSizeX / 2f + num, 0f, m_building.m_combatSizeZ / 2f + num);
		Vector3 vector4 = new Vector3(m_building.m_combatSizeX / 2f + num, 0f, (0f - m_building.m_combatSizeZ) / 2f - num);
		Vector3 vector5 = base.transform.TransformPoint(vector);
		Vector3 vector6 = base.transform.TransformPoint(vector2);
		Vector3 vector7 = base.transform.TransformPoint(vector3);
		Vector3 vector8 = base.transform.TransformPoint(vector4);
		AddNearBuildingPositions(vector5, vector6);
		// Towers skip the edge between the second and third corners.
		if (!m_building.isTower)
		{
			AddNearBuildingPositions(vector6, vector7);
		}
		AddNearBuildingPositions(vector7, vector8);
		AddNearBuildingPositions(vector8, vector5);
		m_shuffledPositions = new List<NearBuildingPosition>(m_positions);
		m_shuffledPositions.Shuffle();
		// Queues only the overlap pass; the spots stay active until the batched update runs.
		UpdateNearBuildingPositionsInRadius(position, areaRadius);
	}

	public void ActivateAllNearBuildingPositions()
	{
		foreach (NearBuildingPosition position in m_positions)
		{
			position.SetActive(flag: true);
			position.ClearNeighbours();
		}
	}

	private NearBuildingPosition CreateNewNearBuildingPos(Vector3 pos)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(m_nearBuildingPosition_prefab, base.transform);
		gameObject.transform.position = pos;
		gameObject.GetComponent<NearBuildingPosition>().Init(m_building);
		return gameObject.GetComponent<NearBuildingPosition>();
	}

	/// <summary>
	/// Agent spots go every 0.8 along the edge, starting at A. Example: a 3.0 edge gives ceil(3.0 /
	/// 0.8) = 4 spots at 0, 0.8, 1.6 and 2.4. Edges shorter than the minimum return before anything
	/// is created.
	/// </summary>
	private void AddNearBuildingPositions(Vector3 A, Vector3 B)
	{
		Vector3 vector = B - A;
		int num = Mathf.CeilToInt(vector.magnitude / 0.4f / 2f);
		num = Math.Max(num, 1);
		if (!(vector.magnitude >= m_minEdgeSizeForNearBuildingPos))
		{
			return;
		}
		for (int i = 0; i < num; i++)
		{
			Vector3 pos = A + vector.normalized * 0.4f * 2f * (float)i;
			NearBuildingPosition nearBuildingPosition = CreateNewNearBuildingPos(pos);
			nearBuildingPosition.type = NearBuildingPositionType.AGENT;
			m_positions.Add(nearBuildingPosition);
		}
		// Ram, ladder and siege tower spots stand out from the middle of the edge on the
		// Cross(edge, up) side, at terrain height. The ram and ladder share one point.
		Vector3 vector2 = A + vector.normalized * vector.magnitude / 2f;
		vector2.y = TerrainEditor.instance.terrain.SampleHeight(vector2);
		Vector3 vector3 = Vector3.Cross(vector, Vector3.up).normalized;
		List<NearBuildingPosition> list = new List<NearBuildingPosition>();
		NearBuildingPosition nearBuildingPosition2 = CreateNewNearBuildingPos(vector2 + vector3 * 1.5f);
		nearBuildingPosition2.type = NearBuildingPositionType.RAM;
		m_positions.Add(nearBuildingPosition2);
		list.Add(nearBuildingPosition2);
		nearBuildingPosition2 = CreateNewNearBuildingPos(vector2 + vector3 * 1.5f);
		nearBuildingPosition2.type = NearBuildingPositionType.LADDER;
		m_positions.Add(nearBuildingPosition2);
		list.Add(nearBuildingPosition2);
		NearBuildingPosition nearBuildingPosition3 = CreateNewNearBuildingPos(vector2 + vector3 * 1.04f);
		nearBuildingPosition3.type = NearBuildingPositionType.SIEGE_TOWER;
		m_positions.Add(nearBuildingPosition3);
		list.Add(nearBuildingPosition3);
		// Every pair is linked twice over because both j,k and k,j are visited, so
		// AddInitialNeighbour must tolerate duplicates.
		for (int j = 0; j < list.Count; j++)
		{
			for (int k = 0; k < list.Count; k++)
			{
				if (j != k)
				{
					list[j].AddInitialNeighbour(list[k]);
					list[k].AddInitialNeighbour(list[j]);
				}
			}
		}
	}

	/// <summary>
	/// Among free spots of the type, one with zero agents wins over any occupied one, then the
	/// lower agent count, then the shorter distance. Returns null when none is free.
	/// </summary>
	public NearBuildingPosition GetClosestFreeNearBuildingPosition(NearBuildingPositionType type, Vector3 position)
	{
		NearBuildingPosition result = null;
		float num = -1f;
		int num2 = -1;
		foreach (NearBuildingPosition position2 in m_positions)
		{
			if (position2.free && position2.type == type)
			{
				float num3 = Vector3.Distance(position2.position, position);
				if (!(num == -1f) && (num2 <= position2.agentsCount || position2.agentsCount != 0) && (num2 != 0 || position2.agentsCount != 0 || !(num > num3)) && !(num > num3 && position2.agentsCount <= num2))
				{
					continue;
				}
				result = position2;
				num = num3;
				num2 = position2.agentsCount;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the first match in list order, not the nearest. A null target node always gives
	/// null.
	/// </summary>
	public NearBuildingPosition GetFreeNearBuildingPositions(NearBuildingPositionType type, GameGraphType graphType, GraphNode graphNodeToCheckPath, bool doGraphCheck = true)
	{
		if (graphNodeToCheckPath == null)
		{
			return null;
		}
		foreach (NearBuildingPosition position in m_positions)
		{
			if (position.type == type && position.free)
			{
				// Any graph type other than UNITS_GRAPH uses the terrain graph node.
				GraphNode obj = ((graphType != GameGraphType.UNITS_GRAPH) ? position.terrainGraphNode : position.unitsGraphNode);
				if (obj != null && (!doGraphCheck || PathUtilities.IsPathPossible(obj, graphNodeToCheckPath)))
				{
					return position;
				}
			}
		}
		return null;
	}

	public NearBuildingPosition GetRandomNearBuildingPositions(NearBuildingPositionType type, GameGraphType graphType, GraphNode graphNodeToCheckPath)
	{
		if (graphNodeToCheckPath == null)
		{
			return null;
		}
		List<NearBuildingPosition> list = new List<NearBuildingPosition>();
		foreach (NearBuildingPosition position in m_positions)
		{
			if (position.type == type && position.free)
			{
				GraphNode obj = ((graphType != GameGraphType.UNITS_GRAPH) ? position.terrainGraphNode : position.unitsGraphNode);
				if (obj != null && PathUtilities.IsPathPossible(obj, graphNodeToCheckPath))
				{
					list.Add(position);
				}
			}
		}
		if (list.Count > 0)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		return null;
	}

	/// <summary>
	/// Checks active spots rather than free ones, so occupied spots still count as reachable.
	/// </summary>
	public bool IsPathPossible(NearBuildingPositionType type, GameGraphType graphType, GraphNode graphNode)
	{
		foreach (NearBuildingPosition position in m_positions)
		{
			if (position.type == type && position.active)
			{
				GraphNode obj = ((graphType != GameGraphType.UNITS_GRAPH) ? position.terrainGraphNode : position.unitsGraphNode);
				if (obj != null && PathUtilities.IsPathPossible(obj, graphNode))
				{
					return true;
				}
			}
		}
		return false;
	}

	protected virtual void UpdateNearBuildingPositionsDisablers()
	{
		m_nearBuildingPositionsDisablers.Clear();
		// Footprint grown by 0.8 in local space with zero height; callers flatten y before
		// testing.
		Bounds item = new Bounds(Vector3.zero, new Vector3(m_building.m_combatSizeX + 0.8f, 0f, m_building.m_combatSizeZ + 0.8f));
		m_nearBuildingPositionsDisablers.Add(item);
	}

	public bool IsNearBuildingPositionCollideWithMe(NearBuildingPosition nbPos)
	{
		// Works in this building's local space so rotated buildings test correctly; y is zeroed to
		// match the flat bounds.
		Vector3 point = base.transform.InverseTransformPoint(nbPos.position);
		point.y = 0f;
		foreach (Bounds nearBuildingPositionsDisabler in m_nearBuildingPositionsDisablers)
		{
			if (nearBuildingPositionsDisabler.Contains(point))
			{
				return true;
			}
		}
		return false;
	}

	public static void ClearStaticData()
	{
		s_allManagers.Clear();
	}

	/// <summary>
	/// Uses the removed building's size as the radius. Reactivates every spot of nearby managers,
	/// then queues them again so overlaps with buildings still standing switch spots off.
	/// </summary>
	public void UpdateNearBuildingPositionsAfterBuildingRemoved(Vector3 updateCenter, float radius)
	{
		foreach (NearBuildingPositionsManager s_allManager in s_allManagers)
		{
			if (Vector3.Distance(s_allManager.position, updateCenter) < radius)
			{
				s_allManager.ActivateAllNearBuildingPositions();
				UpdateNearBuildingPositionsInRadius(s_allManager.position, s_allManager.areaRadius);
			}
		}
	}

	public void UpdateNearBuildingPositionsInRadius(Vector3 updateCenter, float radius)
	{
		// Keyed by exact position; a second request at the same center keeps the first radius.
		if (!s_nearBuildingPositionsUpdateCenters.ContainsKey(updateCenter))
		{
			s_needUpdateNearWallPositions = true;
			s_nearBuildingPositionsUpdateCenters.Add(updateCenter, radius);
		}
	}

	/// <summary>
	/// Throttled: does the work at most every fourth call. Pending centers stay queued until then.
	/// </summary>
	public static void UpdateNearBuildingPositions()
	{
		s_updateNearBuildingsPositionsFrames--;
		if (s_updateNearBuildingsPositionsFrames > 0)
		{
			return;
		}
		s_updateNearBuildingsPositionsFrames = 4;
		if (!s_needUpdateNearWallPositions)
		{
			return;
		}
		s_needUpdateNearWallPositions = false;
		foreach (KeyValuePair<Vector3, float> s_nearBuildingPositionsUpdateCenter in s_nearBuildingPositionsUpdateCenters)
		{
			List<NearBuildingPositionsManager> list = new List<NearBuildingPositionsManager>();
			foreach (NearBuildingPositionsManager s_allManager in s_allManagers)
			{
				// A manager takes part when its area circle meets the update circle.
				float num = Vector3.Distance(s_allManager.position, s_nearBuildingPositionsUpdateCenter.Key);
				float num2 = s_allManager.areaRadius + s_nearBuildingPositionsUpdateCenter.Value;
				if (num < num2)
				{
					list.Add(s_allManager);
				}
			}
			// Neighbours are cleared and overlapping spots switched off before any links are
			// built, so links are only made between spots that stay active.
			foreach (NearBuildingPositionsManager item2 in list)
			{
				foreach (NearBuildingPosition position in item2.positions)
				{
					position.ClearNeighbours();
				}
				foreach (NearBuildingPositionsManager item3 in list)
				{
					if (item2 == item3)
					{
						continue;
					}
					for (int i = 0; i < item2.positions.Count; i++)
					{
						NearBuildingPosition nearBuildingPosition = item2.positions[i];
						if (item3.IsNearBuildingPositionCollideWithMe(nearBuildingPosition))
						{
							nearBuildingPosition.SetActive(flag: false);
						}
					}
				}
			}
			// Links active spots closer than 0.8, across managers and within one. The inner target
			// is not tested for being active.
			foreach (NearBuildingPositionsManager item4 in list)
			{
				foreach (NearBuildingPositionsManager item5 in list)
				{
					foreach (NearBuildingPosition position2 in item4.positions)
					{
						if (!position2.active)
						{
							continue;
						}
						foreach (NearBuildingPosition position3 in item5.positions)
						{
							if (!(position2 == position3) && position2.active && Vector3.Distance(position2.position, position3.position) < 0.8f)
							{
								position2.AddNeighbour(position3);
								position3.AddNeighbour(position2);
							}
						}
					}
				}
			}
		}
		// Clearing after the loop means a center queued during the pass is dropped.
		s_nearBuildingPositionsUpdateCenters.Clear();
	}

	public void SetMainAgentOfAllPositions(Agent agent, NearBuildingPositionType filter = NearBuildingPositionType.NONE)
	{
		foreach (NearBuildingPosition position in m_positions)
		{
			if (filter == NearBuildingPositionType.NONE || position.type == filter)
			{
				position.SetMainAgent(agent, true);
			}
		}
	}

	public void ResetMainAgentOfAllPositions(Agent agent)
	{
		foreach (NearBuildingPosition position in m_positions)
		{
			if (position.IsMainAgent(agent))
			{
				position.SetMainAgent(null, true);
			}
		}
	}
}
