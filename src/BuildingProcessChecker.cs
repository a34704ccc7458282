/*
 * Runs in edit mode too, collecting children as stages on enable and showing stage i while i /
 * count < value; with 4 stages and value 0.5, stages 0 and 1 show.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BuildingProcessChecker : MonoBehaviour
{
	public List<GameObject> m_stages = new List<GameObject>();
	[Range(0, 1)]
	public float value;

	private void OnEnable()
	{
		for (int i = 0; i < transform.childCount; ++i) {
			m_stages.Add(transform.GetChild(i).gameObject);
		}
	}

	private void OnDisable()
	{
		m_stages.Clear();
	}

	private void Update()
	{
		for (float i = 0; i < m_stages.Count; ++i)
		{
			float value = i / (float)m_stages.Count;
			m_stages[(int)i].SetActive(value < this.value);
		}
		
	}
}
