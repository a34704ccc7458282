/*
 * An endless idle stand that faces the bonfire when a castle exists. On exit it clears the
 * WORKER_STAND_NEAR_BONFIRE condition that GoToBonfire set.
 */
using UnityEngine;

public class StandNearBonfire : WorkerIdleInfStand
{

    public static StandNearBonfire Instance()
    {
        return new StandNearBonfire();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);

        if (Castle.instance != null)
        {
            m_useLookAim = true;
            m_lookAim = Vector3.Normalize(Castle.instance.bonfirePosition - baseAgent.position);
        }

    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.RemoveCondition(Conditions.WORKER_STAND_NEAR_BONFIRE);
    }
}
