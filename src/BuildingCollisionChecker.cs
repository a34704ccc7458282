using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingCollisionChecker : MonoBehaviour
{
	/// <summary>
	/// True only when every overlapping building is a wall segment; an empty overlap returns false,
	/// so a gate needs at least one wall to sit on.
	/// </summary>
	public bool gateCollisionCheck
	{
		get
		{
			if (m_buildings.Count > 0)
				return m_buildings.All(building => building is BaseWallSegment);
			return false ;
		}
	}

	/// <summary>
	/// Fails on any overlapping allied non-wall building other than this checker's own building;
	/// non-allied buildings and walls never block.
	/// </summary>
	public bool towerCollisionCheck
	{
		get
		{
			foreach(BaseBuilding b in m_buildings)
			{
				if( b.faction == Factions.PLAYER && b != m_buidling && !b.isWall )
					return false ;
			}
			
			return true ;
		}
	}

	/// <summary>
	/// A ramp may overlap walls only; with no overlaps it passes.
	/// </summary>
	public bool rampCollisionCheck
	{
		get
		{
			foreach(BaseBuilding b in m_buildings)
			{
				if( !b.isWall )
					return false ;
			}
			
			return true ;
		}
	}

	public bool isCollisionWithWallSegmentCollider => m_segmentColliders.Count > 0;

	private void OnEnable ()
	{
		m_buidling = this.GetComponentInParent< BaseBuilding >( ) ;
	}

	private void OnTriggerEnter ( Collider other )
	{
		// Colliders may sit on child objects, so the owning building is looked up through the
		// parents; each entering child collider adds one entry, so a building with several
		// colliders is listed once per overlapping collider, and a collider only once.
		BaseBuilding building = other.transform.GetComponentInParent< BaseBuilding >( ) ;

		if( building && !m_buildingColliders.Contains( other ) )
		{
			m_buildingColliders.Add( other ) ;
			m_buildings.Add( building ) ;
		}

		var collider = other.transform.GetComponentInParent< WallSegmentCollider >( ) ;

		if( collider && !m_segmentColliders.Contains( collider ) )
			m_segmentColliders.Add( collider ) ;
	}

	private void OnTriggerExit ( Collider other )
	{
		// Each exit removes the entry of its collider, so the building stays listed while any of
		// its child colliders still overlap.
		int index = m_buildingColliders.IndexOf( other ) ;

		if( index >= 0 )
		{
			m_buildingColliders.RemoveAt( index ) ;
			m_buildings.RemoveAt( index ) ;
		}
		
		var collider = other.transform.GetComponentInParent< WallSegmentCollider >( ) ;

		if( collider && m_segmentColliders.Contains( collider ) )
			m_segmentColliders.Remove( collider ) ;
	}
	
	/// <summary>
	/// The position is not used: this returns the most recently entered segment collider, or null
	/// when none overlap.
	/// </summary>
	public WallSegmentCollider GetClosestSegment ( Vector3 position )
	{
		if(m_segmentColliders.Count > 0)
			return m_segmentColliders[ m_segmentColliders.Count -1 ] ;

		return null ;
	}

	private BaseBuilding m_buidling ;
	private List< BaseBuilding > m_buildings = new List< BaseBuilding >( ) ;
	// The overlapping building collider of each entry in m_buildings, at the same index.
	private List< Collider > m_buildingColliders = new List< Collider >( ) ;
	private List< WallSegmentCollider > m_segmentColliders = new List< WallSegmentCollider >( ) ;
}
