/*
 * While enabled, holds a fixed mood of -1 for its mood type, added on enable and taken back on
 * disable.
 */
using UnityEngine;

public class AgentMoodModifier : MoodModifier
{
    private float m_baseMood = -1;
    protected override void OnEnable()
    {
        base.OnEnable();
        AddMood(m_baseMood);
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        RemoveMood(m_baseMood);
    }
}
