/*
 * Shows a marker mesh when asked, or whenever the child collision checker's tower check is false,
 * and uses the overlap material in that second case. Update changes the renderer only when the
 * overlap state flips.
 */
using UnityEngine;

public class TowerPoint : MonoBehaviour {

	[SerializeField]
	private Material m_defaultMaterial;

	[SerializeField]
	private Material m_overlapMaterial;

	private MeshRenderer m_meshRenderer;

	private BuildingCollisionChecker m_buildingCollisionChecker;

	private bool m_overlaped;

	private bool m_showPoint;

	private void OnEnable() {
		m_meshRenderer = GetComponent<MeshRenderer> ();

		m_buildingCollisionChecker = GetComponentInChildren<BuildingCollisionChecker> ();
	}

	public void ShowPoint(bool flag) {
		m_showPoint = flag;

		UpdateShowPoint ();
	}

	private void Update() {
		bool overlap = !m_buildingCollisionChecker.towerCollisionCheck;
		if (overlap != m_overlaped) {
			m_overlaped = overlap;

			m_meshRenderer.sharedMaterial = m_overlaped ? m_overlapMaterial : m_defaultMaterial;

			UpdateShowPoint ();
		}
	}

	private void UpdateShowPoint() {
		// The marker is visible if it was requested or if there is an overlap, so an overlap still
		// shows after ShowPoint(false).
		m_meshRenderer.enabled = m_showPoint || m_overlaped;
	}
}
