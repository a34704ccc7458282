/*
 * Gives a living worker without a home a -1 mood, and takes it back once the worker has a home or
 * is dead.
 */
using UnityEngine;

public class NoHomeMoodModifier : MoodModifier
{
    private WorkerAgent m_worker;
    private float m_noHomePenalty = -1.0f;
    private bool m_wasPenalty;

    protected override void OnEnable()
    {
        base.OnEnable();
        m_worker = GetComponent<WorkerAgent>();
        m_worker.onHomeChanged += OnHomeChanged;
    }

    private void OnHomeChanged(WorkerAgent worker)
    {
        if(!worker.dead && worker.home == null)
        {
            AddMood(m_noHomePenalty);
            m_wasPenalty = true;
        }
        else if (m_wasPenalty)
        {
            m_wasPenalty = false;
            // Removing the negative penalty brings the total back up by 1.
            RemoveMood(m_noHomePenalty);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_worker.onHomeChanged -= OnHomeChanged;
    }
}
