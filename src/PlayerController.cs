/*
 * While the left mouse button is held, casts a ray each frame from the camera named "Camera"
 * through the cursor and sends this NavMeshAgent to the point it hits.
 */
using UnityEngine;
using UnityEngine.AI;

public class PlayerController : MonoBehaviour
{
	private NavMeshAgent m_agent;
	private Camera m_cam;

	private void Start()
	{
		m_agent = GetComponent<NavMeshAgent>();
		m_cam = GameObject.Find("Camera").GetComponent<Camera>();
	}

	private void Update()
	{
		if (Input.GetMouseButton(0))
		{
			RaycastHit hit;

			if (Physics.Raycast(m_cam.ScreenPointToRay(Input.mousePosition), out hit))
			{
				m_agent.SetDestination(hit.point);
			}
		}
	}
}
