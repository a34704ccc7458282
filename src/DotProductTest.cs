/*
 * Every frame logs the dot product of unit directions from this object to shield and arrow, then
 * the angle between A and B projected onto the XZ plane; normalizing first keeps the dot within
 * -1..1.
 */
using UnityEngine;

public class DotProductTest : MonoBehaviour {

	public Transform shield;
	public Transform arrow;

	public Transform A;
	public Transform B;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 v1 = shield.position - transform.position;
		Vector3 v2 = arrow.position - transform.position;
		v1.Normalize ();
		v2.Normalize ();
		float dot = Vector3.Dot (v1, v2);

		Debug.Log ("dot: " + dot.ToString ());

		Vector2 A2 = new Vector2 (A.position.x, A.position.z);
		Vector2 B2 = new Vector2 (B.position.x, B.position.z);

		float angle = HandyFunctions.AngleBetweenVector (A2, B2);
		Debug.Log ("angle: " + angle.ToString ());
	}
}
