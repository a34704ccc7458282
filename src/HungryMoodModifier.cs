/*
 * Applies a -1 mood while the agent has the HUNGRY condition, polled every frame.
 */
using UnityEngine;

public class HungryMoodModifier : MoodModifier
{
    private Agent m_agent;
    private bool m_hungryNow;
    private float m_hungryPenalty = 1.0f;
    protected override void OnEnable()
    {
        base.OnEnable();
        m_agent = GetComponent<Agent>();
    }

    protected override void Update()
    {
        base.Update();
        if(m_agent.HaveCondition(Conditions.HUNGRY))
        {
            // m_hungryNow makes this edge-triggered, so the penalty is taken or given back once
            // per change, not every frame.
            if(!m_hungryNow)
            {
                m_hungryNow = true;
                RemoveMood(m_hungryPenalty);
            }
        }
        else
        {
            if(m_hungryNow)
            {
                m_hungryNow = false;
                AddMood(m_hungryPenalty);
            }
        }
    }
}
