/*
 * Warns once the castle is placed and gold is within one unit of its limit, for example 499 of
 * 500.
 */
using UnityEngine;

public class TreasuryLimitChecker : BaseNotificationChecker
{
    override protected bool Check()
    {
        if (Castle.instance == null)
        {
            return false;
        }
        return Castle.instance.isPlaced && ResourceManager.instance.gold >= ResourceManager.instance.goldLimit - 1;
    }
}
