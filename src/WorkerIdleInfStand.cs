/*
 * An idle stand with no time limit. The flag is set after base.Enter, because base.Enter resets it
 * to false.
 */
using UnityEngine;

public class WorkerIdleInfStand : WorkerIdleStand
{
    public static WorkerIdleInfStand Instance()
    {
        return new WorkerIdleInfStand();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_infiniteStand = true;
    }
}
