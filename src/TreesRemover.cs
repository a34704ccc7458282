/*
 * On enable, asks the map to clear trees inside this object's box collider, and when the parent
 * building is placed, clears trees within m_radius in that building's cell. The placement handler
 * is subscribed on enable and removed on disable.
 */
using UnityEngine;

public class TreesRemover : MonoBehaviour {

	public float m_radius;

	private BaseBuilding m_building;

	private void OnEnable() {
		BoxCollider boxCollider = GetComponent<BoxCollider> ();
		if (boxCollider) {
			Map.instance.RemoveTrees (gameObject, boxCollider.bounds);
		}

		m_building = GetComponentInParent<BaseBuilding> ();
		if (m_building) {
			m_building.onPlaced += OnBuildingPlaced;
		}
	}

	private void OnBuildingPlaced(BaseBuilding building) {
		// A radius of zero or less turns off the clearing on placement and leaves only the
		// collider clearing.
		if (m_radius > 0) {
			building.cell.RemoveTreesInRadius (transform.position, m_radius);
		}
	}

	private void OnDisable() {
		if (m_building) {
			m_building.onPlaced -= OnBuildingPlaced;
		}
	}

	private void OnDrawGizmosSelected() {
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere (transform.position, m_radius);
	}
}
