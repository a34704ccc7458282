/*
 * Drives a building's build-up and tear-down animation by spreading its build time across its
 * BuildingProcessStep children. Init collects the steps and staggers their start delays evenly.
 * Progress arrives as a fraction of completion, is turned into elapsed seconds and is passed to
 * every step. Building moves on only when the percent rises, and hiding only when it falls.
 */
using UnityEngine;



public class BuildingProcess : MonoBehaviour
{	
	public void Init ( float buildingTime )
	{
		m_buildingTime = buildingTime;

		UpdateSteps();

		// With a build time of 4 and 8 steps, delta is 0.5, so step i waits 0, 0.5, 1.0 up to 3.5
		// seconds of progress before it appears. With no steps the loop does not run.
		float delta = buildingTime / (float)_steps.Length;

		for(int i=0;i<_steps.Length;i++)
		{
			_steps[i].Init( delta*i, yOffset, buildingTime );
		}
	}

	public void UpdateSteps()
	{
		_steps = GetComponentsInChildren< BuildingProcessStep >( true );
	}

	public void ShowAllStepsGameObjects()
	{
		for (var i = 0; i < _steps.Length; i++)
		{
			_steps[i].ShowFromGameLoad();
		}
	}

	public void SetBuildingPercent( float prc, bool instaBuild )
	{
		float delta = prc - m_buildingPercent ;

		m_buildingPercent = prc ;
		
		if( delta > 0.0f )
		{
			float time = m_buildingTime * delta ;
			
			UpdateBuilding( time, instaBuild );
		}
	}
	
	public void UpdateBuildingPercent( float prc )
	{
		UpdateBuilding( m_buildingTime * prc, true );
	}

	public void UpdateBuilding ( float time, bool instaBuild )
	{
		foreach( var step in _steps )
		{
			step.UpdateBuilding( time, instaBuild );
		}
	}
	
	//

	public void SetHidePercent( float prc )
	{
		float delta = prc - m_hidePercent ;

		m_hidePercent = prc ;

		if( delta < 0.0f )
		{
			float time = -m_buildingTime * delta ;
			
			UpdateHide( time );
		}
	}

	public void UpdateHide ( float time )
	{
		foreach( var step in _steps )
		{
			step.UpdateHide( time );
		}
	}

    public void EnableMeshColliders( bool flag )
    {
	    foreach( var step in _steps )
	    {
			step.EnableColliders( flag );
	    }
    }

	public void DestroyStepsAndSelf()
	{
		foreach(var step in _steps)
		{
			if( step )
			{
				Destroy( step );
			}
		}

		Destroy( this );
	}

	public void InitOriginalMaterials()
	{
		foreach (var step in _steps)
		{
			step.InitOriginalMaterials();
		}
	}

	
	//

	public float yOffset = 2 ;

	private BuildingProcessStep[] _steps = new BuildingProcessStep[ 0 ];
	private float m_buildingPercent ;
	private float m_hidePercent ;
	private float m_buildingTime = 2.0f ;
	private MeshFilter m_meshFilter ;
	private MeshRenderer m_meshRenderer ;
};
