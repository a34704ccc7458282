/*
 * Warns once the castle is placed and either stone or wood is within one unit of its own limit;
 * one full store is enough.
 */
using UnityEngine;

public class WarehouseLimitChecker : BaseNotificationChecker
{
    override protected bool Check()
    {
        if (Castle.instance == null)
        {
            return false;
        }
        return Castle.instance.isPlaced && (
            ResourceManager.instance.stone >= ResourceManager.instance.stoneLimit - 1 ||
            ResourceManager.instance.wood >= ResourceManager.instance.woodLimit - 1);
    }
}
