/*
 * Detaches the trail from its parent, stops it emitting and destroys it after time seconds, so the
 * trail already drawn stays in the world until then.
 */
using UnityEngine;

public class TrailDestroyer : MonoBehaviour {

	public float time = 1;

	private TrailRenderer m_trail;

	void OnEnable () {
		m_trail = GetComponent<TrailRenderer> ();
		m_trail.emitting = false;

		transform.parent = null;
	}
	
	// Update is called once per frame
	void Update () {
		time -= Time.deltaTime;

		if (time < 0) {
			Destroy (gameObject);
		}
	}
}
