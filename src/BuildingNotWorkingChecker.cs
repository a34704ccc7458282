/*
 * Flags each finished, non-military building that can hold workers but has none, and passes those
 * buildings as notification targets.
 */
using UnityEngine;

public class BuildingNotWorkingChecker : BaseNotificationChecker
{
    override protected bool Check()
    {
        foreach (BaseBuilding building in Map.instance.buildings)
        {
            if(building is MilitaryBuilding)
            {
                continue;
            }
            if (!building.builded)
            {
                continue;
            }
            if (building.maxWorkers <= 0)
            {
                continue;
            }

            // Any building reaching this line must carry a WorkingPlace component, since
            // GetComponent returns null when it is absent.
            if (building.GetComponent<WorkingPlace>().GetWorkerCount() == 0)
            {
                m_notificationTargets.Add(building.gameObject);
            }
        }
        if(m_notificationTargets.Count > 0)
        {
            return true;
        }
        return false;
    }
}
