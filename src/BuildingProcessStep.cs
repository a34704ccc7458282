/*
 * One piece of a building that appears and disappears during construction. Init sets its delay,
 * records its resting position, colliders and original materials once, then hides it.
 * UpdateBuilding and UpdateHide count down wait time from elapsed build seconds. Update then
 * animates the piece through four states: hidden, showing (dropping from above while fading in),
 * built, and hiding (fading out). Reaching the built state restores the original shared materials
 * and can refresh the pathfinding graph around the piece.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingProcessStep : MonoBehaviour
{
	private const int costLevel = 3 ;

	public void Init( float delay, float yOffset, float totalBuildingTime )
	{
		_buildWaitTime = delay ;

		// With costLevel 3 the drop-in takes 1/2^3 = 0.125 seconds, and the hide fade takes five
		// times that, 0.625 seconds.
		_buildTime = 1.0f / Mathf.Pow( 2.0f, costLevel ) ;

		_hideWaitTime = totalBuildingTime - _buildWaitTime ;
		_hideTime = _buildTime * 5.0f ;

		_yOffset = yOffset ;
		// Resting position, colliders and materials are captured only on the first Init, so later
		// calls keep them even if the piece has moved.
		if( !_firstInited )
		{
			_firstInited = true ;
			
			_endPos = transform.localPosition ;
			_startPos = _endPos + Vector3.up * _yOffset ;
			
			var colliders = GetComponentsInChildren< Collider >( ) ;
			
			_colliders.AddRange( colliders ) ;
			_colliders.AddRange( _collidersFromInspector ) ;
			
			InitOriginalMaterials();
		}

		m_state = BuildingProcessStepState.HIDEN ;

		(this as MonoBehaviour).gameObject.SetActive( false ) ;

		m_building = GetComponentInParent< BaseBuilding >( );
		
		m_graphUpdater = gameObject.AddComponent<GraphUpdater>();
    }

	public void Update()
	{
		var state = m_state;
		switch( state )
		{
			case BuildingProcessStepState.SHOW :
			{
				_time += Time.deltaTime ;
				
				if( _time < _buildTime )
				{	
					// Eased progress drives both the drop from _startPos to _endPos and the alpha
					// of each mesh's per-renderer material.
					float prc = Easings.Interpolate( _time / _buildTime, easingFunction );

					transform.localPosition = Vector3.Lerp( _startPos, _endPos, prc ) ;

					foreach( var m in _meshes )
					{
						m.material.SetColor("_Color", new Color(1,1,1,prc ) ) ;
					}
				}
				else
				{
					OnBuilded(false);
				}
				break;
			}
			
			case BuildingProcessStepState.HIDE :
			{
				_time += Time.deltaTime ;

				if( _time < _hideTime )
				{
					// Alpha falls from 1 toward 0 as the fade time passes.
					float prc = Easings.Interpolate(1f - _time / _hideTime, easingFunction );

					foreach( var m in _meshes )
					{
						m.material.SetColor( "_Color", new Color( 1, 1, 1, prc ) ) ;
					}
				}
				else
				{
					(this as MonoBehaviour).gameObject.SetActive( false ) ;

					m_state = BuildingProcessStepState.HIDEN ;
				}
				break;
			}
		}
	}
	
	
	public void UpdateBuilding( float time, bool instaBuild )
	{	
		// Only hidden steps count down. A step already showing or built ignores further progress,
		// and disabled steps never appear.
		if( m_state != BuildingProcessStepState.HIDEN ) return ;
		
		if( m_disabled ) return ;
		
		// Each call uses up its elapsed time. With a 1.5 second delay, two calls of 1.0 second
		// make the piece appear on the second call.
		_buildWaitTime -= time ;
		
		if( _buildWaitTime < 0.0f )
		{
			(this as MonoBehaviour).gameObject.SetActive( true ) ;

			if( instaBuild )
			{
				OnBuilded(instaBuild);
				 
				return;
			}

			m_state = BuildingProcessStepState.SHOW ;

			(this as MonoBehaviour).enabled = true ;
			
			_time = 0.0f ;
			
			for( int i=0;i<_meshes.Length;i++ )
			{
                // With no startMaterials set, every mesh uses MaterialManager's build material.
                // Otherwise startMaterials needs at least one entry per mesh, matched by index.
                _meshes[i].material = startMaterials.Length == 0
                                        ? MaterialManager.instance.buildingProcessStep
                                        : startMaterials[i];
                _meshes[i].material.SetColor("_Color", new Color(0, 0, 0, 0));
			}

			transform.localPosition = _startPos ;
		}
	}

	public void UpdateHide( float time )
	{	
		// Hiding starts only from the built state. Its wait is totalBuildingTime minus the build
		// delay, so steps that appeared last disappear first.
		if( m_state != BuildingProcessStepState.BUILDED ) return ;
		
		_hideWaitTime -= time ;
		
		if( _hideWaitTime < 0.0f )
		{
			m_state = BuildingProcessStepState.HIDE ;

			_time = 0.0f ;
			
			for( int i=0;i<_meshes.Length;i++ )
			{
				_meshes[i].material = startMaterials.Length == 0 ? MaterialManager.instance.buildingProcessStep : startMaterials[i];
				
				_meshes[i].GetComponent<cakeslice.Outline>().enabled = false;
			}
		}
	}
	
	private void OnBuilded(bool instaBuild)
	{
		m_state = BuildingProcessStepState.BUILDED ;
		(this as MonoBehaviour).enabled = false ;

		transform.localPosition = _endPos ;

		// The fade materials are replaced by the shared materials recorded in
		// InitOriginalMaterials.
		foreach(var keyVal in m_originalMaterials)
		{
			keyVal.Key.sharedMaterial = keyVal.Value;
		}

		// Instant builds skip the pathfinding graph update.
		if (!instaBuild && m_doGraphUpdate)
		{
			m_graphUpdater.UpdateGraph(transform.position, m_guoSize, false);
		}
	}

	public void ShowFromGameLoad()
	{
		(this as MonoBehaviour).gameObject.SetActive(true);
		(this as MonoBehaviour).enabled = false;
	}
	
	public void EnableColliders( bool flag )
	{
		foreach( var col in _colliders )
		{
			col.enabled = flag ;
		}
	}
	
	public MeshRenderer[] _meshes ;
	public List< Collider > _colliders ;
	
	public bool disabled { get { return m_disabled; } set { m_disabled = value; }}


	public Material GetOriginalMaterial(MeshRenderer meshRenderer)
	{
		if(m_originalMaterials.ContainsKey(meshRenderer))
			return m_originalMaterials[meshRenderer];

		return null;
	}

	private void OnDrawGizmosSelected()
	{
		if (m_doGraphUpdate)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawWireCube(transform.position, m_guoSize);
		}
	}
	
	[SerializeField]
	private Material[] startMaterials;
	private enum BuildingProcessStepState { HIDEN, SHOW, BUILDED, HIDE };

	[SerializeField]
	private Easings.Functions easingFunction = Easings.Functions.CubicEaseIn;
	
	[SerializeField]
	private Vector3 m_guoSize = new Vector3 (0.5f,4,0.5f);

	[SerializeField]
	private bool m_doGraphUpdate = false;

	[SerializeField]
	private bool m_disabled = false;

	private GraphUpdater m_graphUpdater;

	private const float TIME_SCALE = 1.0f ;
	
	private float _time;
	private float _buildTime = 1.0f ;
	private float _hideTime = 1.0f ;
	private float _buildWaitTime ;
	private float _hideWaitTime ;
	private float _yOffset = 4 ;
	
	private Vector3 _endPos ;
	private Vector3 _startPos ;

	private BuildingProcessStepState m_state ;
	private bool _firstInited ;
	private BaseBuilding m_building ;
	private Dictionary<MeshRenderer, Material> m_originalMaterials;
	public List<Collider> _collidersFromInspector = new List<Collider>();

	public void InitOriginalMaterials()
	{
		_meshes = GetComponentsInChildren<MeshRenderer>();
		m_originalMaterials = new Dictionary<MeshRenderer, Material>();

		foreach(var mesh in _meshes)
		{
			m_originalMaterials.Add(mesh, mesh.sharedMaterial );
		}
	}
}
