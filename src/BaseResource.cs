/*
 * Map resources that attach themselves to a MapCell, can clear nearby trees, test 2D overlap
 * against other resources, and write or read their save records. Start calls Init with the parent
 * MapCell unless Init already ran, and Init registers the resource with the cell and reparents it.
 * IsCollideWithResource compares every pair of colliders, choosing a circle-rectangle,
 * circle-circle or rectangle-rectangle test from the collider kinds. ApplySaveData reads cell, so
 * Init must have received a cell first.
 */
using System.Collections.Generic;
using UnityEngine;
public class BaseResource : CachedMonoBehaviour
{
	[SerializeField]
	protected ResourceType m_type;
	[SerializeField]
	protected List<Collider> m_colliders = new List<Collider>();
	[SpaceAttribute(10)]
	[SerializeField]
	private bool m_removeTrees = false;
	[SerializeField]
	private float m_removeTreesRadius = 2;
	[SerializeField]
	protected bool m_save = true;

	/// <summary>
	/// Set only when Init received a non-null cell, so Start skips its own Init after an earlier
	/// explicit call.
	/// </summary>
	private bool m_inited = false;
	protected MapCell m_cell;
	protected bool m_used = false;

	[SerializeField]
	private bool m_dbgCheckArea = false;

	protected virtual void Start()
	{
		if (!m_inited)
		{
			Init(GetComponentInParent<MapCell>());
		}
	}
	public virtual void Init(MapCell cell)
	{
		if (cell == null)
			return;
		m_cell = cell;
		m_inited = true;

		cell.AddResource(this);
		transform.SetParent(cell.transform);

		// Trees are cleared only on fresh placement; while a save is loading,
		// Game.IN_SAVE_LOAD_GAME skips it.
		if (m_removeTrees && !Game.IN_SAVE_LOAD_GAME)
		{
			cell.RemoveTreesInRadius(transform.position, m_removeTreesRadius);
		}
	}
	public bool IsCollideWithResource(BaseResource resource)
	{
		// A side without colliders never collides, even at the same position.
		if (m_colliders.Count == 0 || resource.colliders.Count == 0)
			return false;
		ResetCachedPositionUpdated();
		foreach (var c in resource.colliders)
		{
			if (CollideWithCollider(c, resource))
				return true;
		}
		return false;
	}
	private bool CollideWithCollider(Collider resCollider, BaseResource resource)
	{
		foreach (var c in m_colliders)
		{
			// Mixed box and sphere: the sphere owner's position is taken into the box owner's
			// local space and tested as a circle against a rectangle of the box bounds' size,
			// anchored at the local origin.
			if ((c as BoxCollider && resCollider as SphereCollider) || (c as SphereCollider && resCollider as BoxCollider))
			{
				bool cIsSphere = c as SphereCollider;
				float radius = 0;
				Vector2 size = Vector2.zero;
				Vector3 center = Vector3.zero;
				if (cIsSphere)
				{
					center = resource.transform.InverseTransformPoint(this.position);
					radius = ((SphereCollider)c).radius;
					size = HandyFunctions.XYZtoXY(((BoxCollider)resCollider).bounds.size);
				}
				else
				{
					center = this.transform.InverseTransformPoint(resource.position);
					radius = ((SphereCollider)resCollider).radius;
					size = HandyFunctions.XYZtoXY(((BoxCollider)c).bounds.size);
				}
				// Returns only on an overlap, so later colliders of this resource are still
				// checked.
				if (HandyFunctions.CircleWithRectIntersection(HandyFunctions.XYZtoXY(center),
															  radius,
															  new Vector2(0, 0),
													          size
															  ))
					return true;
			}
			else if (c as SphereCollider && resCollider as SphereCollider)
			{
				float c1Radius = ((SphereCollider)c).radius;
				float c2Radius = ((SphereCollider)resCollider).radius;
				// Two spheres overlap when the distance between their transforms, projected
				// through XYZtoXY, is below the sum of radii; radii 1 and 0.5 collide under a
				// distance of 1.5.
				if (Vector2.Distance(HandyFunctions.XYZtoXY(c.transform.position), HandyFunctions.XYZtoXY(resCollider.transform.position))
					< c1Radius + c2Radius)
					return true;
			}
			else
			{
				BoxCollider c1 = c as BoxCollider;
				// Rectangles lie on world X and Z and are built from the transform position and
				// the collider's local size, so rotation does not enter; position (4,0,2) with
				// size (2,1,2) gives Rect(3,1,2,2).
				Rect c1Bound = new Rect(c1.transform.position.x - c1.size.x * 0.5f, c1.transform.position.z - c1.size.z * 0.5f, c1.size.x, c1.size.z);
				BoxCollider c2 = resCollider as BoxCollider;
				Rect c2Bound = new Rect(c2.transform.position.x - c2.size.x * 0.5f, c2.transform.position.z - c2.size.z * 0.5f, c2.size.x, c2.size.z);
				if (c1Bound.Overlaps(c2Bound))
					return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Shows the tree-clearing radius in the editor.
	/// </summary>
	protected virtual void OnDrawGizmosSelected()
	{
		if (m_removeTrees)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(transform.position, m_removeTreesRadius);
		}
	}
	public ResourceType type
	{
		get { return m_type; }
	}
	public List<Collider> colliders
	{
		get { return m_colliders; }
	}
	public MapCell cell
	{
		get { return m_cell; }
	}
	public virtual bool used
	{
		get { return m_used; }
		set { m_used = value; }
	}
	public bool save
	{
		get { return m_save; }
		set { m_save = value; }
	}

	/// <summary>
	/// Fills the fields common to all resources and reads cell.id, so cell must already be set.
	/// </summary>
	public virtual void ApplySaveData(ResourceSave save)
	{
		save.cellID = cell.id;
		save.type = type;
		save.position.V = position;
		save.rotation = transform.localEulerAngles.y;
	}
	public virtual void Load(ResourceSave save)
	{
		// Only the Y angle is stored by ApplySaveData, so X and Z come back as zero.
		transform.localEulerAngles = new Vector3(0, save.rotation, 0);
	}
	/// <summary>
	/// Empty hook that subclasses may override.
	/// </summary>
	public virtual void AfterMapGenerated()
	{

	}
}
