/*
 * Mining resource with a set of MiningPlace spots that workers occupy, plus tool objects that are
 * shown while the resource is in use. Start refreshes the pathfinding graph over its collider, and
 * a new resource gets a random yaw in Init. GetFreePlace hands out the nearest unoccupied spot,
 * and GetPlaceWithWorker finds the spot a worker holds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MiningResource : BaseResource
{
	[Space(10f)]
	[SerializeField]
	protected Collider m_collider;

	[SerializeField]
	private List<MiningPlace> m_places = new List<MiningPlace>();

	[SerializeField]
	private List<Collider> m_cutColliders = new List<Collider>();

	[SerializeField]
	private GameObject m_tools;

	[SerializeField]
	private GameObject m_addTools;

	public override void Init(MapCell cell)
	{
		base.Init(cell);
        if (!Game.IN_SAVE_LOAD_GAME)
        {
			 transform.localEulerAngles = new Vector3(0f, Random.Range(0f, 360f), 0f);
		}
	}

	void OnDrawGizmos()
	{
	}

	private void OnEnable()
	{
		// Both tool objects start hidden each time the object is enabled.
		ShowTools(false);
		ShowAddTools(false, Vector3.zero);
	}

	protected override void Start()
	{
		base.Start();

		UpdateMeshUnderBuildng();
	}

	protected void Update()
	{
		int cutting_colliders = m_cutColliders.Count;
	}

	private void UpdateMeshUnderBuildng()
	{
		var bounds = m_collider.bounds;
		// The collider's bounds are already in world space; the pathfinding graph in that area is
		// rebuilt with physics checks.
		Pathfinding.GraphUpdateObject guo = new Pathfinding.GraphUpdateObject(bounds);
		guo.updatePhysics = true;
		AstarPath.active.UpdateGraphs(guo);
	}

	public MiningPlace GetFreePlace(Vector3 pos)
	{
		Dictionary<MiningPlace, float> freePlaces = new Dictionary<MiningPlace, float>();
		foreach (var place in m_places)
		{
			if (place.m_worker == null)
			{
				freePlaces.Add(place, Vector3.Distance(pos, place.transform.position));
			}
		}

		if (freePlaces.Count == 0)
		{
			return null;
		}

		// Free places are sorted by distance in ascending order, and the first one, the nearest,
		// is returned.
		foreach (var place in freePlaces.OrderBy(x => x.Value))
		{
			return place.Key;
		}

		return null;
	}

	public MiningPlace GetPlaceWithWorker(WorkerAgent worker)
	{
		foreach (var place in m_places)
		{
			// A null worker matches the first free place.
			if (place.m_worker == worker)
			{
				return place;
			}
		}
		return null;
	}

	public void ShowTools(bool flag)
	{
		m_tools.SetActive(flag);
	}

	public void ShowAddTools(bool flag, Vector3 _position)
	{
		m_addTools.SetActive(flag);
		if (flag)
		{
			// Points the extra tools along the direction from the resource's center toward the
			// given position.
			m_addTools.transform.forward = _position - transform.position;
		}
	}

	public override bool used {
		get { return base.used; }
		set {
			// Setting used also shows or hides the tools.
			base.used = value;
			ShowTools(value);
		}
	}
}
