/*
 * Warns when gold reaches one or less, but only after the castle is built.
 */
using UnityEngine;

public class NoGoldChecker : BaseNotificationChecker
{
    override protected bool Check()
    {
        if (Castle.instance == null || !Castle.instance.builded)
        {
            return false;
        }
        return ResourceManager.instance.gold <= 1;
    }
}
