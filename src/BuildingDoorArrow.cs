/*
 * Keeps a door arrow visible only until its parent building is placed. It hides at once when there
 * is no building or the building is already built; otherwise it hides when onPlaced fires.
 */
using UnityEngine;

public class BuildingDoorArrow : MonoBehaviour
{
	private void OnEnable ()
	{
		m_building = this.GetComponentInParent< BaseBuilding >( ) ;
		
		if( !m_building || m_building.builded )
		{
			Disable();
			return ;
		}
			
		m_building.onPlaced += OnBuildingPlaced ;
	}
	
	private void OnDestroy ()
	{
		if( m_building )
		{
			m_building.onPlaced -= OnBuildingPlaced ;
		}
	}

	private void OnBuildingPlaced ( BaseBuilding building )
	{
		Disable();
	}

	private void Disable ()
	{
		gameObject.SetActive( false );
		
		this.enabled = false ;
	}

	private BaseBuilding m_building ;
}
