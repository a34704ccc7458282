/*
 * Hides a neutral inside its spawner by destroying its model and disabling its collider, with its
 * look aim set opposite the spawner's forward direction. Exit restores both, then sends it
 * wandering with RVO on terrain enabled again.
 */
using UnityEngine;

public class NeutralStayInSpawner : Stand
{
    private Neutral m_neutral;

    public static NeutralStayInSpawner Instance()
    {
        return new NeutralStayInSpawner();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_neutral = (Neutral)baseAgent;
        m_useLookAim = true;
        m_lookAim = -m_neutral.spawner.forward;
        baseAgent.RemoveCondition(Conditions.ENABLE_RVO_ON_TERRAIN);
        baseAgent.DestroyModel();
        baseAgent.EnableCollider(false);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // base.Update runs before the spawner checks, and its result is ignored.
        base.Update(baseAgent);

        if (m_neutral.spawner == null || m_neutral.spawner.dead)
        {
            return TaskStatus.FAILED;
        }

        // Completes once the return request is gone, or in daytime for any non-boss; a boss stays
        // hidden until the request is cleared.
        if (!baseAgent.HaveCondition(Conditions.NEUTRAL_RETURN_TO_SPAWNER))
        {
            return TaskStatus.COMPLETED;
        }
        if (SunAndMoon.instance.isDay && !m_neutral.isBoss)
        {
            return TaskStatus.COMPLETED;
        }
        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.CreateModel();
        baseAgent.EnableCollider(true);
        baseAgent.RemoveCondition(Conditions.NEUTRAL_RETURN_TO_SPAWNER);
        baseAgent.AddCondition(Conditions.NEUTRAL_GO_TO_RANDOM_POINT);
        baseAgent.AddCondition(Conditions.ENABLE_RVO_ON_TERRAIN);
    }
}
