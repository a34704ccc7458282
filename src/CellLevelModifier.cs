/*
 * Levels a map cell, up to level 3, by the attraction of the buildings on it. Each building added
 * to the cell is watched. Finishing construction adds its attraction as exp, a level change
 * removes the attraction before the change and adds it after, and death removes it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CellLevelModifier : LevelModifier
{
    private MapCell m_cell;
    /// <summary>
    /// Buildings whose attraction is currently counted. Death removes exp only for members, so an
    /// unbuilt building that dies costs nothing and no building is removed twice.
    /// </summary>
    private readonly HashSet<BaseBuilding> m_builtBuildings = new HashSet<BaseBuilding>();

    protected override void OnEnable()
    {
        base.OnEnable();
        m_cell = GetComponent<MapCell>();        

        m_cell.onAliveBuildingAdded += OnAliveBuildingAdded;
        m_cell.onAliveBuildingRemoved += OnAliveBuildingRemoved;
        m_maxLvl = 3;
    }

    private void OnAliveBuildingAdded(BaseBuilding building)
    {
        building.onBuilt += OnBuildingBuilt;
        building.onDie += OnBuildingDie;
        building.onPreLevelChange += OnBuildingPreLvlChange;
        building.onPostLevelChange += OnBuildingPostLvlChange;
    }

    private void OnAliveBuildingRemoved(BaseBuilding building)
    {
        RemoveBuildingEvent(building);
    }

    private void OnBuildingBuilt(BaseBuilding building)
    {
        m_builtBuildings.Add(building);
        AddExp(building.buildingStats.attraction);
    }
    private void OnBuildingDie(AliveObject aliveObject)
    {
        var building = aliveObject as BaseBuilding;
        if (!m_builtBuildings.Remove(building))
            return;
        RemoveExp(building.buildingStats.attraction);
    }

    /// <summary>
    /// Paired with the post-change handler, so the counted attraction follows the building's stats
    /// across a level change.
    /// </summary>
    private void OnBuildingPreLvlChange(BaseBuilding building)
    {
        RemoveExp(building.buildingStats.attraction);
    }

    private void OnBuildingPostLvlChange(BaseBuilding building)
    {
        AddExp(building.buildingStats.attraction);
    }

    private void RemoveBuildingEvent(BaseBuilding building)
    {
        building.onBuilt -= OnBuildingBuilt;
        building.onDie -= OnBuildingDie;
        building.onPreLevelChange -= OnBuildingPreLvlChange;
        building.onPostLevelChange -= OnBuildingPostLvlChange;
    }
}
