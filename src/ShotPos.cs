/*
 * Follows the mouse. Each frame it casts a ray from the camera, found by name at Start, against
 * the floor layer with unlimited range, and moves to the hit point if there is one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShotPos : MonoBehaviour
{
	public List<Agent> m_simpleArchers = new List<Agent>();

	public Camera m_cam;

	void Start()
	{
		m_cam = GameObject.Find("Camera").GetComponent<Camera>();
	}

	void Update()
	{
		UpdateMouse();
	}



	void UpdateMouse()
	{

		m_cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, m_cam.nearClipPlane));

		int mask = LayerMask.GetMask("floor");
		RaycastHit hit;
		if (Physics.Raycast(m_cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, mask))
		{
			transform.position = hit.point;
		}


	}
}
