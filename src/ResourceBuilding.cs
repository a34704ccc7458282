/*
 * Links a building to a matching natural resource on its map cell and derives the special product
 * that resource yields. Place claims the resource on the building's cell and marks it used, and
 * disabling the component releases it. The special type comes from the claimed resource's own type
 * and stays CAVIAR until a resource is found.
 */
using UnityEngine;

public class ResourceBuilding : MonoBehaviour
{
	[SerializeField]
	protected ResourceType m_type;

	protected BaseBuilding m_building;

	protected BaseResource m_resource;

	private SpecialResourcesType m_specialResourcesType = SpecialResourcesType.CAVIAR;

	public ResourceType type => m_type;

	public SpecialResourcesType specialResourcesType => m_specialResourcesType;

	public BaseResource resource => m_resource;

	public bool isWorking => m_building.isWorking;

	/// <summary>
	/// Counts every worker in place; subclasses can narrow it.
	/// </summary>
	protected virtual int workersProducingResource => m_building.CountWorkersInPlace();

	private void OnEnable()
	{
		m_building = GetComponent<BaseBuilding>();
	}

	private void OnDisable()
	{
		if ((bool)m_resource)
		{
			m_resource.used = false;
		}
	}

	public void Place()
	{
		m_resource = m_building.cell.HaveResource(m_type, true);
		if ((bool)m_resource)
		{
			m_resource.used = true;
			FindSpecialResource();
		}
	}

	private void FindSpecialResource()
	{
		// Unlisted resource types map to NONE.
		switch (m_resource.type)
		{
		case ResourceType.BOAR:
			m_specialResourcesType = SpecialResourcesType.LEAGHER_BOAR;
			break;
		case ResourceType.DEER:
			m_specialResourcesType = SpecialResourcesType.LEAGHER_DEER;
			break;
		case ResourceType.COW:
			m_specialResourcesType = SpecialResourcesType.MILK;
			break;
		case ResourceType.SHEEP:
			m_specialResourcesType = SpecialResourcesType.WOOL;
			break;
		case ResourceType.FISH:
			m_specialResourcesType = SpecialResourcesType.CAVIAR;
			break;
		case ResourceType.WHEAT:
			m_specialResourcesType = SpecialResourcesType.FLOUR;
			break;
		default:
			m_specialResourcesType = SpecialResourcesType.NONE;
			break;
		}
	}
}
