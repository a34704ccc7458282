/*
 * Keeps a neutral idle for a random time, then adds NEUTRAL_GO_TO_RANDOM_POINT and completes. With
 * GoToRandomPointInCell, which adds NEUTRAL_STAND on arrival, this forms a stand-and-wander loop.
 */
using UnityEngine;

public class NeutralStand : Stand
{
    private float m_minStandTime = 1;
    private float m_maxStandTime = 5;

    private float m_standTime;
    private float m_currentStandTime = 0;

    public static NeutralStand Instance()
    {
        return new NeutralStand();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        m_currentStandTime = 0;
        // A new duration in seconds is drawn on each entry, between 1 and 5, for example 3.2.
        m_standTime = Random.Range(m_minStandTime, m_maxStandTime);
        ((Neutral)baseAgent).StopRunAnim();
    }

    public override TaskStatus Update(BaseAgent baseAgent)
    {
        m_currentStandTime += Time.deltaTime;
        if (m_currentStandTime >= m_standTime)
        {
            m_currentStandTime = 0;
            baseAgent.AddCondition(Conditions.NEUTRAL_GO_TO_RANDOM_POINT);
            return TaskStatus.COMPLETED;
        }
        return base.Update(baseAgent);
    }

    public override void Exit(BaseAgent baseAgent)
    {
        base.Exit(baseAgent);
        baseAgent.RemoveCondition(Conditions.NEUTRAL_STAND);
    }
}
