/*
 * Warns when the castle is placed and there are more workers than housing places. Returns false
 * while any of the three singletons is missing.
 */
using UnityEngine;

public class HomeChecker : BaseNotificationChecker
{
    override protected bool Check()
    {
        if(Castle.instance == null)
        {
            return false;
        }
        if(WorkerManager.instance == null)
        {
            return false;
        }
        if(ResourceManager.instance == null)
        {
            return false;
        }
        // Equal counts, such as 10 workers and 10 places, do not trigger it.
        return Castle.instance.isPlaced && WorkerManager.instance.workerCount > ResourceManager.instance.workerPlaces;
    }
}
