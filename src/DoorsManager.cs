/*
 * Holds a registry of doors behind a singleton that Start assigns, and answers spatial queries
 * over it. GetDoorsInRadius returns doors of built buildings within a radius. GetDoor returns the
 * door nearest a segment's start among active, alive doors on that segment, skipping one given
 * door.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoorsManager : MonoBehaviour {

	/// <summary>
	/// Null until this component's Start has run.
	/// </summary>
	private static DoorsManager m_instance;

	void Start() {
		m_instance = this;
	}

	public static DoorsManager instance{
		get {
			return m_instance;
		}
	}

	private List<BuildingDoor> m_doors = new List<BuildingDoor>();

	public void AddDoor(BuildingDoor door) {
		m_doors.Add (door);
	}

	public void RemoveDoor(BuildingDoor door) {
		if (m_doors != null) {
			m_doors.Remove (door);
		}
	}

	public List<BuildingDoor> GetDoorsInRadius(Vector3 position, float radius) {
		List<BuildingDoor> doorsInRadius = new List<BuildingDoor> ();

		foreach (BuildingDoor door in m_doors) {
			if (door.building.builded && Vector3.Distance (position, door.position) < radius) {
				doorsInRadius.Add (door);
			}
		}

		return doorsInRadius;
	}

	public BuildingDoor GetDoor(Vector3 a, Vector3 b, BuildingDoor ignoreDoor) {
		List<BuildingDoor> doorsInPart = new List<BuildingDoor> ();

		foreach (BuildingDoor door in m_doors) {
			if (door != ignoreDoor && door.gameObject.activeSelf && door.alive) {
				if (door.IsInPathPart (a, b)) {
					doorsInPart.Add (door);
				}
			}
		}

		BuildingDoor closestDoor = null;
		float distance = -1f;
		// The first candidate is always taken; later ones replace it only when strictly nearer to
		// a, so ties keep the earlier door, and an empty list returns null.
		foreach (BuildingDoor door in doorsInPart) {
			float doorDistance = Vector3.Distance (door.transform.position, a);
			if (closestDoor == null || doorDistance < distance) {
				closestDoor = door;
				distance = doorDistance;
			}
		}

		return closestDoor;
	}
}
