/*
 * Lets a designer start an A* graph update from the inspector, with physics checks on, over a box
 * centred on this object; the box is drawn in yellow while the object is selected.
 */
using UnityEngine;
using Pathfinding;

public class TestRebuildMesh : MonoBehaviour {
	public Vector3 m_meshRebuildSize;

	public bool updateMesh;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (updateMesh) {
			// The flag is cleared before the update, so each tick of the checkbox runs exactly one
			// graph update.
			updateMesh = false;

			UpdateMeshUnderBuildng();
		}
	}

	public void UpdateMeshUnderBuildng() {
		GraphUpdateObject guo = new GraphUpdateObject(GetBounds(m_meshRebuildSize));
		guo.updatePhysics = true;
		AstarPath.active.UpdateGraphs(guo);
	}

	private Bounds GetBounds(Vector3 size) {
		return new Bounds (transform.position, new Vector3(size.x, size.y, size.z));
	}

	public void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position, new Vector3(m_meshRebuildSize.x, m_meshRebuildSize.y, m_meshRebuildSize.z));
	}
}
