/*
 * Keeps a door set from outside as the one on this unit's path and opens it for the unit's
 * faction, which Start copies from the Agent. Update opens it within 2.5 units, while
 * TryOpenClosestDoor uses a closer 0.625 range and, depending on whether the faction is PLAYER,
 * adjusts the door's automatic closing.
 */
using Pathfinding;
using UnityEngine;

public class DoorFinder : MonoBehaviour {
	private float m_findDoorsDelay = -1f;
	private BuildingDoor m_closestDoorOnMyPath;
	public Factions m_faction = Factions.ORCS;
	/// <summary>
	/// Set after Update's first open and not cleared in this class, so Update calls Open at most
	/// once.
	/// </summary>
	private bool m_doorOpenCalled = false;
	private const float DISTANCE_TO_OPEN_DOOR = 0.625f;

	public bool m_lockAxis;

	private Agent m_agent;

	void Start () {
		m_agent = GetComponent<Agent> ();
		m_faction = m_agent.faction;
	}

	private Vector3 m_lastCheckedCorner;
	private Vector3 m_cachedPos;

	void Update () {
		UpdateClosestDoor ();
		if (m_closestDoorOnMyPath != null && !m_doorOpenCalled && Vector3.Distance (m_closestDoorOnMyPath.position, position) < 2.5f) {
			m_doorOpenCalled = true;
			m_closestDoorOnMyPath.Open (position, m_faction);
		}
		m_cachedPos = transform.position;
	}

	private float m_lastUpdateTime = 0f;
	private const float MAX_UPDATE_TIME = 0.5f;

	public void UpdateClosestDoor() {
	}

	/// <summary>
	/// Uses the agent's position, falling back to the transform position cached at the end of the
	/// previous Update.
	/// </summary>
	private Vector3 position{
		get{
			if (m_agent != null) {
				return m_agent.position;
			}
			return m_cachedPos;
		}
	}

	void OnDrawGizmos() {
	}

	public void SetClosestDoorOnMyPath(BuildingDoor door) {
		m_closestDoorOnMyPath = door;
	}

	public void TryOpenClosestDoor() {
		if (m_closestDoorOnMyPath) {
			float distance = Vector3.Distance (transform.position, m_closestDoorOnMyPath.transform.position);
			if (distance < DISTANCE_TO_OPEN_DOOR && m_closestDoorOnMyPath.closed) {
				m_closestDoorOnMyPath.Open (transform.position, m_faction);
			}
			if (distance < DISTANCE_TO_OPEN_DOOR && m_closestDoorOnMyPath.opened && m_faction == Factions.PLAYER) {
				m_closestDoorOnMyPath.ResetCloseTime();
			}
			if (distance < DISTANCE_TO_OPEN_DOOR && m_closestDoorOnMyPath.opened && m_faction == Factions.PLAYER && !m_closestDoorOnMyPath.needClose) {
				m_closestDoorOnMyPath.AutoClose();
			}
			// Player units call AutoClose on an open door whose needClose is false; other units
			// call DontAutoClose when it is true.
			if (distance < DISTANCE_TO_OPEN_DOOR && m_closestDoorOnMyPath.opened && m_faction != Factions.PLAYER && m_closestDoorOnMyPath.needClose) {
				m_closestDoorOnMyPath.DontAutoClose();
			}
		}
	}

	public BuildingDoor closestDoorOnMyPath {
		get {
			return m_closestDoorOnMyPath;
		}
	}

	void OnDrawGizmosSelected() {

	}
}
