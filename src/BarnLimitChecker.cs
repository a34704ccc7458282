/*
 * Raises the barn-limit notification once the castle is placed and food is within one unit of its
 * limit.
 */
using UnityEngine;

public class BarnLimitChecker : BaseNotificationChecker
{
    override protected bool Check()
    {
        if (Castle.instance == null)
        {
            return false;
        }
        // With foodLimit 100, food of 99 or more triggers it.
        return Castle.instance.isPlaced && ResourceManager.instance.food >= ResourceManager.instance.foodLimit - 1;
    }
}
