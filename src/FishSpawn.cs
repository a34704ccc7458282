/*
 * Spawns a school of fish at start and gives them a round area to swim in. Each fish is placed at
 * random within m_radius with a random heading, then parented here and bound with Init. The
 * borders are 0.7 of the radius and the save zone 0.8, so a radius of 1 gives 0.7 and 0.8.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishSpawn : MonoBehaviour
{
	[SerializeField]
	GameObject m_fishPref;
	[SerializeField]
	int m_count = 10;
	[SerializeField]
	float m_radius = 1;
	List<GameObject> m_fishes = new List<GameObject>();
	// Start is called before the first frame update
	void Start()
	{
		CreateFish();
	}
	// Update is called once per frame
	void Update()
	{

	}
	void OnDrawGizmos()
	{
	}

	void CreateFish()
	{
		for (int i = 0; i < m_count; i++)
		{
			var fish = Object.Instantiate(m_fishPref);
			fish.transform.position = transform.position + HandyFunctions.XYtoXYZ(UnityEngine.Random.insideUnitCircle, 0) * m_radius;
			fish.transform.eulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
			// SetParent keeps the world position just set, and Fish.Init then overrides the local
			// y.
			fish.transform.SetParent(transform);
			fish.GetComponent<Fish>().Init(this);
		}
	}
	public bool IsFishInBorders(Fish fish)
	{
		return IsPointInBorders(fish.transform.position);
	}
	public bool IsPointInBorders(Vector3 point)
	{
		return Vector3.Distance(point, transform.position) < m_radius * 0.7f;
	}
	public bool IsFishInSaveZone(Fish fish)
	{
		return Vector3.Distance(fish.transform.position, transform.position) < m_radius * 0.8f;
	}
}
