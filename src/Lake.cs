/*
 * Builds a lake from several sphere colliders placed around the object's center and lowers the
 * terrain under them. A new lake gets random circles in OnEnable. Init then lowers and smooths the
 * terrain and clears trees under each of those circles. When a save is loading, both steps are
 * skipped and Load rebuilds the circles from LakeSave, while ApplySaveData writes the current
 * circles into it. IsPositionInLake tests a point against the circles.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lake : BaseResource
{
	[Space]
	[SerializeField]
	private int m_lakeCirclesMin = 5;

	[SerializeField]
	private int m_lakeCirclesMax = 10;

	[Space]
	[SerializeField]
	private float m_lakeCircleRadiusMin = 2f;

	[SerializeField]
	private float m_lakeCircleRadiusMax = 4f;

	[SerializeField]
	private SphereCollider m_sphereCollider_prefab;

	private void OnEnable()
	{
		if (!Game.IN_SAVE_LOAD_GAME)
		{
			// The integer overload of Random.Range excludes its maximum, so the defaults give 5 to
			// 9 circles. Each circle is centered 1.5 to 2 units from the middle.
			int count = Random.Range(m_lakeCirclesMin, m_lakeCirclesMax);
			for (int i = 0; i < count; i++)
			{
				Vector2 position = Random.insideUnitCircle.normalized * Random.Range(1.5f, 2f);
				float radius = Random.Range(m_lakeCircleRadiusMin, m_lakeCircleRadiusMax);
				CreateSphereCollider(HandyFunctions.XYtoXYZ(position, 0f), radius);
			}
		}

	}

	private void CreateSphereCollider(Vector3 position, float radius)
	{
		SphereCollider sc = Instantiate(m_sphereCollider_prefab, transform).GetComponent<SphereCollider>();
		sc.gameObject.SetActive(true);
		sc.transform.localPosition = position;
		sc.radius = radius;
		sc.GetComponentInChildren<CapsuleCollider>().radius = radius;
		// The grass remover's sphere is set 0.1 larger than the circle radius.
		sc.GetComponentInChildren<GrassRemover>(true).GetComponent<SphereCollider>().radius = radius + 0.1f;

		m_colliders.Add(sc);
	}

	public override void Init(MapCell cell)
	{
		base.Init(cell);
        if (!Game.IN_SAVE_LOAD_GAME)
        {
			var indices = new List<Vector2Int>();
			foreach (SphereCollider collider in m_colliders)
			{
				TerrainEditor.instance.LowerInRadius(indices, collider.transform.position, collider.radius);
				// Trees are removed up to 0.5 beyond each circle. The terrain indices from all
				// circles are smoothed together only after every circle has been lowered.
				cell.RemoveTreesInRadius(collider.transform.position, collider.radius + 0.5f);
			}
			TerrainEditor.instance.SmoothIndicess(indices, 2, 0.75f);
		}
	}

	public override void ApplySaveData(ResourceSave save)
	{
		base.ApplySaveData(save);

		LakeSave lakeSave = (LakeSave)save;

		lakeSave.circles = new List<LakeCircle>();
		foreach (SphereCollider collider in m_colliders)
		{
			lakeSave.circles.Add(new LakeCircle(collider.transform.localPosition, collider.radius));
		}
	}

	public override void Load(ResourceSave save)
	{
		base.Load(save);

		LakeSave lakeSave = (LakeSave)save;
		foreach (LakeCircle circle in lakeSave.circles)
		{
			Vector3Ser position = circle.position;
			CreateSphereCollider(position.V, circle.radius);
		}

		HideMeshRenderers();
	}

	public override void AfterMapGenerated()
	{
		HideMeshRenderers();
	}

	public bool IsPositionInLake(Vector3 position)
	{
		Vector3 pos = position;
		// Moves the point to the height of the first collider, so only horizontal distance decides
		// the test. This needs at least one circle.
		pos.y = m_colliders[0].transform.position.y;
		foreach (SphereCollider collider in m_colliders)
		{
			if (Vector3.Magnitude(collider.transform.position - pos) < collider.radius)
			{
				return true;
			}
		}
		return false;
	}

	private void HideColliders()
	{
		foreach (var collider in m_colliders)
		{
			collider.gameObject.SetActive(false);
		}
	}

	private void HideMeshRenderers()
	{
		var renderers = transform.GetComponentsInChildren<MeshRenderer>();
		foreach (var renderer in renderers)
		{
			renderer.enabled = false;
		}
	}
}
