/*
 * Notifies about every building the map reports as waiting for a builder, with those buildings as
 * targets; an empty list clears the notification.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingWaitBuilder : BaseNotificationChecker
{
    override protected bool Check()
    {
        List<BaseBuilding>  buildings = Map.instance.GetBuildingsWaitBuilder();
        foreach(BaseBuilding building in buildings)
        {
            m_notificationTargets.Add(building.gameObject);
        }
        return buildings.Count > 0;
    }
}
