using UnityEngine;

public class TestTarget : MonoBehaviour {

	private int layerMask;

	public Camera cam;

	// Use this for initialization
	void Start () {
		layerMask = LayerMask.GetMask ("floor");
	}
	
	// Update is called once per frame
	void Update () {
		RaycastHit hit;
		// Only the "floor" layer within 200 units is hit. A missing layer gives mask 0 and no
		// hits.
		if (Physics.Raycast (cam.ScreenPointToRay (Input.mousePosition), out hit, 200, layerMask)) {
			if (hit.collider) {
				transform.position = hit.point;
			}
		}
	}
}
