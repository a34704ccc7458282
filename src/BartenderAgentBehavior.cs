/*
 * Keeps a bartender near its building. MOVING_NEAR_BUILDING is chosen whenever the worker is ready
 * and neither returning to work nor going home, and every other case is left to
 * WorkerAgentBehavior.
 */
using UnityEngine;
using UnityEngine.AI;

public class BartenderAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        m_schedules.Add(_MoveNearBuilding());

        base.Init(m_agent);
    }

    public override void SelectNewSchedule()
    {
        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) && !m_agent.HaveCondition(Conditions.GO_HOME) && readyForWork)
        {
            SetSchedule(ScheduleId.MOVING_NEAR_BUILDING);
        }

        if (!m_newScheduleSet) { base.SelectNewSchedule(); }
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
