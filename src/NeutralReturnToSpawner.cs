/*
 * Walks a neutral back to its spawner's position and fails as soon as the spawner is missing or
 * dead.
 */
using UnityEngine;

public class NeutralReturnToSpawner : Move
{
    private Neutral m_neutral;

    public static NeutralReturnToSpawner Instance()
    {
        return new NeutralReturnToSpawner();
    }
    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_neutral = (Neutral)baseAgent;
        m_neutral.SetTargetPos(m_neutral.spawner.position, true);
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        // Checked before base.Update, so no movement step runs toward a destroyed spawner.
        if (m_neutral.spawner == null || m_neutral.spawner.dead)
        {
            return TaskStatus.FAILED;
        }
        return base.Update(baseAgent);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
    }

    public override void OnFailed(BaseAgent baseAgent)
    {
        base.OnFailed(baseAgent);
        // Clears the request so the neutral no longer counts as returning once its spawner is
        // gone.
        baseAgent.RemoveCondition(Conditions.NEUTRAL_RETURN_TO_SPAWNER);
    }
}
