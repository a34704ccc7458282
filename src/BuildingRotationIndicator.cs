/*
 * Draws a circle under a building, sized from its combat footprint, and an arrow toward a given
 * direction. Show must run before ShowDirrection, which uses the scale that Show sets.
 */
using UnityEngine;

public class BuildingRotationIndicator : MonoBehaviour
{
	public void Show(BaseBuilding building)
	{
		gameObject.SetActive(true);

		transform.position = building.position + new Vector3(0, 0.1f, 0);

		m_scale = Mathf.Max(building.combatSize.x, building.combatSize.z) * 1.4f;

		m_circle.transform.localScale = new Vector3(m_scale, m_circle.transform.localScale.y, m_scale);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ShowDirrection(Vector3 aim)
	{
		// The arrow's base sits along aim at 0.97 of half the circle scale, and its length covers
		// the rest of aim's magnitude.
		var pos = aim.normalized * m_scale / 2.0f * 0.97f;
		
		m_arrow.transform.position = transform.position + pos;

		m_arrow.forward = aim;
		m_arrow.localScale = new Vector3(1f, 1f, aim.magnitude - pos.magnitude);

    }

    private void Update () {
	
	}

	[SerializeField]
	private Transform m_circle;	
	[SerializeField]
	private Transform m_arrow;

	private float m_scale;
}
