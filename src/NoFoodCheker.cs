/*
 * Warns when food is one or less, without checking the castle.
 */
using UnityEngine;

public class NoFoodCheker : BaseNotificationChecker
{
    override protected bool Check()
    {
        return ResourceManager.instance.food <= 1;
    }
}
