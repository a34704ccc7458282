/*
 * Trailer helper that stores the starting local positions of the ghost and its holder. MoveCloser
 * slides both to their parent's origin over 0.5 s. HideGhost stops the ghost's particle emission,
 * and ResetGhost, which also runs when B is pressed, restores the positions and the emission.
 */
using UnityEngine;

public class TrailerGhost : MonoBehaviour
{
	public Transform ghostHolder;
	public Transform ghost;
	private bool m_inMoveCloser;
	private float m_moveCloserTime;
	private const float MAX_MOVE_CLOSER_TIME = 0.5f;
	public Vector3 m_originalHolderPosition;
	public Vector3 m_originalGhostPosition;
	private ParticleSystem[] particles;

	private void OnEnable() {
		// These are captured on every enable, so enabling again after a move records the moved
		// positions as the new originals.
		m_originalHolderPosition = ghostHolder.localPosition;
		m_originalGhostPosition = ghost.localPosition;
		particles = ghost.GetComponentsInChildren<ParticleSystem>();
	}

	private void Update() {
		if (m_inMoveCloser) {
			m_moveCloserTime += Time.deltaTime;
			float l = m_moveCloserTime / MAX_MOVE_CLOSER_TIME;
			// On the last frame l goes past 1, but Vector3.Lerp clamps it, so both transforms land
			// exactly on zero before the move stops.
			ghostHolder.localPosition = Vector3.Lerp (m_originalHolderPosition, Vector3.zero, l);
			ghost.localPosition = Vector3.Lerp (m_originalGhostPosition, Vector3.zero, l);

			if (l > 1f) {
				m_inMoveCloser = false;
			}
		}
		if (Input.GetKeyDown(KeyCode.B)) {
			ResetGhost ();
		}
	}

	public void MoveCloser() {
		m_inMoveCloser = true;
	}

	public void HideGhost() {
		foreach (var p in particles) {
			var em = p.emission;
			em.enabled = false;
		}
	}

	public void ResetGhost() {
		ghostHolder.localPosition = m_originalHolderPosition;
		ghost.localPosition = m_originalGhostPosition;
		m_inMoveCloser = false;
		m_moveCloserTime = 0;
		foreach (var p in particles) {
			var em = p.emission;
			em.enabled = true;
		}
	}
}
