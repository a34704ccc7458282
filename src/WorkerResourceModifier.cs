/*
 * Runs a worker's modifier only by day, only when the game enables food spending, and only while
 * the base conditions hold.
 */
using UnityEngine;

public class WorkerResourceModifier : BaseAgentResourceModifier
{
    public override bool active
    {
        get
        {
            return SunAndMoon.instance.isDay && Game.instance.spendFood && base.active;
        }

        set
        {
            base.active = value;
        }
    }
}
