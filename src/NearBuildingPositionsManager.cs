/*
 * Generates and manages the standing spots around one building where agents and siege engines
 * (rams, ladders, siege towers) can stand, and links spots of neighbouring buildings. When the
 * building is placed, spots are spawned along its outline and a refresh of the surrounding area is
 * queued in shared static state. The static UpdateNearBuildingPositions, called repeatedly from
 * elsewhere, works through that queue every fourth call: it deactivates spots that fall inside
 * another building's footprint and pairs close spots as neighbours. Removing a building
 * reactivates the spots of nearby managers and queues them again, and the query methods pick free
 * or reachable spots by type and pathfinding graph.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class NearBuildingPositionsManager : CachedMonoBehaviour
{
	[SerializeField]
	private List<NearBuildingPosition> m_positions = new List<NearBuildingPosition>();

	/// <summary>
	/// Copy of m_positions in random order, rebuilt each time positions are created.
	/// </summary>
	private List<NearBuildingPosition> m_shuffledPositions = new List<NearBuildingPosition>();

	/// <summary>
	/// Boxes in this building's local space with zero height; another building's spot that falls
	/// inside any of them is deactivated.
	/// </summary>
	private List<Bounds> m_nearBuildingPositionsDisablers = new List<Bounds>();

	[SerializeField]
	private GameObject m_nearBuildingPosition_prefab;

	private BaseBuilding m_building;

	/// <summary>
	/// Edges shorter than this get no spots at all; OnEnable raises it to 2.5 for walls and gates.
	/// </summary>
	private float m_minEdgeSizeForNearBuildingPos = 1.2f;

	private bool m_removed;

	/// <summary>
	/// Set when a new centre is queued and cleared once the queue is processed, so idle update
	/// calls return early.
	/// </summary>
	private static bool s_needUpdateNearWallPositions = false;

	/// <summary>
	/// Pending refresh areas, centre to radius, keyed by exact position, so a second request at the
	/// same centre keeps the first radius.
	/// </summary>
	private static Dictionary<Vector3, float> s_nearBuildingPositionsUpdateCenters = new Dictionary<Vector3, float>();

	private static List<NearBuildingPositionsManager> s_allManagers = new List<NearBuildingPositionsManager>();

	/// <summary>
	/// Countdown that lets UpdateNearBuildingPositions do work only every fourth call.
	/// </summary>
	private static int s_updateNearBuildingsPositionsFrames = 0;

	/// <summary>
	/// For maxCombatSize 4 this gives (2 + 0.8) * 1.3 = 3.64.
	/// </summary>
	public float areaRadius => (m_building.maxCombatSize / 2f + 0.8f) * 1.3f;

	public List<NearBuildingPosition> positions => m_positions;

	public List<NearBuildingPosition> shuffledPositions => m_shuffledPositions;

	public BaseBuilding building333 => m_building;

	private void OnEnable()
	{
		// The manager must sit on or under a BaseBuilding; footprint boxes are built before it
		// joins the registry.
		m_building = GetComponentInParent<BaseBuilding>();
		if (m_building.isWall || m_building.isGate)
		{
			m_minEdgeSizeForNearBuildingPos = 2.5f;
		}
		// Wall segments can change length, so their footprint box is rebuilt whenever the size
		// changes.
		if (m_building.isWall)
		{
			((BaseWallSegment)m_building).onUpdateSize += UpdateNearBuildingPositionsDisablers;
		}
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
		if (!m_removed)
		{
			// Leaving the registry first keeps this manager out of the reactivation pass below and
			// out of every later static update.
			s_allManagers.Remove(this);
			m_removed = true;
			// The removed building's maxCombatSize serves as the search radius around this
			// manager's position.
			UpdateNearBuildingPositionsAfterBuildingRemoved(position, building.maxCombatSize);
		}
	}

	private void OnBuildingPlaced(BaseBuilding building)
	{
		CreateNearBuildingPositions();
	}

	protected void CreateNearBuildingPositions()
	{
		// Runs once per manager: if m_positions already holds spots, including serialized ones,
		// nothing is created.
		if (m_positions.Count > 0)
		{
			return;
		}
		float cornerOffset = 0.5f;
		// Corners sit 0.5 beyond the combat footprint. Their winding makes each edge normal in
		// AddNearBuildingPositions point away from the building, and towers skip the local +Z edge
		// from corner2 to corner3.
		Vector3 localCorner1 = new Vector3(-m_building.m_combatSizeX / 2f - cornerOffset, 0f, (0f - m_building.m_combatSizeZ) / 2f - cornerOffset);
		Vector3 localCorner2 = new Vector3((0f - m_building.m_combatSizeX) / 2f - cornerOffset, 0f, m_building.m_combatSizeZ / 2f + cornerOffset);
		Vector3 localCorner3 = new Vector3(m_building.m_combatSizeX / 2f + cornerOffset, 0f, m_building.m_combatSizeZ / 2f + cornerOffset);
		Vector3 localCorner4 = new Vector3(m_building.m_combatSizeX / 2f + cornerOffset, 0f, (0f - m_building.m_combatSizeZ) / 2f - cornerOffset);
		Vector3 corner1 = base.transform.TransformPoint(localCorner1);
		Vector3 corner2 = base.transform.TransformPoint(localCorner2);
		Vector3 corner3 = base.transform.TransformPoint(localCorner3);
		Vector3 corner4 = base.transform.TransformPoint(localCorner4);
		AddNearBuildingPositions(corner1, corner2);
		if (!m_building.isTower)
		{
			AddNearBuildingPositions(corner2, corner3);
		}
		AddNearBuildingPositions(corner3, corner4);
		AddNearBuildingPositions(corner4, corner1);
		// The shuffled copy and the queued refresh both need the final list, so they come after
		// all edges.
		m_shuffledPositions = new List<NearBuildingPosition>(m_positions);
		m_shuffledPositions.Shuffle();
		UpdateNearBuildingPositionsInRadius(position, areaRadius);
	}

	/// <summary>
	/// Called when a nearby building is removed, so that deactivation and linking are recomputed
	/// from scratch for the re-queued area.
	/// </summary>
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

	private void AddNearBuildingPositions(Vector3 A, Vector3 B)
	{
		Vector3 edge = B - A;
		// Agent spots are spaced 0.8 apart from A, ceil(length / 0.8) of them; a 4-unit edge gets
		// 5 spots at 0, 0.8, 1.6, 2.4 and 3.2, leaving B to the next edge.
		int agentSpotCount = Mathf.CeilToInt(edge.magnitude / 0.4f / 2f);
		agentSpotCount = Math.Max(agentSpotCount, 1);
		// Below the minimum length the edge gets neither agent nor siege spots.
		if (!(edge.magnitude >= m_minEdgeSizeForNearBuildingPos))
		{
			return;
		}
		for (int i = 0; i < agentSpotCount; i++)
		{
			Vector3 pos = A + edge.normalized * 0.4f * 2f * (float)i;
			NearBuildingPosition nearBuildingPosition = CreateNewNearBuildingPos(pos);
			nearBuildingPosition.type = NearBuildingPositionType.AGENT;
			m_positions.Add(nearBuildingPosition);
		}
		Vector3 edgeMiddle = A + edge.normalized * edge.magnitude / 2f;
		edgeMiddle.y = TerrainEditor.instance.terrain.SampleHeight(edgeMiddle);
		// Crossing with up gives the horizontal outward normal; ram and ladder then share one spot
		// 1.5 out, while the siege tower stands at 1.04.
		Vector3 edgeNormal = Vector3.Cross(edge, Vector3.up).normalized;
		List<NearBuildingPosition> siegeSpots = new List<NearBuildingPosition>();
		NearBuildingPosition ramOrLadderPosition = CreateNewNearBuildingPos(edgeMiddle + edgeNormal * 1.5f);
		ramOrLadderPosition.type = NearBuildingPositionType.RAM;
		m_positions.Add(ramOrLadderPosition);
		siegeSpots.Add(ramOrLadderPosition);
		ramOrLadderPosition = CreateNewNearBuildingPos(edgeMiddle + edgeNormal * 1.5f);
		ramOrLadderPosition.type = NearBuildingPositionType.LADDER;
		m_positions.Add(ramOrLadderPosition);
		siegeSpots.Add(ramOrLadderPosition);
		NearBuildingPosition siegeTowerPosition = CreateNewNearBuildingPos(edgeMiddle + edgeNormal * 1.04f);
		siegeTowerPosition.type = NearBuildingPositionType.SIEGE_TOWER;
		m_positions.Add(siegeTowerPosition);
		siegeSpots.Add(siegeTowerPosition);
		// Each of the three siege spots becomes an initial neighbour of the other two; every
		// ordered pair is visited, so each link is requested twice per direction.
		for (int j = 0; j < siegeSpots.Count; j++)
		{
			for (int k = 0; k < siegeSpots.Count; k++)
			{
				if (j != k)
				{
					siegeSpots[j].AddInitialNeighbour(siegeSpots[k]);
					siegeSpots[k].AddInitialNeighbour(siegeSpots[j]);
				}
			}
		}
	}

	public NearBuildingPosition GetClosestFreeNearBuildingPosition(NearBuildingPositionType type, Vector3 position)
	{
		NearBuildingPosition result = null;
		float bestDistance = -1f;
		int bestAgentsCount = -1;
		foreach (NearBuildingPosition candidate in m_positions)
		{
			if (candidate.free && candidate.type == type)
			{
				float distance = Vector3.Distance(candidate.position, position);
				// A candidate replaces the best when it is the first, when it has no agents while
				// the best has some, or when it is closer with no more agents. A best at distance
				// 3 with 2 agents yields to an empty spot at 5, but not to a spot at 5 with 1
				// agent.
				if (!(bestDistance == -1f) && (bestAgentsCount <= candidate.agentsCount || candidate.agentsCount != 0) && (bestAgentsCount != 0 || candidate.agentsCount != 0 || !(bestDistance > distance)) && !(bestDistance > distance && candidate.agentsCount <= bestAgentsCount))
				{
					continue;
				}
				result = candidate;
				bestDistance = distance;
				bestAgentsCount = candidate.agentsCount;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the first match in list order. Any graph type other than UNITS_GRAPH uses the
	/// terrain node, and a null target node yields null even when doGraphCheck is false.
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
				GraphNode positionNode = ((graphType != GameGraphType.UNITS_GRAPH) ? position.terrainGraphNode : position.unitsGraphNode);
				if (positionNode != null && (!doGraphCheck || PathUtilities.IsPathPossible(positionNode, graphNodeToCheckPath)))
				{
					return position;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Same filter with the path check always on, but picks uniformly among all matches.
	/// </summary>
	public NearBuildingPosition GetRandomNearBuildingPositions(NearBuildingPositionType type, GameGraphType graphType, GraphNode graphNodeToCheckPath)
	{
		if (graphNodeToCheckPath == null)
		{
			return null;
		}
		List<NearBuildingPosition> reachablePositions = new List<NearBuildingPosition>();
		foreach (NearBuildingPosition position in m_positions)
		{
			if (position.type == type && position.free)
			{
				GraphNode positionNode = ((graphType != GameGraphType.UNITS_GRAPH) ? position.terrainGraphNode : position.unitsGraphNode);
				if (positionNode != null && PathUtilities.IsPathPossible(positionNode, graphNodeToCheckPath))
				{
					reachablePositions.Add(position);
				}
			}
		}
		if (reachablePositions.Count > 0)
		{
			return reachablePositions[UnityEngine.Random.Range(0, reachablePositions.Count)];
		}
		return null;
	}

	public bool IsPathPossible(NearBuildingPositionType type, GameGraphType graphType, GraphNode graphNode)
	{
		foreach (NearBuildingPosition position in m_positions)
		{
			// Checks active rather than free, so occupied spots still count.
			if (position.type == type && position.active)
			{
				GraphNode positionNode = ((graphType != GameGraphType.UNITS_GRAPH) ? position.terrainGraphNode : position.unitsGraphNode);
				if (positionNode != null && PathUtilities.IsPathPossible(positionNode, graphNode))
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
		// Footprint plus 0.4 on each side, centred on the local origin; this building's own spots
		// sit 0.5 out, beyond it.
		Bounds footprintBounds = new Bounds(Vector3.zero, new Vector3(m_building.m_combatSizeX + 0.8f, 0f, m_building.m_combatSizeZ + 0.8f));
		m_nearBuildingPositionsDisablers.Add(footprintBounds);
	}

	public bool IsNearBuildingPositionCollideWithMe(NearBuildingPosition nbPos)
	{
		Vector3 point = base.transform.InverseTransformPoint(nbPos.position);
		// Y is flattened because the boxes have zero height and Bounds.Contains also tests Y.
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
		// Queued centres, the pending flag and the frame counter keep their values.
		s_allManagers.Clear();
	}

	public void UpdateNearBuildingPositionsAfterBuildingRemoved(Vector3 updateCenter, float radius)
	{
		foreach (NearBuildingPositionsManager manager in s_allManagers)
		{
			if (Vector3.Distance(manager.position, updateCenter) < radius)
			{
				manager.ActivateAllNearBuildingPositions();
				UpdateNearBuildingPositionsInRadius(manager.position, manager.areaRadius);
			}
		}
	}

	/// <summary>
	/// Only queues the request; the work happens in the next active static update.
	/// </summary>
	public void UpdateNearBuildingPositionsInRadius(Vector3 updateCenter, float radius)
	{
		if (!s_nearBuildingPositionsUpdateCenters.ContainsKey(updateCenter))
		{
			s_needUpdateNearWallPositions = true;
			s_nearBuildingPositionsUpdateCenters.Add(updateCenter, radius);
		}
	}

	public static void UpdateNearBuildingPositions()
	{
		// From 0 the counter drops to -1 and work runs with a reset to 4; the next three calls see
		// 3, 2 and 1 and return. The counter resets even when nothing is pending.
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
		foreach (KeyValuePair<Vector3, float> updateArea in s_nearBuildingPositionsUpdateCenters)
		{
			List<NearBuildingPositionsManager> managersInArea = new List<NearBuildingPositionsManager>();
			foreach (NearBuildingPositionsManager candidateManager in s_allManagers)
			{
				float distance = Vector3.Distance(candidateManager.position, updateArea.Key);
				float touchDistance = candidateManager.areaRadius + updateArea.Value;
				// Affected when the manager's area circle overlaps the queued one.
				if (distance < touchDistance)
				{
					managersInArea.Add(candidateManager);
				}
			}
			// First pass: clear links and deactivate spots inside another affected footprint; they
			// stay inactive until ActivateAllNearBuildingPositions.
			foreach (NearBuildingPositionsManager manager in managersInArea)
			{
				foreach (NearBuildingPosition position in manager.positions)
				{
					position.ClearNeighbours();
				}
				foreach (NearBuildingPositionsManager otherManager in managersInArea)
				{
					if (manager == otherManager)
					{
						continue;
					}
					for (int i = 0; i < manager.positions.Count; i++)
					{
						NearBuildingPosition nearBuildingPosition = manager.positions[i];
						if (otherManager.IsNearBuildingPositionCollideWithMe(nearBuildingPosition))
						{
							nearBuildingPosition.SetActive(flag: false);
						}
					}
				}
			}
			// Second pass, after all deactivation, links spots under 0.8 apart, including within
			// one building. Only the outer spot's active state is checked.
			foreach (NearBuildingPositionsManager manager in managersInArea)
			{
				foreach (NearBuildingPositionsManager otherManager in managersInArea)
				{
					foreach (NearBuildingPosition spot in manager.positions)
					{
						if (!spot.active)
						{
							continue;
						}
						foreach (NearBuildingPosition otherSpot in otherManager.positions)
						{
							if (!(spot == otherSpot) && spot.active && Vector3.Distance(spot.position, otherSpot.position) < 0.8f)
							{
								spot.AddNeighbour(otherSpot);
								otherSpot.AddNeighbour(spot);
							}
						}
					}
				}
			}
		}
		s_nearBuildingPositionsUpdateCenters.Clear();
	}

	public void SetMainAgentOfAllPositions(Agent agent, NearBuildingPositionType filter = NearBuildingPositionType.NONE)
	{
		foreach (NearBuildingPosition position in m_positions)
		{
			// NONE means every type here.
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
