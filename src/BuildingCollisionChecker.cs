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
		// parents; the Contains check keeps the list free of duplicates when several child
		// colliders of one building enter.
		BaseBuilding building = other.transform.GetComponentInParent< BaseBuilding >( ) ;

		if( building && !m_buildings.Contains( building ) )
			m_buildings.Add( building ) ;

		var collider = other.transform.GetComponentInParent< WallSegmentCollider >( ) ;

		if( collider && !m_segmentColliders.Contains( collider ) )
			m_segmentColliders.Add( collider ) ;
	}

	private void OnTriggerExit ( Collider other )
	{
		// A building with several child colliders is removed on the first exit of any of them,
		// even if others still overlap.
		BaseBuilding building = other.transform.GetComponentInParent< BaseBuilding >( ) ;

		if( building && m_buildings.Contains( building ) )
			m_buildings.Remove( building ) ;
		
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
	private List< WallSegmentCollider > m_segmentColliders = new List< WallSegmentCollider >( ) ;
}
