/*
 * Moves this object each frame to the point where the mouse ray hits the floor layer within 100
 * units. With no hit, the collider is null and the object stays put.
 */
using UnityEngine;

public class SetPosToRaycastFromMouse : MonoBehaviour
{
	public Camera camera;

	private void Start()
	{
	}

	private void Update()
	{
		RaycastHit hit;
		Physics.Raycast( camera.ScreenPointToRay( Input.mousePosition ), out hit, 100, LayerMask.GetMask( new string[] { "floor" } ) );

		if( hit.collider )
		{
			transform.position = hit.point;
		}
	}
}
