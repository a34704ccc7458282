/*
 * Warns whenever mood drops below zero after the castle is built; zero itself does not trigger it.
 */
using UnityEngine;

public class MoodChecker : BaseNotificationChecker
{
    override protected bool Check()
    {
        if (Castle.instance == null || !Castle.instance.builded)
        {
            return false;
        }
        return ResourceManager.instance.mood < 0;
    }
}
