/*
 * On start, spawns count copies of prefab at random points on a flat disc of the given radius
 * around this object, or only on its rim when onlyOnEdge is set.
 */
using UnityEngine;

public class TestSpawner : MonoBehaviour {

	public int count = 500;

	public float radius = 5;

	public GameObject prefab;

	public bool onlyOnEdge;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < count; i++) {
			Vector3 pos = Random.insideUnitSphere * radius;
			pos.y = 0;
			if (onlyOnEdge) {
				// A sample that lands exactly on the centre normalizes to zero, so it stays at the
				// centre even in edge mode.
				pos = pos.normalized * radius;
			}

			Instantiate (prefab, transform.position + pos, new Quaternion(), null);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void OnDrawGizmosSelected() {
		Gizmos.DrawWireSphere (transform.position, this.radius);
	}
}
