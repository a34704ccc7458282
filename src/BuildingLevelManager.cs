/*
 * On Init, loads every BuildingLevel asset from the "buildings levels" Resources folder and serves
 * lookups by level type through a static instance. Init must run before instance is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingLevelManager : MonoBehaviour
{
	public void Init()
	{
		m_instance = this;
		
		m_buildingsLevels = new List< BuildingLevel >( Resources.LoadAll< BuildingLevel >( "buildings levels" ) );
    }

    public BuildingLevel GetBuildingLevel(BuildingLevelType levelType)
	{
        BuildingLevel lvl = m_buildingsLevels.Find(x => x.lvlType == levelType);

        // An unknown type logs an error naming the expected folder and returns null, so callers
        // must check the result.
        if (lvl == null)
        {
            Debug.LogError(string.Format("В папке Prefabs/buildings/Resources/buildings levels нет уровня здания с типом {0}", levelType.ToString()));
            return null;
        }
    
        return lvl;
    }

	public static BuildingLevelManager instance	{	get { return m_instance; } } 

	private List< BuildingLevel > m_buildingsLevels = new List< BuildingLevel >( ) ;
	private static BuildingLevelManager m_instance ;
}
