/*
 * Keeps this object on m_target every frame, shifted by a fixed world-space offset.
 */
using UnityEngine;

public class SetPositionToTransform : MonoBehaviour
{
	[SerializeField] private Transform m_target;
	[SerializeField] private Vector3 m_offset = Vector3.zero;

	private void Update()
	{
		transform.position = m_target.position + m_offset;
	}
}
