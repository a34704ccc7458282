/*
 * Opens doors that lie just ahead on an agent's current path and closes them about a second after
 * they drop out of that stretch. Init must run first to bind the agent and its NavAI. Update then
 * scans the path for door triggers and processes pending closes. Opened doors are tracked so each
 * one is opened once while it keeps being found. A door that a scan no longer finds moves to the
 * close queue with a timestamp.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class DoorFinder2 {

	private NavAI m_navAI;
	private Agent m_agent;
	private List<BuildingDoor> m_openedDoors = new List<BuildingDoor> ();
	private List<BuildingDoor> m_foundDoors = new List<BuildingDoor> ();
	private BuildingDoor m_door;

	private const float MAX_FIND_DOOR_TIME = 0.2f;
	private const float MAX_DISTANCE_TO_DOOR = 3f;

	public void Init(Agent agent) {
		m_agent = agent;
		m_navAI = agent.navAI;
	}

	struct DoorCloseData {
		public BuildingDoor door;
		public float time;
	};

	private List<DoorCloseData> m_doorsToClose = new List<DoorCloseData>();

	public void Update(List<BuildingDoor> doors) {
		FindDoor (doors);
		CloseDoors ();
	}

	public void FindDoor(List<BuildingDoor> doors) {
		if (doors.Count == 0) {
			return;
		}
		if (m_navAI == null) {
			return;
		}

		// With an invalid interpolator nothing changes, so opened doors are released only by a
		// scan of a valid path.
		if (m_navAI.interpolator.valid) {
			m_door = null;

			m_foundDoors.Clear ();

			List<Vector3> path = m_navAI.interpolator.path;
			int segmentIndex = m_navAI.interpolator.segmentIndex;

			float currentPathDistance = 0f;

			// Walks segments from the current one, raycasting each against door_trigger colliders;
			// a hit counts only if its length along the path is under 3, e.g. after 1 + 1.2 units
			// a hit 0.5 into the third segment counts (2.7).
			for (int i = segmentIndex; i < path.Count - 1; i++) {

				Vector3 direction = path [i + 1] - path [i];

				float distance = direction.magnitude;

				Ray ray = new Ray (path [i], direction);

				RaycastHit hit;

				int layerMask = LayerMask.GetMask ("door_trigger");
				if (Physics.Raycast (ray, out hit, distance, layerMask) && currentPathDistance + hit.distance < MAX_DISTANCE_TO_DOOR) {
					m_door = hit.collider.GetComponentInParent<BuildingDoor> ();
					m_foundDoors.Add (m_door);
					if (!m_openedDoors.Contains (m_door)) {
						m_door.Open (m_navAI.position, m_agent.faction);
						m_openedDoors.Add (m_door);
					}
				}

				currentPathDistance += distance;

				// No later hit could fall within 3 units, so the walk stops.
				if (currentPathDistance > MAX_DISTANCE_TO_DOOR) {
					break;
				}
			}

			for (int i = 0; i < m_openedDoors.Count; i++) {
				BuildingDoor door = m_openedDoors [i];
				if (!m_foundDoors.Contains (door)) {
					// The index is decremented after RemoveAt so the element shifted into slot i
					// is not skipped; CloseDoors does the same.
					m_openedDoors.RemoveAt (i);

					m_doorsToClose.Add (new DoorCloseData {
						door = door,
						time = Time.realtimeSinceStartup
					});
					i--;
				}
			}
		}
	}

	public void CloseDoors() {
		for (int i = 0; i < m_doorsToClose.Count; i++) {
			// Closes only after more than one real-time second; realtimeSinceStartup ignores
			// Time.timeScale.
			if (Time.realtimeSinceStartup - m_doorsToClose [i].time > 1f) {
				m_doorsToClose [i].door.Close ();
				m_doorsToClose.RemoveAt (i);
				i--;
			}
		}
	}
}
