/*
 * On Init, loads every building prefab from the "buildings" Resources folder and answers lookups
 * by BuildingType through a static instance. Each lookup matches on the prefab's BaseBuilding
 * type. The class can instantiate a building, read its price from the current view's PriceHolder
 * and give its localization id. A fixed list marks which types have workers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingManager : MonoBehaviour
{
	public void Init()
	{
		m_instance = this;
		
		m_buildingsPrefs = new List< GameObject >( Resources.LoadAll< GameObject >( "buildings" ) );

		FindBuildingsWithWorkers();
	}

	public PriceData GetPrice(BuildingType type)
	{
		GameObject buildingPref = GetBuildingPrefab(type);
		
		if (buildingPref == null)
		{
			Debug.LogError(string.Format("В папке Prefabs/buildings/Resources/buildings нет здания с типом {0}", type.ToString()));
			return null;
		}
	
		// The price is read from the prefab itself, not from a placed instance, through the
		// PriceHolder on its current view.
		return buildingPref.GetComponent<BaseBuilding>().currentView.GetComponent<PriceHolder>().price;
    }

	public GameObject GetBuilding(BuildingType type)
	{
		GameObject buildingPref = GetBuildingPrefab(type);
		
		if (buildingPref == null)
		{
			Debug.LogError(string.Format("В папке Prefabs/buildings/Resources/buildings нет здания с типом {0}", type.ToString()));
			return null;
		}

		return Instantiate(buildingPref);
	}

	public GameObject GetBuildingPrefab(BuildingType type)
	{
		// Returns the first prefab whose type matches, or null if none does. Every loaded prefab
		// needs a BaseBuilding, or the lambda throws.
		return m_buildingsPrefs.Find(x => x.GetComponent<BaseBuilding>().type == type);
	}
    
	public string GetBuildingLocalizationId(BuildingType type)
	{
		// Unlike GetPrice, an unknown type here throws, because Find returns null and the chained
		// GetComponent is called on it.
		return m_buildingsPrefs.Find(x => x.GetComponent<BaseBuilding>().type == type)
			.GetComponent<BaseBuilding>().localizationId;
	}
	
	public bool IsBuildingWithWorkers(BuildingType type)
	{
		return m_buildingsWithWorkers.Contains(type);
	}

    private void FindBuildingsWithWorkers()
    {
		m_buildingsWithWorkers = new List<BuildingType>()
		{
			BuildingType.BUILDERS_GUILD,
			BuildingType.CHURCH,
			BuildingType.FARM,
			BuildingType.FARM_WHEAT,
			BuildingType.FISH_HOUSE,
			BuildingType.HUNTER_HUT,
			BuildingType.MARKET,
			BuildingType.MINING_GOLD,
			BuildingType.MINING_STONE,
			BuildingType.SAWMILL,
			BuildingType.TAVERN,
			BuildingType.WINDMILL,
		};
    }

    public List<BuildingType> buildingsWithWorkers
    {
        get { return m_buildingsWithWorkers; }
    }

	public static BuildingManager instance	{	get { return m_instance; } } 

	private List<GameObject> m_buildingsPrefs = new List< GameObject >( ) ;
    private List<BuildingType> m_buildingsWithWorkers = new List<BuildingType>();
    private BaseBuilding m_currentBuilding;
    private static BuildingManager m_instance ;
}
