/*
 * Debug marker for the editor that draws a green wire sphere with radius speed and, when radius is
 * positive, a white sphere with radius radius.
 */
using UnityEngine;

public class TestPoint : MonoBehaviour {

	public float speed = 1;

	public float radius = -1;

	private void Start() {
	}

	private void Update() {
	}

	private void OnDrawGizmos() {
		if (radius > 0) {
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(transform.position, radius);
		}

		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, speed);
	}
}
